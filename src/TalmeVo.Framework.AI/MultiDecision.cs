using System;
using Microsoft.Xna.Framework;

namespace TalmeVo.Framework.AI
{
    /// <summary>
    /// Decisions with infinite number of paths
    /// </summary>
    /// <typeparam name="T">Type of using entity</typeparam>
    public abstract class MultiDecision<T> : IDecisionTreeNode<T>
    {
        /// <summary>
        /// Branches are shared with the caller's array, so later changes to that array change which
        /// paths this node can pick.
        /// </summary>
        protected IDecisionTreeNode<T>[] _childNodes;

        #region Construction
        /// <summary>
        /// Creates a new <see cref="MultiDecision{T}"></see> object
        /// </summary>
        /// <param name="childNodes">Possible paths to take</param>
        public MultiDecision(params IDecisionTreeNode<T>[] childNodes)
        {
            _childNodes = childNodes;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Make decisions
        /// </summary>
        /// <param name="gameTime">Current gametime</param>
        /// <param name="owner">The owner instance</param>
        public void MakeDecision(GameTime gameTime, T owner)
        {
            // The branch acts for the same owner and frame; whatever GetBranch returns must not be
            // null.
            GetBranch(owner).MakeDecision(gameTime, owner);
        }
        #endregion

        #region Abstracts
        /// <summary>
        /// Implementations return an independent tree for another owner; how deep the copy goes is
        /// up to each node type.
        /// </summary>
        public abstract IDecisionTreeNode<T> Clone();
        /// <summary>
        /// Gets the decision branch
        /// </summary>
        /// <param name="owner"></param>
        /// <returns></returns>
        protected abstract IDecisionTreeNode<T> GetBranch(T owner);
        #endregion
    }
}
