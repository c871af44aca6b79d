using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TalmeVo.Framework.Interfaces;

namespace TalmeVo.Framework.Graphics
{
    /// <summary>
    /// A skybox that shows one 2D texture on each inside face of a cube centred on the camera,
    /// drawn first and without depth so everything else covers it.
    /// </summary>
    public class BasicSkybox : ISkybox
    {
        private BasicEffect _effect;
        private Texture2D _texture;
        private VertexPositionTexture[] _vertices;

        public BasicSkybox(Texture2D texture, GraphicsDevice graphicsDevice)
        {
            _texture = texture;
            _effect = new BasicEffect(graphicsDevice);
            _effect.TextureEnabled = true;
            _effect.Texture = texture;

            // Two triangles a face, each face built around its normal as CubePrimitive does.
            Vector3[] normals = { Vector3.Backward, Vector3.Forward, Vector3.Right, Vector3.Left, Vector3.Up, Vector3.Down };
            _vertices = new VertexPositionTexture[36];
            int v = 0;
            foreach (Vector3 normal in normals)
            {
                Vector3 side1 = new Vector3(normal.Y, normal.Z, normal.X);
                Vector3 side2 = Vector3.Cross(normal, side1);
                VertexPositionTexture[] corners =
                {
                    new VertexPositionTexture(normal - side1 - side2, new Vector2(0, 1)),
                    new VertexPositionTexture(normal - side1 + side2, new Vector2(1, 1)),
                    new VertexPositionTexture(normal + side1 + side2, new Vector2(1, 0)),
                    new VertexPositionTexture(normal + side1 - side2, new Vector2(0, 0)),
                };
                foreach (int index in new[] { 0, 1, 2, 0, 2, 3 })
                    _vertices[v++] = corners[index];
            }
        }

        /// <summary>
        /// Frees the effect; the texture belongs to its owner and is kept. Calling it again does
        /// nothing.
        /// </summary>
        public void Dispose()
        {
            if (_effect != null)
                _effect.Dispose();
            _effect = null;
        }

        public void Draw(GameTime gameTime, GraphicsDevice graphicsDevice, CameraComponent camera)
        {
            if (_effect == null)
                return;
            graphicsDevice.RasterizerState = RasterizerState.CullNone;
            graphicsDevice.DepthStencilState = DepthStencilState.None;
            graphicsDevice.BlendState = BlendState.Opaque;
            Vector3 eye = Matrix.Invert(camera.View).Translation;
            // Scaled to half the far plane: every face lies beyond the near plane and every
            // corner short of the far plane, whichever way the camera faces.
            _effect.World = Matrix.CreateScale(camera.FarPlaneDistance / 2) * Matrix.CreateTranslation(eye);
            _effect.View = camera.View;
            _effect.Projection = camera.Projection;
            foreach (EffectPass pass in _effect.CurrentTechnique.Passes)
            {
                pass.Apply();
                graphicsDevice.DrawUserPrimitives(PrimitiveType.TriangleList, _vertices, 0, 12);
            }
            graphicsDevice.DepthStencilState = DepthStencilState.Default;
        }
    }
}
