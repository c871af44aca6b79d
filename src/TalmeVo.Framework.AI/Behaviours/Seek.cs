using System;
using Microsoft.Xna.Framework;

namespace TalmeVo.Framework.AI.Behaviours
{
    /// <summary>
    /// Seek behaviour for an entitys member
    /// </summary>
    public struct Seek : IBehaviour
    {
        private bool _active;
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
        /// Target to seek
        /// </summary>
        public Entity Target
        {
            get { return _target; }
            set { _target = value; }
        }

        /// <summary>
        /// How fast the entity should seek their target
        /// </summary>
        public float Magnitude
        {
            get { return _magnitude; }
            set { _magnitude = value; }
        }
        #endregion

        #region Construction
        /// <summary>
        /// Creates a new <see cref="Seek"></see> object
        /// </summary>
        public Seek(float magnitude, Entity target)
        {
            _active = true;
            _magnitude = magnitude;
            _target = target;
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
            // A null target throws here. Active is not checked in Apply; callers such as AICore
            // check it first.
            Vector3 direction = _target.Transform.Position - owner.Transform.Position;
            // A zero vector is skipped because normalising it would give NaN and corrupt the
            // position.
            if (direction != Vector3.Zero)
            {
                direction.Normalize();
            }
            // The step is always Magnitude units, so the owner can overshoot. With a magnitude of
            // 5 and a target 2 units away, it lands 3 units past the target.
            owner.Transform.Position += direction * _magnitude;
        }
        #endregion
    }
}
