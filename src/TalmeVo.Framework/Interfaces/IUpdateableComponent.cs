namespace TalmeVo.Framework.Interfaces
{
    #region Using Statements
    using Microsoft.Xna.Framework;
    #endregion

    /// <summary>
    /// Contract for components updated each frame, which can be switched off and run in a set
    /// order.
    /// </summary>
    public interface IUpdateableComponent
    {
        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="IUpdateableComponent"/> is enabled.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if enabled; otherwise, <c>false</c>.
        /// </value>
        bool Enabled { get; set; }

        /// <summary>
        /// Gets or sets the update order.
        /// </summary>
        /// <value>
        /// The update order.
        /// </value>
        int UpdateOrder { get; set; }

        /// <summary>
        /// Updates the scene component using the specified game time.
        /// </summary>
        /// <param name="gameTime">The game time.</param>
        void Update(GameTime gameTime);
    }
}
