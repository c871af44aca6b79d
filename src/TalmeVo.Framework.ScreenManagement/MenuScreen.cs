using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using TalmeVo.Framework.Graphics;
using TalmeVo.Framework.Input;
using TalmeVo.Resources;

namespace TalmeVo.Framework.ScreenManagement
{
	/// <summary>
	/// Base screen for a vertical list of MenuEntry items with a title drawn as text or, when the
	/// title is empty, as a sprite.
	/// </summary>
	public abstract class MenuScreen : GameScreen
	{
		#region Fields

		/// <summary>
		/// These settings are static, so changing one affects every menu screen.
		/// </summary>
		static Color _entryColour = Color.White;
		static InputOptions _menuCancel = new InputOptions(new Buttons[] { Buttons.B, Buttons.Back }, new Keys[] { Keys.Escape, Keys.Back });
		static InputOptions _menuConfirm = new InputOptions(new Buttons[] { Buttons.A, Buttons.Start }, new Keys[] { Keys.Enter, Keys.Space });
		static InputOptions _menuSelectionDown = new InputOptions(new Buttons[] { Buttons.DPadDown, Buttons.LeftThumbstickDown }, new Keys[] { Keys.Down, Keys.S });
		static InputOptions _menuSelectionLeft = new InputOptions(new Buttons[] { Buttons.DPadLeft, Buttons.LeftThumbstickLeft }, new Keys[] { Keys.Left, Keys.A });
		static InputOptions _menuSelectionRight = new InputOptions(new Buttons[] { Buttons.DPadRight, Buttons.LeftThumbstickRight }, new Keys[] { Keys.Right, Keys.D });
		static InputOptions _menuSelectionUp = new InputOptions(new Buttons[] { Buttons.DPadUp, Buttons.LeftThumbstickUp }, new Keys[] { Keys.Up, Keys.W });
		static bool _pulsateSelected = true;
		static Color _titleColour = Color.White;
		static Color _selectedEntryColour = Color.Gold;

		List<MenuEntry> _entryList = new List<MenuEntry>();

		/// <summary>
		/// Index into _entryList; HandleInput keeps it within 0 and Count - 1 after each move.
		/// </summary>
		int _selectedEntry = 0;

		bool _loopEntries = true;

		ISprite _sprite;

		SpriteFont _spriteFont;

		string _title;

		#endregion

		#region Properties

		public static Color EntryColour
		{
			get { return _entryColour; }
			set { _entryColour = value; }
		}

		/// <summary>
		/// The input assigned to the cancel menu action.
		/// </summary>
		public static InputOptions MenuCancel
		{
			get { return _menuCancel; }
			set { _menuCancel = value; }
		}

		/// <summary>
		/// The input assigned to the confim menu action.
		/// </summary>
		public static InputOptions MenuConfirm
		{
			get { return _menuConfirm; }
			set { _menuConfirm = value; }
		}

		/// <summary>
		/// The input assigned to the 'move selection down' menu action.
		/// </summary>
		public static InputOptions MenuSelectionDown
		{
			get { return _menuSelectionDown; }
			set { _menuSelectionDown = value; }
		}

		/// <summary>
		/// The input assigned to the 'move selection left' menu action.
		/// </summary>
		public static InputOptions MenuSelectionLeft
		{
			get { return _menuSelectionLeft; }
			set { _menuSelectionLeft = value; }
		}

		/// <summary>
		/// The input assigned to the 'move selection right' menu action.
		/// </summary>
		public static InputOptions MenuSelectionRight
		{
			get { return _menuSelectionRight; }
			set { _menuSelectionRight = value; }
		}

		/// <summary>
		/// The input assigned to the 'move selection up' menu action.
		/// </summary>
		public static InputOptions MenuSelectionUp
		{
			get { return _menuSelectionUp; }
			set { _menuSelectionUp = value; }
		}

		/// <summary>
		/// Whether or not the selected menu item's colour will pulse based on its alpha value.
		/// </summary>
		public static bool PulsateSelected
		{
			get { return _pulsateSelected; }
			set { _pulsateSelected = value; }
		}

		/// <summary>
		/// The colour used to draw the selected menu entry.
		/// </summary>
		public static Color SelectedEntryColour
		{
			get { return _selectedEntryColour; }
			set { _selectedEntryColour = value; }
		}

		public static Color TitleColour
		{
			get { return _titleColour; }
			set { _titleColour = value; }
		}

		/// <summary>
		/// This screen's list of menu entries.
		/// </summary>
		protected List<MenuEntry> EntryList
		{
			get { return _entryList; }
		}

		public bool LoopEntries
		{
			get { return _loopEntries; }
			set { _loopEntries = value; }
		}

		/// <summary>
		/// The index of the currently selected menu entry.
		/// </summary>
		protected int SelectedEntry
		{
			get { return _selectedEntry; }
			set { _selectedEntry = value; }
		}

		/// <summary>
		/// This screen's SpriteFont instance.
		/// </summary>
		public SpriteFont SpriteFont
		{
			get { return _spriteFont; }
			set { _spriteFont = value; }
		}

		public string Title
		{
			get { return _title; }
			set { _title = value; }
		}

		#endregion

		#region Constructors

		public MenuScreen(string title)
		{
			this._title = title;
			// The font is read once here, so this screen keeps the font the manager had at
			// construction.
			this._spriteFont = ScreenManager.SpriteFont;
		}

		/// <summary>
		/// The empty title makes Draw show the sprite in the title's place.
		/// </summary>
		public MenuScreen(ISprite sprite) : this("")
		{
			this._sprite = sprite;
		}

		#endregion

		#region Load

		public override void Load(ContentManager contentManager, GraphicsDevice graphicsDevice)
		{
			if(_sprite != null)
			{
				_sprite.Load(contentManager, graphicsDevice);
				// A centred origin makes the sprite's Position its centre, like the title text's
				// origin; the 1.25 scale matches the text title scale.
				_sprite.Origin = new Vector2(_sprite.Width / 2f, _sprite.Height / 2f);
				_sprite.Scale = new Vector2(1.25f);
			}

			// Load the screen normally.
			base.Load(contentManager, graphicsDevice);
		}

		#endregion

		#region Draw/Update

		public override void Draw(GameTime gameTime)
		{
			// Update the locations.
			UpdateEntryLocations();

			// Pointer to the graphics device instance.
			GraphicsDevice graphicsDevice = ScreenManager.GraphicsDevice;
			// Pointer to the title safe area within the current viewport.
			Rectangle titleSafeArea = graphicsDevice.Viewport.TitleSafeArea;

			// Pointer to the SpriteBatch used by this screen manager.
			SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
			spriteBatch.Begin();

			// Draw each menu entry.
			for(int i = 0; i < _entryList.Count; i++)
			{
				MenuEntry menuEntry = _entryList[i];
				
				// A menu that is not active (covered, unfocused or fading off) draws no entry as
				// selected.
				bool isSelected = IsActive && (i == _selectedEntry);
				menuEntry.Draw(this, isSelected, gameTime);
			}

			// Make the title slide in/out of view vertically.
			float transitionOffset = (float)System.Math.Pow(TransitionPosition, 2);
			// Horizontally centred and a tenth of the way down the title safe area.
			Vector2 titlePosition = new Vector2(titleSafeArea.X + (titleSafeArea.Width / 2f), titleSafeArea.Y + (titleSafeArea.Height / 10f));
			Color titleColour = _titleColour * TransitionAlpha;
			titlePosition.Y -= transitionOffset * 100;

			// A non-empty title always wins; the sprite is drawn only when the title is null or
			// empty.
			if (!string.IsNullOrEmpty(_title))
			{
				// Half the text size as origin centres the title on its position.
				var titleOrigin = _spriteFont.MeasureString(_title) / 2;
				spriteBatch.DrawString(_spriteFont, _title, titlePosition, titleColour, 0, titleOrigin, 1.25f, SpriteEffects.None, 0);
			}
			else if (_sprite != null)
			{
				_sprite.Position = titlePosition;
				_sprite.Colour = Color.White * TransitionAlpha;
				_sprite.Draw(spriteBatch);
			}

			spriteBatch.End();

			// Draw normally afterwards.
			base.Draw(gameTime);
		}

		public override void HandleInput(GameTime gameTime)
		{
			// Pointer to which player index has activated a given input action.
			PlayerIndex playerIndex;

			// Did the player cancel this action?
			if (MenuCancel.IsPressed(ControllingPlayer, out playerIndex))
			{
				OnCancel(playerIndex);
			}
			// Did the player confrim this action?
			else if (MenuConfirm.IsPressed(ControllingPlayer, out playerIndex))
			{
				OnConfirm(_selectedEntry, playerIndex);
			}
			// Did the player perform the 'selection down' action?
			else if (MenuSelectionDown.IsPressed(ControllingPlayer, out playerIndex))
			{
				// Without looping, moving past the last entry stays on the last entry.
				_selectedEntry++;

				// Are we ended up going beyond the maximum entry index?
				if (_selectedEntry >= _entryList.Count)
				{
					// Loop back to the first entry.
					if (_loopEntries)
					{
						_selectedEntry = 0;
					}
					else
					{
						_selectedEntry = _entryList.Count - 1;
					}
				}
			}
			// Did the player perform the 'selection up' action?
			else if (MenuSelectionUp.IsPressed(ControllingPlayer, out playerIndex))
			{
				// Without looping, moving above the first entry stays on the first entry.
				_selectedEntry--;

				// Are we ended up going below the minimum entry index?
				if (_selectedEntry < 0)
				{
					// Loop around to the last entry.
					if (_loopEntries)
					{
						_selectedEntry = _entryList.Count - 1;
					}
					else
					{
						_selectedEntry = 0;
					}
				}
			}

			// Handle the input normally.
			base.HandleInput(gameTime);
		}

		public override void Update(GameTime gameTime, bool hasFocus, bool covered)
		{
			// Update this screen normally.
			base.Update(gameTime, hasFocus, covered);

			// Update each menu entry
			for (int i = 0; i < _entryList.Count; i++)
			{
				// Uses the same rule as Draw so each entry's selection fade matches its highlight.
				bool isSelected = IsActive && (i == _selectedEntry);
				_entryList[i].Update(this, isSelected, gameTime);
			}
		}

		#endregion

		#region Events

		/// <summary>
		/// By default cancelling exits the screen, with its transition off if it has one.
		/// </summary>
		protected virtual void OnCancel(PlayerIndex playerIndex)
		{
			ExitScreen();
		}

		protected virtual void OnConfirm(int entryIndex, PlayerIndex playerIndex)
		{
			_entryList[entryIndex].OnSelectEntry(playerIndex);
		}

		#endregion

		/// <summary>
		/// How this menu screen should position its assorted menu entries.
		/// </summary>
		protected virtual void UpdateEntryLocations()
		{
			// Make text fly in/out of view sideways.
			float transitionOffset = (float)System.Math.Pow(TransitionPosition, 2);

			// Entries start 175 pixels from the top of the viewport, not of the title safe area.
			Vector2 position = new Vector2(0f, 175f);

			// Pointer to the title safe area within the current viewport.
			Rectangle titleSafeArea = ScreenManager.GraphicsDevice.Viewport.TitleSafeArea;

			for (int i = 0; i < _entryList.Count; i++)
			{
				MenuEntry menuEntry = _entryList[i];

				// X is reset for each entry, so every entry gets the same sideways offset.
				position.X = titleSafeArea.X + (titleSafeArea.Width / 2f);
				// Entries slide in from the left by up to 256 pixels and out to the right by up to
				// 512; when Active the position is 0, so there is no offset.
				if (ScreenState == ScreenState.Transition_On)
				{
					position.X -= transitionOffset * 256;
				}
				else
				{
					position.X += transitionOffset * 512;
				}

				menuEntry.Position = position;
				// Each entry sits directly below the previous one, spaced by its own height.
				position.Y += menuEntry.GetHeight(this);
			}
		}
	}
}
