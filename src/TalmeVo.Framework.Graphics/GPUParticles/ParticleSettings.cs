#region File Description
//-----------------------------------------------------------------------------
// ParticleSettings.cs
//
// The values that give a particle effect its look. They are read when the
// effect loads, so they are set between construction and Load.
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
    /// The values that give a particle effect its look.
    /// </summary>
    public class ParticleSettings
    {
        /// <summary>Most particles alive at once; the ring buffer holds this many.</summary>
        public int MaxParticles = 100;
        /// <summary>How long each particle lives.</summary>
        public TimeSpan Duration = TimeSpan.FromSeconds(1);
        /// <summary>Share of Duration by which a particle may live longer, at random.</summary>
        public float DurationRandomness = 0;
        /// <summary>Share of the emitter's velocity that a new particle keeps.</summary>
        public float EmitterVelocitySensitivity = 1;
        /// <summary>Range of the random sideways speed added to a new particle.</summary>
        public float MinHorizontalVelocity = 0;
        public float MaxHorizontalVelocity = 0;
        /// <summary>Range of the random upward speed added to a new particle.</summary>
        public float MinVerticalVelocity = 0;
        public float MaxVerticalVelocity = 0;
        /// <summary>Acceleration applied over a particle's life.</summary>
        public Vector3 Gravity = Vector3.Zero;
        /// <summary>Speed at the end of life, as a share of the starting speed.</summary>
        public float EndVelocity = 1;
        /// <summary>Each particle takes a random colour between these two.</summary>
        public Color MinColor = Color.White;
        public Color MaxColor = Color.White;
        /// <summary>Size range at birth and at death, in world units.</summary>
        public float MinStartSize = 1;
        public float MaxStartSize = 1;
        public float MinEndSize = 1;
        public float MaxEndSize = 1;
        /// <summary>How particles mix with what is behind them.</summary>
        public BlendState BlendState = BlendState.NonPremultiplied;
    }
}
