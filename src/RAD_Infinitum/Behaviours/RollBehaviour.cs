/*
 * Performs a barrel roll that starts inactive until a caller sets Active. Roll turns at 2π per
 * second, so a full turn takes about one second, while the owner slides sideways a fixed step per
 * frame. A direction below zero rolls positive and slides left; any other value rolls negative and
 * slides right. When the accumulated angle reaches 2π, the full turn is taken back out of roll,
 * the counter resets and the behaviour deactivates.
 */
using Microsoft.Xna.Framework;
using TalmeVo.Framework;
using TalmeVo.Framework.AI;

namespace RAD_Infinitum.Behaviours
{
    /// <summary>
    /// RollBehaviour class
    /// </summary>
    public class RollBehaviour : IBehaviour
    {
        private bool _active;
        private float _amount;
        private int _direction;
        private float _magnitude;

        public bool Active
        {
            get { return _active; }
            set { _active = value; }
        }

        public RollBehaviour(int direction, float magnitude)
        {
            _active = false;
            _amount = 0f;
            _direction = direction;
            _magnitude = magnitude;
        }

        public void Apply(GameTime gameTime, Entity owner)
        {
            float delta = (float)(2.0 * MathHelper.Pi * gameTime.ElapsedGameTime.TotalSeconds);
            Vector3 rotation = owner.Transform.Rotation;
            _amount += delta;

            if (_direction < 0)
            {
                rotation.Z += delta;

                if (_amount >= 2.0 * MathHelper.Pi)
                {
                    // This removes the whole turn that was added, so roll ends near its start. For
                    // example, 0.3 rises past 0.3 + 2π and returns to 0.3 plus the last frame's
                    // overshoot.
                    rotation.Z -= 2.0f * MathHelper.Pi;
                    _amount = 0f;
                    _active = false;
                }

                // Roll is left out, so the sideways direction stays level with the craft's
                // heading.
                Matrix matrix = Matrix.CreateFromYawPitchRoll(rotation.Y, rotation.X, 0f);
                owner.Transform.Position += matrix.Left * _magnitude;
            }
            else
            {
                rotation.Z -= delta;

                if (_amount >= 2.0 * MathHelper.Pi)
                {
                    // Mirror of the other direction: the full turn that was subtracted is added
                    // back.
                    rotation.Z += 2.0f * MathHelper.Pi;
                    _amount = 0f;
                    _active = false;
                }

                Matrix matrix = Matrix.CreateFromYawPitchRoll(rotation.Y, rotation.X, 0f);
                owner.Transform.Position += matrix.Right * _magnitude;
            }

            owner.Transform.Rotation = rotation;
        }
    }
}
