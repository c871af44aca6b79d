/*
 * What ModelRenderer needs from a model: Load before Draw, Draw with world, view and projection
 * matrices, and Bounds for its drawable area.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace TalmeVo.Framework.Graphics
{
    public interface IModel
    {
        BoundingSphere Bounds { get; }

        void Draw(Matrix world, Matrix view, Matrix projection);
        void Load(ContentManager contentManager, GraphicsDevice graphicsDevice);
    }
}
