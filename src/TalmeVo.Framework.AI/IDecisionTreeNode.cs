using System;
using Microsoft.Xna.Framework;

namespace TalmeVo.Framework.AI
{
    /// <summary>
    /// A tree node for an entity to act upon
    /// </summary>
    /// <typeparam name="T">Type of using entity</typeparam>
    public interface IDecisionTreeNode<T>
    {
        #region Methods
        /// <summary>
        /// Returns an independent tree so that one template can be given to many owners.
        /// </summary>
        IDecisionTreeNode<T> Clone();
        /// <summary>
        /// Runs once per update for the given owner.
        /// </summary>
        void MakeDecision(GameTime gameTime, T owner);

        #endregion
    }
}
