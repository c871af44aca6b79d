#region File Description
//-----------------------------------------------------------------------------
// DisappearEffect.cs
//
// Implements an effect on what is drawn to fade away into the distance.
//-----------------------------------------------------------------------------
#endregion

#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace TalmeVo.Framework.Graphics.RenderEffects
{
    /// <summary>
    /// Implements a decay effect for everything drawn by a SpriteBatch.
    /// </summary>
    public class DisappearEffect : SpriteRenderSettings
    {
        #region Member Data
        // Read-Write
        private float _opacity;
        private Vector2 _overlayScroll;
        private Texture2D _overlayTexture;
        #endregion

        #region Properties
        /// <summary>
        /// Returns or sets the opacity of the effect.
        /// </summary>
        public float Opacity
        {
            get { return _opacity; }
            set { _opacity = value; }
        }

        /// <summary>
        /// Returns or sets the scroll of the overlay texture.
        /// </summary>
        public Vector2 OverlayScroll
        {
            get { return _overlayScroll; }
            set { _overlayScroll = value; }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Instantiates a new instance of the DisappearEffect class.
        /// </summary>
        /// <param name="effect">Effect file to use for sprites drawn by the SpriteBatch.</param>
        /// <param name="overlayTexture">Overlay texture used by the effect.</param>
        public DisappearEffect(Effect effect, Texture2D overlayTexture)
        {
            Effect = effect;

            _overlayTexture = overlayTexture;
            // Opacity is not set here, so it starts at 0 until the caller assigns it.
            _overlayScroll = Vector2.Zero;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Applies the initial drawing parameters to the disappear effect.
        /// </summary>
        /// <param name="gameTime">Game time.</param>
        /// <param name="spriteBatch">Sprite batch.</param>
        /// <param name="transformMatrix">Transform matrix.</param>
        public override void Begin(GameTime gameTime, SpriteBatch spriteBatch, Matrix transformMatrix)
        {
            Effect.Parameters["OverlayScroll"].SetValue(_overlayScroll);
            Effect.Parameters["Opacity"].SetValue(_opacity);

            // Sampler slot 1 is bound before Begin so the shader can read the overlay; slot 0
            // holds the sprite texture SpriteBatch binds itself.
            spriteBatch.GraphicsDevice.Textures[1] = _overlayTexture;
            base.Begin(gameTime, spriteBatch, transformMatrix);
        }

        /// <summary>
        /// Ends the drawing of the SpriteBatch, and removes all active overlay effects.
        /// </summary>
        /// <param name="spriteBatch">Sprite batch.</param>
        public override void End(SpriteBatch spriteBatch)
        {
            base.End(spriteBatch);
            // Unbinding follows End, because with deferred sorting the batch issues its draws in
            // End and still needs the overlay.
            spriteBatch.GraphicsDevice.Textures[1] = null;
        }
        #endregion
    }
}
