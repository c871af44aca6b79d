using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace TalmeVo.Framework.Input
{
    /// <summary>
    /// Reads the direction a gamepad is held in, from its d-pad or its left stick, as the
    /// directional Buttons the input buffer records.
    /// </summary>
    public static class Direction
    {
        /// <summary>
        /// Gives the direction held on the pad as Buttons (DPadUp, DPadDown, DPadLeft,
        /// DPadRight, or two of them for a diagonal); none when the pad is neutral.
        /// </summary>
        /// <param name="state">The state of the gamepad to read.</param>
        /// <returns>The directional buttons held, or 0 when neutral.</returns>
        public static Buttons FromInput(GamePadState state)
        {
            Buttons direction = 0;

            // The d-pad and the stick's own direction buttons (past its dead zone) both count.
            if (state.IsButtonDown(Buttons.DPadUp) || state.IsButtonDown(Buttons.LeftThumbstickUp))
            {
                direction |= Buttons.DPadUp;
            }
            else if (state.IsButtonDown(Buttons.DPadDown) || state.IsButtonDown(Buttons.LeftThumbstickDown))
            {
                direction |= Buttons.DPadDown;
            }

            if (state.IsButtonDown(Buttons.DPadLeft) || state.IsButtonDown(Buttons.LeftThumbstickLeft))
            {
                direction |= Buttons.DPadLeft;
            }
            else if (state.IsButtonDown(Buttons.DPadRight) || state.IsButtonDown(Buttons.LeftThumbstickRight))
            {
                direction |= Buttons.DPadRight;
            }

            return direction;
        }
    }
}
