using System;
using Microsoft.Xna.Framework;

namespace TalmeVo.Framework.AI.Behaviours
{
    /// <summary>
    /// Facing behaviour for an entity
    /// </summary>
    public struct FaceDirection : IBehaviour
    {
        private bool _active;
        private Vector3 _focusPoint;
        private float _spinSpeed;


        #region Properties
        /// <summary>
        /// Active state of the behaviour which controls
        /// whether it will control any entity's movement
        /// </summary>
        public bool Active
        {
            get { return _active; }
            set { _active = value; }
        }

        /// <summary>
        /// Position where entity should face
        /// </summary>
        public Vector3 FocusPoint
        {
            get { return _focusPoint; }
            set { _focusPoint = value; }
        }

        /// <summary>
        /// How fast entity should face direction
        /// </summary>
        public float SpinSpeed
        {
            get { return _spinSpeed; }
            set { _spinSpeed = value; }
        }
        #endregion

        #region Construction
        /// <summary>
        /// Creates a new <see cref="FaceDirection"></see> object
        /// </summary>
        public FaceDirection(Vector3 focusPoint)
        {
            _active = true;
            _focusPoint = focusPoint;
            // With a factor of 0.05, each call turns the owner 5% of the remaining yaw angle.
            _spinSpeed = 0.05f;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Performs the behaviour to the owner
        /// </summary>
        /// <param name="gameTime">Current game time values</param>
        /// <param name="owner">The owner of this behaviour</param>
        public void Apply(GameTime gameTime, Entity owner)
        {
            Vector3 ownerRotation = owner.Transform.Rotation;
            Vector3 forward = Matrix.CreateFromYawPitchRoll(ownerRotation.Y, ownerRotation.X, ownerRotation.Z).Forward;
            // This fallback avoids a zero forward vector, which would make Acos return NaN.
            if (forward == Vector3.Zero)
            {
                forward = Vector3.Forward;
            }
            Vector3 direction = _focusPoint - owner.Transform.Position;
            // If the owner is standing on the focus point, normalising gives NaN, and that turn is
            // skipped below.
            direction.Normalize();

            Vector3 spin = Vector3.Zero;
            spin.X = direction.Y - forward.Y;
            // Dot products rounded slightly past 1 give NaN, and the check below catches them.
            float angle = (float)Math.Acos(Vector3.Dot(forward, direction));
            Vector3 cross = Vector3.Cross(Vector3.Up, forward);
            // The sign of this dot product picks the yaw direction. Zero is treated as a turn in
            // the positive direction.
            float dot = Vector3.Dot(cross, direction);
            if (dot < 0)
            {
                dot = -1;
            }
            else
            {
                dot = 1;
            }
            spin.Y = angle * dot;
            // A NaN spin would corrupt the rotation permanently, so the whole turn is skipped.
            if (!(float.IsNaN(spin.X) || float.IsNaN(spin.Y)))
            {
                owner.Transform.Rotation += spin * _spinSpeed;
            }
        }
        #endregion
    }
}
