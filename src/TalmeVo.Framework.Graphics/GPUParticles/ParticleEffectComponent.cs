#region File Description
//-----------------------------------------------------------------------------
// ParticleEffectComponent.cs
//
// An entity component that hands its parent's position and velocity to a
// delegate each update, which emits particles or times events with them.
//-----------------------------------------------------------------------------
#endregion

#region Using Statements
using Microsoft.Xna.Framework;
using TalmeVo.Framework.Interfaces;
#endregion

namespace TalmeVo.Framework.Graphics.GPUParticles
{
    /// <summary>
    /// Called each update with the owner, the time the component has been enabled, and the
    /// owner's world position and velocity.
    /// </summary>
    public delegate void ParticleEffectHandler(Entity owner, float elapsed, Vector3 position, Vector3 velocity);

    /// <summary>
    /// An entity component that calls its delegate each update while enabled.
    /// </summary>
    public class ParticleEffectComponent : EntityComponent, IUpdateableComponent
    {
        #region Member Data
        private bool _enabled;
        private ParticleEffectHandler _handler;
        private bool _hasPosition;
        private Vector3 _lastPosition;
        private float _time;
        private int _updateOrder;
        #endregion

        #region Properties
        /// <summary>
        /// Returns or sets whether the delegate is called; turning it on starts the time again.
        /// </summary>
        public bool Enabled
        {
            get { return _enabled; }
            set
            {
                bool oldValue = _enabled;
                _enabled = value;
                if (value && !oldValue)
                {
                    _time = 0.0f;
                    _hasPosition = false;
                }
                PropertyChanged("Enabled", oldValue, value);
            }
        }

        public int UpdateOrder
        {
            get { return _updateOrder; }
            set
            {
                int oldValue = _updateOrder;
                _updateOrder = value;
                PropertyChanged("UpdateOrder", oldValue, value);
            }
        }
        #endregion

        #region Constructors
        public ParticleEffectComponent(ParticleEffectHandler handler)
        {
            _enabled = true;
            _handler = handler;
            Name = "ParticleEffectComponent";
        }
        #endregion

        #region Methods
        public override EntityComponent Clone()
        {
            ParticleEffectComponent copy = new ParticleEffectComponent(_handler);
            copy.Name = Name;
            copy.Transform = Transform.Clone();
            copy._enabled = _enabled;
            copy._updateOrder = _updateOrder;
            return copy;
        }

        public override void Dispose()
        {
        }

        public override void Initialise()
        {
        }

        public void Update(GameTime gameTime)
        {
            if (!_enabled || Parent == null)
                return;
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
            _time += elapsed;
            Vector3 position = Vector3.Transform(Transform.Position, Parent.Transform.GetMatrix());
            // The velocity comes from how far the parent moved since the last update.
            Vector3 velocity = Vector3.Zero;
            if (_hasPosition && elapsed > 0)
                velocity = (position - _lastPosition) / elapsed;
            _lastPosition = position;
            _hasPosition = true;
            _handler(Parent, _time, position, velocity);
        }
        #endregion
    }
}
