/*
 * Moves the owner at constant speed along the forward vector built from its yaw and pitch. Roll is
 * left out, so banking does not bend the path. The step is applied per frame and not scaled by
 * elapsed time, so speed follows the frame rate.
 */
using Microsoft.Xna.Framework;
using TalmeVo.Framework;
using TalmeVo.Framework.AI;

namespace RAD_Infinitum.Behaviours
{
    /// <summary>
    /// MovementBehaviour class
    /// </summary>
    public class MovementBehaviour : IBehaviour
    {
        private bool _active;
        private float _magnitude;

        public bool Active
        {
            get { return _active; }
            set { _active = value; }
        }

        public float Magnitude
        {
            get { return _magnitude; }
            set { _magnitude = value; }
        }

        public MovementBehaviour(float magnitude)
        {
            _active = true;
            _magnitude = magnitude;
        }

        public void Apply(GameTime gameTime, Entity owner)
        {
            Vector3 rotation = owner.Transform.Rotation;
            Matrix matrix = Matrix.CreateFromYawPitchRoll(rotation.Y, rotation.X, 0f);
            owner.Transform.Position += matrix.Forward * _magnitude;
        }
    }
}
