/*
 * Keeps an unfired missile docked to its carrier. While the missile is disabled, it is placed at a
 * fixed offset transformed by the owner's world matrix and given the owner's rotation. It is made
 * visible only when HUD.MissilesFired is zero. Once the missile is enabled, nothing here touches
 * it.
 */
using Microsoft.Xna.Framework;
using TalmeVo.Framework;
using TalmeVo.Framework.AI;

namespace RAD_Infinitum.Behaviours
{
    /// <summary>
    /// MissileReadyBehaviour
    /// </summary>
    public class MissileReadyBehaviour : IBehaviour
    {
        private bool _active;
        private Entity _missile;
        private Vector3 _offset;

        public bool Active
        {
            get { return _active; }
            set { _active = value; }
        }

        public MissileReadyBehaviour(Entity missile, Vector3 offset)
        {
            _active = true;
            _offset = offset;
            _missile = missile;
        }

        public void Apply(GameTime gameTime, Entity owner)
        {
            if (!_missile.Enabled)
            {
                if (HUD.MissilesFired == 0)
                {
                    _missile.Visible = true;
                }

                Matrix matrix = owner.Transform.GetMatrix();
                // The offset is in the owner's local space, so an offset of (0, -1, 0) stays under
                // the craft as it turns and pitches.
                _missile.Transform.Position = Vector3.Transform(_offset, matrix);
                _missile.Transform.Rotation = owner.Transform.Rotation;
            }
        }
    }
}
