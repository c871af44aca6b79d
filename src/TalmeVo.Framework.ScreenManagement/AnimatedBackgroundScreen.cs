/*
 * Plays a sprite animation as a full-screen backdrop. Update advances a frame index by elapsed
 * game time, Draw stretches the current frame over the viewport's title-safe area, and Load passes
 * content loading on to the animation. A null animation makes all three skip their own work and
 * only call the base screen.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using TalmeVo.Framework.Graphics;

namespace TalmeVo.Framework.ScreenManagement
{
    public class AnimatedBackgroundScreen : GameScreen
    {
        private SpriteAnimation _backgroundAnimation;
        /// <summary>
        /// Index into the animation's frames; it stays within 0..FrameCount-1 because Update either
        /// wraps or clamps it.
        /// </summary>
        private int _frameIndex;
        /// <summary>
        /// Seconds accumulated toward the next frame change; leftover time is carried between
        /// updates rather than dropped.
        /// </summary>
        private float _time;

        public SpriteAnimation BackgroundAnimation
        {
            get { return _backgroundAnimation; }
            set { _backgroundAnimation = value; }
        }

        public AnimatedBackgroundScreen(SpriteAnimation backgroundAnimation)
        {
            _backgroundAnimation = backgroundAnimation;
            _frameIndex = 0;
            _time = 0f;
        }

        public override void Draw(GameTime gameTime)
        {
            if (_backgroundAnimation == null)
                return;
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            Rectangle titleSafeArea = ScreenManager.GraphicsDevice.Viewport.TitleSafeArea;
            spriteBatch.Begin();
            ISprite background = _backgroundAnimation[_frameIndex];
            // The frame sprite is moved and resized on every draw, so it fills the title-safe area
            // even if the viewport changes.
            background.Position = new Vector2(titleSafeArea.X, titleSafeArea.Y);
            background.Width = titleSafeArea.Width;
            background.Height = titleSafeArea.Height;
            background.Draw(spriteBatch);
            spriteBatch.End();
            base.Draw(gameTime);
        }

        public override void Load(ContentManager contentManager, GraphicsDevice graphicsDevice)
        {
            if (_backgroundAnimation != null)
                _backgroundAnimation.Load(contentManager, graphicsDevice);
            base.Load(contentManager, graphicsDevice);
        }

        public override void Update(GameTime gameTime, bool hasFocus, bool covered)
        {
            if (_backgroundAnimation != null)
            {
                _time += (float) gameTime.ElapsedGameTime.TotalSeconds;
                // FrameRate is used as seconds per frame, and one long update can advance several
                // frames: with FrameRate 0.1 and 0.25 s elapsed, the index steps twice and 0.05 s
                // is carried over.
                while (_time > _backgroundAnimation.FrameRate)
                {
                    _time -= _backgroundAnimation.FrameRate;
                    // A looping animation wraps to frame 0 after the last frame; otherwise the
                    // index stops at the last frame.
                    if (_backgroundAnimation.Loop)
                        _frameIndex = (_frameIndex + 1) % _backgroundAnimation.FrameCount;
                    else
                        _frameIndex = Math.Min(_frameIndex + 1, _backgroundAnimation.FrameCount - 1);
                }
            }
            base.Update(gameTime, hasFocus, false);
        }
    }
}
