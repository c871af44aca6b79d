/*
 * Shows the difficulty choice before play. Load adds Novice and Veteran always, adds Easy and
 * Psychopath only when GameSettings enables them, and wires every entry to one handler. That
 * handler turns the chosen text into a difficulty number, loads PlayingScreen, stops the menu
 * music and starts the engine sound. Input handling adds sounds for navigation and confirmation.
 * Entries are stacked from three quarters of the way down the title-safe area and slide sideways
 * during screen transitions.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using TalmeVo.Framework.Audio;
using TalmeVo.Framework.Input;
using TalmeVo.Framework.ScreenManagement;

namespace RAD_Infinitum.Screens
{
    public class DifficultyMenuScreen : MenuScreen
    {
        public DifficultyMenuScreen()
            : base(" ")
        {
        }

        public override void HandleInput(GameTime gameTime)
        {
            PlayerIndex playerIndex;
            // This only plays a sound. The selection itself is moved by base.HandleInput, and the
            // || chain stops at the first press it finds.
            if (InputManager.IsPressed(Buttons.DPadDown, ControllingPlayer, out playerIndex)
                || InputManager.IsPressed(Buttons.DPadUp, ControllingPlayer, out playerIndex)
                || InputManager.IsPressed(Buttons.LeftThumbstickDown, ControllingPlayer, out playerIndex)
                || InputManager.IsPressed(Buttons.LeftThumbstickUp, ControllingPlayer, out playerIndex))
            {
                AudioManager.Play("Change");
            }

            base.HandleInput(gameTime);
        }

        protected override void OnConfirm(int entryIndex, PlayerIndex playerIndex)
        {
            AudioManager.Play("Confirm");
            base.OnConfirm(entryIndex, playerIndex);
        }

        public override void Load(ContentManager contentManager, GraphicsDevice graphicsDevice)
        {
            // Entry text is also the key that entry_Selected matches on, so renaming an entry here
            // needs the same change there.
            TextMenuEntry entry = null;

            if (GameSettings.EnableEasy)
            {
                entry = new TextMenuEntry("Easy");
                entry.Selected += entry_Selected;
                EntryList.Add(entry);
            }

            entry = new TextMenuEntry("Novice");
            entry.Selected += entry_Selected;
            EntryList.Add(entry);

            entry = new TextMenuEntry("Veteran");
            entry.Selected += entry_Selected;
            EntryList.Add(entry);

            if (GameSettings.EnableVeryHard)
            {
                entry = new TextMenuEntry("Psychopath");
                entry.Selected += entry_Selected;
                EntryList.Add(entry);
            }

            base.Load(contentManager, graphicsDevice);
            SpriteFont = contentManager.Load<SpriteFont>("Fonts\\Moire20");
        }

        protected override void UpdateEntryLocations()
        {
            // Squaring the transition position eases the slide. For example, a position of 0.5
            // gives 0.25, which shifts entries 64 pixels left while transitioning on and 128
            // pixels right otherwise.
            float transitionOffset = (float)Math.Pow(TransitionPosition, 2.0);
            Rectangle titleSafeArea = ScreenManager.GraphicsDevice.Viewport.TitleSafeArea;
            // Entries start at three quarters of the safe height. For example, a safe area with Y
            // 36 and height 648 gives a start of 36 + 648 - 162 = 522.
            Vector2 position = new Vector2(0f, titleSafeArea.Y + titleSafeArea.Height - titleSafeArea.Height / 4f);

            for (int i = 0; i < EntryList.Count; i++)
            {
                MenuEntry menuEntry = EntryList[i];
                // X is reset to the horizontal centre for each entry before its slide offset is
                // applied.
                position.X = titleSafeArea.X + titleSafeArea.Width / 2f;
                if (ScreenState == ScreenState.Transition_On)
                {
                    position.X = position.X - (transitionOffset * 256f);
                }
                else
                {
                    position.X = position.X + transitionOffset * 512f;
                }
                menuEntry.Position = position;
                // Each entry sits below the previous one by that entry's own height.
                position.Y += menuEntry.GetHeight(this);
            }
        }

        private void entry_Selected(object sender, PlayerIndexEventArgs e)
        {
            TextMenuEntry entry = sender as TextMenuEntry;

            if (entry != null)
            {
                // These are exact string matches. Text that matches none leaves Difficulty
                // unchanged but still starts the game.
                if (entry.Text.Equals("Easy"))
                {
                    GameSettings.Difficulty = 0;
                }
                else if (entry.Text.Equals("Novice"))
                {
                    GameSettings.Difficulty = 1;
                }
                else if (entry.Text.Equals("Veteran"))
                {
                    GameSettings.Difficulty = 2;
                }
                else if (entry.Text.Equals("Psychopath"))
                {
                    GameSettings.Difficulty = 3;
                }

                ScreenManager.Load(true, ControllingPlayer, new GameScreen[] { new PlayingScreen() });

                // Any exception from stopping the music is swallowed, so the engine sound below
                // still starts.
                try
                {
                    AudioManager.Stop(GameSettings.BackgroundMusic, true);
                }
                catch { }

                AudioManager.Play(GameSettings.EngineBackground);
            }
        }
    }
}
