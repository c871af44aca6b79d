using System;
using System.Linq;
using Microsoft.Xna.Framework;

namespace TalmeVo.Framework.AI.Behaviours
{
    /// <summary>
    /// Behaviour for avoiding specific points
    /// </summary>
    public struct Avoid : IBehaviour
    {
        private bool _active;
        private float _distance;
        private Entity[] _targets;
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
        /// Range to stop avoidance at
        /// </summary>
        public float Distance
        {
            get { return _distance; }
            set { _distance = value; }
        }
        /// <summary>
        /// Targets to avoid from
        /// </summary>
        public Entity[] Targets
        {
            get { return _targets; }
            set { _targets = value; }
        }
        /// <summary>
        /// How fast to perform the behaviour
        /// </summary>
        public float Magnitude
        {
            get { return _magnitude; }
            set { _magnitude = value; }
        }
        #endregion

        #region Construction
        /// <summary>
        /// Creates a new <see cref="Avoid"></see> object
        /// </summary>
        public Avoid(float magnitude, float distance, params Entity[] targets)
        {
            _active = true;
            _distance = distance;
            _magnitude = magnitude;
            _targets = targets;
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
            // A null Targets array throws here. An empty one leaves the owner unchanged.
            if (_targets.Length == 0)
            {
                return;
            }
            Vector3 position = owner.Transform.Position;
            Vector3 target = Vector3.Zero;
            for (int i = 0; i < _targets.Length; i++)
            {
                if (owner.Equals(_targets[i]))
                {
                    continue;
                }
                Vector3 targetPosition = _targets[i].Transform.Position;
                float distance = Vector3.Distance(position, targetPosition);
                // The range is inclusive, so a target exactly Distance away still pushes the
                // owner. A target on the owner's own position gives no direction to push in.
                if (distance <= _distance && distance > 0)
                {
                    // Each offset is divided by the squared distance, so a target pushes along
                    // the line from it with a strength of one over its distance, and the nearest
                    // target weighs the most.
                    target += (position - targetPosition) / (distance * distance);
                }
            }
            if (target != Vector3.Zero)
            {
                target.Normalize();
            }
            // With no target in range, target stays zero and the owner does not move.
            owner.Transform.Position += target * _magnitude;
        }

        #endregion
    }
}
