using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace TalmeVo.Framework.Input
{
    /// <summary>
    /// Class that contains information about a certain combination of buttons
    /// and keys.
    /// </summary>
    public struct InputOptions
    {
        #region Global variables
        /// <summary>
        /// Either list may be empty. A default-constructed struct leaves both null, and the foreach
        /// loops would then throw.
        /// </summary>
        private Buttons[] _buttonList;
        private Keys[] _keyList;
        #endregion

        #region Public methods
        /// <summary>
        /// Class that contains information about a certain combination of buttons
        /// and keys.
        /// </summary>
        /// <param name="buttons">The list of Buttons that need to be checked.</param>
        /// <param name="keys">The list of Keys that need to be checked.</param>
        public InputOptions(Buttons[] buttons, Keys[] keys)
        {
            // The arrays are copied so that changing the caller's array afterwards does not change
            // this combination; a null list becomes empty, which never matches.
            _buttonList = (buttons != null) ? (Buttons[])buttons.Clone() :
                new Buttons[0];
            _keyList = (keys != null) ? (Keys[])keys.Clone() : new Keys[0];
        }

        /// <summary>
        /// Checks if any of the options in this options object is currently down.
        /// </summary>
        /// <param name="controllingPlayer">The player to check, or null for any
        /// player at all.</param>
        /// <param name="playerIndex">The player who made it pass the check.</param>
        /// <returns>True when any of the keys/Buttons is Down, False otherwise.</returns>
        public bool IsDown(PlayerIndex? controllingPlayer,
            out PlayerIndex playerIndex)
        {
            // Buttons are checked before keys, so when both match, the reported player comes from
            // the first button that matched.
            foreach (Buttons button in _buttonList)
            {
                if (InputManager.IsDown(button, controllingPlayer,
                    out playerIndex))
                {
                    return true;
                }
            }

            foreach (Keys key in _keyList)
            {
                if (InputManager.IsDown(key, controllingPlayer,
                    out playerIndex))
                {
                    return true;
                }
            }

            // On a miss the out value must still be set; PlayerIndex.One is only a filler and
            // means nothing when the method returns false.
            playerIndex = PlayerIndex.One;
            return false;
        }

        /// <summary>
        /// Checks if any of the options in this options object was just being 
        /// pressed.
        /// </summary>
        /// <param name="controllingPlayer">The player to check, or null for any
        /// player at all.</param>
        /// <param name="playerIndex">The player who made it pass the check.</param>
        /// <returns>True when any of the keys/Buttons Pressed, False otherwise.</returns>
        public bool IsPressed(PlayerIndex? controllingPlayer,
            out PlayerIndex playerIndex)
        {
            foreach (Buttons button in _buttonList)
            {
                if (InputManager.IsPressed(button, controllingPlayer,
                    out playerIndex))
                {
                    return true;
                }
            }

            foreach (Keys key in _keyList)
            {
                if (InputManager.IsPressed(key, controllingPlayer,
                    out playerIndex))
                {
                    return true;
                }
            }

            // As in IsDown, One is only a filler for the out value when nothing was just pressed.
            playerIndex = PlayerIndex.One;
            return false;
        }

        /// <summary>
        /// Checks if any of the options in this options object was just released.
        /// </summary>
        /// <param name="controllingPlayer">The player to check, or null for any
        /// player at all.</param>
        /// <param name="playerIndex">The player who made it pass the check.</param>
        /// <returns>True when any of the keys/Buttons were just Released, False otherwise.</returns>
        public bool IsReleased(PlayerIndex? controllingPlayer,
            out PlayerIndex playerIndex)
        {
            foreach (Buttons button in _buttonList)
            {
                if (InputManager.IsReleased(button, controllingPlayer,
                    out playerIndex))
                {
                    return true;
                }
            }

            foreach (Keys key in _keyList)
            {
                if (InputManager.IsReleased(key, controllingPlayer,
                    out playerIndex))
                {
                    return true;
                }
            }

            // As in IsDown, One is only a filler for the out value when nothing was just released.
            playerIndex = PlayerIndex.One;
            return false;
        }

        /// <summary>
        /// Checks if any of the options in this options object is currently up.
        /// </summary>
        /// <param name="controllingPlayer">The player to check, or null for any
        /// player at all.</param>
        /// <param name="playerIndex">The player who made it pass the check.</param>
        /// <returns>True when any of the keys/Buttons is up, False otherwise.</returns>
        public bool IsUp(PlayerIndex? controllingPlayer,
            out PlayerIndex playerIndex)
        {
            // Any listed button or key being up is enough. With several entries this is true
            // unless every one of them is held.
            foreach (Buttons button in _buttonList)
            {
                if (InputManager.IsUp(button, controllingPlayer,
                    out playerIndex))
                {
                    return true;
                }
            }

            foreach (Keys key in _keyList)
            {
                if (InputManager.IsUp(key, controllingPlayer,
                    out playerIndex))
                {
                    return true;
                }
            }

            // As in IsDown, One is only a filler for the out value when nothing was up.
            playerIndex = PlayerIndex.One;
            return false;
        }
        #endregion
    }
}
