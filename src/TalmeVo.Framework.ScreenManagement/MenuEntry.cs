using Microsoft.Xna.Framework;
using TalmeVo.Framework.Graphics;
using TalmeVo.Framework.Graphics.Primitives;
using TalmeVo.Framework.Input;

namespace TalmeVo.Framework.ScreenManagement
{
	/// <summary>
	/// Base for one item in a MenuScreen; the screen sets Position and decides which entry is
	/// selected.
	/// </summary>
	public abstract class MenuEntry
	{
		protected Vector2 _position;

		/// <summary>
		/// How selected the entry currently looks, from 0 to 1; used to scale the pulse.
		/// </summary>
		protected float _selectionFade;

		#region Properties

		/// <summary>
		/// The position of the menu entry on the screen.
		/// </summary>
		public Vector2 Position
		{
			get { return _position; }
			set { _position = value; }
		}

		#endregion

		#region Events

		public event System.EventHandler<PlayerIndexEventArgs> Selected;

		#endregion

		#region Constructors

		public MenuEntry()
		{
			// Starts off screen until the menu screen assigns a position.
			_position = new Vector2(-100f, -100f);
			_selectionFade = 0f;
		}

		#endregion

		/// <summary>
		/// Handle drawing of this menu entry.
		/// </summary>
		/// <param name="screen">This menu entry's parent MenuScreen instance.</param>
		/// <param name="isSelected">Whether this menu entry has been selected.</param>
		/// <param name="gameTime">A snapshot of the current game time.</param>
		public abstract void Draw(MenuScreen screen, bool isSelected, GameTime gameTime);

		/// <summary>
		/// Return the height of this menu entry.
		/// </summary>
		/// <param name="screen">This menu entry's parent MenuScreen instance.</param>
		/// <returns>The height of this menu entry.</returns>
		public abstract int GetHeight(MenuScreen screen);

		/// <summary>
		/// Return the width of this menu entry.
		/// </summary>
		/// <param name="screen">This menu entry's parent MenuScreen instance.</param>
		/// <returns>The width of this menu entry.</returns>
		public abstract int GetWidth(MenuScreen screen);

		/// <summary>
		/// Handle updating of this menu entry.
		/// </summary>
		/// <param name="screen">This menu entry's parent MenuScreen instance.</param>
		/// <param name="isSelected">Whether this menu entry has been selected.</param>
		/// <param name="gameTime">A snapshot of the current game time.</param>
		public virtual void Update(MenuScreen screen, bool isSelected, GameTime gameTime)
		{
			// Get how much a menu entry is selected.
			float fade = (float)gameTime.ElapsedGameTime.TotalSeconds * 4;

			// Fade moves 4 per second, so a full change takes 0.25 s, e.g. about 0.067 per frame
			// at 60 frames per second.
			if (isSelected)
			{
				_selectionFade = System.Math.Min(_selectionFade + fade, 1f);
			}
			else
			{
				_selectionFade = System.Math.Max(_selectionFade - fade, 0f);
			}
		}

		/// <summary>
		/// Trigger a selection event.
		/// </summary>
		/// <param name="playerIndex">The player index to control this screen.</param>
		protected internal virtual void OnSelectEntry(Microsoft.Xna.Framework.PlayerIndex playerIndex)
		{
			// No event is raised when there are no handlers.
			if(Selected != null)
			{
				Selected(this, new PlayerIndexEventArgs(playerIndex));
			}
		}
	}
}
