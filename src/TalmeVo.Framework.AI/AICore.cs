using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Microsoft.Xna.Framework;
using TalmeVo.Framework.Interfaces;

namespace TalmeVo.Framework.AI
{
    /// <summary>
    /// Artifical intelligence behaviour management component
    /// </summary>
    public class AICore : EntityComponent, IUpdateableComponent
    {
        private Dictionary<string, IBehaviour> _behaviourList;
        private IDecisionTreeNode<Entity> _decisionTree;
        private bool _enabled;
        private int _updateOrder;

        #region Properties
        /// <summary>
        /// Decision tree behaviour
        /// </summary>
        public IDecisionTreeNode<Entity> DecisionTree
        {
            get { return _decisionTree; }
            set 
            {
                // The old value is captured before assignment so that PropertyChanged receives
                // both values.
                IDecisionTreeNode<Entity> old = _decisionTree;
                _decisionTree = value;
                PropertyChanged("DecisionTree", old, value);
            }
        }
        /// <summary>
        /// Whether behaviours for this AI should be updated
        /// </summary>
        public bool Enabled
        {
            get { return _enabled; }
            set 
            {
                bool old = _enabled;
                _enabled = value;
                PropertyChanged("Enabled", old, value); 
            }
        }
        /// <summary>
        /// Gets a behaviour if it exists by the key
        /// </summary>
        /// <param name="name">Name of behaviour to find</param>
        /// <returns></returns>
        public IBehaviour this[string name]
        {
            get
            {
                // A missing name returns null instead of throwing. The stored box is returned, so
                // setting Active on it turns the stored behaviour on or off.
                if (_behaviourList.ContainsKey(name))
                {
                    return _behaviourList[name];
                }
                else
                {
                    return null;
                }
            }
        }
        /// <summary>
        /// Global update order of behaviours
        /// </summary>
        public int UpdateOrder
        {
            get { return _updateOrder; }
            set 
            {
                int old = _updateOrder;
                _updateOrder = value;
                PropertyChanged("UpdateOrder", old, value); 
            }
        }
        #endregion

        #region Construction
        /// <summary>
        /// Creates a new instance of <see cref="AICore"></see> entity
        /// </summary>
        public AICore()
        {
            _behaviourList = new Dictionary<string, IBehaviour>();
            _decisionTree = null;
            _enabled = true;
            Name = "AICore";
            _updateOrder = 0;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Adds a new behaviour to the AI system
        /// </summary>
        /// <param name="name">Name of the behaviour</param>
        /// <param name="behaviour">The behaviour object</param>
        public void AddBehaviour(string name, IBehaviour behaviour)
        {
            // A duplicate name is ignored silently, so the first behaviour added under a name is
            // kept. A null name throws.
            if (!_behaviourList.ContainsKey(name))
            {
                _behaviourList.Add(name, behaviour);
            }
        }
        public override EntityComponent Clone()
        {
            AICore ai = new AICore();
            ai.Name = Name;
            ai.Transform = Transform.Clone();
            if (_behaviourList.Count > 0)
            {
                string[] keys = new string[_behaviourList.Count];
                // Keys and values are copied in the same dictionary order, so each index pairs the
                // right name with its behaviour.
                _behaviourList.Keys.CopyTo(keys, 0);
                IBehaviour[] values = new IBehaviour[_behaviourList.Count];
                _behaviourList.Values.CopyTo(values, 0);
                ai._behaviourList = new Dictionary<string, IBehaviour>();
                for (int i = 0; i < keys.Length; i++)
                {
                    // Each boxed struct behaviour is copied into a box of its own, so toggling
                    // one component's behaviour leaves the other's alone. Their entity references
                    // still point to the same targets.
                    ai._behaviourList.Add(keys[i], (IBehaviour)RuntimeHelpers.GetObjectValue(values[i]));
                }
            }
            if (_decisionTree != null)
            {
                // The tree is cloned so random choices and waypoint nodes are not shared between
                // the two components.
                ai._decisionTree = _decisionTree.Clone();
            }
            ai._enabled = _enabled;
            ai._updateOrder = _updateOrder;
            return ai;
        }
        public override void Dispose()
        {
        }
        public override void Initialise()
        {
        }
        /// <summary>
        /// Removes a behaviour from the AI system
        /// </summary>
        /// <param name="name">Name of the behaviour to remove</param>
        public void RemoveBehavior(string name)
        {
            if (_behaviourList.ContainsKey(name))
            {
                _behaviourList.Remove(name);
            }
        }
        /// <summary>
        /// Named behaviours run before the decision tree, so the tree's behaviours see positions
        /// already moved this frame.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            // Changing behaviours from inside Apply during this loop would invalidate the
            // enumerator and throw.
            foreach (IBehaviour behaviour in _behaviourList.Values)
            {
                if (behaviour.Active)
                {
                    behaviour.Apply(gameTime, Parent);
                }
            }
            if (_decisionTree != null)
            {
                _decisionTree.MakeDecision(gameTime, Parent);
            }
        }
        #endregion
    }
}
