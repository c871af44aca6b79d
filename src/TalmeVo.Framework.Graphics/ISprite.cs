#region File Description
//-----------------------------------------------------------------------------
// ISprite.cs
//
// A 2D image that loads itself and draws inside a caller's SpriteBatch Begin/End.
//-----------------------------------------------------------------------------
#endregion

#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace TalmeVo.Framework.Graphics
{
    /// <summary>
    /// A 2D image that loads its own texture and draws inside a caller's SpriteBatch Begin/End.
    /// </summary>
    public interface ISprite
    {
        /// <summary>
        /// Returns or sets the colour the sprite is tinted with.
        /// </summary>
        Color Colour { get; set; }

        /// <summary>
        /// Returns or sets the drawn height in pixels; known after Load, and setting it
        /// stretches the image.
        /// </summary>
        int Height { get; set; }

        /// <summary>
        /// Returns or sets the point of the image, in its own pixels, that is placed at Position.
        /// </summary>
        Vector2 Origin { get; set; }

        /// <summary>
        /// Returns or sets the screen position the sprite is drawn at.
        /// </summary>
        Vector2 Position { get; set; }

        /// <summary>
        /// Returns or sets the scale applied on top of the drawn size.
        /// </summary>
        Vector2 Scale { get; set; }

        /// <summary>
        /// Returns or sets the drawn width in pixels; known after Load, and setting it
        /// stretches the image.
        /// </summary>
        int Width { get; set; }

        /// <summary>
        /// Draws the sprite; the caller has begun the sprite batch.
        /// </summary>
        /// <param name="spriteBatch">Sprite batch to draw with.</param>
        void Draw(SpriteBatch spriteBatch);

        /// <summary>
        /// Loads the sprite's image.
        /// </summary>
        /// <param name="contentManager">Game content manager.</param>
        /// <param name="graphicsDevice">Main graphics device.</param>
        void Load(ContentManager contentManager, GraphicsDevice graphicsDevice);
    }
}
