/*
 * Drives a two-phase flip that starts inactive until a caller sets Active. For the first π of
 * accumulated angle the owner is pitched, and for the next π it is rolled. After that the rotation
 * is rewritten with half a turn of yaw and zero roll, and the behaviour deactivates. Each frame
 * the owner also moves back a full step along its current heading and forward half a step along
 * the heading captured when the flip began, which gives the manoeuvre its curved path.
 */
using Microsoft.Xna.Framework;
using TalmeVo.Framework;
using TalmeVo.Framework.AI;

namespace RAD_Infinitum.Behaviours
{
    /// <summary>
    /// FlipBehaviour class
    /// </summary>
    public class FlipBehaviour : IBehaviour
    {
        private bool _active;
        private float _amount;
        private int _direction;
        private Vector3 _forward;
        private float _magnitude;

        public bool Active
        {
            get { return _active; }
            set { _active = value; }
        }

        public FlipBehaviour(int direction, float magnitude)
        {
            _active = false;
            _amount = 0f;
            _direction = direction;
            _forward = Vector3.Zero;
            _magnitude = magnitude;
        }

        public void Apply(GameTime gameTime, Entity owner)
        {
            // The angle rate is π per second, so each phase takes about one second whatever the
            // frame rate is, and the whole flip takes about two.
            float delta = (float)(MathHelper.Pi * gameTime.ElapsedGameTime.TotalSeconds);
            Vector3 rotation = owner.Transform.Rotation;

            // Vector3.Zero marks a flip that has not started, so the heading is captured only on
            // its first frame. The end of the flip resets the field to zero so that the next flip
            // captures a fresh heading.
            if (_forward == Vector3.Zero)
            {
                Matrix matrix = Matrix.CreateFromYawPitchRoll(rotation.Y, rotation.X, 0f);
                _forward = matrix.Forward;
            }

            _amount += delta;

            if (_direction < 0)
            {
                if (_amount <= MathHelper.Pi)
                {
                    rotation.X -= delta;
                }
                else if (_amount <= 2.0 * MathHelper.Pi)
                {
                    rotation.Z -= delta;
                }
                else
                {
                    // The first phase lowered pitch by about π, so this mirrors the starting
                    // pitch. For example, starting pitch 0.2 ends near -0.2 with yaw turned by π,
                    // and the overshoot of the last frame carries through.
                    rotation.X = -(rotation.X + MathHelper.Pi);
                    rotation.Y += MathHelper.Pi;
                    rotation.Z = 0.0f;

                    _amount = 0f;
                    _active = false;
                    _forward = Vector3.Zero;
                }
            }
            else
            {
                if (_amount <= MathHelper.Pi)
                {
                    rotation.X += delta;
                }
                else if (_amount <= 2.0 * MathHelper.Pi)
                {
                    rotation.Z += delta;
                }
                else
                {
                    // Same finish for the other direction: pitch rose by about π, so a starting
                    // pitch of 0.2 again ends near -0.2, but this time yaw turns back by π.
                    rotation.X = -(rotation.X - MathHelper.Pi);
                    rotation.Y -= MathHelper.Pi;
                    rotation.Z = 0.0f;

                    _amount = 0f;
                    _active = false;
                    _forward = Vector3.Zero;
                }
            }

            // Roll is left out of this matrix, so the backward step follows only yaw and pitch.
            Matrix m = Matrix.CreateFromYawPitchRoll(rotation.Y, rotation.X, 0f);
            owner.Transform.Position -= m.Forward * _magnitude;
            owner.Transform.Position += _forward * (_magnitude / 2.0f);
            owner.Transform.Rotation = rotation;
        }
    }
}
