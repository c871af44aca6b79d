/*
 * Shows a sprite as a menu entry, tinted and pulsed like text entries. The sprite is loaded in the
 * constructor, so ScreenManager's content manager and graphics device must be ready first. Its
 * size is cached there for layout.
 */
using Microsoft.Xna.Framework;
using TalmeVo.Framework.Graphics;

namespace TalmeVo.Framework.ScreenManagement
{
	public class SpriteMenuEntry : MenuEntry
	{
		private ISprite _sprite;
		private int _width, _height;

		public SpriteMenuEntry(ISprite sprite)
			: base()
		{
			this._sprite = sprite;
			this._sprite.Load(ScreenManager.ContentManager, ScreenManager.GraphicsDevice);

			this._height = this._sprite.Height;
			this._width = this._sprite.Width;

			// Centring the origin makes _position the sprite's centre, matching how MenuScreen
			// lays out entries.
			this._sprite.Origin = new Vector2(_width / 2f, _height / 2f);
		}

		public override void Draw(MenuScreen screen, bool isSelected, GameTime gameTime)
		{
			_sprite.Position = _position;
			_sprite.Colour = (isSelected ?  MenuScreen.SelectedEntryColour : MenuScreen.EntryColour) * screen.TransitionAlpha;

			var time = gameTime.TotalGameTime;

			float pulsate = MenuScreen.PulsateSelected ? (float)System.Math.Sin(time.TotalSeconds * 6) + 1 : 0;
			// Same pulse as text entries: scale stays 1 when unselected and ranges from 1.0 to 1.1
			// when _selectionFade is 1.
			_sprite.Scale = new Vector2(1 + pulsate * 0.05f * _selectionFade);

			var spriteBatch = ScreenManager.SpriteBatch;
			_sprite.Draw(spriteBatch);
		}

		public override int GetHeight(MenuScreen screen)
		{
			return _height;
		}

		public override int GetWidth(MenuScreen screen)
		{
			return _width;
		}
	}
}
