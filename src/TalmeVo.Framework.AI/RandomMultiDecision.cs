/*
 * Picks one child node at random on each decision and hands it the game time and owner, so the
 * base MakeDecision runs exactly one branch per call. Clone copies the whole subtree below.
 */
using System;
using Microsoft.Xna.Framework;

namespace TalmeVo.Framework.AI
{
    /// <summary>
    /// Multiple decisions that will randomly pick a path
    /// </summary>
    /// <typeparam name="T">Type of using entity</typeparam>
    public class RandomMultiDecision<T> : MultiDecision<T>
    {
        private Random _random;

        public RandomMultiDecision(params IDecisionTreeNode<T>[] childNodes)
            : base(childNodes)
        {
            // Two instances seeded in the same tick pick the same branch sequence.
            _random = new Random(Environment.TickCount);
        }
        public override IDecisionTreeNode<T> Clone()
        {
            IDecisionTreeNode<T>[] children = new IDecisionTreeNode<T>[_childNodes.Length];
            for (int i = 0; i < children.Length; i++)
            {
                children[i] = _childNodes[i].Clone();
            }
            return new RandomMultiDecision<T>(children);
        }
        protected override IDecisionTreeNode<T> GetBranch(T owner)
        {
            // Next(3) yields 0, 1 or 2 with equal odds.
            int decision = _random.Next(_childNodes.Length);
            return _childNodes[decision];
        }
    }
}
