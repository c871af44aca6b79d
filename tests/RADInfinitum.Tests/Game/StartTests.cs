/*
 * Drives the real game from its first screens through the main menu, options, extras, the trial
 * refusal of survival mode and into play, using the shared fixture's pad presses and frame waits.
 * Every test uses the one game instance, so tests that go through the menus first return to the
 * title with ToTitle. Settings changed in options are not put back. The survival test turns the
 * trial flag off and restores it in a finally block, because the menu test expects survival to be
 * refused.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using RAD_Infinitum;
using RAD_Infinitum.Screens;
using TalmeVo.Framework;
using TalmeVo.Framework.Physics.Collision;
using TalmeVo.Framework.ScreenManagement;
using Xunit;
using MessageBox = TalmeVo.Framework.ScreenManagement.MessageBox;

namespace RADInfinitum.Tests.Game
{
    /// <summary>
    /// Joining the "Game" collection gives this class the same GameFixture as the graphics tests,
    /// and xUnit does not run tests of one collection in parallel, so only one test drives the
    /// game's thread at a time.
    /// </summary>
    [Collection("Game")]
    public class StartTests
    {
        private readonly GameFixture _game;

        public StartTests(GameFixture game)
        {
            _game = game;
        }

        [Fact]
        public void TheGameStartsWithTheSplashOverTheBackground()
        {
            // StartScreens was read in the fixture's constructor right after the first frames, so
            // this checks the start state before any test touched the stack: the background at
            // index 0 with the splash above it.
            Assert.Equal(2, _game.StartScreens.Length);
            Assert.IsType<MainBackground>(_game.StartScreens[0]);
            Assert.IsType<StartSplash>(_game.StartScreens[1]);
        }

        /// <summary>
        /// Moves down from whatever entry is highlighted, so Choose(2) is two DPadDown presses then
        /// A. The test presses DPadUp before choosing again, which relies on the menu keeping its
        /// selection when a submenu closes.
        /// </summary>
        private void Choose(int entry)
        {
            for (int i = 0; i < entry; i++)
                _game.Press(Buttons.DPadDown);
            _game.Press(Buttons.A);
        }

        [Fact]
        public void TheMenusLeadToTheirScreensAndPlayGameReachesLevelOne()
        {
            _game.ToTitle();
            _game.Press(Buttons.Start);
            Assert.NotNull(_game.Screen<MainMenu>());

            // Options: difficulty up one step, invert-Y toggled, then back.
            int difficulty = GameSettings.Difficulty;
            bool invert = GameSettings.GetInvertY(PlayerIndex.One);
            Choose(1);
            Assert.NotNull(_game.Screen<OptionsMenuScreen>());
            _game.Press(Buttons.DPadRight);
            _game.Press(Buttons.DPadDown);
            _game.Press(Buttons.DPadRight);
            _game.Press(Buttons.B);
            // Closing can take several frames, so the test waits up to 60 frames for the screen to
            // leave the stack before reading the settings.
            _game.Until(() => _game.Screen<OptionsMenuScreen>() == null, 60, "options closed");
            Assert.NotEqual(difficulty, GameSettings.Difficulty);
            Assert.NotEqual(invert, GameSettings.GetInvertY(PlayerIndex.One));

            // Extras: the controls page covers the menu until B; How to opens its own pages.
            _game.Press(Buttons.DPadUp);
            Choose(2);
            Assert.NotNull(_game.Screen<ExtraMenu>());
            // CentrePixel reads the back buffer that was last drawn, so a different colour after A
            // shows the controls page was drawn over the menu.
            Color menu = _game.CentrePixel();
            _game.Press(Buttons.A);
            Color controls = _game.CentrePixel();
            _game.Press(Buttons.B);
            Assert.NotEqual(menu, controls);
            Assert.Equal(new Color(24, 24, 48), controls);
            // B removed only the controls page, and the extras menu is still on the stack.
            Assert.NotNull(_game.Screen<ExtraMenu>());
            Choose(1);
            Assert.NotNull(_game.Screen<HowToScreen>());
            _game.Press(Buttons.A);
            Assert.Equal(new Color(24, 24, 48), _game.CentrePixel());
            // A how-to page closes with A; B then leaves each menu.
            _game.Press(Buttons.A);
            _game.Press(Buttons.B);
            _game.Press(Buttons.B);
            _game.Until(() => _game.Screen<ExtraMenu>() == null, 60, "extras closed");

            // Survival mode is refused in the trial.
            _game.Press(Buttons.DPadUp);
            _game.Press(Buttons.DPadUp);
            Choose(3);
            // In trial mode, choosing survival puts up a message box instead of the difficulty
            // menu.
            Assert.NotNull(_game.Screen<MessageBox>());
            Assert.Null(_game.Screen<DifficultyMenuScreen>());
            _game.Press(Buttons.A);
            _game.Until(() => _game.Screen<MessageBox>() == null, 60, "the trial message closed");

            // Play Game: a difficulty starts level one through the loading screen.
            _game.Press(Buttons.DPadDown);
            // The cursor is still on survival, entry 3, and the test relies on one DPadDown from
            // there landing on entry 0, Play Game.
            Choose(0);
            Assert.NotNull(_game.Screen<DifficultyMenuScreen>());
            _game.Press(Buttons.A);
            // The game loads level one through a loading screen, and the wait lasts until only the
            // playing screen is left on the stack.
            _game.Until(() => ScreenManager.GetScreens().Length == 1 && _game.Screen<PlayingScreen>() != null, 120, "the playing screen alone");
            _game.Until(() => SceneManager.CurrentScene == SceneObject.SCENE_1 && GameSettings.GameMode == GameMode.OpenWorld, 600, "level one");
            _game.Frames(5);
            // A full hull of 100 divided by 100 gives 1.
            Assert.Equal(1f, HUD.HullStrength / 100f);
        }

        [Fact]
        public void WithTheTrialOverSurvivalModeReachesItsFirstWave()
        {
            try
            {
                Guide.IsTrialMode = false;
                _game.ToTitle();
                _game.Press(Buttons.Start);
                // After Start the fresh menu opens on entry 0, so three presses reach survival.
                Choose(3);
                Assert.NotNull(_game.Screen<DifficultyMenuScreen>());
                _game.Press(Buttons.A);
                _game.Until(() => SceneManager.CurrentScene == SceneObject.SCENE_9 && GameSettings.GameMode == GameMode.Survival, 900, "survival");
                Assert.Equal(1, GameplayObjects.WaveCounter);

                // The next wave rebuilds the level, and the last wave's entities collide no more.
                Entity waypoint = _game.Run(() => SceneManager.GetScene(SceneObject.SCENE_9).GetNamedEntity("Waypoint")[0]);
                // Asks for the jump-out scene with survival's scene to follow, which rebuilds the
                // level for the next wave.
                _game.Run(() => { GameplayObjects.NextScene = SceneObject.JUMP_SCENE_OUT; GameplayObjects.AfterJumpScene = SceneObject.SCENE_9; });
                _game.Until(() => SceneManager.CurrentScene != SceneObject.SCENE_9, 60, "the jump out");
                // Moves the old waypoint to 20000 on Y. If it still collided, the upward ray cast
                // from Y 19000 below would find it.
                _game.Run(() => waypoint.Transform.Position = new Vector3(0, 20000, 0));
                _game.Until(() => SceneManager.CurrentScene == SceneObject.SCENE_9 && GameplayObjects.WaveCounter == 2, 900, "the second wave");
                float distance;
                // Null means no collider lies on that ray, so the first wave's entities are no
                // longer registered with the collision manager.
                Assert.Null(_game.Run(() => CollisionManager.ClosestCollider(new Vector3(0, 19000, 0), Vector3.Up, IFFTag.General, out distance)));
            }
            finally
            {
                // Restored even when an assertion fails, so later tests see trial mode again.
                Guide.IsTrialMode = true;
            }
        }
    }
}
