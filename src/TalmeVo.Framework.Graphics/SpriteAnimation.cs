#region File Description
//-----------------------------------------------------------------------------
// SpriteAnimation.cs
//
// Data that represents a sequence of animation frames. Each frame is actually an
// ISprite object which then are displayed in succession to display animation.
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
    /// Holds a set of ISprite objects which then can then be known as an animation 
    /// when displayed in succession.
    /// </summary>
    public class SpriteAnimation
    {
        #region Member Data
        // Read-Write.
        private float _frameRate;
        /// <summary>
        /// When false, playback stops on the last frame rather than wrapping.
        /// </summary>
        private bool _loop;
        private ISprite[] _spriteList;
        #endregion

        #region Properties
        /// <summary>
        /// Returns or sets the delay between each frame of animation.
        /// </summary>
        public float FrameRate
        {
            get { return _frameRate; }
            set { _frameRate = value; }
        }

        /// <summary>
        /// Returns or sets whether the animation starts over after its last frame.
        /// </summary>
        public bool Loop
        {
            get { return _loop; }
            set { _loop = value; }
        }

        /// <summary>
        /// Returns the number of frames within this animation (the length of the ISprite array).
        /// </summary>
        public int FrameCount
        {
            // Throws if the animation was built with a null array.
            get { return _spriteList.Length; }
        }

        /// <summary>
        /// Returns the ISprite object within the animation at a given index.
        /// </summary>
        /// <param name="frameIndex">Index of ISprite to return.</param>
        /// <returns>ISprite object of the animation at the given index.</returns>
        public ISprite this[int frameIndex]
        {
            get
            {
                // Only the upper bound is checked: an index past the end returns null, but a
                // negative index still throws.
                if (frameIndex < FrameCount)
                    return _spriteList[frameIndex];

                return null;
            }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Instantiates a new instance of the SpriteAnimation class.
        /// </summary>
        /// <param name="spriteList">ISprite array to form animation.</param>
        /// <param name="frameRate">Delay between each frame of animation (in seconds).</param>
        /// <param name="loop">Whether the animation starts over after its last frame.</param>
        public SpriteAnimation(ISprite[] spriteList, float frameRate, bool loop)
        {
            _frameRate = frameRate;
            _loop = loop;
            _spriteList = spriteList;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Loads all the ISprite objects within the animation.
        /// </summary>
        /// <param name="contentManager">Game content manager.</param>
        /// <param name="graphicsDevice">Main graphics device.</param>
        public void Load(ContentManager contentManager, GraphicsDevice graphicsDevice)
        {
            // Each frame is loaded in turn, so a sprite that appears in several slots is loaded
            // once per slot.
            for (int i = 0; i < _spriteList.Length; i++)
                _spriteList[i].Load(contentManager, graphicsDevice);	
        }

        /// <summary>
        /// Instantiates a SpriteAnimation class by reading in a texture and chopping
        /// it up into small animations to form a full SpriteAnimation.
        /// </summary>
        /// <param name="textureSource">Source of the texture to load.</param>
        /// <param name="textureWidth">Width of the texture loaded.</param>
        /// <param name="textureHeight">Height of the texture loaded.</param>
        /// <param name="startX">Starting x point to chop up the texture.</param>
        /// <param name="startY">Starting y point to chop up the texture.</param>
        /// <param name="frameWidth">Width of each frame of animation.</param>
        /// <param name="frameHeight">Height of each frame of animation.</param>
        /// <param name="frameCount">Number of frames that form the animation.</param>
        /// <param name="frameRate">Delay between each frame of animation (in seconds).</param>
        /// <param name="loop">Whether the animation starts over after its last frame.</param>
        /// <returns>The created SpriteAnimation.</returns>
        public static SpriteAnimation CreateAnimation(string textureSource, int textureWidth, int textureHeight, int startX, int startY, int frameWidth, int frameHeight, int frameCount, float frameRate, bool loop)
        {
            // Animation setup.
            ISprite[] spriteList = new ISprite[frameCount];
            // Frames are taken left to right from startX, wrapping to the next row when they run
            // past the texture width. For textureWidth 100, startX 0, frameWidth 40: frame 2
            // starts at x 80, frame 3 at x 120 wraps to x 20 one row down.
            for (int i = 0; i < frameCount; i++)
            {
                // Get the segment of the animation.
                Rectangle sourceRect = new Rectangle(startX + (i * frameWidth), startY, frameWidth, frameHeight);
                // Wrapping subtracts the full texture width, not a whole number of frames, so
                // frames line up across rows only when the width is a multiple of frameWidth and
                // startX is 0.
                while (sourceRect.X >= textureWidth)
                {
                    sourceRect.Y += frameHeight;
                    sourceRect.X -= textureWidth;
                }

                // Setup the ISprite.
                SpriteImage image = new SpriteImage(textureSource, sourceRect);
                // Each frame keeps the texture source name and loads it itself when Load is
                // called.
                spriteList[i] = image;
            }

            // Construct.
            return new SpriteAnimation(spriteList, frameRate, loop);
        }

        /// <summary>
        /// Instantiates a SpriteAnimation class by reading in a texture and chopping
        /// it up into small animations to form a full SpriteAnimation.
        /// </summary>
        /// <param name="texture">Texture to use as loaded previously.</param>
        /// <param name="startX">Starting x point to chop up the texture.</param>
        /// <param name="startY">Starting y point to chop up the texture.</param>
        /// <param name="frameWidth">Width of each frame of animation.</param>
        /// <param name="frameHeight">Height of each frame of animation.</param>
        /// <param name="frameCount">Number of frames that form the animation.</param>
        /// <param name="frameRate">Delay between each frame of animation (in seconds).</param>
        /// <param name="loop">Whether the animation starts over after its last frame.</param>
        /// <returns>The created SpriteAnimation.</returns>
        public static SpriteAnimation CreateAnimation(Texture2D texture, int startX, int startY, int frameWidth, int frameHeight, int frameCount, float frameRate, bool loop)
        {
            // Animation setup.
            ISprite[] spriteList = new ISprite[frameCount];
            for (int i = 0; i < frameCount; i++)
            {
                // Get the segment of the animation.
                Rectangle sourceRect = new Rectangle(startX + (i * frameWidth), startY, frameWidth, frameHeight);
                // A zero-width texture would make this loop never end when a frame starts at x 0
                // or beyond.
                while (sourceRect.X >= texture.Width)
                {
                    sourceRect.Y += frameHeight;
                    sourceRect.X -= texture.Width;
                }

                // Setup the ISprite.
                SpriteImage image = new SpriteImage(null, sourceRect);
                image.Texture = texture; // This prevents redundant loading all over again.
                spriteList[i] = image;
            }

            // Construct.
            return new SpriteAnimation(spriteList, frameRate, loop);
        }
        #endregion
    }
}
