/*
 * Material that writes ambient colour, light direction, light colour and specular colour into an
 * effect by parameter name. It skips any name the effect does not declare, so it suits effects
 * that use only some of them.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TalmeVo.Framework.Graphics.Materials
{
    public class LightingMaterial : Material
    {
        public Vector3 AmbientColour { get; set; }
        public Vector3 LightDirection { get; set; }
        public Vector3 LightColour { get; set; }
        public Vector3 SpecularColour { get; set; }

        public LightingMaterial() : base()
        {
            AmbientColour = new Vector3(0.1f, 0.1f, 0.1f);
            LightColour = new Vector3(1.0f, 1.0f, 1.0f);
            // The vector is passed on as is, with length about 1.56 (0.9 times the square root of
            // 3).
            LightDirection = new Vector3(0.9f, 0.9f, 0.9f);
            SpecularColour = new Vector3(1.0f, 1.0f, 1.0f);
        }

        /// <summary>
        /// Called by CustomModel.Draw on non-BasicEffect parts, after their World, View and
        /// Projection parameters are set.
        /// </summary>
        public override void SetEffectParameters(Effect effect)
        {
            if (effect.Parameters["AmbientColour"] != null)
            {
                effect.Parameters["AmbientColour"].SetValue(AmbientColour);
            }
            if (effect.Parameters["LightDirection"] != null)
            {
                effect.Parameters["LightDirection"].SetValue(LightDirection);
            }
            if (effect.Parameters["LightColour"] != null)
            {
                effect.Parameters["LightColour"].SetValue(LightColour);
            }
            if (effect.Parameters["SpecularColour"] != null)
            {
                effect.Parameters["SpecularColour"].SetValue(SpecularColour);
            }
        }
    }
}
