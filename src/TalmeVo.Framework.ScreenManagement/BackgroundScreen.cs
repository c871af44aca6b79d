using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TalmeVo.Framework.ScreenManagement
{
	/// <summary>
	/// Fills the whole viewport with a tinted texture that fades in and out.
	/// </summary>
	public class BackgroundScreen : GameScreen
	{
		#region Fields

		private Color _backgroundColour;
		private Texture2D _backgroundTexture;

		#endregion
		#region Properties

		public Color BackgroundColour
		{
			get { return _backgroundColour; }
			set { _backgroundColour = value; }
		}

		public Texture2D BackgroundTexture
		{
			get { return _backgroundTexture; }
			set { _backgroundTexture = value; }
		}

		#endregion

		#region Constructors

		public BackgroundScreen()
		{
			TransitionOffTime = System.TimeSpan.FromSeconds(0.5);
			TransitionOnTime = System.TimeSpan.FromSeconds(0.5);

			_backgroundColour = Color.Black;
			// With no texture given, the blank texture is tinted black to give a plain black
			// background.
			_backgroundTexture = ScreenManager.BlankTexture;
		}

		public BackgroundScreen(Texture2D backgroundTexture)
		{
			TransitionOffTime = System.TimeSpan.FromSeconds(0.5);
			TransitionOnTime = System.TimeSpan.FromSeconds(0.5);

			// A white tint draws the supplied texture with its own colours.
			_backgroundColour = Color.White;
			_backgroundTexture = backgroundTexture;
		}

		#endregion

		public override void Draw(GameTime gameTime)
		{
			// If we don't have a background to draw, get out.
			if (_backgroundTexture == null)
			{
				// A null texture draws nothing.
				return;
			}

			// Pointer to the screen manager's sprite batch instance.
			SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
			// Pointer to the screen manager's graphics device instsance.
			GraphicsDevice graphicsDevice = ScreenManager.GraphicsDevice;
			// Pointer to the entire viewport represented as a rectangle.
			Rectangle viewport = new Rectangle(graphicsDevice.Viewport.X, graphicsDevice.Viewport.Y, graphicsDevice.Viewport.Width, graphicsDevice.Viewport.Height);

			spriteBatch.Begin();

			// Draw the background and fade it out if necessary.
			spriteBatch.Draw(_backgroundTexture, viewport, _backgroundColour * TransitionAlpha);

			spriteBatch.End();

			base.Draw(gameTime);
		}

		public override void Update(GameTime gameTime, bool hasFocus, bool covered)
		{
			// Covered is always passed as false, so screens on top never fade this one out; only
			// exiting does.
			base.Update(gameTime, hasFocus, false);
		}
	}
}
