/*
 * Draws an animated shield mesh that plays 16 frames cut from a 4×4 sprite sheet at 24 frames per
 * second. Load slices the sheet into separate textures and adds an extra texture created with no
 * data. Update advances the frame, and at the end it restarts only if the static VISIBLE flag is
 * raised, clearing that flag; otherwise it holds on the extra texture. Draw puts the current frame
 * on each BasicEffect part. Load must run before Draw, because Draw uses the device and model that
 * Load stores.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using TalmeVo.Framework;
using TalmeVo.Framework.AI;
using TalmeVo.Framework.Graphics;

namespace RAD_Infinitum
{
    /// <summary>
    /// ShieldModel class
    /// </summary>
    public class ShieldModel : IAnimatedModel
    {
        /// <summary>
        /// This flag is shared by every ShieldModel. Setting it plays one pass of the animation,
        /// and whichever instance reaches its last frame first clears it.
        /// </summary>
        public static bool VISIBLE;

        private float _elapsedTime;
        private int _frameIndex;
        private float _frameRate;
        private GraphicsDevice _graphicsDevice;
        private Model _model;
        private Texture2D[] _textures;

        /// <summary>
        /// Bounding spehere of this IRenderableModel
        /// </summary>
        public BoundingSphere Bounds
        {
            get
            {
                // The radius is fixed at 10 around the origin and is not taken from the model.
                return new BoundingSphere(Vector3.Zero, 10.0f);
            }
        }

        public ShieldModel()
        {
            _elapsedTime = 0.0f;
            _frameIndex = 0;
            // This is seconds per frame, about 0.0417.
            _frameRate = 1.0f / 24.0f;
            // Sixteen sprite frames plus one final texture that is created without data.
            _textures = new Texture2D[17];
        }

        /// <summary>
        /// Draw this IModel
        /// </summary>
        /// <param name="world">world Matrix</param>
        /// <param name="view">view Matrix</param>
        /// <param name="projection">projection Matrix</param>
        public void Draw(Matrix world, Matrix view, Matrix projection)
        {
            // Depth is tested but not written, so geometry drawn later behind the shield still
            // appears. Both states stay set on the device after Draw returns.
            _graphicsDevice.BlendState = BlendState.NonPremultiplied;
            _graphicsDevice.DepthStencilState = DepthStencilState.DepthRead;

            foreach (ModelMesh mesh in _model.Meshes)
            {
                foreach (ModelMeshPart meshPart in mesh.MeshParts)
                {
                    BasicEffect basicEffect = meshPart.Effect as BasicEffect;

                    if (basicEffect != null)
                    {
                        basicEffect.EnableDefaultLighting();
                        // Colour components above 1 saturate the ambient term, so the texture
                        // shows at full brightness whatever the lighting.
                        basicEffect.AmbientLightColor = new Vector3(255f, 255f, 255f);

                        basicEffect.Texture = _textures[_frameIndex];

                        basicEffect.Projection = projection;
                        basicEffect.View = view;
                        basicEffect.World = world;
                    }
                }

                // Every part's effect is set up before its mesh is drawn.
                mesh.Draw();
            }
        }

        /// <summary>
        /// Load this IModel
        /// </summary>
        /// <param name="contentManager">ContentManager</param>
        /// <param name="graphicsDevice">GraphicsDevice</param>
        public void Load(ContentManager contentManager, GraphicsDevice graphicsDevice)
        {
            _graphicsDevice = graphicsDevice;

            _model = contentManager.Load<Model>("Models\\Shield");
            Texture2D texture2D = contentManager.Load<Texture2D>("Textures\\ShieldSpriteSheet");

            // The sheet is a 4×4 grid, so a 1024×1024 sheet gives 256×256 frames.
            int width = texture2D.Width / 4;
            int height = texture2D.Height / 4;
            Rectangle sourceRectangle = new Rectangle(0, 0, width, height);

            // Fills the first 16 slots reading left to right, then top to bottom. After four
            // frames X wraps to 0 and Y moves down one row.
            for (int i = 0; i < _textures.Length - 1; i++)
            {
                Color[] colors = new Color[width * height];
                texture2D.GetData(0, (Rectangle?)sourceRectangle, colors, 0, colors.Length);

                _textures[i] = new Texture2D(graphicsDevice, width, height);
                _textures[i].SetData(colors);

                sourceRectangle.X += width;
                if (sourceRectangle.X >= texture2D.Width)
                {
                    sourceRectangle.X -= texture2D.Width;
                    sourceRectangle.Y += height;
                }
            }

            // The final slot gets a texture with no data set, and Update holds here when the
            // shield is idle.
            _textures[_textures.Length - 1] = new Texture2D(graphicsDevice, width, height);
        }

        /// <summary>
        /// Update this IModel
        /// </summary>
        /// <param name="gameTime">GameTime</param>
        public void Update(GameTime gameTime)
        {
            _elapsedTime += (float)gameTime.ElapsedGameTime.TotalSeconds;

            // The loop catches up several frames after a long update. Because the test is strict,
            // an exact 1/24 second does not yet advance the frame.
            while (_elapsedTime > _frameRate)
            {
                _elapsedTime -= _frameRate;
                _frameIndex++;

                // With 17 slots, reaching index 16 means the pass is finished. If VISIBLE is
                // raised, the animation restarts at 0 and the flag is cleared. Otherwise later
                // ticks push the index to 17, and it is set back to 16, holding on the final
                // texture.
                if (_frameIndex >= _textures.Length - 1)
                {
                    if (VISIBLE)
                    {
                        _frameIndex = 0;
                        VISIBLE = false;
                    }
                    else
                    {
                        _frameIndex = _textures.Length - 1;
                    }
                }
            }
        }
    }
}
