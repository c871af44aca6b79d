/*
 * Adds up elapsed game seconds. Once the total passes the lifetime given to the constructor, it
 * disables and hides its owner and restarts the count from zero.
 */
using TalmeVo.Framework;
using TalmeVo.Framework.AI;
using Microsoft.Xna.Framework;

namespace RAD_Infinitum.Behaviours
{
    public struct ProjectileTimeout : IBehaviour
    {
        private bool _active;
        private float _elapsedTime;
        private float _lifeTime;

        public bool Active { get { return _active; } set { _active = value; } }

        public ProjectileTimeout(float lifeTime)
        {
            _active = true;
            _elapsedTime = 0.0f;
            _lifeTime = lifeTime;
        }

        public void Apply(GameTime gameTime, Entity owner)
        {
            _elapsedTime += (float)gameTime.ElapsedGameTime.TotalSeconds;

            // Example: with lifeTime 1.0 and frames of 0.4 s, the totals are 0.4, 0.8 and then
            // 1.2, so the owner is hidden on the third call.
            if (_elapsedTime > _lifeTime)
            {
                _elapsedTime = 0;
                owner.Enabled = false;
                owner.Visible = false;
            }
        }
    }
}
