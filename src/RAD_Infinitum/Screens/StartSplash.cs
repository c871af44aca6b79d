/*
 * Shows the title prompt and waits for the player to start or quit. Load measures the prompt once
 * and fixes its position, which Draw then reuses each frame with the screen manager's shared
 * sprite batch; Load also stops the engine sound and starts the background music. HandleInput
 * opens the main menu on Start or Enter and asks for confirmation before exiting on Back.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using TalmeVo.Framework;
using TalmeVo.Framework.Audio;
using TalmeVo.Framework.Input;
using TalmeVo.Framework.ScreenManagement;
using MessageBox = TalmeVo.Framework.ScreenManagement.MessageBox;

namespace RAD_Infinitum.Screens
{
    /// <summary>
    /// Start up splash screen with the titles
    /// </summary>
    public class StartSplash : GameScreen
    {
        private SpriteBatch _spriteBatch;

        private SpriteFont _spriteFont;

        private Viewport _viewport;

        private string _message;
        private Vector2 _position;
        private Vector2 _textSize;

        /// <summary>
        /// Handles input given to this screen from its parent
        /// </summary>
        /// <param name="gameTime">Framework GameTiem reference</param>
        public override void HandleInput(GameTime gameTime)
        {
            PlayerIndex controllingPlayer;
            // Passing null checks every player; the out value, the player that pressed, is handed
            // to the main menu as its controller.
            if (InputManager.IsPressed(Buttons.Start, null, out controllingPlayer)
                || InputManager.IsPressed(Keys.Enter, null, out controllingPlayer))
            {
                ScreenManager.AddScreen(new MainMenu(), controllingPlayer);
                AudioManager.Play("Confirm");
            }
            else if (InputManager.IsPressed(Buttons.Back, null, out controllingPlayer))
            {
                // Option 0 is the confirming choice and exits the game; any other option does
                // nothing here.
                MessageBox.ShowDialogueBox("Are you sure you want to quit?", delegate(int option, PlayerIndex index)
                {
                    switch (option)
                    {
                        case 0:
                            ScreenManager.ParentGame.Exit();
                            break;
                    }
                }, controllingPlayer
                );
            }

            base.HandleInput(gameTime);
        }

        /// <summary>
        /// Performs rendering of the game screen
        /// </summary>
        /// <param name="gameTime">Framework GameTime reference</param>
        public override void Draw(GameTime gameTime)
        {
            _spriteBatch.Begin();
            
            // Multiplying by TransitionAlpha fades the prompt along with the screen's transition.
            _spriteBatch.DrawString(_spriteFont, _message, _position, Color.White * TransitionAlpha);
            // Places the Start button icon 25 pixels past the end of the text and half a line
            // height below its top.
            ScreenManager.DrawButton(_spriteBatch, _position + new Vector2(_textSize.X + 25, _textSize.Y / 2), Buttons.Start);
            
            _spriteBatch.End();

            base.Draw(gameTime);
        }

        /// <summary>
        /// Loads game content for this game screen
        /// </summary>
        /// <param name="contentManager">Framework ContentManagement reference</param>
        /// <param name="graphicsDevice">GraphicsDevice reference</param>
        public override void Load(ContentManager contentManager, GraphicsDevice graphicsDevice)
        {
            _message = "Press start to begin";
            _spriteBatch = ScreenManager.SpriteBatch;
            _spriteFont = contentManager.Load<SpriteFont>(@"Fonts\Moire20");
            _viewport = graphicsDevice.Viewport;
            _textSize = _spriteFont.MeasureString(_message);
            // Centres the text on screen, then moves it down a quarter of the height: on a
            // 1280x720 viewport a 300x30 message starts at (490, 525).
            _position = new Vector2(_viewport.Width / 2f, _viewport.Height / 2f);
            _position -= _textSize / 2;
            _position.Y += _viewport.Height / 4f;
            
            try
            {
                // Any exception from stopping the engine sound is swallowed so that the background
                // music below still starts.
                AudioManager.Stop(GameSettings.EngineBackground, true);
            }
            catch { }
            
            AudioManager.Play(GameSettings.BackgroundMusic);

            base.Load(contentManager, graphicsDevice);
        }
    }
}
