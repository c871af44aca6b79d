#region File Description
//-----------------------------------------------------------------------------
// ParticleEffects.cs
//
// The particle effects the game uses; each one's default settings give its look.
//-----------------------------------------------------------------------------
#endregion

#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace TalmeVo.Framework.Graphics.GPUParticles
{
    /// <summary>
    /// Glowing orange flames that rise and fade.
    /// </summary>
    public class FireParticleEffect : ParticleEffect
    {
        public FireParticleEffect()
        {
            // The ring keeps one slot empty to tell full from empty, so AddParticle returns false
            // once 2399 particles are alive.
            Settings.MaxParticles = 2400;
            Settings.Duration = TimeSpan.FromSeconds(2);
            // With randomness 1, Update retires a particle only after 2 × (1 + 1) = 4 seconds, so
            // the ring must hold up to four seconds of emission.
            Settings.DurationRandomness = 1;
            // MinHorizontalVelocity keeps its default of 0, so each particle gets a sideways speed
            // from 0 to 15 in a random direction on the XZ plane.
            Settings.MaxHorizontalVelocity = 15;
            Settings.MinVerticalVelocity = -10;
            Settings.MaxVerticalVelocity = 10;
            // Positive Y makes this acceleration lift the flames as they age.
            Settings.Gravity = new Vector3(0, 15, 0);
            Settings.MinColor = new Color(255, 80, 0, 40);
            Settings.MaxColor = new Color(255, 200, 60, 120);
            Settings.MinStartSize = 5;
            Settings.MaxStartSize = 10;
            Settings.MinEndSize = 10;
            Settings.MaxEndSize = 40;
            Settings.BlendState = BlendState.Additive;
        }
    }

    /// <summary>
    /// A fast burst of bright fire that slows to a stop.
    /// </summary>
    public class ExplosionParticleEffect : ParticleEffect
    {
        public ExplosionParticleEffect()
        {
            // There is room for 99 live particles; AddParticle returns false for any more in a
            // burst.
            Settings.MaxParticles = 100;
            Settings.Duration = TimeSpan.FromSeconds(2);
            Settings.DurationRandomness = 1;
            // Every particle gets 20 to 30 units of sideways speed at a random angle, so none
            // starts at rest sideways.
            Settings.MinHorizontalVelocity = 20;
            Settings.MaxHorizontalVelocity = 30;
            Settings.MinVerticalVelocity = -20;
            Settings.MaxVerticalVelocity = 20;
            // An EndVelocity of 0 brings each particle's speed down to nothing by the end of its
            // life.
            Settings.EndVelocity = 0;
            Settings.MinColor = Color.OrangeRed;
            Settings.MaxColor = Color.Yellow;
            Settings.MinStartSize = 7;
            Settings.MaxStartSize = 7;
            Settings.MinEndSize = 70;
            Settings.MaxEndSize = 140;
            Settings.BlendState = BlendState.Additive;
        }
    }

    /// <summary>
    /// Dark smoke that billows out of an explosion and lingers.
    /// </summary>
    public class ExplosionSmokeParticleEffect : ParticleEffect
    {
        public ExplosionSmokeParticleEffect()
        {
            Settings.MaxParticles = 200;
            // DurationRandomness stays 0, so Update retires every smoke particle at exactly 4
            // seconds.
            Settings.Duration = TimeSpan.FromSeconds(4);
            Settings.MinHorizontalVelocity = 0;
            Settings.MaxHorizontalVelocity = 50;
            Settings.MinVerticalVelocity = -10;
            Settings.MaxVerticalVelocity = 50;
            // Negative Y pulls against the starting vertical speed of -10 to 50.
            Settings.Gravity = new Vector3(0, -20, 0);
            Settings.EndVelocity = 0;
            // No BlendState is set, so the smoke keeps the default NonPremultiplied blend rather
            // than additive.
            Settings.MinColor = Color.LightGray;
            Settings.MaxColor = Color.White;
            Settings.MinStartSize = 7;
            Settings.MaxStartSize = 7;
            Settings.MinEndSize = 70;
            Settings.MaxEndSize = 140;
        }
    }

    /// <summary>
    /// A thin grey trail left behind a moving projectile.
    /// </summary>
    public class SmokeParticleTrailEffect : ParticleEffect
    {
        public SmokeParticleTrailEffect()
        {
            Settings.MaxParticles = 1000;
            Settings.Duration = TimeSpan.FromSeconds(3);
            // The longest life is 3 × (1 + 1.5) = 7.5 seconds, and Update waits that long before
            // retiring a particle.
            Settings.DurationRandomness = 1.5f;
            // A particle keeps a tenth of the emitter's velocity: an emitter moving at 100 units a
            // second passes on 10.
            Settings.EmitterVelocitySensitivity = 0.1f;
            Settings.MaxHorizontalVelocity = 1;
            Settings.MinVerticalVelocity = -1;
            Settings.MaxVerticalVelocity = 1;
            Settings.MinColor = new Color(64, 96, 128, 255);
            Settings.MaxColor = new Color(255, 255, 255, 128);
            Settings.MinStartSize = 1;
            Settings.MaxStartSize = 3;
            Settings.MinEndSize = 4;
            Settings.MaxEndSize = 11;
        }
    }
}
