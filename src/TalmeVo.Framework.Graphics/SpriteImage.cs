#region File Description
//-----------------------------------------------------------------------------
// SpriteImage.cs
//
// An ISprite made from a texture, or from one rectangle of a texture.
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
    /// An ISprite made from a texture asset, or from one rectangle of it.
    /// </summary>
    public class SpriteImage : ISprite
    {
        #region Member Data
        private Color _colour;
        private int _height;
        private Vector2 _origin;
        private Vector2 _position;
        private Vector2 _scale;
        private string _source;
        private Rectangle? _sourceRect;
        private Texture2D _texture;
        private int _width;
        #endregion

        #region Properties
        /// <summary>
        /// Returns or sets the colour the sprite is tinted with.
        /// </summary>
        public Color Colour
        {
            get { return _colour; }
            set { _colour = value; }
        }

        /// <summary>
        /// Returns or sets the drawn height in pixels.
        /// </summary>
        public int Height
        {
            get { return _height; }
            set { _height = value; }
        }

        /// <summary>
        /// Returns or sets the point of the image, in its own pixels, that is placed at Position.
        /// </summary>
        public Vector2 Origin
        {
            get { return _origin; }
            set { _origin = value; }
        }

        /// <summary>
        /// Returns or sets the screen position the sprite is drawn at.
        /// </summary>
        public Vector2 Position
        {
            get { return _position; }
            set { _position = value; }
        }

        /// <summary>
        /// Returns or sets the scale applied on top of the drawn size.
        /// </summary>
        public Vector2 Scale
        {
            get { return _scale; }
            set { _scale = value; }
        }

        /// <summary>
        /// Returns or sets the texture drawn; setting it gives the sprite that texture's size
        /// (or its source rectangle's).
        /// </summary>
        public Texture2D Texture
        {
            get { return _texture; }
            set
            {
                _texture = value;
                Rectangle area = _sourceRect ?? value.Bounds;
                _width = area.Width;
                _height = area.Height;
            }
        }

        /// <summary>
        /// Returns or sets the drawn width in pixels.
        /// </summary>
        public int Width
        {
            get { return _width; }
            set { _width = value; }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Instantiates a sprite of a whole texture.
        /// </summary>
        /// <param name="source">Asset name of the texture.</param>
        public SpriteImage(string source)
        {
            _colour = Color.White;
            _origin = Vector2.Zero;
            _position = Vector2.Zero;
            _scale = Vector2.One;
            _source = source;
            _sourceRect = null;
        }

        /// <summary>
        /// Instantiates a sprite of one rectangle of a texture.
        /// </summary>
        /// <param name="source">Asset name of the texture, or null when Texture is set instead.</param>
        /// <param name="sourceRect">The part of the texture drawn.</param>
        public SpriteImage(string source, Rectangle sourceRect)
            : this(source)
        {
            _sourceRect = sourceRect;
            _width = sourceRect.Width;
            _height = sourceRect.Height;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Draws the image stretched to Width by Height, then scaled, about its origin.
        /// </summary>
        /// <param name="spriteBatch">Sprite batch that the caller has begun.</param>
        public void Draw(SpriteBatch spriteBatch)
        {
            Rectangle area = _sourceRect ?? _texture.Bounds;
            // Width and Height stretch the image; the origin stays in the image's own pixels.
            Vector2 scale = _scale * new Vector2((float)_width / area.Width, (float)_height / area.Height);
            spriteBatch.Draw(_texture, _position, area, _colour, 0.0f, _origin, scale, SpriteEffects.None, 0.0f);
        }

        /// <summary>
        /// Loads the texture from its asset name; a sprite made from a texture loads nothing.
        /// </summary>
        /// <param name="contentManager">Game content manager.</param>
        /// <param name="graphicsDevice">Main graphics device.</param>
        public void Load(ContentManager contentManager, GraphicsDevice graphicsDevice)
        {
            if (_source != null)
                Texture = contentManager.Load<Texture2D>(_source);
        }
        #endregion
    }
}
