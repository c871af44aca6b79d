using Microsoft.Xna.Framework;

namespace TalmeVo.Framework.AI
{
    /// <summary>
    /// Node for making a behavioural decision
    /// </summary>
    public class BehaviorNode : IDecisionTreeNode<Entity>
    {
        private IBehaviour[] _behaviours;

        /// <summary>
        /// Creates a new instance of a <see cref="BehaviorNode"></see> type
        /// </summary>
        /// <param name="behaviour">Behaviour to use (multiple ok)</param>
        public BehaviorNode(params IBehaviour[] behaviour)
        {
            // The array is kept by reference, not copied.
            _behaviours = behaviour;
        }

        #region Methods
        /// <summary>
        /// Cloned version is shallow
        /// </summary>
        public IDecisionTreeNode<Entity> Clone()
        {
            // Only the array is new. Behaviours are structs copied into it, but any reference
            // fields such as targets are still shared.
            IBehaviour[] behaviours = new IBehaviour[_behaviours.Length];
            for (int i = 0; i < behaviours.Length; i++)
            {
                behaviours[i] = _behaviours[i];
            }
            return new BehaviorNode(behaviours);
        }
        /// <summary>
        /// Performs all behaviours within the node
        /// </summary>
        /// <param name="gameTime">Current gametime</param>
        /// <param name="owner">Owner of behaviours</param>
        public void MakeDecision(GameTime gameTime, Entity owner)
        { 
            // Runs in array order and ignores each behaviour's Active flag, so later behaviours
            // see the positions set by earlier ones.
            for (int i = 0; i < _behaviours.Length; i++)
            {
                _behaviours[i].Apply(gameTime, owner);
            }
        }
        #endregion
    }
}
