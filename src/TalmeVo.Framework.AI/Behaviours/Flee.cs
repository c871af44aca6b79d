using System;
using System.Linq;
using Microsoft.Xna.Framework;

namespace TalmeVo.Framework.AI.Behaviours
{
    /// <summary>
    /// Behaviour to flee a set of points
    /// </summary>
    public struct Flee : IBehaviour
    {
        private bool _active;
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
        /// Targets to flee from
        /// </summary>
        /// <returns></returns>
        public Entity[] Targets
        {
            get { return _targets; }
            set { _targets = value; }
        }
        /// <summary>
        /// How fast to act on this behaviour
        /// </summary>
        public float Magnitude
        {
            get { return _magnitude; }
            set { _magnitude = value; }
        }
        #endregion

        #region Construction
        /// <summary>
        /// Creates a new <see cref="Flee"></see> object
        /// </summary>
        public Flee(float magnitude, params Entity[] targets)
        {
            _active = true;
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
                // The owner can appear in its own target list; it is skipped so it does not flee
                // itself.
                if (owner.Equals(_targets[i]))
                {
                    continue;
                }
                // Offsets are summed without weighting, so a far target pulls as much as its
                // distance. For example, targets at (1,0,0) and (-3,0,0) seen from the origin sum
                // to (2,0,0), and the owner moves toward +x.
                target += position - _targets[i].Transform.Position;
            }
            // If the offsets cancel out, or only the owner is listed, the owner does not move.
            if (target != Vector3.Zero)
            {
                target.Normalize();
            }
            // The step is exactly Magnitude units per call after normalising, regardless of frame
            // time.
            owner.Transform.Position += target * _magnitude;
        }

        #endregion
    }
}
