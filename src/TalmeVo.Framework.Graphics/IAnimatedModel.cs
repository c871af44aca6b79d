/*
 * A model that must advance each frame; ModelRenderer.Update calls Update only on these.
 */
using Microsoft.Xna.Framework;

namespace TalmeVo.Framework.Graphics
{
    public interface IAnimatedModel : IModel
    {
        void Update(GameTime gameTime);
    }
}
