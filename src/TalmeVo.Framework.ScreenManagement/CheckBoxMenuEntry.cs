/*
 * Draws a menu entry as a caption followed by a 20x20 check box, filled when checked and outlined
 * otherwise. The constructor subscribes its own handler to Selected, so each confirm on this entry
 * flips Checked before any other subscribers run. The boxes are built from
 * ScreenManager.GraphicsDevice, which must already exist when an entry is constructed.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using TalmeVo.Framework.Graphics.Primitives;
using TalmeVo.Framework.Input;

namespace TalmeVo.Framework.ScreenManagement
{
	public class CheckBoxMenuEntry : MenuEntry
	{
		private string _caption;

		private Texture2D _outlineBox;
		private Texture2D _filledBox;

		private bool _checkState;

		public string Caption
		{
			get { return _caption; }
			set { _caption = value; }
		}

		public bool Checked
		{
			get { return _checkState; }
			set { _checkState = value; }
		}

		public CheckBoxMenuEntry(string caption, bool checkState) : base()
		{
			// Events.
			Selected += defaultEvent;
			// Properties.
			this._caption = caption;
			this._checkState = checkState;
			// Instance creation.
			this._outlineBox = new RectanglePrimitive(ScreenManager.GraphicsDevice, 20, 20, 2);
			this._filledBox = new RectanglePrimitive(ScreenManager.GraphicsDevice, 20, 20);
		}

		public override void Draw(MenuScreen screen, bool isSelected, GameTime gameTime)
		{
			Color colour = isSelected ? MenuScreen.SelectedEntryColour : MenuScreen.EntryColour;

			double time = gameTime.TotalGameTime.TotalSeconds;

			// Sin(...) + 1 ranges 0..2, so a fully faded-in selection scales the caption between
			// 1.0 and 1.1.
			float pulsate = MenuScreen.PulsateSelected ? (float)System.Math.Sin(time * 6) + 1 : 0;
			float scale = 1 + pulsate * 0.05f * _selectionFade;

			colour *= screen.TransitionAlpha;

			SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
			SpriteFont spriteFont = screen.SpriteFont;

			// Centres the caption on _position using the full width, which includes the box. For
			// example, a caption 80 wide gives width 100 and origin.X 50.
			Vector2 origin = new Vector2(GetWidth(screen) / 2f, GetHeight(screen) / 2f);

			spriteBatch.DrawString(spriteFont, _caption, _position, colour, 0, origin, scale, SpriteEffects.None, 0);

			if (_checkState)
			{
				// With origin (10,10) the box is centred at _position.X + origin.X. In the 80-wide
				// example that puts it at +50, just right of the text ending at +30. The box is
				// drawn without the pulse scale.
				spriteBatch.Draw(_filledBox, _position + new Vector2(origin.X, 0), null, colour, 0, new Vector2(10, 10), 1f, SpriteEffects.None, 0);
			}
			else
			{
				spriteBatch.Draw(_outlineBox, _position + new Vector2(origin.X, 0), null, colour, 0, new Vector2(10, 10), 1f, SpriteEffects.None, 0);
			}
		}

		public override int GetHeight(MenuScreen screen)
		{
			return screen.SpriteFont.LineSpacing;
		}

		public override int GetWidth(MenuScreen screen)
		{
			// The extra 20 reserves room for the box.
			return (int)screen.SpriteFont.MeasureString(_caption).X + 20;
		}

		// Default event handler.
		private void defaultEvent(object sender, PlayerIndexEventArgs e)
		{
			this._checkState = !this._checkState;
		}
	}
}
