/*
 * Turns left-thumbstick input into the owner's rotation. Up and down change pitch, reversed by the
 * player's invert-Y setting. Left and right turn yaw and bank roll together. Pitch is damped
 * toward level and clamped every frame, and roll springs back toward zero when no horizontal input
 * is held. Only rotation is written; position is changed by other behaviours.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using TalmeVo.Framework;
using TalmeVo.Framework.AI;
using TalmeVo.Framework.Input;

namespace RAD_Infinitum.Behaviours
{
    /// <summary>
    /// PlayerControlBehaviour class
    /// </summary>
    internal class PlayerControlBehaviour : IBehaviour
    {
        private bool _active;
        private PlayerIndex _controllingPlayer;

        public bool Active
        {
            get { return _active; }
            set { _active = value; }
        }

        public PlayerIndex ControllingPlayer
        {
            get { return _controllingPlayer; }
            set { _controllingPlayer = value; }
        }

        public PlayerControlBehaviour(PlayerIndex controllingPlayer)
        {
            _active = true;
            _controllingPlayer = controllingPlayer;
        }

        public void Apply(GameTime gameTime, Entity owner)
        {
            PlayerIndex playerIndex;
            // This is about 1.49 radians (about 85.5°), short of straight up or down, and it caps
            // both pitch and roll.
            float limit = MathHelper.PiOver2 * 0.95f;

            Vector3 rotation = owner.Transform.Rotation;
            bool invertY = GameSettings.GetInvertY(_controllingPlayer);
            // Because of else-if, only one vertical direction counts per frame, with down checked
            // first.
            if (InputManager.IsDown(Buttons.LeftThumbstickDown, _controllingPlayer, out playerIndex))
            {
                if (invertY)
                {
                    rotation.X += 0.02f;
                }
                else
                {
                    rotation.X -= 0.02f;
                }
            }
            else if (InputManager.IsDown(Buttons.LeftThumbstickUp, _controllingPlayer, out playerIndex))
            {
                if (invertY)
                {
                    rotation.X -= 0.02f;
                }
                else
                {
                    rotation.X += 0.02f;
                }
            }

            // Damping runs before the clamp on every frame. With no input, a pitch of 1.0 becomes
            // 0.99, then about 0.98, drifting back to level. While the stick is held, pitch would
            // settle where 0.02 a frame balances the 1% loss, near 1.98, which is above the limit,
            // so the clamp is reached.
            rotation.X *= 0.99f;
            if (rotation.X <= -limit)
            {
                rotation.X = -limit;
            }
            else if (rotation.X >= limit)
            {
                rotation.X = limit;
            }

            if (InputManager.IsDown(Buttons.LeftThumbstickLeft, ControllingPlayer, out playerIndex))
            {
                rotation.Y += 0.02f;
                // Roll moves 0.1 per frame, five times the yaw rate, so a full bank to the limit
                // takes about 15 frames.
                rotation.Z += 0.1f;

                if (rotation.Z > limit)
                {
                    rotation.Z = limit;
                }
            }
            else if (InputManager.IsDown(Buttons.LeftThumbstickRight, ControllingPlayer, out playerIndex))
            {
                rotation.Y -= 0.02f;
                rotation.Z -= 0.1f;

                if (rotation.Z < -limit)
                {
                    rotation.Z = -limit;
                }
            }
            else
            {
                // With no horizontal input, roll loses 5% per frame.
                rotation.Z *= 0.95f;
            }

            owner.Transform.Rotation = rotation;
        }
    }
}
