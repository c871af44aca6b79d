/*
 * Plays the game through the fixture's virtual pad. xUnit builds a new instance for each test, so
 * the constructor presses from the title into level one in open-world mode every time, and each
 * test starts from a fresh level one. Player and Enabled read the current scene inside Run. Tests
 * move the pad, run frames and wait with Until, which takes a frame limit and a message describing
 * what it waited for. They cover pausing, firing, scene changes, enemy destruction, death and
 * movement.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using RAD_Infinitum;
using RAD_Infinitum.Behaviours;
using RAD_Infinitum.Screens;
using TalmeVo.Framework;
using TalmeVo.Framework.AI;
using TalmeVo.Framework.ScreenManagement;
using Xunit;
using MessageBox = TalmeVo.Framework.ScreenManagement.MessageBox;

namespace RADInfinitum.Tests.Game
{
    /// <summary>
    /// The gameplay jobs, played through the virtual pad in level one.
    /// </summary>
    [Collection("Game")]
    public class PlayTests
    {
        private readonly GameFixture _game;

        public PlayTests(GameFixture game)
        {
            _game = game;
            // Start, then A twice, moves from the title through the menus; Until waits up to 900
            // frames for level one in open-world mode.
            _game.ToTitle();
            _game.Press(Buttons.Start);
            _game.Press(Buttons.A);
            _game.Press(Buttons.A);
            _game.Until(() => SceneManager.CurrentScene == SceneObject.SCENE_1 && GameSettings.GameMode == GameMode.OpenWorld, 900, "level one");
            _game.Frames(3);
        }

        private Entity Player()
        {
            // Takes the first entity named "Player" in the current scene.
            return _game.Run(() => SceneManager.GetScene(SceneManager.CurrentScene).GetNamedEntity("Player")[0]);
        }

        private int Enabled(string name)
        {
            // Counts only enabled entities of a name, so a disabled one does not count as fired or
            // alive.
            return _game.Run(() => SceneManager.GetScene(SceneManager.CurrentScene).GetNamedEntity(name).Count(e => e.Enabled));
        }

        [Fact]
        public void StartPausesAndResumesAndBackQuitsToTheTitle()
        {
            _game.Press(Buttons.Start);
            Assert.NotNull(_game.Screen<OptionsMenuScreen>());
            // While the options menu is open the scene manager is inactive, and the player stays
            // put for five frames.
            Assert.False(_game.Run(() => SceneManager.IsActive));
            Vector3 paused = Player().Transform.Position;
            _game.Frames(5);
            Assert.Equal(paused, Player().Transform.Position);

            _game.Press(Buttons.B);
            _game.Until(() => _game.Screen<OptionsMenuScreen>() == null && SceneManager.IsActive, 60, "play resumed");
            _game.Frames(5);
            // After B closes the menu, the player is moving again.
            Assert.NotEqual(paused, Player().Transform.Position);

            _game.Press(Buttons.Back);
            Assert.NotNull(_game.Screen<MessageBox>());
            _game.Press(Buttons.A);
            // Back asks for confirmation in a message box; A confirms, and the test waits for the
            // title splash with no playing screen left.
            _game.Until(() => _game.Screen<StartSplash>() != null && _game.Screen<PlayingScreen>() == null, 120, "the title");
        }

        [Fact]
        public void TheTriggersFireBoltsAndXFiresAMissileSalvo()
        {
            // On the hardest difficulty the blasters recharge slowest.
            int difficulty = GameSettings.Difficulty;
            // The difficulty is set only while the trigger is held and restored at once, so later
            // tests keep the earlier setting.
            GameSettings.Difficulty = 3;
            Assert.Equal(0, Enabled("Bolt"));
            _game.Pad.RightTrigger = 1;
            _game.Frames(10);
            _game.Pad.RightTrigger = 0;
            GameSettings.Difficulty = difficulty;
            Assert.True(Enabled("Bolt") > 0);
            // Blaster charge goes on bolts launched, not on frames the trigger is held.
            Assert.True(HUD.BlastersSpent <= Enabled("Bolt"), "spent " + HUD.BlastersSpent + " on " + Enabled("Bolt") + " bolts");

            // The only enemy in view is locked by one missile; the others fly on untargeted.
            Entity drone = _game.Run(() =>
            {
                Scene scene = SceneManager.GetScene(SceneManager.CurrentScene);
                // Every enemy type is disabled, and then one drone is placed 1000 ahead and 300
                // up, so it is the only target in view.
                foreach (string name in HUD.EnemyNames)
                    foreach (Entity enemy in scene.GetNamedEntity(name))
                        enemy.Enabled = false;
                Entity target = scene.GetNamedEntity("Drone")[0];
                target.Enabled = true;
                target.Transform.Position = Player().Transform.Position + Player().Transform.GetRotationMatrix().Forward * 1000 + Vector3.Up * 300;
                return target;
            });
            Assert.Equal(0, Enabled("Missile"));
            _game.Press(Buttons.X);
            // One X press launches three missiles; the HUD counts the salvo as one fire.
            Assert.Equal(3, Enabled("Missile"));
            Assert.Equal(1f, HUD.MissilesFired);
            Assert.Equal(1, _game.Run(() => SceneManager.GetScene(SceneManager.CurrentScene).GetNamedEntity("Missile")
                .Count(m => ((MissileFiredBehaviour)((AICore)m["AICore"])["Main Behaviour"]).Target == drone)));
            // Also checks that the targeted drone carries a component named
            // "ProjectedSpriteRenderer".
            Assert.True(drone.Contains("ProjectedSpriteRenderer"));
        }

        [Fact]
        public void TheHUDCarriesOnThroughASceneWithNoCameraOrPlayer()
        {
            // The test passes if five frames run with the HUD up and no exception, both inside the
            // bare scene and after it.
            _game.InScene(scene => _game.Frames(5));
            _game.Frames(5);
        }

        [Fact]
        public void LevelSixHasItsAsteroidField()
        {
            // Setting NextScene inside Run makes the game switch to level six, and the test waits
            // up to 300 frames for it.
            _game.Run(() => GameplayObjects.NextScene = SceneObject.SCENE_6);
            _game.Until(() => SceneManager.CurrentScene == SceneObject.SCENE_6, 300, "level six");
            Assert.True(Enabled("Asteroid") > 0);
        }

        [Fact]
        public void ADroneHitByBoltsExplodes()
        {
            Entity drone = _game.Run(() =>
            {
                Entity player = Player();
                Entity target = SceneManager.GetScene(SceneManager.CurrentScene).GetNamedEntity("Drone")[0];
                target.Enabled = true;
                target.Visible = true;
                // The drone is made enabled and visible and placed 80 ahead of the player,
                // straight in the line of fire.
                target.Transform.Position = player.Transform.Position + player.Transform.GetRotationMatrix().Forward * 80;
                return target;
            });
            TalmeVo.Framework.Graphics.GPUParticles.ParticleEffectComponent blast =
                (TalmeVo.Framework.Graphics.GPUParticles.ParticleEffectComponent)drone["ParticleEffectComponent"];
            // The drone's particle effect stays disabled until the drone is hit, so its turning on
            // marks the hit.
            Assert.False(blast.Enabled);

            _game.Pad.RightTrigger = 1;
            _game.Until(() => blast.Enabled, 60, "the drone hit");
            _game.Pad.RightTrigger = 0;
            // The explosion burns for a second, then the drone is gone.
            _game.Until(() => !drone.Enabled, 90, "the drone destroyed");
        }

        [Fact]
        public void AnOutOfBoundsDeathRestartsTheLevelItHappenedIn()
        {
            // An earlier game that reached the last level leaves it behind.
            GameplayObjects.AfterJumpScene = SceneObject.SCENE_8;
            // Putting the player at z=30000 takes them out of bounds, which must lead to the death
            // scene.
            _game.Run(() => Player().Transform.Position = new Vector3(0, 0, 30000));
            _game.Until(() => SceneManager.CurrentScene == SceneObject.DEATH_SCENE, 900, "the out-of-bounds death");
            _game.Until(() => SceneManager.CurrentScene != SceneObject.DEATH_SCENE && GameSettings.GameMode != GameMode.CutScene, 600, "the death scene over");
            // The game returns to level one, where the death happened, not to the scene
            // AfterJumpScene names.
            Assert.Equal(SceneObject.SCENE_1, SceneManager.CurrentScene);
        }

        [Fact]
        public void ABoostOutrunsCruisingAndARollSlidesSideways()
        {
            Vector3 start = Player().Transform.Position;
            _game.Frames(10);
            // Distance covered in ten frames of cruising, the baseline for the boost.
            float cruise = Vector3.Distance(start, Player().Transform.Position);
            start = Player().Transform.Position;
            _game.Pad.Buttons = Buttons.A;
            _game.Frames(10);
            _game.Pad.Buttons = 0;
            float boost = Vector3.Distance(start, Player().Transform.Position);
            // The boost must cover over 1.5 times the cruise distance in the same ten frames.
            Assert.True(boost > cruise * 1.5f, "boost " + boost + ", cruise " + cruise);

            // Sixty frames let the boost wear off before the roll is tested.
            _game.Frames(60);
            start = Player().Transform.Position;
            _game.Pad.RightStick = new Vector2(1, 0);
            _game.Frames(3);
            _game.Pad.RightStick = Vector2.Zero;
            _game.Frames(20);
            // A three-frame push of the right stick must move the player more than 5 units along X
            // within the next twenty frames.
            Assert.True(Player().Transform.Position.X - start.X > 5, "slid " + (Player().Transform.Position.X - start.X));
        }
    }
}
