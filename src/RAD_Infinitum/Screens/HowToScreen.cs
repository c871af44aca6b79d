/*
 * Shows a menu of four help pages plus Back. Choosing a page loads its texture into _overlay,
 * which then takes over both drawing and input. While an overlay is set, Draw stretches it over
 * the whole viewport and only A or Back is checked; either one clears it and returns to the list.
 * With no overlay, input and drawing fall through to MenuScreen. Entries are stacked from three
 * quarters of the way down the title-safe area and slide horizontally during transitions.
 */
using System;
using TalmeVo.Framework.ScreenManagement;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;
using TalmeVo.Framework.Audio;
using TalmeVo.Framework;
using TalmeVo.Framework.Input;

namespace RAD_Infinitum.Screens
{
    /// <summary>
    /// Menu screen that shows the how-to-play pages as full screen overlays.
    /// </summary>
    class HowToScreen : MenuScreen
    {
        // Fields
        private Texture2D _overlay;

        public HowToScreen()
            : base(" ")
        {
           
        }

        /// <summary>
        /// Method for drawing the screen and its components to the screen.
        /// </summary>
        /// <param name="gameTime">GameTime object of the game.</param>
        public override void Draw(GameTime gameTime)
        {
            // The overlay replaces the menu entirely, because base.Draw is skipped and no entries
            // are drawn beneath it.
            if (_overlay != null)
            {
                SpriteBatch sb = ScreenManager.SpriteBatch;

                sb.Begin();
                // The destination is the viewport bounds, so the texture is scaled to fill the
                // screen whatever its own size.
                sb.Draw(_overlay, ScreenManager.GraphicsDevice.Viewport.Bounds, Color.White);
                sb.End();
            }
            else
            {
                base.Draw(gameTime);
            }
        }

        public override void HandleInput(GameTime gameTime)
        {
            PlayerIndex index = PlayerIndex.One;

            if (_overlay != null)
            {
                // While an overlay shows, base.HandleInput is not called, so menu navigation and
                // selection stay blocked until the overlay is dismissed.
                if (InputManager.IsPressed(Buttons.A, ControllingPlayer, out index) ||
                    InputManager.IsPressed(Buttons.Back, ControllingPlayer, out index))
                {
                    AudioManager.Play("Confirm");
                    // Clearing the field is all it takes to go back, since Draw and HandleInput
                    // both switch to the menu from the next frame on.
                    _overlay = null;
                }
            }
            else
            {
                // Plays a sound on horizontal moves, and the base menu still handles the same
                // input below.
                if (InputManager.IsPressed(Buttons.DPadLeft, ControllingPlayer, out index) ||
                    InputManager.IsPressed(Buttons.DPadRight, ControllingPlayer, out index) ||
                    InputManager.IsPressed(Buttons.LeftThumbstickLeft, ControllingPlayer, out index) ||
                    InputManager.IsPressed(Buttons.LeftThumbstickRight, ControllingPlayer, out index))
                {
                    AudioManager.Play("Change");
                }

                base.HandleInput(gameTime);
            }
        }

        protected override void OnConfirm(int entryIndex, PlayerIndex playerIndex)
        {
            // Plays the confirm sound before handing the choice on to MenuScreen.
            AudioManager.Play("Confirm");
            base.OnConfirm(entryIndex, playerIndex);
        }

        /// <summary>
        /// Entries are added before base.Load runs, and SpriteFont is assigned after it, so this
        /// font overrides any font the base may set.
        /// </summary>
        public override void Load(ContentManager contentManager, GraphicsDevice graphicsDevice)
        {
            TextMenuEntry howToLnk = new TextMenuEntry("How to");
            // Every entry shares entry_Selected, which tells them apart by their Text, so these
            // labels must match the strings tested there.
            howToLnk.Selected += entry_Selected;
            EntryList.Add(howToLnk);

            TextMenuEntry howToLnk1 = new TextMenuEntry("How to1");
            howToLnk1.Selected +=entry_Selected;
            EntryList.Add(howToLnk1);

            TextMenuEntry howToLnk2 = new TextMenuEntry("How to2");
            howToLnk2.Selected +=entry_Selected;
            EntryList.Add(howToLnk2);

            TextMenuEntry survivalModeLnk = new TextMenuEntry("Survival mode");
            survivalModeLnk.Selected +=entry_Selected;
            EntryList.Add(survivalModeLnk);

            TextMenuEntry backLnk = new TextMenuEntry("Back");
            backLnk.Selected += entry_Selected;
            EntryList.Add(backLnk);

            base.Load(contentManager, graphicsDevice);
            SpriteFont = contentManager.Load<SpriteFont>(@"Fonts\Moire20");

        }

        /// <summary>
        /// Update transition and entry locations.
        /// </summary>
        protected override void UpdateEntryLocations()
        {
            // Make the menu slide into place during transitions, using a
            // power curve to make things look more interesting (this makes
            // the movement slow down as it nears the end).
            float transitionOffset =
                (float)Math.Pow(TransitionPosition, 2);

            // Set menu entry locations.
            Rectangle viewport = ScreenManager.GraphicsDevice.Viewport.TitleSafeArea;

            // Example: a title-safe area with Y 36 and height 648 gives a starting Y of 36 + 648 -
            // 162 = 522.
            Vector2 position =
                new Vector2(0, viewport.Y + viewport.Height - viewport.Height / 4f);

            for (int i = 0; i < EntryList.Count; i++)
            {
                MenuEntry menuEntry = EntryList[i];
                // Each entry is to be centered horizontally

                position.X = viewport.X + viewport.Width / 2f;

                // While transitioning on, entries sit to the left of centre by up to 256 pixels;
                // otherwise they are pushed right by up to 512. With TransitionPosition 0.5 the
                // squared offset is 0.25, which gives 64 or 128 pixels.
                if (ScreenState == ScreenState.Transition_On)
                    position.X -= transitionOffset * 256;
                else
                    position.X += transitionOffset * 512;

                menuEntry.Position = position;

                // Move down for the next entry the size of this entry
                position.Y += menuEntry.GetHeight(this);
            }
        }

        /// <summary>
        /// Branches on the selected entry's label, and a label that matches none of the branches
        /// does nothing.
        /// </summary>
        private void entry_Selected(object sender, PlayerIndexEventArgs e)
        {
            // The as cast yields null for a sender that is not a TextMenuEntry, and the check
            // below then ignores it.
            TextMenuEntry entry = sender as TextMenuEntry;
            if (entry != null)
            {
                if (entry.Text.Equals("How to"))
                {
                    // ContentManager caches loaded assets, so picking the same page again returns
                    // the texture it already holds.
                    _overlay = ScreenManager.ContentManager.Load<Texture2D>(@"Textures\HowToPlay");
                }
                else if (entry.Text.Equals("How to1"))
                {
                    _overlay = ScreenManager.ContentManager.Load<Texture2D>(@"Textures\HowToPlay1");
                }
                else if (entry.Text.Equals("How to2"))
                {
                    _overlay = ScreenManager.ContentManager.Load<Texture2D>(@"Textures\HowToPlay2");
                }
                else if (entry.Text.Equals("Survival mode"))
                {
                    _overlay = ScreenManager.ContentManager.Load<Texture2D>(@"Textures\survivalmode");
                }
                else if (entry.Text.Equals("Back"))
                {
                    // Back leaves the screen instead of setting an overlay.
                    ExitScreen();
                }
            }
        }
    }
}
