/*
 * Per-part record kept in a mesh part's Tag: the diffuse colour, texture and specular power read
 * from its original BasicEffect, plus an effect that RestoreEffects can put back.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TalmeVo.Framework.Graphics
{
    internal class MeshTag
    {
        public Vector3 Colour { get; set; }
        public Texture2D Texture { get; set; }
        public float SpecularPower { get; set; }

        /// <summary>
        /// Null until set; while it is null, RestoreEffects leaves the part alone.
        /// </summary>
        public Effect CachedEffect { get; set; }

        public MeshTag(Vector3 colour, Texture2D texture, float specularPower)
        {
            CachedEffect = null;
            Colour = colour;
            SpecularPower = specularPower;
            Texture = texture;
        }
    }
}
