using System.Linq;
using Microsoft.Xna.Framework;

namespace TalmeVo.Framework.AI
{
    /// <summary>
    /// Definition for a behaviour function to be used with
    /// entities
    /// </summary>
    /// <param name="gameTime">Values from current game time for framerate consistency</param>
    /// <param name="owner">Owner of behaviour</param>
    public delegate void BehaviourAction(GameTime gameTime, Entity owner);
    /// <summary>
    /// Behaviour structure for an entity to affect
    /// </summary>
    public struct Behaviour : IBehaviour
    {
        private bool _active;
        private BehaviourAction _action;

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
        #endregion

        #region Construction
        /// <summary>
        /// Creates a new instance of <see cref="Behaviour"></see> type
        /// </summary>
        /// <param name="action">Behaviour delegate</param>
        public Behaviour(BehaviourAction action)
        {
            _action = action;
            _active = true;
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
            // A null action, or a default-constructed Behaviour, throws when called. Active is not
            // checked here.
            _action(gameTime, owner);
        }
        #endregion
    }
    /// <summary>
    /// Behaviour interface
    /// </summary>
    public interface IBehaviour
    {
        /// <summary>
        /// Whether to use behaviour or not
        /// </summary>
        bool Active { get; set; }
        /// <summary>
        /// Performs the behaviour to the owner
        /// </summary>
        /// <param name="gameTime">Current game time values</param>
        /// <param name="owner">The owner of this behaviour</param>
        void Apply(GameTime gameTime, Entity owner);
    }
}
