namespace TalmeVo.Framework.Interfaces
{
    #region Using Statements
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    #endregion

    /// <summary>
    /// Contract for a scene component that is loaded, updated and drawn with a camera.
    /// </summary>
    public interface ISceneComponent
    {
        /// <summary>
        /// Draws the scene component using the specified game time.
        /// </summary>
        /// <param name="gameTime">The game time.</param>
        /// <param name="camera">The camera.</param>
        void Draw(GameTime gameTime, CameraComponent camera);

        /// <summary>
        /// Loads the scene component using the specified content manager.
        /// </summary>
        /// <param name="contentManager">The content manager.</param>
        /// <param name="graphicsDevice">The graphics device.</param>
        void Load(ContentManager contentManager, GraphicsDevice graphicsDevice);

        /// <summary>
        /// Updates the scene component using the specified game time.
        /// </summary>
        /// <param name="gameTime">The game time.</param>
        void Update(GameTime gameTime);
    }
}
