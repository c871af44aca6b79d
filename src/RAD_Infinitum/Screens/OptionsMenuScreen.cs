/*
 * Menu screen for choosing difficulty and, when a controlling player is set, the invert-Y option,
 * followed by a Back entry. Load builds the entries in that order and reads the current settings
 * and the allowed difficulty range. HandleInput changes the values with left and right. Update
 * writes them back to GameSettings and refreshes the entry text every frame. Entry positions are
 * recomputed so the list slides in from the left and out to the right during transitions.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using TalmeVo.Framework.Audio;
using TalmeVo.Framework.Input;
using TalmeVo.Framework.ScreenManagement;

namespace RAD_Infinitum.Screens
{
  public class OptionsMenuScreen : MenuScreen
  {
    /// <summary>
    /// Difficulty names are indexed by _difVal. _difMin and _difMax limit which of the four names
    /// can be reached, and Load replaces both values.
    /// </summary>
    private string[] _difOptions = new []{ "Easy", "Novice", "Veteran", "Psychopath" };
    private int _difVal = 1;
    private int _difMin = 1;
    private int _difMax = 2;
    private bool _invertState = true;
    private Texture2D _backgroundTexture;
    private SpriteBatch _spriteBatch;
    private Viewport _viewport;

    public OptionsMenuScreen()
      : base(" ") { }

    /// <summary>
    /// Draws the background of the menu screen.
    /// </summary>
    public override void Draw(GameTime gameTime)
    {
      _spriteBatch.Begin();
      // Not with screen transition, just draw like this
      _spriteBatch.Draw(_backgroundTexture, _viewport.Bounds, Color.White);
      _spriteBatch.End();

      // Base Draw
      base.Draw(gameTime);
    }

    /// <summary>
    /// Event handler for handling user input.
    /// </summary>
    public override void HandleInput(GameTime gameTime)
    {
      PlayerIndex playerIndex;
      // moving up or down through the entries
      if (InputManager.IsPressed(Buttons.LeftThumbstickUp, ControllingPlayer, out playerIndex) ||
          InputManager.IsPressed(Buttons.LeftThumbstickDown, ControllingPlayer, out playerIndex) ||
          InputManager.IsPressed(Buttons.DPadUp, ControllingPlayer, out playerIndex) ||
          InputManager.IsPressed(Buttons.DPadDown, ControllingPlayer, out playerIndex))
      {
        // Play 'Change' sound
        AudioManager.Play("Change");
      }

      // Left and right act on the selected entry: entry 0 steps the difficulty, and entry 1 flips
      // invert-Y, with either direction toggling it.
      if (InputManager.IsPressed(Buttons.LeftThumbstickLeft, ControllingPlayer, out playerIndex) ||
          InputManager.IsPressed(Buttons.DPadLeft, ControllingPlayer, out playerIndex))
      {
        if (SelectedEntry == 0)
        {
          _difVal--;
          AudioManager.Play("Change");
        }
        else if (SelectedEntry == 1)
        {
          _invertState = !_invertState;
          AudioManager.Play("Change");
        }
      }
      else if (InputManager.IsPressed(Buttons.LeftThumbstickRight, ControllingPlayer, out playerIndex) ||
               InputManager.IsPressed(Buttons.DPadRight, ControllingPlayer, out playerIndex))
      {
        if (SelectedEntry == 0)
        {
          // Stepping past either end wraps around. With a range of 1 to 2, right from 2 gives 3,
          // which becomes 1, and left from 1 gives 0, which becomes 2.
          _difVal++;
          AudioManager.Play("Change");
        }
        else if (SelectedEntry == 1)
        {
          _invertState = !_invertState;
          AudioManager.Play("Change");
        }
      }

      // Validate difficulty index's
      if (_difVal > _difMax)
        _difVal = _difMin;
      else if (_difVal < _difMin)
        _difVal = _difMax;

      // base handle user input
      base.HandleInput(gameTime);
    }

    public override void Load(ContentManager contentManager, GraphicsDevice graphicsDevice)
    {
      _backgroundTexture = contentManager.Load<Texture2D>(@"Textures\Background");
      _spriteBatch = new SpriteBatch(graphicsDevice);
      _viewport = graphicsDevice.Viewport;

      // Difficulty Entry
      var difEntry = new TextMenuEntry("Difficulty : Novice");
      EntryList.Add(difEntry);

      // Invert Input Entry
      if (ControllingPlayer != null)
      {
        // The invert entry exists only when there is a controlling player; without one, Back
        // becomes entry 1.
        _invertState = GameSettings.GetInvertY(ControllingPlayer.Value);
        var invertMenu = new TextMenuEntry(_invertState ? "Invert Y movement : ON" : "Invert Y movement : OFF");
        EntryList.Add(invertMenu);
      }

      // Back Entry
      var backEntry = new TextMenuEntry("Back");
      // Choosing Back plays the confirm sound and closes the screen.
      backEntry.Selected += (o, s) =>
        {
          // Play 'Confirm' sound
          AudioManager.Play("Confirm");
          ExitScreen();
        };
      EntryList.Add(backEntry);

      // Setup difficulty values
      _difVal = GameSettings.Difficulty;
      // Easy (index 0) is reachable only when it is enabled, and Psychopath (index 3) only when
      // very hard is enabled. The loaded difficulty is not brought into this range until input is
      // handled.
      if (GameSettings.EnableEasy)
        _difMin = 0;
      else
        _difMin = 1;

      if (GameSettings.EnableVeryHard)
        _difMax = 3;
      else
        _difMax = 2;

      // Base load
      base.Load(contentManager, graphicsDevice);

      // Fonts
      SpriteFont = contentManager.Load<SpriteFont>(@"Fonts\Moire20");
    }

    /// <summary>
    /// Backing out plays the same confirm sound as the Back entry before the base cancel handling
    /// runs.
    /// </summary>
    protected override void OnCancel(PlayerIndex playerIndex)
    {
      // Play 'Confirm' sound
      AudioManager.Play("Confirm");
      base.OnCancel(playerIndex);
    }
    
    public override void Update(GameTime gameTime, bool hasFocus, bool covered)
    {
      // This runs every frame, so the chosen difficulty and invert setting reach GameSettings at
      // once, not only when the screen is left.
      var difEntry = EntryList[0] as TextMenuEntry;
      if (difEntry != null)
      {
        difEntry.Text = "Difficulty : " + _difOptions[_difVal];
        GameSettings.Difficulty = _difVal;
      }

      var invertMenu = EntryList[1] as TextMenuEntry;
      // The ControllingPlayer check also keeps the Back entry's text from being overwritten when
      // there is no invert entry at index 1.
      if (invertMenu != null && ControllingPlayer != null)
      {
        GameSettings.SetInvertY(ControllingPlayer.Value, _invertState);
        invertMenu.Text = _invertState ? "Invert Y movement : ON" : "Invert Y movement : OFF";
      }

      // Base Update
      base.Update(gameTime, hasFocus, covered);
    }

    /// <summary>
    /// Updates the locations of the Menu Entry.
    /// </summary>
    protected override void UpdateEntryLocations()
    {
      // Make the menu slide into place during transitions
      // Using a exponential transition
      var transitionOffset = (float)Math.Pow(TransitionPosition, 2);
      
      // Get the safe area
      var area = ScreenManager.GraphicsDevice.Viewport.TitleSafeArea;
      // The first entry sits a quarter of the safe-area height above its bottom, which is 540 for
      // a 720-pixel area at Y 0. Each later entry goes below the previous one by that entry's
      // height.
      var position = new Vector2(0, area.Y + area.Height - (area.Height / 4.0f));

      for (int i = 0; i < EntryList.Count; ++i)
      {
        var entry = EntryList[i];
        // each entry is to be centred horizontally
        position.X = area.X + (area.Width / 2.0f);

        // Squaring TransitionPosition eases the slide. At 0.5 the offset is 0.25, so entries sit
        // 64 pixels left of centre while transitioning on, or 128 pixels right otherwise.
        if (ScreenState == ScreenState.Transition_On)
          position.X = position.X - (transitionOffset * 256.0f);
        else
          position.X = position.X + (transitionOffset * 512.0f);

        entry.Position = position;

        position.Y = position.Y + entry.GetHeight(this);
      }
    }
  }
}
