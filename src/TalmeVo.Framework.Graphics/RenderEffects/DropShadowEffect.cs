#region File Description
//-----------------------------------------------------------------------------
// DropShadowEffect.cs
//
// Implements a drop shadow applied to everything that a SpriteBatch draws.
//-----------------------------------------------------------------------------
#endregion

#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace TalmeVo.Framework.Graphics.RenderEffects
{
    /// <summary>
    /// Implements a drop shadow effect to all sprites drawn by a SpriteBatch.
    /// </summary>
    public class DropShadowEffect : SpriteRenderSettings
    {
        #region Member Data
        // Read-Write
        private Color _colour;
        private Vector2 _direction;
        #endregion

        #region Properties
        /// <summary>
        /// Returns or sets the colour of the shadow to be drawn.
        /// </summary>
        public Color Colour
        {
            get { return _colour; }
            set { _colour = value; }
        }

        /// <summary>
        /// Returns or sets the direction of the shadow from the source sprite.
        /// </summary>
        public Vector2 Direction
        {
            get { return _direction; }
            set { _direction = value; }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Instantiates a new instance of the DropShadowEffect class.
        /// </summary>
        /// <param name="effect">Effect file to use for sprites drawn by the SpriteBatch.</param>
        public DropShadowEffect(Effect effect)
        {
            _colour = Color.Black;
            // The default offset points up and to the left.
            _direction = new Vector2(-1, -1);

            Effect = effect;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Applies the initial drawing parameters to the drop shadow effect.
        /// </summary>
        /// <param name="gameTime">Game time.</param>
        /// <param name="spriteBatch">Sprite batch.</param>
        /// <param name="transformMatrix">Transform matrix.</param>
        public override void Begin(GameTime gameTime, SpriteBatch spriteBatch, Matrix transformMatrix)
        {
            // All four channels reach the shader scaled from 0 to 1.
            Effect.Parameters["Colour"].SetValue(_colour.ToVector4());
            // Both names must be declared in the effect file, or the parameter lookup returns null
            // and this throws.
            Effect.Parameters["Direction"].SetValue(_direction);
            base.Begin(gameTime, spriteBatch, transformMatrix);
        }
        #endregion
    }
}
