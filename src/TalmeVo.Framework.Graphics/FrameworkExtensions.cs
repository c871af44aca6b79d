/*
 * Extension methods that install a skybox on a scene, disposing any previous one first. A
 * Texture2D makes a BasicSkybox built with the shared graphics device, and a TextureCube makes a
 * SkySphere built with the shared content manager.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

using TalmeVo.Framework.Graphics.Materials;
using TalmeVo.Framework.Interfaces;
using TalmeVo.Framework;

namespace TalmeVo.Framework.Graphics
{
    public static class FrameworkExtensions
    {
        public static void EnableSkybox(this Scene scene, Texture2D texture)
        {
            if (scene.Skybox != null)
            {
                scene.Skybox.Dispose();
            }

            scene.Skybox = new BasicSkybox(texture, SceneManager.GraphicsDevice);
        }

        public static void EnableSkybox(this Scene scene, TextureCube textureCube)
        {
            if (scene.Skybox != null)
            {
                scene.Skybox.Dispose();
            }

            scene.Skybox = new SkySphere(SceneManager.ContentManager, textureCube);
        }
    }
}
