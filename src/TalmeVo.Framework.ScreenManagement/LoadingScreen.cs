using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace TalmeVo.Framework.ScreenManagement
{
	/// <summary>
	/// A screen for showing loading tasks that might take a long time (i.e.: Loading etc.).
	/// </summary>
	internal class LoadingScreen : GameScreen
	{
		#region Fields

		private Texture2D _backgroundTexture;

		private bool _loadingIsSlow;
		private bool _otherScreensAreGone;

		private GameScreen[] _screensToLoad;

		private SpriteFont _spriteFont;
		private string _text;

		#endregion

		#region Constructors

		internal LoadingScreen(GameScreen[] screensToLoad, bool loadingIsSlow, string text, SpriteFont spriteFont, Texture2D backgroundTexture)
		{
			_backgroundTexture = backgroundTexture;
			_loadingIsSlow = loadingIsSlow;
			_screensToLoad = screensToLoad;
			_spriteFont = spriteFont;
			_text = text;

			// Only the on time is set; with a zero off time, ExitScreen removes this screen at
			// once.
			TransitionOnTime = System.TimeSpan.FromSeconds(0.5);
		}

		#endregion

		public override void Draw(GameTime gameTime)
		{
			// If we are the only active screen (and are transitioned on), that means all the previous screens have been removed.
			if((this.ScreenState == ScreenState.Active) && (ScreenManager.GetScreens().Length == 1))
			{
				_otherScreensAreGone = true;
			}

			// If necessary, draw some loading text.
			if (_loadingIsSlow)
			{
				var spriteBatch = ScreenManager.SpriteBatch;
				var viewport = ScreenManager.GraphicsDevice.Viewport;
				var viewportSize = new Vector2(viewport.Width, viewport.Height);

				var colour = Color.White * TransitionAlpha;

				spriteBatch.Begin();

				if(_backgroundTexture != null)
				{
					spriteBatch.Draw(_backgroundTexture, viewport.Bounds, colour);
				}

				if ((_spriteFont != null) && (!string.IsNullOrEmpty(_text)))
				{
					var textSize = _spriteFont.MeasureString(_text);
					// Centres the text in the viewport, e.g. an 800x600 viewport with 200x40 text
					// puts it at (300, 280) from the viewport origin.
					var position = new Vector2(viewport.X, viewport.Y) + ((viewportSize - textSize) / 2);

					spriteBatch.DrawString(_spriteFont, _text, position, colour);
				}

				spriteBatch.End();
			}

			base.Draw(gameTime);
		}

		public override void Update(GameTime gameTime, bool hasFocus, bool covered)
		{
			base.Update(gameTime, hasFocus, covered);

			// If all the screens are gone, remove this screen and show the next screen(s).
			if(_otherScreensAreGone)
			{
				// Removed before the new screens are added; null entries are skipped and the rest
				// keep their array order.
				ScreenManager.RemoveScreen(this);

				// Show the screen(s).
				for(var i = 0; i < _screensToLoad.Length; i++)
				{
					if(_screensToLoad[i] != null)
					{
						ScreenManager.AddScreen(_screensToLoad[i], ControllingPlayer);
					}
				}
			}
		}
	}
}
