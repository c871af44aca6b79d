namespace TalmeVo.Framework.Interfaces
{
    #region Using Statements
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    #endregion

    /// <summary>
    /// Contract for components that load their content and report whether loading has happened.
    /// </summary>
    public interface ILoadableComponent
    {
        /// <summary>
        /// Gets a value indicating whether this <see cref="ILoadableComponent"/> is loaded.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if loaded; otherwise, <c>false</c>.
        /// </value>
        bool Loaded { get; }

        /// <summary>
        /// Loads the scene component using the specified content manager.
        /// </summary>
        /// <param name="contentManager">The content manager.</param>
        /// <param name="graphicsDevice">The graphics device.</param>
        void Load(ContentManager contentManager, GraphicsDevice graphicsDevice);
    }
}
