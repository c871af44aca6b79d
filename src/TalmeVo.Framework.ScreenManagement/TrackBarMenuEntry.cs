/*
 * Implements a horizontal slider menu entry holding an integer from 0 to MaxValue. While the entry
 * is selected, holding the menu's left or right input steps the value at a repeat rate set by
 * ScrollSpeed and raises ValueChanged with the player who pressed. Draw renders a bar centred on
 * the entry position, with a small thumb at the value's fraction of the bar's width. Selection
 * fades in and out over a quarter second, and the same fade drives the pulsing size of the bar.
 */
using System;
using XnaInput = Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TalmeVo.Framework.Input;

namespace TalmeVo.Framework.ScreenManagement
{
    public class TrackBarMenuEntry : MenuEntry
    {
        /// <summary>
        /// Countdown in seconds until the next held-input step; it is reset to zero on release, so
        /// the first press steps at once.
        /// </summary>
        private float _elapsedTime;
        private int _maxValue;
        private float _scrollSpeed;
        private Vector2 _size;
        private Texture2D _texture;
        private int _value;

        public event EventHandler<PlayerIndexEventArgs> ValueChanged;

        public int MaxValue
        {
            get { return _maxValue; }
            set { _maxValue = value; }
        }

        public float ScrollSpeed
        {
            get { return _scrollSpeed; }
            set { _scrollSpeed = value; }
        }

        public int Value
        {
            get { return _value; }
            set
            {
                // A value set here is not clamped, and the event reports player index 0.
                _value = value;
                if (ValueChanged != null)
                    ValueChanged(this, new PlayerIndexEventArgs(0));
            }
        }

        public TrackBarMenuEntry(float width, float height)
        {
            // The entry starts full, at value 100 of a maximum of 100.
            _value = 100;
            _maxValue = 100;
            _size = new Vector2(width, height);
            _elapsedTime = 0f;
            _texture = ScreenManager.BlankTexture;
            _scrollSpeed = 1f;
        }

        public override void Draw(MenuScreen screen, bool isSelected, GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            double time = gameTime.TotalGameTime.TotalSeconds;
            float pulsate = MenuScreen.PulsateSelected ? (float) Math.Sin(time * 6) + 1 : 0;
            float scale = 1 + pulsate * 0.05f * _selectionFade;
            Vector2 barSize = _size * scale;

            Vector2 position = _position - barSize / 2;
            Rectangle barBackgroundRectangle = new Rectangle((int) position.X, (int) position.Y, (int) barSize.X, (int) barSize.Y);
            float barWidthPercent = (float) _value / _maxValue;
            // The thumb is 5 by 15 px, centred on the fill point and starting 5 px above the bar;
            // a 200 px bar at value 50 of 100 puts the thumb's left edge 97.5 px from the bar's
            // left.
            Rectangle barForegroundRectangle = new Rectangle((int) (position.X - 2.5f + barSize.X * barWidthPercent), (int) (position.Y - 5), 5, 15);

            if (isSelected)
            {
                spriteBatch.Draw(_texture, barBackgroundRectangle, MenuScreen.EntryColour * screen.TransitionAlpha);
                spriteBatch.Draw(_texture, barForegroundRectangle, MenuScreen.SelectedEntryColour * screen.TransitionAlpha);
            }
            else
            {
                spriteBatch.Draw(_texture, barBackgroundRectangle, MenuScreen.EntryColour * 0.5f * screen.TransitionAlpha);
                spriteBatch.Draw(_texture, barForegroundRectangle, MenuScreen.EntryColour * screen.TransitionAlpha);
            }
        }

        public override int GetHeight(MenuScreen screen)
        {
            // Reserves five times the bar height, or one text line if that is taller.
            return Math.Max((int) (_size.Y * 5), screen.SpriteFont.LineSpacing);
        }

        public override int GetWidth(MenuScreen screen)
        {
            return (int) _size.X;
        }

        public override void Update(MenuScreen screen, bool isSelected, GameTime gameTime)
        {
            // At 4 per second, the fade goes from 0 to 1 in 0.25 s.
            float fadeSpeed = (float)gameTime.ElapsedGameTime.TotalSeconds * 4;

            if (isSelected)
            {
                _selectionFade = Math.Min(_selectionFade + fadeSpeed, 1);

                PlayerIndex playerIndex = 0;
                // Left is checked first, so it wins while both directions are held.
                if (MenuScreen.MenuSelectionLeft.IsDown(screen.ControllingPlayer, out playerIndex))
                {
                    _elapsedTime -= (float) gameTime.ElapsedGameTime.TotalSeconds;
                    if (_elapsedTime < 0f)
                    {
                        // Each step waits another 0.05 s times ScrollSpeed, about 20 steps per
                        // second at speed 1, so a larger ScrollSpeed slows the scroll.
                        _elapsedTime += 0.05f * _scrollSpeed;
                        _value--;
                        if (_value < 0)
                            _value = 0;
                        // The event fires on every step, including a step where the clamp leaves
                        // the value unchanged.
                        if (ValueChanged != null)
                            ValueChanged(this, new PlayerIndexEventArgs(playerIndex));
                    }
                }
                else if (MenuScreen.MenuSelectionRight.IsDown(screen.ControllingPlayer, out playerIndex))
                {
                    _elapsedTime -= (float) gameTime.ElapsedGameTime.TotalSeconds;
                    if (_elapsedTime < 0f)
                    {
                        _elapsedTime += 0.05f * _scrollSpeed;
                        _value++;
                        if (_value > _maxValue)
                            _value = _maxValue;
                        if (ValueChanged != null)
                            ValueChanged(this, new PlayerIndexEventArgs(playerIndex));
                    }
                }
                else
                {
                    _elapsedTime = 0f;
                }
            }
            else
            {
                // A deselected entry keeps its countdown; only the fade changes.
                _selectionFade = Math.Max(_selectionFade - fadeSpeed, 0);
            }
        }
    }
}
