/*
 * Builds a main menu with four text entries stacked near the bottom of the title-safe area and
 * centred across it. The entries slide sideways while the screen transitions. Pressing a
 * navigation direction plays the "Change" sound, and confirming plays "Confirm", before the base
 * menu handles the input. Every entry shares one handler, which works out the chosen entry from
 * its position in EntryList and pushes the matching screen. Survival mode is refused in trial
 * mode; otherwise it sets the shared GameplayObjects scene and wave state.
 */
using System;

using TalmeVo.Framework.ScreenManagement;
using MessageBox = TalmeVo.Framework.ScreenManagement.MessageBox;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using TalmeVo.Framework.Input;
using TalmeVo.Framework.Audio;

using Microsoft.Xna.Framework.GamerServices;
namespace RAD_Infinitum.Screens
{
    /// <summary>
    /// The main menu screen is the first thing displayed when the game starts up.
    /// </summary>
    public class MainMenu : MenuScreen
    {

        #region constructor

        /// <summary>
        /// Constructor.
        /// </summary>
        public MainMenu()
            : base(" ")
        {
        }


        #endregion
        public override void HandleInput(GameTime gameTime)
        {
            PlayerIndex playerIndex;
            // Because || stops at the first press it finds, only one "Change" sound plays even if
            // several directions are pressed together. Each check is limited to ControllingPlayer.
            if (InputManager.IsPressed(Buttons.LeftThumbstickUp, ControllingPlayer, out playerIndex)
                || InputManager.IsPressed(Buttons.LeftThumbstickDown, ControllingPlayer, out playerIndex)
                || InputManager.IsPressed(Buttons.DPadUp, ControllingPlayer, out playerIndex)
                || InputManager.IsPressed(Buttons.DPadDown, ControllingPlayer, out playerIndex))
            {
                AudioManager.Play("Change");
            }

            base.HandleInput(gameTime);

        }
        #region OnConfirm

        protected override void OnConfirm(int entryIndex, PlayerIndex playerIndex)
        {
            // The confirm sound plays before the base class handles the confirmation.
            AudioManager.Play("Confirm");
            base.OnConfirm(entryIndex, playerIndex);
        }
        #endregion
        #region load

        public override void Load(ContentManager contentManager, GraphicsDevice graphicsDevice)
        {
            // The order in which entries are added to EntryList sets the index that entry_Selected
            // switches on: 0 is Play Game, 1 is Options, 2 is Extras and 3 is Survival mode.
            // Reordering the entries means changing that switch as well.
            MenuEntry playGameMenuEntry = new TextMenuEntry("Play Game");
            MenuEntry optionsMenuEntry = new TextMenuEntry("Options");
            MenuEntry extrasMenuEntry = new TextMenuEntry("Extras");

            MenuEntry survivalModeMenuEntry = new TextMenuEntry("Survival mode");

            playGameMenuEntry.Selected += entry_Selected;
            optionsMenuEntry.Selected += entry_Selected;
            extrasMenuEntry.Selected += entry_Selected;

            survivalModeMenuEntry.Selected += entry_Selected;

            EntryList.Add(playGameMenuEntry);
            EntryList.Add(optionsMenuEntry);
            EntryList.Add(extrasMenuEntry);

            EntryList.Add(survivalModeMenuEntry);

            base.Load(contentManager, graphicsDevice);
            // SpriteFont is set after base.Load returns, so Moire20 replaces any font that
            // base.Load may assign.
            SpriteFont = contentManager.Load<SpriteFont>(@"Fonts\Moire20");

        }
        #endregion
        #region UpdateEntryLocations

        protected override void UpdateEntryLocations()
        {

            // Squaring keeps the slide slow near the end of the transition. For example, a
            // TransitionPosition of 0.5 gives 0.25, which becomes a 128 px offset when moving on
            // or 64 px when moving off.
            float scaledTransition = (float)Math.Pow(TransitionPosition, 2);

            Rectangle titleSafeArea = ScreenManager.GraphicsDevice.Viewport.TitleSafeArea;

            // The first entry starts one quarter of the height above the safe area's bottom edge.
            // For example, with Y=36 and Height=648, it starts at 684-162=522.
            Vector2 position = new Vector2(0f, (titleSafeArea.Y+titleSafeArea.Height)- (titleSafeArea.Height/4f));

            for (int i = 0; i < EntryList.Count; i++)
            {
                MenuEntry menuEntry = EntryList[i];
                // X is reset to the horizontal centre for each entry because the transition offset
                // below changes it.
                position.X = titleSafeArea.X + (titleSafeArea.Width / 2f);

                // While transitioning off, entries move left by up to 256 px; in every other state
                // they move right by up to 512 px. At a TransitionPosition of 0 there is no offset
                // at all.
                if (ScreenState == ScreenState.Transition_Off)
                    position.X -= scaledTransition * 256f;
                else
                    position.X += scaledTransition * 512f;

                menuEntry.Position = position;
                // Each next entry goes below the last by that entry's own height.
                position.Y +=  menuEntry.GetHeight(this); 
            }
        }


        #endregion
        #region entry_Selected

        void entry_Selected(object sender, PlayerIndexEventArgs e)
        {
            for (int j = 0; j < EntryList.Count; j++)
            {
                // The sender is matched by equality against the list. If no entry matches, the
                // loop ends without doing anything.
                if (sender.Equals(EntryList[j]))
                {
                    int i = j;
                    switch (i)
                    {
                        case 0:
                            ScreenManager.AddScreen(new DifficultyMenuScreen(), ControllingPlayer);
                            break;
                        case 1:
                            ScreenManager.AddScreen(new OptionsMenuScreen(), ControllingPlayer);
                            break;
                        case 2:
                            ScreenManager.AddScreen(new ExtraMenu(), ControllingPlayer);
                            break;

                        case 3:
                            // In trial mode a message box is shown and no screen is pushed.
                            if (Guide.IsTrialMode)
                            {
                                MessageBox.ShowMessageBox("Survival mode is not available in the trial\nPlease purchase the full version.", ControllingPlayer);
                            }
                            else
                            {
                                // Survival mode opens the same difficulty screen as Play Game. It
                                // then sets the next scene to JUMP_SCENE_IN, the scene after the
                                // jump to SCENE_9, and the wave counter back to 0.
                                ScreenManager.AddScreen(new DifficultyMenuScreen(), ControllingPlayer);
                                GameplayObjects.NextScene = SceneObject.JUMP_SCENE_IN;
                                GameplayObjects.AfterJumpScene = SceneObject.SCENE_9;
                                GameplayObjects.WaveCounter = 0;
                            }
                            break;
                    }

                    // The method returns after the first matching entry is handled.
                    return;
                }
            }
        }
        #endregion

        
    }
}
