#region File Description
//-----------------------------------------------------------------------------
// CloakingEffect.cs
//
// Makes everything that is drawn by a SpriteBatch "cloaked" or made invisible
// with streaky noise effects and less contrasted shadows in the background.
//-----------------------------------------------------------------------------
#endregion

#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace TalmeVo.Framework.Graphics.RenderEffects
{
    /// <summary>
    /// Implements a reduced alpha blend and noise effect for everything drawn by a SpriteBatch.
    /// This simulates a cloak effect or drastically reduces the contrast.
    /// </summary>
    public class CloakingEffect : SpriteRenderSettings
    {
        #region Member Data
        private Texture2D _overlayTexture;
        private float _opacity;
        #endregion

        #region Properties
        /// <summary>
        /// Returns or sets the opacity of the cloaking effect.
        /// </summary>
        public float Opacity
        {
            get { return _opacity; }
            set { _opacity = value; }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Instantiates a new instance of the CloakingEffect class.
        /// </summary>
        /// <param name="effect">Effect file to use for sprites drawn by the SpriteBatch.</param>
        /// <param name="overlayTexture">Overlay texture used by the effect.</param>
        public CloakingEffect(Effect effect, Texture2D overlayTexture)
        {
            Effect = effect;
            _overlayTexture = overlayTexture;
            _opacity = 1.0f; // Default.
        }
        #endregion

        #region Methods
        /// <summary>
        /// Applies the initial drawing parameters to the cloaking effect.
        /// </summary>
        /// <param name="gameTime">Game time.</param>
        /// <param name="spriteBatch">Sprite batch.</param>
        /// <param name="transformMatrix">Transform matrix.</param>
        public override void Begin(GameTime gameTime, SpriteBatch spriteBatch, Matrix transformMatrix)
        {
            // Sine and cosine of total seconds move the displacement scroll around a unit circle,
            // one turn about every 6.28 seconds.
            Effect.Parameters["DisplacementScroll"].SetValue(new Vector2((float)Math.Sin(gameTime.TotalGameTime.TotalSeconds), (float)Math.Cos(gameTime.TotalGameTime.TotalSeconds)));
            Effect.Parameters["Opacity"].SetValue(_opacity);

            // The overlay goes into slot 1 because SpriteBatch uses slot 0 for each sprite's own
            // texture.
            spriteBatch.GraphicsDevice.Textures[1] = _overlayTexture;
            base.Begin(gameTime, spriteBatch, transformMatrix);
        }

        /// <summary>
        /// Ends the drawing of the SpriteBatch, and makes sure all active render
        /// stages are removed.
        /// </summary>
        /// <param name="spriteBatch">Sprite batch.</param>
        public override void End(SpriteBatch spriteBatch)
        {
            base.End(spriteBatch);
            // Cleared only after End so the flushed draws still see the overlay, and later batches
            // do not sample it by accident.
            spriteBatch.GraphicsDevice.Textures[1] = null;
        }
        #endregion
    }
}
