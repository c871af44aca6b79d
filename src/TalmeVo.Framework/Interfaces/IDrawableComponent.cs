namespace TalmeVo.Framework.Interfaces
{
    #region Using Statements
    using Microsoft.Xna.Framework;
    using TalmeVo.Framework.Interfaces;
    #endregion

    /// <summary>
    /// Contract for components that draw through a camera, can be shown or hidden, and are drawn in
    /// a set order.
    /// </summary>
    public interface IDrawableComponent
    {
        /// <summary>
        /// Gets or sets the draw order.
        /// </summary>
        /// <value>
        /// The draw order.
        /// </value>
        int DrawOrder { get; set; }
       
        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="IDrawableComponent"/> is visible.
        /// </summary>
        /// <value>
        /// <c>true</c> if visible; otherwise, <c>false</c>.
        /// </value>
        bool Visible { get; set; }

        /// <summary>
        /// Draws the scene component using the specified game time.
        /// </summary>
        /// <param name="gameTime">The game time.</param>
        /// <param name="camera">The camera.</param>
        void Draw(GameTime gameTime, CameraComponent camera);

        /// <summary>
        /// Gets the enclosing drawable area of this <see cref="IDrawableComponent"/>.
        /// </summary>
        BoundingBox GetDrawableArea();
    }
}
