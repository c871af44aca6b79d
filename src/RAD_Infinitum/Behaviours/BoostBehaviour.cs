/*
 * Pushes the owner along its current forward vector by a fixed step each update for a limited burn
 * time, and levels out its roll while doing so. When the time is used up, it resets its timer and
 * switches itself off so that a caller can hand control back to another behaviour.
 */
using Microsoft.Xna.Framework;
using TalmeVo.Framework;
using TalmeVo.Framework.AI;

namespace RAD_Infinitum.Behaviours
{
    /// <summary>
    /// BoostBehaviour class
    /// </summary>
    public class BoostBehaviour : IBehaviour
    {
        private bool _active;
        private float _elapsedTime;
        private float _magnitude;
        private float _time;

        public bool Active
        {
            get { return _active; }
            set { _active = value; }
        }

        public BoostBehaviour(float burnTime, float magnitude)
        {
            _active = true;
            _elapsedTime = 0.0f;
            _magnitude = magnitude;
            _time = burnTime;
        }

        public void Apply(GameTime gameTime, Entity owner)
        {
            _elapsedTime += (float)gameTime.ElapsedGameTime.TotalSeconds;

            // With burnTime 1.0 at 60 fps the owner gets about 60 pushes. The frame whose total
            // reaches the burn time applies no push and only deactivates.
            if (_elapsedTime < _time)
            {
                Vector3 rotation = owner.Transform.Rotation;
                // Roll loses 5% per frame, so the craft levels out during the boost.
                rotation.Z *= 0.95f;
                owner.Transform.Rotation = rotation;

                Matrix matrix = owner.Transform.GetMatrix();
                Vector3 forward = matrix.Forward;
                owner.Transform.Position += forward * _magnitude;
            }
            else
            {
                _elapsedTime = 0.0f;
                Active = false;
            }
        }
    }
}
