namespace TalmeVo.Framework.Interfaces
{
    #region Using Statements
    using System;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework;
    #endregion

    /// <summary>
    /// Contract for a drawable primitive that holds graphics resources, so callers must dispose of
    /// it when finished.
    /// </summary>
    public interface IPrimitive : IDisposable
    {
        /// <summary>
        /// Gets or sets the rasterizer state.
        /// </summary>
        /// <value>
        /// The rasterizer state.
        /// </value>
        RasterizerState RasterizerState { get; set; }

        /// <summary>
        /// Draws with the specified effect.
        /// </summary>
        /// <param name="effect">The effect.</param>
        void Draw(Effect effect);

        /// <summary>
        /// Draws the specified world.
        /// </summary>
        /// <param name="world">The world.</param>
        /// <param name="view">The view.</param>
        /// <param name="projection">The projection.</param>
        /// <param name="colour">The colour.</param>
        void Draw(Matrix world, Matrix view, Matrix projection, Color colour);
    }
}
