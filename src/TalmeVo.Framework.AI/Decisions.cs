using System;
using System.Linq;
using Microsoft.Xna.Framework;

namespace TalmeVo.Framework.AI
{
    /// <summary>
    /// A decision for an entity to base their actions on
    /// </summary>
    /// <typeparam name="T">Type of using entity</typeparam>
    public abstract class Decision<T> : IDecisionTreeNode<T>
    {
        protected IDecisionTreeNode<T> _trueNode;
        protected IDecisionTreeNode<T> _falseNode;
        #region Construction
        /// <summary>
        /// Creates a new <see cref="Decision"></see> object
        /// </summary>
        /// <param name="trueNode">Type of this</param>
        /// <param name="falseNode">Type of this</param>
        public Decision(IDecisionTreeNode<T> trueNode, IDecisionTreeNode<T> falseNode)
        {
            // Either branch may be null only if GetBranch never returns it; otherwise MakeDecision
            // throws.
            _falseNode = falseNode;
            _trueNode = trueNode;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Makes a decision on future routes
        /// </summary>
        /// <param name="gameTime">Values from current gametime for framerate consistency</param>
        /// <param name="owner">The owner of this decision</param>
        public void MakeDecision(GameTime gameTime, T owner)
        {
            // The branch is chosen again on every call, so an owner can switch branches from one
            // frame to the next.
            GetBranch(owner).MakeDecision(gameTime, owner);
        }
        #endregion

        #region Abstracts
        public abstract IDecisionTreeNode<T> Clone();
        /// <summary>
        /// Gets the decision branch
        /// </summary>
        /// <param name="owner"></param>
        /// <returns></returns>
        protected abstract IDecisionTreeNode<T> GetBranch(T owner);
        #endregion
    }
    /// <summary>
    /// A randomised decision maker
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class RandomDecision<T> : Decision<T>
    {
        private Random _random;

        #region Construction
        public RandomDecision(IDecisionTreeNode<T> trueNode, IDecisionTreeNode<T> falseNode)
            : base(trueNode, falseNode)
        {
            // Seeded from the tick count, so instances created within the same tick make the same
            // sequence of choices.
            _random = new Random(Environment.TickCount);
        }
        #endregion

        #region Methods
        protected override IDecisionTreeNode<T> GetBranch(T owner)
        {
            // Next(2) returns 0 or 1, so each branch has a 50% chance.
            bool decision = (_random.Next(2) == 0);
            if (decision)
            {
                return _trueNode;
            }
            else
            {
                return _falseNode;
            }
        }
        public override IDecisionTreeNode<T> Clone()
        {
            // Both branches are cloned, so a null branch throws here.
            return new RandomDecision<T>(_trueNode.Clone(), _falseNode.Clone());
        }
        #endregion
    }
}
