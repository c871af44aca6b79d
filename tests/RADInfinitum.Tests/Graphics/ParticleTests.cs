/*
 * Exercises the GPU particle effects inside a scene from the shared game fixture: the explosion's
 * fixed-size buffer, the fire effect's drawing as its particles age, and the component that
 * forwards its owner's movement to a delegate. Time is driven by hand through Update calls with
 * chosen elapsed times, so particle ages are exact.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using TalmeVo.Framework;
using TalmeVo.Framework.Graphics.GPUParticles;
using Xunit;

namespace RADInfinitum.Tests.Graphics
{
    [Collection("Game")]
    public class ParticleTests
    {
        private readonly GameFixture _game;
        /// <summary>
        /// One 0.1-second step with zero total time; tests needing other ages build their own
        /// GameTime.
        /// </summary>
        private static readonly GameTime Frame = new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(0.1));

        public ParticleTests(GameFixture game)
        {
            _game = game;
        }

        [Fact]
        public void TheRingBufferFillsAndFreesItsOldestParticlesOnceTheyHaveLived()
        {
            _game.InScene(scene =>
            {
                ExplosionParticleEffect explosion = new ExplosionParticleEffect();
                explosion.Settings.MaxParticles = 4;
                explosion.Settings.Duration = TimeSpan.FromSeconds(1);
                explosion.Settings.DurationRandomness = 0;
                // Settings are changed while the effect is unattached, and until it joins the
                // scene AddParticle is expected to refuse.
                Assert.False(explosion.AddParticle(Vector3.Zero, Vector3.Zero));
                scene.AddComponent("Explosion", explosion);

                // With MaxParticles at 4 the test expects only three particles to fit: one at age
                // 0, two more after 0.5 s, and a fourth refused.
                Assert.True(explosion.AddParticle(new Vector3(0, 0, -50), Vector3.Zero));
                explosion.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(0.5)));
                Assert.True(explosion.AddParticle(new Vector3(0, 0, -50), Vector3.Zero));
                Assert.True(explosion.AddParticle(new Vector3(0, 0, -50), Vector3.Zero));
                Assert.False(explosion.AddParticle(new Vector3(0, 0, -50), Vector3.Zero));

                // The first particle has lived its second; the two younger ones have not.
                explosion.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(0.6)));
                // Ages are now 1.1 s, 0.6 s and 0.6 s; with a 1 s duration and no randomness only
                // the first has expired, so exactly one slot comes free.
                Assert.True(explosion.AddParticle(new Vector3(0, 0, -50), Vector3.Zero));
                Assert.False(explosion.AddParticle(new Vector3(0, 0, -50), Vector3.Zero));
            });
        }

        [Fact]
        public void ParticlesAreDrawnWhileTheyLive()
        {
            _game.InScene(scene =>
            {
                Entity entity = new Entity();
                CameraComponent camera = new CameraComponent();
                entity.Add(camera);
                scene.AddEntity(entity);
                camera.Update(Frame);
                FireParticleEffect fire = new FireParticleEffect();
                scene.AddComponent("Fire", fire);
                for (int i = 0; i < 20; i++)
                    fire.AddParticle(new Vector3(0, 0, -60), Vector3.Zero);
                // After 0.3 s the twenty particles must light more than 50 pixels; a 10 s update
                // outlives them and the same draw must light none.
                fire.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(0.3)));

                Assert.True(_game.LitPixels(() => fire.Draw(Frame, camera)) > 50);
                fire.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(10)));
                Assert.Equal(0, _game.LitPixels(() => fire.Draw(Frame, camera)));
            });
        }

        [Fact]
        public void TheComponentCallsItsDelegateWhileEnabledWithTimePositionAndVelocity()
        {
            List<Tuple<float, Vector3, Vector3>> calls = new List<Tuple<float, Vector3, Vector3>>();
            Entity owner = new Entity();
            ParticleEffectComponent component = new ParticleEffectComponent((o, t, p, v) => calls.Add(Tuple.Create(t, p, v)));
            owner.Add(component);

            owner.Update(Frame);
            owner.Transform.Position = new Vector3(0, 0, -2);
            owner.Update(Frame);
            component.Enabled = false;
            owner.Update(Frame);
            component.Enabled = true;
            owner.Update(Frame);

            Assert.Equal(3, calls.Count);
            // The owner moved from z 0 to -2 in one 0.1 s frame, so the velocity passed is -2 /
            // 0.1 = -20 on z; the time is 0.2 after two enabled frames.
            Assert.Equal(0.2f, calls[1].Item1, 3);
            Assert.Equal(new Vector3(0, 0, -2), calls[1].Item2);
            Assert.Equal(-20f, calls[1].Item3.Z, 3);
            // The disabled update makes no call, and the third call's time is expected to be 0.1
            // rather than 0.4.
            Assert.Equal(0.1f, calls[2].Item1, 3);
            Assert.Same(component, owner["ParticleEffectComponent"]);
        }
    }
}
