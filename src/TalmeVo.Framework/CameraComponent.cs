/*
 * Computes a perspective camera's view, projection and culling frustum for an entity. Changing the
 * field of view, a clip distance or the viewport rebuilds the projection. Update rebuilds the view
 * from the parent entity's world matrix and summed Euler angles, then adds the camera to the
 * current scene. Both matrix setters refresh the frustum, so it holds the product of the latest
 * pair. The constructor reads the graphics device through SceneManager, which must already be
 * initialised, and Update needs Parent set.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TalmeVo.Framework.Interfaces;

namespace TalmeVo.Framework
{
    public class CameraComponent : EntityComponent, IUpdateableComponent
    {
        #region Field Region

        private BoundingFrustum _boundingFrustum;
        private bool _enabled;
        private float _fieldOfView;
        private float _nearPlaneDistance;
        private float _farPlaneDistance;

        /// <summary>
        /// Flags in the order yaw (Y), pitch (X), roll (Z); a true entry zeroes that angle in
        /// Update, and the default locks roll.
        /// </summary>
        private bool[] _lockRotation;

        private Vector3 _position;
        private Matrix _projection;
        private Vector3 _target;
        private int _updateOrder;
        private Vector3 _upVector;
        private Matrix _view;
        private Viewport _viewport;

        #endregion

        #region Property Region

        public BoundingFrustum BoundingFrustum { get { return _boundingFrustum; } }

        /// <summary>
        /// The far, near and field-of-view setters raise no PropertyChanged event; each rebuilds
        /// the projection and, through the Projection setter, the frustum.
        /// </summary>
        public float FarPlaneDistance { get { return _farPlaneDistance; } set { _farPlaneDistance = value; UpdateProjectionMatrix(); } }

        public float FieldOfView { get { return _fieldOfView; } set { _fieldOfView = value;  UpdateProjectionMatrix();} }

        public bool[] LockRotation
        {
            get { return _lockRotation; }
            set
            {
                var oldValue = _lockRotation;
                _lockRotation = value;

                // Only replacing the array can raise the event; editing its elements in place
                // still takes effect on the next Update.
                PropertyChanged("LockRotation", oldValue, value);
            }
        }

        public float NearPlaneDistance { get { return _nearPlaneDistance; } set { _nearPlaneDistance = value;  UpdateProjectionMatrix();} }

        public Matrix Projection { get { return _projection; } protected set { _projection = value; GenerateFrustum(); } }

        public Matrix View { get { return _view; } protected set { _view = value; GenerateFrustum(); } }

        public Viewport Viewport
        {
            get { return _viewport; }
            set
            {
                var oldValue = _viewport;
                _viewport = value;

                PropertyChanged("Viewport", oldValue, value);

                // The aspect ratio comes from the viewport, e.g. 800 by 600 gives about 1.33.
                UpdateProjectionMatrix();
            }
        }

        #endregion

        #region Constructor Region

        public CameraComponent()
        {
            Name = "CameraComponent";

            _boundingFrustum = new BoundingFrustum(Matrix.Identity);
            _enabled = true;
            _farPlaneDistance = 10000.0f;
            _fieldOfView = MathHelper.ToRadians(45.0f);
            _lockRotation = new[] {false, false, true};
            _nearPlaneDistance = 1.0f;
            _target = Vector3.Forward;
            _updateOrder = 9;
            _upVector = Vector3.Up;
            _viewport = SceneManager.GraphicsDevice.Viewport;

            // The Projection setter builds a frustum with a view not yet assigned; the view update
            // and the call after it rebuild it from the final pair.
            UpdateProjectionMatrix();
            UpdateViewMatrix();
            GenerateFrustum();
        }

        #endregion

        #region Method Region

        #region Public Method Region

        public override EntityComponent Clone()
        {
            var camera = new CameraComponent();

            CopyHelper(camera);

            // The clone gets a frustum and rotation locks of its own, so updating either camera
            // leaves the other's culling and turning alone.
            camera._boundingFrustum = new BoundingFrustum(_boundingFrustum.Matrix);
            camera._lockRotation = (bool[])_lockRotation.Clone();
            camera._enabled = _enabled;
            camera._farPlaneDistance = _farPlaneDistance;
            camera._fieldOfView = _fieldOfView;
            camera._nearPlaneDistance = _nearPlaneDistance;
            // Fields are set directly, bypassing the setters, since the frustum was duplicated
            // above; _position is not copied and comes from the clone's first Update.
            camera._projection = _projection;
            camera._target = _target;
            camera._updateOrder = _updateOrder;
            camera._upVector = _upVector;
            camera._view = _view;
            camera._viewport = _viewport;

            return camera;
        }

        public override void Dispose()
        {
        }

        public bool Enabled { get { return _enabled; } set { var oldValue = _enabled; _enabled = value; PropertyChanged("Enabled", oldValue, value); } }

        public override void Initialise()
        {
            //Nothing to initialise.
        }

        public int UpdateOrder { get { return _updateOrder; } set { var oldValue = _updateOrder; _updateOrder = value; PropertyChanged("UpdateOrder", oldValue, value); } }

        public virtual void Update(GameTime gameTime)
        {
            // A scene must be current, since this camera is added to it at the end.
            var scene = SceneManager.GetScene(SceneManager.CurrentScene);

            var entityMatrix = Parent.Transform.GetMatrix();
            // The local position is carried into world space by the parent's full matrix,
            // including its pivot, scale and rotation.
            _position = Vector3.Transform(Transform.Position, entityMatrix);

            // Angles add component-wise rather than composing rotations, e.g. own yaw 0.2 plus
            // parent yaw 0.5 gives 0.7.
            var rotation = Transform.Rotation + Parent.Transform.Rotation;
            // With the default locks and a rotation of (X 0.1, Y 0.5, Z 0.3), this yields yaw 0.5,
            // pitch 0.1 and roll 0.
            var rotationMatrix = Matrix.CreateFromYawPitchRoll(_lockRotation[0] ? 0.0f : rotation.Y, _lockRotation[1] ? 0.0f : rotation.X, _lockRotation[2] ? 0.0f : rotation.Z);
            // The target is one unit ahead along the rotated forward axis; CreateLookAt only needs
            // its direction from _position.
            _target = _position + rotationMatrix.Forward;
            _upVector = rotationMatrix.Up;

            UpdateViewMatrix();
            scene.AddCamera(this);
        }

        #endregion

        #region Internal Method Region

        internal void GenerateFrustum()
        {
            _boundingFrustum.Matrix = _view * _projection;
        }

        #endregion

        #region Protected Method Region

        protected virtual void UpdateProjectionMatrix()
        {
            Projection = Matrix.CreatePerspectiveFieldOfView(_fieldOfView, _viewport.AspectRatio, _nearPlaneDistance, _farPlaneDistance);
        }

        protected virtual void UpdateViewMatrix()
        {
            View = Matrix.CreateLookAt(_position, _target, _upVector);
        }

        #endregion

        #endregion
    }
}
