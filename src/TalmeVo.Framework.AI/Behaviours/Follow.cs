using System;
using System.Linq;
using Microsoft.Xna.Framework;

namespace TalmeVo.Framework.AI.Behaviours
{
    /// <summary>
    /// Follow behaviour for an entity
    /// </summary>
    public struct Follow : IBehaviour
    {
        private bool _active;
        private float _distance;
        private Entity _target;
        private float _magnitude;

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
        /// Distance to maintain from target
        /// </summary>
        public float Distance
        {
            get { return _distance; }
            set { _distance = value; }
        }
        /// <summary>
        /// Target to follow
        /// </summary>
        public Entity Target
        {
            get { return _target; }
            set { _target = value; }
        }
        /// <summary>
        /// How fast the entity should follow
        /// </summary>
        public float Magnitude
        {
            get { return _magnitude; }
            set { _magnitude = value; }
        }
        #endregion

        #region Construction
        /// <summary>
        /// Creates a new <see cref="Follow"></see> object
        /// </summary>
        public Follow(float magnitude, float distance, Entity target)
        {
            _active = true;
            _distance = distance;
            _magnitude = magnitude;
            _target = target;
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
            Vector3 position = owner.Transform.Position;
            Vector3 targetPosition = _target.Transform.Position;
            // At exactly Distance the owner still moves. Below Distance it stays still, which
            // leaves a dead zone of that radius around the target.
            if (Vector3.Distance(position, targetPosition) >= _distance)
            {
                Vector3 direction = targetPosition - position;
                if (direction != Vector3.Zero)
                {
                    direction.Normalize();
                }
                // A fixed step can carry the owner inside the Distance radius or past the target.
                // With a distance of 3, a magnitude of 5 and a target 4 away, the owner ends 1
                // unit beyond it.
                owner.Transform.Position += direction * _magnitude;
            }
        }
        #endregion
    }
}
