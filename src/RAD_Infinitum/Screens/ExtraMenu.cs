using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using TalmeVo.Framework.ScreenManagement;
using TalmeVo.Framework.Audio;
using TalmeVo.Framework.Input;

namespace RAD_Infinitum.Screens
{
    /// <summary>
    /// Menu screen with four text entries. Choosing Controls or Credits loads a texture into
    /// _overlay, which takes over drawing and input until Back or B clears it. How to opens a new
    /// screen, and Back exits this one.
    /// </summary>
    class ExtraMenu : MenuScreen
    {
        /// <summary>
        /// A non-null value means overlay mode: Draw shows only this texture and HandleInput
        /// ignores menu navigation. Null means normal menu mode.
        /// </summary>
        private Texture2D _overlay;

        public ExtraMenu() : base(" ") 
        {
        }

        public override void Draw(GameTime gameTime)
        {
            if (_overlay != null)
            {
                SpriteBatch batch = ScreenManager.SpriteBatch;

                batch.Begin();
                // The texture is stretched to the full viewport bounds, not the title-safe area,
                // so its aspect ratio follows the display.
                batch.Draw(_overlay, ScreenManager.GraphicsDevice.Viewport.Bounds, Color.White);
                batch.End();
            }
            else
                base.Draw(gameTime);
        }

        public override void HandleInput(GameTime gameTime)
        {
            // pi only serves as the out target for IsPressed; its value is never read.
            PlayerIndex pi = new PlayerIndex();

            if (_overlay == null)
            {
                // This only adds the change sound on up/down presses; moving the selection is left
                // to the base class.
                if (InputManager.IsPressed(Buttons.LeftThumbstickUp, ControllingPlayer, out pi) ||
                   InputManager.IsPressed(Buttons.LeftThumbstickDown, ControllingPlayer, out pi) ||
                   InputManager.IsPressed(Buttons.DPadUp, ControllingPlayer, out pi) ||
                   InputManager.IsPressed(Buttons.DPadDown, ControllingPlayer, out pi))
                    AudioManager.Play("Change");

                // Base input handling runs only in menu mode, so selecting or cancelling entries
                // is blocked while an overlay is shown.
                base.HandleInput(gameTime);
            }
            else
            {
                if (InputManager.IsPressed(Buttons.Back, ControllingPlayer, out pi) ||
                        InputManager.IsPressed(Buttons.B, ControllingPlayer, out pi))
                {
                    AudioManager.Play("Confirm");
                    // Setting this to null returns to menu drawing on the next Draw call.
                    _overlay = null;
                }
            }
        }

        protected override void OnConfirm(int entryIndex, PlayerIndex playerIndex)
        {
            // The confirm sound plays before the base handling of the chosen entry.
            AudioManager.Play("Confirm");

            base.OnConfirm(entryIndex, playerIndex);
        }

        public override void Load(ContentManager contentManager, 
                                        GraphicsDevice graphicsDevice)
        {
            TextMenuEntry entry = new TextMenuEntry("Controls");
            entry.Selected += entry_Selected;
            EntryList.Add(entry);

            entry = new TextMenuEntry("How to");
            entry.Selected += entry_Selected;
            EntryList.Add(entry);

            entry = new TextMenuEntry("Credits");
            entry.Selected += entry_Selected;
            EntryList.Add(entry);

            entry = new TextMenuEntry("Back");
            entry.Selected += entry_Selected;
            EntryList.Add(entry);

            // SpriteFont is assigned after base.Load, so any font the base sets there is replaced
            // by this one.
            base.Load(contentManager, graphicsDevice);

            SpriteFont = contentManager.Load<SpriteFont>(@"Fonts\Moire20");
        }

        protected override void UpdateEntryLocations()
        {
            // Make the menu slide into place during transitions, using a
            // power curve to make things look more interesting (this makes
            // the movement slow down as it nears the end).
            float transitionOffset = (float)Math.Pow(TransitionPosition, 2);

            Rectangle viewportArea = ScreenManager.GraphicsDevice.Viewport.TitleSafeArea;
            // The first entry starts three quarters of the way down the safe area. For example,
            // Y=36 and Height=648 give 36+648-162=522.
            Vector2 position = new Vector2(0f, viewportArea.Y + viewportArea.Height - viewportArea.Height / 4f);

            for (int i = 0; i < EntryList.Count; i++)
            {
                MenuEntry menuEntry = EntryList[i];

                // X is reset to the horizontal centre for each entry. For example, X=64 and
                // Width=1152 give 640.
                position.X = viewportArea.X + viewportArea.Width / 2f;

                // Entries slide in from the left by up to 256 px and slide out to the right by up
                // to 512 px. A TransitionPosition of 0.5 gives an offset of 0.25, which shifts
                // entries 64 px left while transitioning on.
                if (ScreenState == ScreenState.Transition_On)
                    position.X -= transitionOffset * 256;
                else
                    position.X += transitionOffset * 512;

                menuEntry.Position = position;

                // Each entry's height is added so the entries stack downward.
                position.Y += menuEntry.GetHeight(this);
            }
        }

        /// <summary>
        /// Entries are told apart by their text, so renaming a label in Load needs the matching
        /// string changed here.
        /// </summary>
        void entry_Selected(object sender, PlayerIndexEventArgs e)
        {
            TextMenuEntry entry = sender as TextMenuEntry;
            if (entry != null)
            {
                if (entry.Text.Equals("Controls"))
                {
                    _overlay = ScreenManager.ContentManager.Load<Texture2D>(@"Textures\ControllerLayout");
                }
                else if (entry.Text.Equals("How to"))
                {
                    ScreenManager.AddScreen(new HowToScreen(), ControllingPlayer);
                }
                else if (entry.Text.Equals("Credits"))
                {
                    _overlay = ScreenManager.ContentManager.Load<Texture2D>(@"Textures\Credits");
                }
                else if (entry.Text.Equals("Back"))
                    ExitScreen();
            }
        }
    }
}
