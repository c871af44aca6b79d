/*
 * Drives the screen manager through the shared game fixture: screens are added and read on the
 * game's thread via Run, frames advance with Frames or Until, and gamepad input comes from Press
 * or by setting Pad.Buttons. The tests cover which screen takes input and stays visible, menu
 * navigation, message-box callbacks and the loading screen's hand-over.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using TalmeVo.Framework.ScreenManagement;
using MessageBox = TalmeVo.Framework.ScreenManagement.MessageBox;
using Xunit;

namespace RADInfinitum.Tests.Screens
{
    [Collection("Game")]
    public class ScreenTests
    {
        private readonly GameFixture _game;

        public ScreenTests(GameFixture game)
        {
            _game = game;
            // The fixture is shared across the Game collection, so screens left by an earlier test
            // are cleared before each test.
            _game.ClearScreens();
        }

        /// <summary>
        /// A bare screen that counts its HandleInput calls, with a 0.2 s fade on and a chosen fade
        /// off.
        /// </summary>
        private class Probe : GameScreen
        {
            public int Inputs;
            public Probe(bool popup, double off)
            {
                IsPopup = popup;
                TransitionOnTime = System.TimeSpan.FromSeconds(0.2);
                TransitionOffTime = System.TimeSpan.FromSeconds(off);
            }
            public override void HandleInput(GameTime gameTime) { Inputs++; }
        }

        /// <summary>
        /// Three entries: a text entry that records the choosing player, then a check box and a
        /// track bar kept public for the assertions; Selected exposes the current entry's index.
        /// </summary>
        private class Menu : MenuScreen
        {
            public List<string> Chosen = new List<string>();
            public CheckBoxMenuEntry Box = new CheckBoxMenuEntry("Box", false);
            public TrackBarMenuEntry Bar = new TrackBarMenuEntry(100, 10);
            public Menu() : base("Menu")
            {
                TextMenuEntry first = new TextMenuEntry("First");
                first.Selected += (s, e) => Chosen.Add("First by " + e.PlayerIndex);
                EntryList.Add(first);
                EntryList.Add(Box);
                EntryList.Add(Bar);
            }
            public int Selected { get { return SelectedEntry; } }
        }

        [Fact]
        public void OnlyTheTopScreenTakesInputAndAScreenBelowAFullScreenIsHidden()
        {
            Probe bottom = new Probe(false, 0.2);
            Probe top = new Probe(false, 0.2);
            _game.Run(() => { ScreenManager.AddScreen(bottom, null); ScreenManager.AddScreen(top, null); });
            _game.Frames(10);

            Assert.Equal(0, bottom.Inputs);
            // Over ten frames the top screen handles input at least once a frame, while the
            // bottom, under a full screen, gets none and is Hidden.
            Assert.True(top.Inputs >= 10);
            Assert.Equal(ScreenState.Hidden, bottom.ScreenState);
            Assert.Equal(ScreenState.Active, top.ScreenState);

            // A popup leaves the screen below it showing.
            Probe popup = new Probe(true, 0);
            _game.Run(() => ScreenManager.AddScreen(popup, null));
            int before = top.Inputs;
            _game.Frames(10);
            // The popup now takes the input, yet the top screen below it stays Active rather than
            // Hidden.
            Assert.Equal(before, top.Inputs);
            Assert.Equal(ScreenState.Active, top.ScreenState);

            // Exiting fades off and then leaves the stack; the screen below comes back on.
            _game.Run(() => { popup.ExitScreen(); top.ExitScreen(); });
            // Right after ExitScreen the screen still reads Active; Transition_Off shows only once
            // frames run, and two frames into a 0.2 s fade leave the position strictly between 0
            // and 1.
            Assert.Equal(ScreenState.Active, _game.Run(() => top.ScreenState));
            _game.Frames(2);
            Assert.Equal(ScreenState.Transition_Off, top.ScreenState);
            Assert.True(top.TransitionPosition > 0 && top.TransitionPosition < 1);
            _game.Until(() => ScreenManager.GetScreens().Length == 1, 15, "the top screen removed");
            _game.Until(() => bottom.ScreenState == ScreenState.Active, 15, "the bottom screen active");
            // The popup, with a zero off time, has left and is no longer loaded.
            Assert.False(popup.Loaded);
        }

        [Fact]
        public void AMenuMovesBetweenItsEntriesAndChoosesThem()
        {
            // Entries make their textures, so the menu is made on the game's thread.
            Menu menu = _game.Run(() => new Menu());
            _game.Run(() => ScreenManager.AddScreen(menu, PlayerIndex.One));
            _game.Frames(3);

            // A chooses First, down then A ticks the box, down moves to the bar, and left held for
            // ten frames lowers it.
            _game.Press(Buttons.A);
            _game.Press(Buttons.DPadDown);
            _game.Press(Buttons.A);
            _game.Press(Buttons.DPadDown);
            _game.Pad.Buttons = Buttons.DPadLeft;
            _game.Frames(10);
            _game.Pad.Buttons = 0;
            int value = menu.Bar.Value;
            _game.Press(Buttons.DPadDown);
            // Read before B, so the wrap from the bar back to entry 0 is checked; B then closes
            // the menu and Screen<Menu> finds none.
            int last = menu.Selected;
            _game.Press(Buttons.B);
            _game.Frames(2);

            Assert.Equal(new[] { "First by One" }, menu.Chosen);
            Assert.True(menu.Box.Checked);
            // The bar starts full and steps down while left is held.
            Assert.InRange(value, 0, 99);
            // Past the last entry the menu loops round to the first.
            Assert.Equal(0, last);
            Assert.Null(_game.Screen<Menu>());
        }

        [Fact]
        public void AMessageBoxCallsBackWithTheButtonChosenAndCloses()
        {
            List<int> chosen = new List<int>();
            _game.Run(() => MessageBox.ShowDialogueBox("Sure?", (i, p) => chosen.Add(i), PlayerIndex.One));
            _game.Frames(3);
            _game.Press(Buttons.B);
            _game.Until(() => ScreenManager.GetScreens().Length == 0, 20, "the box closed");
            _game.Run(() => MessageBox.ShowDialogueBox("Sure?", (i, p) => chosen.Add(i), PlayerIndex.One));
            _game.Frames(3);
            _game.Press(Buttons.A);

            // B reports button 1 and closes the box, leaving no screens; A on the second box
            // reports 0.
            Assert.Equal(new[] { 1, 0 }, chosen);
        }

        [Fact]
        public void TheLoadingScreenHandsOverOnceTheOldScreensHaveGone()
        {
            Probe old = new Probe(false, 0.5);
            Probe first = new Probe(false, 0);
            Probe second = new Probe(true, 0);
            _game.Run(() => ScreenManager.AddScreen(old, null));
            _game.Frames(3);

            // The old screen fades off over 0.5 s; the hand-over must end with exactly first then
            // second on the stack, in that order, with first owned by player one and loaded.
            _game.Run(() => ScreenManager.Load(true, PlayerIndex.One, first, second));

            _game.Until(() => ScreenManager.GetScreens().SequenceEqual(new GameScreen[] { first, second }), 60, "the loaded screens");
            Assert.Equal(PlayerIndex.One, first.ControllingPlayer);
            Assert.True(first.Loaded);
        }
    }
}
