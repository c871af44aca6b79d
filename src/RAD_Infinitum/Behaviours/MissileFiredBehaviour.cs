/*
 * Flies a launched missile, which always moves forward each frame along its full yaw, pitch and
 * roll heading. After one second, if a target is set, it also turns toward the target and applies
 * avoidance of allies and seeking of the target. After five seconds it clears the target, resets
 * the timer, and disables and hides the owner. A disabled missile is the condition
 * MissileReadyBehaviour waits for before docking it again.
 */
using Microsoft.Xna.Framework;
using TalmeVo.Framework;
using TalmeVo.Framework.AI;
using TalmeVo.Framework.AI.Behaviours;

namespace RAD_Infinitum.Behaviours
{
    /// <summary>
    /// MissileFiredBehaviour class
    /// </summary>
    public class MissileFiredBehaviour : IBehaviour
    {
        private Entity[] _allies;
        private bool _active;
        private float _distance;
        private float _elapsedTime;
        private FaceDirection _faceDirection;
        private float _magnitude;
        private Entity _target;

        public bool Active
        {
            get
            {
                return _active;
            }
            set
            {
                _active = value;
            }
        }

        public Entity Target
        {
            get { return _target; }
            set { _target = value; }
        }

        public float Elapsed
        {
            get { return _elapsedTime; }
            set { _elapsedTime = value; }
        }

        /// <summary>
        /// The ref parameter is only read. The field therefore holds the same array instance the
        /// caller had at construction: element changes are seen, but later reassignment of the
        /// caller's variable is not.
        /// </summary>
        public MissileFiredBehaviour(float magnitude, float distance, ref Entity[] allies)
        {
            _allies = allies;
            _active = true;
            _distance = distance;
            _elapsedTime = 0.0f;
            // This object is created once and refocused every frame, whereas Avoid and Seek are
            // built new on each homing frame.
            _faceDirection = new FaceDirection(Vector3.Zero);
            _faceDirection.SpinSpeed = 1.0f;
            _magnitude = magnitude;
            _target = null;
        }

        public void Apply(GameTime gameTime, Entity owner)
        {
            _elapsedTime += (float)gameTime.ElapsedGameTime.TotalSeconds;

            // The lifetime check comes first, so after five seconds the missile is disabled even
            // if it has a target. It still takes the forward step below on that frame.
            if (_elapsedTime > 5.0f)
            {
                _target = null;
                _elapsedTime = 0.0f;
                owner.Enabled = false;
                owner.Visible = false;
            }
            else if (_elapsedTime > 1.0f && _target != null)
            {
                _faceDirection.FocusPoint = _target.Transform.Position;
                _faceDirection.Apply(gameTime, owner);

                new Avoid(_magnitude, _distance, _allies).Apply(gameTime, owner);
                new Seek(_magnitude, _target).Apply(gameTime, owner);
            }

            Vector3 rotation = owner.Transform.Rotation;
            Matrix matrix = Matrix.CreateFromYawPitchRoll(rotation.Y, rotation.X, rotation.Z);

            owner.Transform.Position += matrix.Forward * _magnitude;
        }
    }
}
