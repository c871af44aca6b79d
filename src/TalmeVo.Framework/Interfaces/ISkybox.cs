namespace TalmeVo.Framework.Interfaces
{
    #region Using Statements
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    #endregion

    /// <summary>
    /// Contract for a skybox, drawn each frame with the device and camera and disposed of by its
    /// owner.
    /// </summary>
    public interface ISkybox
    {
        /// <summary>
        /// Releases the resources held by the skybox.
        /// </summary>
        void Dispose();

        /// <summary>
        /// Draws the specified skybox.
        /// </summary>
        /// <param name="gameTime">The game time.</param>
        /// <param name="graphicsDevice">The graphics device.</param>
        /// <param name="camera">The camera.</param>
        void Draw(GameTime gameTime, GraphicsDevice graphicsDevice, CameraComponent camera);
    }
}
