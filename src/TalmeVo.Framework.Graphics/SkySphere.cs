using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using TalmeVo.Framework.Graphics.Primitives;
using TalmeVo.Framework.Interfaces;

namespace TalmeVo.Framework.Graphics
{
    /// <summary>
    /// A skybox that samples a cube map on a sphere centred on the camera, drawn first and
    /// without depth so everything else covers it.
    /// </summary>
    public class SkySphere : ISkybox
    {
        private Effect _effect;
        private SpherePrimitive _sphere;
        private TextureCube _texture;

        public SkySphere(ContentManager contentManager, TextureCube texture)
        {
            // The effect is a shared content asset: it is cloned, and the clone is this sky's own.
            _effect = contentManager.Load<Effect>("Effects\\SkySphere").Clone();
            _texture = texture;
        }

        /// <summary>
        /// Frees the sphere; the cube map belongs to the content manager and is kept. Calling it
        /// again does nothing.
        /// </summary>
        public void Dispose()
        {
            if (_sphere != null)
                _sphere.Dispose();
            _sphere = null;
        }

        public void Draw(GameTime gameTime, GraphicsDevice graphicsDevice, CameraComponent camera)
        {
            // The sphere is seen from inside and sits behind everything, so nothing is culled and
            // no depth is written.
            if (_sphere == null)
            {
                _sphere = new SpherePrimitive(graphicsDevice, 2.0f);
                _sphere.RasterizerState = RasterizerState.CullNone;
            }
            graphicsDevice.DepthStencilState = DepthStencilState.None;
            graphicsDevice.BlendState = BlendState.Opaque;
            Vector3 eye = Matrix.Invert(camera.View).Translation;
            _effect.Parameters["World"].SetValue(Matrix.CreateTranslation(eye));
            _effect.Parameters["View"].SetValue(camera.View);
            _effect.Parameters["Projection"].SetValue(camera.Projection);
            _effect.Parameters["SkyboxTexture"].SetValue(_texture);
            _sphere.Draw(_effect);
            graphicsDevice.DepthStencilState = DepthStencilState.Default;
        }
    }
}
