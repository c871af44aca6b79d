/*
 * Exercises AudioManager inside the shared game fixture: playing named sounds, adding and removing
 * them, the play, pause and stop results of a sound instance, and an emitter that follows its
 * entity. Each test body is passed to the fixture's Run.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using TalmeVo.Framework;
using TalmeVo.Framework.Audio;
using Xunit;

namespace RADInfinitum.Tests.Framework
{
    /// <summary>
    /// xUnit gives each class in the "Game" collection the same GameFixture and never runs those
    /// classes in parallel.
    /// </summary>
    [Collection("Game")]
    public class AudioTests
    {
        private readonly GameFixture _game;

        public AudioTests(GameFixture game)
        {
            _game = game;
        }

        [Fact]
        public void NamedSoundsPlayAndUnknownOnesDoNot()
        {
            _game.Run(() =>
            {
                Assert.True(AudioManager.Play("Laser"));
                Assert.True(AudioManager.Play("Laser", 0.5f));
                Assert.False(AudioManager.Play("No such sound"));
                // Registering the laser asset again under a new name lets the add, contains and
                // remove calls be checked without disturbing the sounds the game loaded.
                Assert.True(AudioManager.AddSoundEffect("Test Beep", AudioManager.ContentManager.Load<SoundEffect>(@"Audio\laser")));
                Assert.True(AudioManager.Contains("Test Beep"));
                Assert.True(AudioManager.RemoveSoundEffect("Test Beep"));
                Assert.False(AudioManager.Contains("Test Beep"));
            });
        }

        [Fact]
        public void AnInstancePlaysPausesResumesAndStops()
        {
            _game.Run(() =>
            {
                int id = AudioManager.CreateSoundInstance("Tension", new SoundEffectInstanceSettings(1f, 0f, 0f, true));
                // An unknown sound name yields -1 instead of an instance id.
                Assert.Equal(-1, AudioManager.CreateSoundInstance("No such sound", new SoundEffectInstanceSettings(true)));

                Assert.True(AudioManager.Play(id));
                // Playing an instance that is already playing returns false. After a pause, Play
                // returns true again, and stopping a second time returns false.
                Assert.False(AudioManager.Play(id));
                Assert.True(AudioManager.Pause(id));
                Assert.True(AudioManager.Play(id));
                Assert.True(AudioManager.Stop(id, true));
                Assert.False(AudioManager.Stop(id, true));
            });
        }

        [Fact]
        public void AnEmitterComponentFollowsItsEntity()
        {
            _game.Run(() =>
            {
                Entity ship = new Entity();
                AudioEmitterComponent emitter = new AudioEmitterComponent();
                ship.Add(emitter);
                ship.Transform.Position = new Vector3(10, 20, 30);
                // A yaw of π/2 about Y turns the -Z forward to -X, which is why Forward.X is
                // expected to be -1 to three places.
                ship.Transform.Rotation = new Vector3(0, MathHelper.PiOver2, 0);

                // The component picks up the entity's position and facing only when the entity
                // updates.
                ship.Update(new GameTime());

                Assert.Equal(new Vector3(10, 20, 30), emitter.Emitter.Position);
                Assert.Equal(-1f, emitter.Emitter.Forward.X, 3);
                Assert.True(ship.Remove(emitter));
            });
        }
    }
}
