using System;
using Microsoft.Xna.Framework;

namespace TalmeVo.Framework.AI.Behaviours
{
    /// <summary>
    /// Facing behaviour for an entity
    /// </summary>
    public struct FaceEntity : IBehaviour
    {
        private bool _active;
        private Entity _focusPoint;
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
        public Entity FocusPoint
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
        /// Creates a new <see cref="FaceEntity"></see> object
        /// </summary>
        public FaceEntity(Entity focusPoint)
        {
            _active = true;
            _focusPoint = focusPoint;
            // With a factor of 0.05, each call turns the owner 5% of the remaining yaw angle, so
            // it eases toward the target and never quite reaches it.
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
            Vector3 focusPoint = _focusPoint.Transform.Position;
            Vector3 direction = focusPoint - owner.Transform.Position;
            // If the focus entity shares the owner's position, normalising gives NaN, and the NaN
            // check below skips the turn.
            direction.Normalize();

            Vector3 spin = Vector3.Zero;
            // Pitch is corrected using the height difference of the two unit vectors, in the range
            // -2 to 2.
            spin.X = direction.Y - forward.Y;
            // Acos of the dot product gives an unsigned angle from 0 to pi. Rounding above 1 gives
            // NaN.
            float angle = (float)Math.Acos(Vector3.Dot(forward, direction));
            Vector3 cross = Vector3.Cross(Vector3.Up, forward);
            // The cross product of Up and forward points to one side, so the sign of this dot
            // product tells which way to yaw.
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
            // A NaN spin would corrupt the rotation permanently, so the whole turn is skipped for
            // that call.
            if (!(float.IsNaN(spin.X) || float.IsNaN(spin.Y)))
            {
                owner.Transform.Rotation += spin * _spinSpeed;
            }
        }
        #endregion
    }
}
