using Microsoft.Xna.Framework.Graphics;

namespace TalmeVo.Framework.Graphics
{
    /// <summary>
    /// Values a model pushes into its effect on every draw. The base sets nothing; each material
    /// sets the parameters it knows and skips those the effect lacks.
    /// </summary>
    public class Material
    {
        public virtual void SetEffectParameters(Effect effect)
        {
        }
    }
}
