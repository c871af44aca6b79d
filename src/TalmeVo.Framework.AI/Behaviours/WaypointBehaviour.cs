using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace TalmeVo.Framework.AI.Behaviours
{
    /// <summary>
    /// Behavioural AI for waypoint based movement
    /// </summary>
    public struct WaypointBehaviour : IBehaviour
    {
        private bool _active;
        private bool _lockRotation;
        private float _speed;
        private float _spinSpeed;
        private Queue<Vector3> _waypoints;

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
        /// Whether the entity can have their looking direction
        /// manipulated
        /// </summary>
        public bool LockRotation
        {
            get { return _lockRotation; }
            set { _lockRotation = value; }
        }
        /// <summary>
        /// How fast the entity will move to their waypoint
        /// </summary>
        public float Speed
        {
            get { return _speed; }
            set { _speed = value; }
        }
        /// <summary>
        /// How fast the entity can manipulate their rotation
        /// </summary>
        public float SpinSpeed
        {
            get { return _spinSpeed; }
            set { _spinSpeed = value; }
        }
        /// <summary>
        /// Queue of waypoints
        /// </summary>
        public Queue<Vector3> Waypoints
        {
            get { return _waypoints; }
            set { _waypoints = value; }
        }
        #endregion

        #region Construction
        /// <summary>
        /// Creates a new <see cref="WaypointBehaviour"></see> type
        /// </summary>
        /// <param name="waypoints">Waypoints to proess</param>
        public WaypointBehaviour(params Vector3[] waypoints)
        {
            _active = true;
            _lockRotation = false;
            // The defaults are 10 units per call and a turn factor of 0.05.
            _speed = 10.0f;
            _spinSpeed = 0.05f;
            // A null argument gives an empty route, and Apply does nothing until waypoints are
            // added.
            _waypoints = waypoints != null ? new Queue<Vector3>(waypoints) : new Queue<Vector3>();
        }
        #endregion

        #region Methods
        /// <summary>
        /// Applied the behaviour to the owner
        /// </summary>
        /// <param name="gameTime">Current game time values</param>
        /// <param name="owner">The owner of this behaviour</param>
        public void Apply(GameTime gameTime, Entity owner)
        {
            if (_waypoints.Count > 0)
            {
                Vector3 destination = _waypoints.Peek();
                Vector3 position = owner.Transform.Position;
                Vector3 rotation = owner.Transform.Rotation;

                // Exact float equality is rarely true. Arrival usually happens through the
                // overshoot check further down.
                if (position == destination)
                {
                    _waypoints.Dequeue();
                }
                else
                {
                    // Yaw comes from Y, pitch from X and roll from Z, matching the order
                    // CreateFromYawPitchRoll expects.
                    Vector3 forward = Matrix.CreateFromYawPitchRoll(rotation.Y, rotation.X, rotation.Z).Forward;

                    Vector3 rootDirection = destination - position;

                    Vector3 direction = rootDirection;
                    // The zero-vector case cannot reach this line, because the equal-position
                    // branch handles it.
                    direction.Normalize();

                    Vector3 spin = Vector3.Zero;
                    if(!_lockRotation)
                    {
                        // The pitch correction is the plain difference in heights of the unit
                        // vectors, not an angle.
                        spin.X = direction.Y - forward.Y;
                        spin.Y = YawAngle(direction, forward);
                    }

                    // While the owner can turn, it moves along its current facing, so the route
                    // curves as it rotates. When rotation is locked or the turn speed is 0, it
                    // moves straight at the waypoint.
                    Vector3 step = (_lockRotation || _spinSpeed == 0.0f) ? direction : forward;
                    step *= _speed;

                    position += step;

                    // If the step is longer than the remaining distance, the point counts as
                    // reached and is dropped. The owner still moves the full step and can end past
                    // it.
                    if(step.Length() > rootDirection.Length())
                    {
                         _waypoints.Dequeue();
                    }
                    // A dot product slightly above 1 makes Acos return NaN, so that turn is
                    // skipped to keep the rotation valid.
                    if (!(float.IsNaN(spin.X) || float.IsNaN(spin.Y)))
                    {
                        owner.Transform.Rotation += spin * _spinSpeed;
                    }
                    owner.Transform.Position = position;
                }
            }
        }

        /// <summary>
        /// Returns the angle between the vectors in radians, signed by which side of the facing the
        /// direction lies on. Both vectors are expected to be unit length.
        /// </summary>
        private float YawAngle(Vector3 direction, Vector3 forward)
        {
            if (forward == Vector3.Zero)
            {
                forward = Vector3.Forward;
            }

            float angle = (float)Math.Acos(Vector3.Dot(forward, direction));
            Vector3 cross = Vector3.Cross(Vector3.Up, forward);
            float dot = Vector3.Dot(cross, direction);
            if (dot < 0)
            {
                // The dot product is reduced to a sign only. Zero counts as positive.
                dot = -1;
            }
            else
            {
                dot = 1;
            }
            return angle * dot;
        }
        #endregion
    }
}
