using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using TalmeVo.Framework.Interfaces;

namespace TalmeVo.Framework.Graphics.Primitives
{
    /// <summary>
    /// Provides a way of holding a primitive as a model
    /// </summary>
    public class PrimitiveModel : IModel
    {
        #region constructors

        public PrimitiveModel(IPrimitive primitive)
        {
            // Placeholder bounds of radius 5 in model space. They are not derived from the
            // primitive.
            _bounds = new BoundingSphere(Vector3.Zero, 5);
            _centre = Vector3.Zero;
            _colour = Color.White;
            _position = Vector3.Zero;
            _primitive = primitive;
            _rotation = Vector3.Zero;
            _scale = Vector3.One;
        }

        #endregion

        #region properties

        /// <summary>
        /// Gets the bounding sphere of the model.
        /// </summary>
        public BoundingSphere Bounds
        {
            // Example: radius 5, Centre zero, Scale (2, 1, 1) and Position (0, 0, 10) give a
            // sphere at (0, 0, 10) with radius 10. Transform uses the largest scale axis for the
            // radius.
            get
            {
                // work out a matrix which transform from model space to world space, as Draw does
                Matrix matrix = TransformationMatrix();

                // transform the bounds from model space into world space
                BoundingSphere boundsInWorldSpace = _bounds.Transform(matrix);

                return boundsInWorldSpace;
            }
        }

        /// <summary>
        /// Gets or sets the center of the box in model space.
        /// </summary>
        public Vector3 Centre
        {
            get { return _centre; }
            set { _centre = value; }
        }

        /// <summary>
        /// Gets or sets the colour.
        /// </summary>
        public Color Colour
        {
            get { return _colour; }
            set { _colour = value; }
        }

        /// <summary>
        /// Gets or sets the position of the center of the box.
        /// </summary>
        public Vector3 Position
        {
            get { return _position; }
            set { _position = value; }
        }

        /// <summary>
        /// Gets or sets the rotation of the center of the box.
        /// </summary>
        public Vector3 Rotation
        {
            get { return _rotation; }
            set { _rotation = value; }
        }

        /// <summary>
        /// Gets or sets the scale of the box.
        /// </summary>
        public Vector3 Scale
        {
            get { return _scale; }
            set { _scale = value; }
        }

        #endregion

        #region methods

        /// <summary>
        /// Draws the box onto the screen.
        /// </summary>
        public void Draw(Matrix world, Matrix view, Matrix projection)
        {
            // The local transform comes first, so the primitive is placed inside the caller's
            // world space.
            Matrix transformedWorld = TransformationMatrix() * world;
            _primitive.Draw(transformedWorld, view, projection, _colour);
        }

        /// <summary>
        /// Loads the graphics content for the renderer.
        /// </summary>
        /// <param name="contentManager">The content manager to use.</param>
        /// <param name="graphicsDevice">The graphics device.</param>
        public void Load( ContentManager contentManager, GraphicsDevice graphicsDevice )
        {
            // fail safe to stop nulls being used
            if ( _primitive == null )
            {
                // Replaces a missing primitive so that Draw never calls through null. The bounds
                // are reset together with it.
                _primitive = new SpherePrimitive( graphicsDevice, 10 );
                _bounds = new BoundingSphere( Vector3.Zero, 10 );
            }
        }

        /// <summary>
        /// Order matters: Centre is moved to the origin, then scaled along the model axes, rotated
        /// (yaw about Y, pitch about X, roll about Z), then moved to Position. With Centre (1, 0,
        /// 0) and Position (5, 0, 0), the centre point lands at (5, 0, 0).
        /// </summary>
        protected Matrix TransformationMatrix()
        {
            return Matrix.CreateTranslation( -Centre ) *
                Matrix.CreateScale( Scale ) *
                Matrix.CreateFromYawPitchRoll( Rotation.Y , Rotation.X , Rotation.Z ) *
                Matrix.CreateTranslation( Position );
        }

        #endregion

        #region private fields

        private BoundingSphere _bounds;
        private Vector3 _centre;
        private Color _colour;
        private Vector3 _position;
        private IPrimitive _primitive;
        private Vector3 _rotation;
        private Vector3 _scale;

        #endregion
    }
}
