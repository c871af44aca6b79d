using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace TalmeVo.Framework.Input
{
    /// <summary>
    /// Singleton class that manages the input of all the controllers and provides
    /// methods to check if certain keys are pressed, and for how long.
    /// </summary>
    public sealed class InputManager : GameComponent
    {
        private const int _maximumInputs = 4;
        private const int _bufferLength = 16;

        private static readonly Buttons[] _buttonsOptions = new Buttons[] {
            Buttons.A, Buttons.B,
            Buttons.Back,
            Buttons.BigButton,
            Buttons.LeftShoulder, Buttons.LeftStick, Buttons.LeftTrigger,
            Buttons.RightShoulder, Buttons.RightStick, Buttons.RightTrigger,
            Buttons.Start,
            Buttons.X, Buttons.Y};

        private static InputManager _instance = null;

        private Dictionary<int, List<Buttons>> _buttonBuffers;
        private GamePadState[] _currentGamePadState;
        private KeyboardState[] _currentChatPadStates;
        private bool[] _gamePadWasConnected;
        private TimeSpan _lastInputTime;
        private GamePadState[] _previousGamePadState;
        private KeyboardState[] _previousChatPadStates;

        private readonly TimeSpan _bufferTimeOut = TimeSpan.FromMilliseconds(500);
        private readonly TimeSpan _mergeInputTime = TimeSpan.FromMilliseconds(100);

        private InputManager(Game game)
            : base(game)
        {
            _currentGamePadState = new GamePadState[_maximumInputs];
            _currentChatPadStates = new KeyboardState[_maximumInputs];
            _gamePadWasConnected = new bool[_maximumInputs];
            _previousChatPadStates = new KeyboardState[_maximumInputs];
            _previousGamePadState = new GamePadState[_maximumInputs];

            // UpdateOrder 0 is meant to run this component before others with a higher order, so
            // their Update sees this frame's input.
            this.Enabled = true;
            this.UpdateOrder = 0;

            _buttonBuffers = new Dictionary<int, List<Buttons>>();
            for (int i = 0; i < _maximumInputs; ++i)
            {
                _buttonBuffers.Add(i, new List<Buttons>(_bufferLength));
            }

            _lastInputTime = new TimeSpan();
        }

        /// <summary>
        /// Updates all the Input Devices. This is overridden from it's base class.
        /// </summary>
        /// <param name="gameTime">GameTime object provided by XNA.</param>
        public override void Update(GameTime gameTime)
        {
            TimeSpan totalGameTime = gameTime.TotalGameTime;
            // _lastInputTime changes only when a new buffer entry is added, so this gap measures
            // time since the last new entry, shared by all players.
            TimeSpan inputDifference = totalGameTime - _lastInputTime;

            // The buffers are cleared only when no new entry was added for more than 500 ms, which
            // drops a half-finished combo. The 500 ms is counted from the last new entry, not from
            // a merge.
            if (inputDifference > _bufferTimeOut)
            {
                for (int i = 0; i < _maximumInputs; ++i)
                {
                    _buttonBuffers[i].Clear();
                }
            }

            for (int i = 0; i < _maximumInputs; ++i)
            {
                // The current state moves to previous before it is read again; edge checks such as
                // IsPressed compare these two frames, so swapping the order would make every press
                // invisible.
                _previousChatPadStates[i] = _currentChatPadStates[i];
                _previousGamePadState[i] = _currentGamePadState[i];
                // Keyboard state is kept per player, so key checks take a PlayerIndex just as
                // gamepad checks do.
                _currentChatPadStates[i] = Keyboard.GetState((PlayerIndex)i);
                _currentGamePadState[i] = GamePad.GetState((PlayerIndex)i);

                // This flag is only ever set and never cleared, so a pad that is unplugged still
                // counts as connected.
                if (_currentGamePadState[i].IsConnected)
                {
                    _gamePadWasConnected[i] = true;
                }

                // Each buffer is created in the constructor and never set to null, so this check
                // always passes.
                if (_buttonBuffers[i] != null)
                {
                    Buttons currentButtons = 0;

                    List<Buttons> buffer = _buttonBuffers[i];

                    foreach (Buttons button in _buttonsOptions)
                    {
                        // This runs after the states for player i are updated, so it sees this
                        // frame's edges. Presses of several buttons in one frame are OR-ed into
                        // one entry.
                        if (IsPressed(button, (PlayerIndex)i))
                        {
                            currentButtons |= button;
                        }
                    }

                    // A press within 100 ms of the last new entry is OR-ed into that entry, so
                    // near-simultaneous presses count as one chord. Example: A at 0 ms and B at 60
                    // ms give one entry, A|B.
                    bool mergeInput = buffer.Count > 0 &&
                        inputDifference < _mergeInputTime;

                    // The direction is added only when it differs from the previous frame, so a
                    // held direction is buffered once.
                    Buttons dpadButtons = Direction.FromInput(
                        _currentGamePadState[i]);
                    Buttons previousDpadButtons = Direction.FromInput(
                        _previousGamePadState[i]);

                    if (previousDpadButtons != dpadButtons)
                    {
                        currentButtons |= dpadButtons;
                        // A change of direction always starts a new entry and is never merged into
                        // a chord.
                        mergeInput = false;
                    }

                    if (currentButtons != 0)
                    {
                        if (mergeInput)
                        {
                            buffer[buffer.Count - 1] |= currentButtons;
                        }
                        else
                        {
                            // The buffer is made with a fixed capacity, so a full buffer drops
                            // its oldest entry and never grows.
                            if (buffer.Count == buffer.Capacity &&
                                buffer.Count != 0)
                            {
                                buffer.RemoveAt(0);
                            }
                            buffer.Add(currentButtons);
                            // Only a new entry resets the clock. A merge does not, so a chord
                            // cannot stretch the merge window.
                            _lastInputTime = totalGameTime;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A once-initialise method for this input manager singleton class. This
        /// method is not part of the "regular" game publics.
        /// </summary>
        /// <param name="game">The Microsoft.Xna.Framework.Game object that provides
        /// the game loop.</param>
        public static void Initialise(Game game)
        {
            // Calling this again is ignored, so the first Game passed in keeps the single
            // instance.
            if (_instance != null)
            {
                return;
            }

            _instance = new InputManager(game);
            game.Components.Add(_instance);
        }

        #region Input Checkers
        /// <summary>
        /// Checks a key to see whether it is being held down.
        /// </summary>
        /// <param name="key">The key to check.</param>
        /// <returns>True when the key is held down, false otherwise.</returns>
        public static bool IsDown(Keys key)
        {
            PlayerIndex playerIndex;
            return IsDown(key, null, out playerIndex);
        }

        /// <summary>
        /// Checks a button to see whether it is being held down.
        /// </summary>
        /// <param name="button">The button to check.</param>
        /// <returns>True when the button is held down, false otherwise.</returns>
        public static bool IsDown(Buttons button)
        {
            PlayerIndex playerIndex;
            return IsDown(button, null, out playerIndex);
        }

        /// <summary>
        /// Checks a key to see whether it is being held up.
        /// </summary>
        /// <param name="key">The key to check.</param>
        /// <returns>True when the key is held up, false otherwise.</returns>
        public static bool IsUp(Keys key)
        {
            PlayerIndex playerIndex;
            return IsUp(key, null, out playerIndex);
        }

        /// <summary>
        /// Checks a button to see whether it is being held up.
        /// </summary>
        /// <param name="button">The button to check.</param>
        /// <returns>True when the button is held up, false otherwise.</returns>
        public static bool IsUp(Buttons button)
        {
            PlayerIndex playerIndex;
            return IsUp(button, null, out playerIndex);
        }

        /// <summary>
        /// Checks whether a key was just pressed.
        /// </summary>
        /// <param name="key">The key to check.</param>
        /// <returns>True when the key was just pressed, false otherwise.</returns>
        public static bool IsPressed(Keys key)
        {
            PlayerIndex playerIndex;
            return IsPressed(key, null, out playerIndex);
        }

        /// <summary>
        /// Checks whether a button was just pressed.
        /// </summary>
        /// <param name="button">The button to check.</param>
        /// <returns>True when the button was just pressed, false otherwise.</returns>
        public static bool IsPressed(Buttons button)
        {
            PlayerIndex playerIndex;
            return IsPressed(button, null, out playerIndex);
        }

        /// <summary>
        /// Checks whether a key was just released.
        /// </summary>
        /// <param name="key">The key to check.</param>
        /// <returns>True when the key was just released, false otherwise.</returns>
        public static bool IsReleased(Keys key)
        {
            PlayerIndex playerIndex;
            return IsReleased(key, null, out playerIndex);
        }

        /// <summary>
        /// Checks whether a button was just released.
        /// </summary>
        /// <param name="button">The button to check.</param>
        /// <returns>True when the button was just released, false otherwise.</returns>
        public static bool IsReleased(Buttons button)
        {
            PlayerIndex playerIndex;
            return IsReleased(button, null, out playerIndex);
        }

        /// <summary>
        /// Checks a key to see whether it is being held down.
        /// </summary>
        /// <param name="key">The key to check.</param>
        /// <param name="player">The player to check, when null all players are
        /// checked</param>
        /// <returns>True when the key is held down, false otherwise.</returns>
        public static bool IsDown(Keys key, PlayerIndex? player)
        {
            PlayerIndex playerIndex;
            return IsDown(key, player, out playerIndex);
        }

        /// <summary>
        /// Checks a button to see whether it is being held down.
        /// </summary>
        /// <param name="button">The button to check.</param>
        /// <param name="player">The player to check, when null all players are
        /// checked</param>
        /// <returns>True when the button is held down, false otherwise.</returns>
        public static bool IsDown(Buttons button, PlayerIndex? player)
        {
            PlayerIndex playerIndex;
            return IsDown(button, player, out playerIndex);
        }

        /// <summary>
        /// Checks a key to see whether it is being held up.
        /// </summary>
        /// <param name="key">The key to check.</param>
        /// <param name="player">The player to check, when null all players are
        /// checked</param>
        /// <returns>True when the key is held up, false otherwise.</returns>
        public static bool IsUp(Keys key, PlayerIndex? player)
        {
            PlayerIndex playerIndex;
            return IsUp(key, player, out playerIndex);
        }

        /// <summary>
        /// Checks a button to see whether it is being held up.
        /// </summary>
        /// <param name="button">The button to check.</param>
        /// <param name="player">The player to check, when null all players are
        /// checked</param>
        /// <returns>True when the button is held up, false otherwise.</returns>
        public static bool IsUp(Buttons button, PlayerIndex? player)
        {
            PlayerIndex playerIndex;
            return IsUp(button, player, out playerIndex);
        }

        /// <summary>
        /// Checks whether a key was just pressed.
        /// </summary>
        /// <param name="key">The key to check.</param>
        /// <param name="player">The player to check, when null all players are
        /// checked</param>
        /// <returns>True when the key was just pressed, false otherwise.</returns>
        public static bool IsPressed(Keys key, PlayerIndex? player)
        {
            PlayerIndex playerIndex;
            return IsPressed(key, player, out playerIndex);
        }

        /// <summary>
        /// Checks whether a button was just pressed.
        /// </summary>
        /// <param name="button">The button to check.</param>
        /// <param name="player">The player to check, when null all players are
        /// checked</param>
        /// <returns>True when the button was just pressed, false otherwise.</returns>
        public static bool IsPressed(Buttons button, PlayerIndex? player)
        {
            PlayerIndex playerIndex;
            return IsPressed(button, player, out playerIndex);
        }

        /// <summary>
        /// Checks whether a key was just released.
        /// </summary>
        /// <param name="key">The key to check.</param>
        /// <param name="player">The player to check, when null all players are
        /// checked</param>
        /// <returns>True when the key was just released, false otherwise.</returns>
        public static bool IsReleased(Keys key, PlayerIndex? player)
        {
            PlayerIndex playerIndex;
            return IsReleased(key, player, out playerIndex);
        }

        /// <summary>
        /// Checks whether a button was just released.
        /// </summary>
        /// <param name="button">The button to check.</param>
        /// <param name="player">The player to check, when null all players are
        /// checked</param>
        /// <returns>True when the button was just released, false otherwise.</returns>
        public static bool IsReleased(Buttons button, PlayerIndex? player)
        {
            PlayerIndex playerIndex;
            return IsReleased(button, player, out playerIndex);
        }

        /// <summary>
        /// Checks a key to see whether it is being held down.
        /// </summary>
        /// <param name="key">The key to check.</param>
        /// <param name="playerIndex">out: The player who triggered it.</param>
        /// <returns>True when the key is held down, false otherwise.</returns>
        public static bool IsDown(Keys key, out PlayerIndex playerIndex)
        {
            return IsDown(key, null, out playerIndex);
        }

        /// <summary>
        /// Checks a button to see whether it is being held down.
        /// </summary>
        /// <param name="button">The button to check.</param>
        /// <param name="playerIndex">out: The player who triggered it.</param>
        /// <returns>True when the button is held down, false otherwise.</returns>
        public static bool IsDown(Buttons button, out PlayerIndex playerIndex)
        {
            return IsDown(button, null, out playerIndex);
        }

        /// <summary>
        /// Checks a key to see whether it is being held up.
        /// </summary>
        /// <param name="key">The key to check.</param>
        /// <param name="playerIndex">out: The player who triggered it.</param>
        /// <returns>True when the key is held up, false otherwise.</returns>
        public static bool IsUp(Keys key, out PlayerIndex playerIndex)
        {
            return IsUp(key, null, out playerIndex);
        }

        /// <summary>
        /// Checks a button to see whether it is being held up.
        /// </summary>
        /// <param name="button">The button to check.</param>
        /// <param name="playerIndex">out: The player who triggered it.</param>
        /// <returns>True when the button is held up, false otherwise.</returns>
        public static bool IsUp(Buttons button, out PlayerIndex playerIndex)
        {
            return IsUp(button, null, out playerIndex);
        }

        /// <summary>
        /// Checks whether a key was just pressed.
        /// </summary>
        /// <param name="key">The key to check.</param>
        /// <param name="playerIndex">out: The player who triggered it.</param>
        /// <returns>True when the key was just pressed, false otherwise.</returns>
        public static bool IsPressed(Keys key, out PlayerIndex playerIndex)
        {
            return IsPressed(key, null, out playerIndex);
        }

        /// <summary>
        /// Checks whether a button was just pressed.
        /// </summary>
        /// <param name="button">The button to check.</param>
        /// <param name="playerIndex">out: The player who triggered it.</param>
        /// <returns>True when the button was just pressed, false otherwise.</returns>
        public static bool IsPressed(Buttons button, out PlayerIndex playerIndex)
        {
            return IsPressed(button, null, out playerIndex);
        }

        /// <summary>
        /// Checks whether a key was just released.
        /// </summary>
        /// <param name="key">The key to check.</param>
        /// <param name="playerIndex">out: The player who triggered it.</param>
        /// <returns>True when the key was just released, false otherwise.</returns>
        public static bool IsReleased(Keys key, out PlayerIndex playerIndex)
        {
            return IsReleased(key, null, out playerIndex);
        }

        /// <summary>
        /// Checks whether a button was just released.
        /// </summary>
        /// <param name="button">The button to check.</param>
        /// <param name="playerIndex">out: The player who triggered it.</param>
        /// <returns>True when the button was just released, false otherwise.</returns>
        public static bool IsReleased(Buttons button, out PlayerIndex playerIndex)
        {
            return IsReleased(button, null, out playerIndex);
        }

        /// <summary>
        /// Checks a key to see whether it is being held down.
        /// </summary>
        /// <param name="key">The key to check.</param>
        /// <param name="player">The player to check, when null all players are
        /// checked</param>
        /// <param name="playerIndex">out: The player who triggered it.</param>
        /// <returns>True when the key is held down, false otherwise.</returns>
        public static bool IsDown(Keys key, PlayerIndex? player,
            out PlayerIndex playerIndex)
        {
            // With a player given, only that slot is checked; the cast index must be in 0..3 or
            // the array access throws. Without Initialise every check returns false.
            if (player != null)
            {
                playerIndex = player.Value;
                int index = (int)playerIndex;

                if (_instance == null)
                {
                    return false;
                }

                return _instance._currentChatPadStates[index].IsKeyDown(key);
            }

            // With no player, slots One to Four are tried in order, and the out value is the first
            // that matches. If none match it is left as Four.
            return IsDown(key, PlayerIndex.One, out playerIndex) ||
                   IsDown(key, PlayerIndex.Two, out playerIndex) ||
                   IsDown(key, PlayerIndex.Three, out playerIndex) ||
                   IsDown(key, PlayerIndex.Four, out playerIndex);
        }

        /// <summary>
        /// Checks a button to see whether it is being held down.
        /// </summary>
        /// <param name="button">The button to check.</param>
        /// <param name="player">The player to check, when null all players are
        /// checked</param>
        /// <param name="playerIndex">out: The player who triggered it.</param>
        /// <returns>True when the button is held down, false otherwise.</returns>
        public static bool IsDown(Buttons button, PlayerIndex? player,
            out PlayerIndex playerIndex)
        {
            if (player != null)
            {
                playerIndex = player.Value;
                int index = (int)playerIndex;

                if (_instance == null)
                {
                    return false;
                }

                return _instance._currentGamePadState[index].IsButtonDown(button);
            }

            // As with keys: the first matching player wins; if none match the out value is Four.
            return IsDown(button, PlayerIndex.One, out playerIndex) ||
                   IsDown(button, PlayerIndex.Two, out playerIndex) ||
                   IsDown(button, PlayerIndex.Three, out playerIndex) ||
                   IsDown(button, PlayerIndex.Four, out playerIndex);
        }

        /// <summary>
        /// Checks a key to see whether it is being held up.
        /// </summary>
        /// <param name="key">The key to check.</param>
        /// <param name="player">The player to check, when null all players are
        /// checked</param>
        /// <param name="playerIndex">out: The player who triggered it.</param>
        /// <returns>True when the key is held up, false otherwise.</returns>
        public static bool IsUp(Keys key, PlayerIndex? player,
            out PlayerIndex playerIndex)
        {
            if (player != null)
            {
                playerIndex = player.Value;
                int index = (int)playerIndex;

                if (_instance == null)
                {
                    return false;
                }

                return _instance._currentChatPadStates[index].IsKeyUp(key);
            }

            // With no player given, this is true if any of the four players is up, even when
            // others hold the key.
            return IsUp(key, PlayerIndex.One, out playerIndex) ||
                   IsUp(key, PlayerIndex.Two, out playerIndex) ||
                   IsUp(key, PlayerIndex.Three, out playerIndex) ||
                   IsUp(key, PlayerIndex.Four, out playerIndex);
        }

        /// <summary>
        /// Checks a button to see whether it is being held up.
        /// </summary>
        /// <param name="button">The button to check.</param>
        /// <param name="player">The player to check, when null all players are
        /// checked</param>
        /// <param name="playerIndex">out: The player who triggered it.</param>
        /// <returns>True when the button is held up, false otherwise.</returns>
        public static bool IsUp(Buttons button, PlayerIndex? player,
            out PlayerIndex playerIndex)
        {
            if (player != null)
            {
                playerIndex = player.Value;
                int index = (int)playerIndex;

                if (_instance == null)
                {
                    return false;
                }

                return _instance._currentGamePadState[index].IsButtonUp(button);
            }

            return IsUp(button, PlayerIndex.One, out playerIndex) ||
                   IsUp(button, PlayerIndex.Two, out playerIndex) ||
                   IsUp(button, PlayerIndex.Three, out playerIndex) ||
                   IsUp(button, PlayerIndex.Four, out playerIndex);
        }

        /// <summary>
        /// Checks whether a key was just pressed.
        /// </summary>
        /// <param name="key">The key to check.</param>
        /// <param name="player">The player to check, when null all players are
        /// checked</param>
        /// <param name="playerIndex">out: The player who triggered it.</param>
        /// <returns>True when the key was just pressed, false otherwise.</returns>
        public static bool IsPressed(Keys key, PlayerIndex? player,
            out PlayerIndex playerIndex)
        {
            if (player != null)
            {
                playerIndex = player.Value;
                int index = (int)playerIndex;

                if (_instance == null)
                {
                    return false;
                }

                // Pressed means down this frame and up the last, so it is true for a single Update
                // only.
                return _instance._currentChatPadStates[index].IsKeyDown(key) &&
                    _instance._previousChatPadStates[index].IsKeyUp(key);
            }

            return IsPressed(key, PlayerIndex.One, out playerIndex) ||
                   IsPressed(key, PlayerIndex.Two, out playerIndex) ||
                   IsPressed(key, PlayerIndex.Three, out playerIndex) ||
                   IsPressed(key, PlayerIndex.Four, out playerIndex);
        }

        /// <summary>
        /// Checks whether a button was just pressed.
        /// </summary>
        /// <param name="button">The button to check.</param>
        /// <param name="player">The player to check, when null all players are
        /// checked</param>
        /// <param name="playerIndex">out: The player who triggered it.</param>
        /// <returns>True when the button was just pressed, false otherwise.</returns>
        public static bool IsPressed(Buttons button, PlayerIndex? player,
            out PlayerIndex playerIndex)
        {
            if (player != null)
            {
                playerIndex = player.Value;
                int index = (int)playerIndex;

                if (_instance == null)
                {
                    return false;
                }

                return _instance._currentGamePadState[index].IsButtonDown(button) &&
                    _instance._previousGamePadState[index].IsButtonUp(button);
            }

            return IsPressed(button, PlayerIndex.One, out playerIndex) ||
                   IsPressed(button, PlayerIndex.Two, out playerIndex) ||
                   IsPressed(button, PlayerIndex.Three, out playerIndex) ||
                   IsPressed(button, PlayerIndex.Four, out playerIndex);
        }

        /// <summary>
        /// Checks whether a key was just released.
        /// </summary>
        /// <param name="key">The key to check.</param>
        /// <param name="player">The player to check, when null all players are
        /// checked</param>
        /// <param name="playerIndex">out: The player who triggered it.</param>
        /// <returns>True when the key was just released, false otherwise.</returns>
        public static bool IsReleased(Keys key, PlayerIndex? player,
            out PlayerIndex playerIndex)
        {
            if (player != null)
            {
                playerIndex = player.Value;
                int index = (int)playerIndex;

                if (_instance == null)
                {
                    return false;
                }

                // Released is the reverse edge: down last frame and up now.
                return _instance._previousChatPadStates[index].IsKeyDown(key) &&
                    _instance._currentChatPadStates[index].IsKeyUp(key);
            }

            return IsReleased(key, PlayerIndex.One, out playerIndex) ||
                   IsReleased(key, PlayerIndex.Two, out playerIndex) ||
                   IsReleased(key, PlayerIndex.Three, out playerIndex) ||
                   IsReleased(key, PlayerIndex.Four, out playerIndex);
        }

        /// <summary>
        /// Checks whether a button was just released.
        /// </summary>
        /// <param name="button">The button to check.</param>
        /// <param name="player">The player to check, when null all players are
        /// checked</param>
        /// <param name="playerIndex">out: The player who triggered it.</param>
        /// <returns>True when the button was just released, false otherwise.</returns>
        public static bool IsReleased(Buttons button, PlayerIndex? player,
            out PlayerIndex playerIndex)
        {
            if (player != null)
            {
                playerIndex = player.Value;
                int index = (int)playerIndex;

                if (_instance == null)
                {
                    return false;
                }

                return _instance._previousGamePadState[index].IsButtonDown(button) &&
                    _instance._currentGamePadState[index].IsButtonUp(button);
            }

            return IsReleased(button, PlayerIndex.One, out playerIndex) ||
                   IsReleased(button, PlayerIndex.Two, out playerIndex) ||
                   IsReleased(button, PlayerIndex.Three, out playerIndex) ||
                   IsReleased(button, PlayerIndex.Four, out playerIndex);
        }
        #endregion

        #region Triggers
        /// <summary>
        /// Method to get the left trigger, Xbox360 specific
        /// </summary>
        /// <param name="player">Player to check for</param>
        /// <returns>Value (0.0f to 1.0f) of the left trigger of the targeted
        /// player</returns>
        public static float LeftTrigger(PlayerIndex player)
        {
            int index = (int)player;

            // Before Initialise, triggers read 0 and sticks read Vector2.Zero, the same as an idle
            // pad.
            if (_instance == null)
            {
                return 0.0f;
            }
            return _instance._currentGamePadState[index].Triggers.Left;
        }

        /// <summary>
        /// Method to get the right trigger, Xbox360 specific
        /// </summary>
        /// <param name="player">Player to check for</param>
        /// <returns>Value (0.0f to 1.0f) of the right trigger of the targeted
        /// player</returns>
        public static float RightTrigger(PlayerIndex player)
        {
            int index = (int)player;

            if (_instance == null)
            {
                return 0.0f;
            }
            return _instance._currentGamePadState[index].Triggers.Right;
        }

        /// <summary>
        /// Method to get the values of the left thumb stick.
        /// </summary>
        /// <param name="player">Player to check for</param>
        /// <returns>Vector2 with x and y values of the left thumb stick</returns>
        public static Vector2 LeftThumbStick(PlayerIndex player)
        {
            int index = (int)player;

            if (_instance == null)
            {
                return Vector2.Zero;
            }
            return _instance._currentGamePadState[index].ThumbSticks.Left;
        }

        /// <summary>
        /// Method to get the values of the right thumb stick.
        /// </summary>
        /// <param name="player">Player to check for</param>
        /// <returns>Vector2 with x and y values of the right thumb stick</returns>
        public static Vector2 RightThumbStick(PlayerIndex player)
        {
            int index = (int)player;

            if (_instance == null)
            {
                return Vector2.Zero;
            }
            return _instance._currentGamePadState[index].ThumbSticks.Right;
        }
        #endregion

        #region Misc
        /// <summary>
        /// Checks if a gamepad is connected for the targeted controller.
        /// </summary>
        /// <param name="index">The index for the wanted gamepad.</param>
        /// <returns>Returns true when it's connected, false otherwise.</returns>
        public static bool IsGamePadConnected(PlayerIndex index)
        {
            int i = (int)index;
            
            if (_instance == null)
            {
                return false;
            }
            
            // This reports whether the pad has ever been seen connected, not whether it is
            // connected now.
            return _instance._gamePadWasConnected[i];
        }

        /// <summary>
        /// This function allows a controlling player to vibrate the gamepad motors.
        /// </summary>
        /// <param name="index">The controlling player to vibrate.</param>
        /// <param name="left">The amount to vibrate the left motor. This should be a value
        /// between 0 and 1, where 1 represents full vibration.</param>
        /// <param name="right">The amount to vibrate the right motor. This should be a value
        /// between 0 and 1, where 1 represents full vibration.</param>
        public static void VibrateGamePad(PlayerIndex index, float left, float right)
        {
            // This does not depend on Initialise; it calls XNA directly.
            GamePad.SetVibration(index, left, right);
        }

        /// <summary>
        /// Checks a ButtonSequence to see whether it has been done.
        /// Pass a player as a parameter to check the buffer of the
        /// player.
        /// </summary>
        /// <param name="sequence">The sequence to check for.</param>
        /// <param name="player">The player to check the buffer of,
        /// when null is passed all players are checked, and the 
        /// variable playerIndex is the player who has triggered it.
        /// </param>
        /// <param name="playerIndex">out: the playerIndex that did
        /// perform the sequence.</param>
        /// <returns>True when the sequence was done in the buffer,
        /// false otherwise.</returns>
        public static bool CheckSequence(ButtonSequence sequence,
            PlayerIndex? player, out PlayerIndex playerIndex)
        {
            playerIndex = player ?? PlayerIndex.One;
            
            if (_instance == null)
            {
                return false;
            }

            if (player != null)
            {
                List<Buttons> buffer = _instance._buttonBuffers[(int)player];

                // A buffer shorter than the sequence cannot end in it.
                if (buffer.Count < sequence.Length)
                {
                    return false;
                }

                // The sequence is matched against the newest end of the buffer, comparing
                // backward. Example: buffer [X, A, B] with sequence [A, B] compares B to B and
                // then A to A.
                for (int i = 1; i <= sequence.Length; ++i)
                {
                    // Entries are compared exactly, so a merged chord A|B does not match a
                    // sequence step of plain A.
                    if (buffer[buffer.Count-i] !=
                        sequence[sequence.Length-i])
                    {
                        return false;
                    }
                }

                // A full sequence clears the buffer so the same presses cannot fire it again. A
                // sub-sequence leaves the buffer alone so a longer combo can still complete.
                if (!sequence.SubSequence)
                {
                    buffer.Clear();
                }

                return true;
            }

            // With no player given, the first player whose buffer matches wins and only that
            // buffer may be cleared. If none match, the out value is Four.
            return CheckSequence(sequence, PlayerIndex.One, out playerIndex) ||
                   CheckSequence(sequence, PlayerIndex.Two, out playerIndex) ||
                   CheckSequence(sequence, PlayerIndex.Three, out playerIndex) ||
                   CheckSequence(sequence, PlayerIndex.Four, out playerIndex);
        }
        #endregion
    }
}
