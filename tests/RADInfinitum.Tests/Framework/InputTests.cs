/*
 * Checks the input layer against the fixture's virtual game pads. Tests set buttons, triggers or
 * sticks on a pad, run frames so the game reads them, then query InputManager inside Run. Press,
 * down and release are each tested on their own frames, along with direction decoding and button
 * sequences of several steps. The sequence tests show that a sequence created with true leaves the
 * buffered steps in place, so a longer sequence can still match afterward. A full match consumes
 * the steps, so the same sequence does not match a second time.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using RAD_Infinitum;
using TalmeVo.Framework.Input;
using Xunit;

namespace RADInfinitum.Tests.Framework
{
    [Collection("Game")]
    public class InputTests
    {
        private readonly GameFixture _game;

        public InputTests(GameFixture game)
        {
            _game = game;
        }

        [Fact]
        public void APadButtonIsPressedOnceThenDownThenReleased()
        {
            bool pressed = false, downAfter = false, pressedAfter = true, released = false;
            // Starts as Four so the assert proves the out parameter was written with the pad that
            // pressed.
            PlayerIndex player = PlayerIndex.Four;
            _game.Pad.Buttons = Buttons.Y;
            _game.Frames(2);
            // A null player checks every pad and names in the out parameter the one that pressed.
            _game.Run(() => pressed = InputManager.IsPressed(Buttons.Y, null, out player));
            _game.Frames(1);
            // One frame later the button is still held: down, but no longer newly pressed.
            _game.Run(() => { downAfter = InputManager.IsDown(Buttons.Y); pressedAfter = InputManager.IsPressed(Buttons.Y); });
            _game.Pad.Buttons = 0;
            _game.Frames(2);
            _game.Run(() => released = InputManager.IsReleased(Buttons.Y, PlayerIndex.One));

            Assert.True(pressed);
            Assert.Equal(PlayerIndex.One, player);
            Assert.True(downAfter);
            Assert.False(pressedAfter);
            Assert.True(released);
            // The trigger reads as 1 within two decimals after two frames of full pull; it is
            // reset afterward so later tests start neutral.
            Assert.Equal(1f, _game.Run(() => { _game.Pad.RightTrigger = 1; _game.Frames(2); return InputManager.RightTrigger(PlayerIndex.One); }), 2);
            _game.Pad.RightTrigger = 0;
        }

        [Fact]
        public void TheDirectionIsTheDPadOrTheLeftStickAndNoneWhenNeutral()
        {
            // D-pad buttons are returned as they are, combined as flags.
            Assert.Equal(Buttons.DPadUp | Buttons.DPadLeft, Direction.FromInput(new GamePadState(Vector2.Zero, Vector2.Zero, 0f, 0f, new[] { Buttons.DPadUp, Buttons.DPadLeft })));
            // A full push of the left stick to the right maps to DPadRight.
            Assert.Equal(Buttons.DPadRight, Direction.FromInput(new GamePadState(new Vector2(1, 0), Vector2.Zero, 0f, 0f, new Buttons[0])));
            // A 0.1 push is treated as neutral and gives no direction.
            Assert.Equal((Buttons)0, Direction.FromInput(new GamePadState(new Vector2(0.1f, 0), Vector2.Zero, 0f, 0f, new Buttons[0])));
        }

        [Fact]
        public void ASequenceLongerThanFourStepsMatchesAndASubSequenceKeepsTheBuffer()
        {
            ButtonSequence prefix = new ButtonSequence(true, Buttons.X, Buttons.A);
            ButtonSequence combo = new ButtonSequence(false, Buttons.DPadDown, Buttons.DPadRight, Buttons.X, Buttons.A, Buttons.B, Buttons.Y);
            bool prefixSeen = false, comboSeen = false, comboAgain = true;
            _game.Frames(20);

            foreach (Buttons step in new[] { Buttons.DPadDown, Buttons.DPadRight, Buttons.X, Buttons.A, Buttons.B, Buttons.Y })
            {
                _game.Press(step);
                // The prefix is checked right after its last step, A, while the combo is still
                // incomplete.
                if (step == Buttons.A)
                    prefixSeen = _game.Run(() => { PlayerIndex p; return InputManager.CheckSequence(prefix, PlayerIndex.One, out p); });
            }
            _game.Run(() =>
            {
                PlayerIndex p;
                comboSeen = InputManager.CheckSequence(combo, null, out p);
                // The second check fails because the first full match used up the buffered steps.
                comboAgain = InputManager.CheckSequence(combo, null, out p);
            });

            Assert.True(prefixSeen);
            Assert.True(comboSeen);
            Assert.False(comboAgain);
        }

        [Fact]
        public void ASequenceCheckedForEveryPlayerNamesThePlayerWhoDidIt()
        {
            // A second virtual pad is created and added as a game component; its presses come in
            // as player two.
            VirtualGamePad second = _game.Run(() => { VirtualGamePad pad = new VirtualGamePad(_game.Game); _game.Game.Components.Add(pad); return pad; });
            ButtonSequence combo = new ButtonSequence(false, Buttons.RightShoulder, Buttons.LeftShoulder);
            PlayerIndex player = PlayerIndex.One;
            bool seen = false;
            _game.Frames(20);

            foreach (Buttons step in new[] { Buttons.RightShoulder, Buttons.LeftShoulder })
            {
                second.Buttons = step;
                // Each step is held three frames and released three frames, so every press is a
                // separate edge.
                _game.Frames(3);
                second.Buttons = 0;
                _game.Frames(3);
            }
            // The extra pad is removed in the same Run call, so later tests see only the fixture's
            // own pad.
            _game.Run(() => { seen = InputManager.CheckSequence(combo, null, out player); _game.Game.Components.Remove(second); });

            Assert.True(seen);
            Assert.Equal(PlayerIndex.Two, player);
        }
    }
}
