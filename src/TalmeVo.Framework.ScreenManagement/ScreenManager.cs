/*
 * Keeps a single, global stack of game screens and drives it as a drawable game component. Each
 * frame it updates the screens from top to bottom and draws them from bottom to top. Initialise
 * must run first; until then most static members return null, false or an empty array, or do
 * nothing. AddScreen loads and pushes a screen and RemoveScreen unloads and drops one. The Load
 * overloads ask every current screen to exit and then push a loading screen carrying the next
 * screens. Gamepad and keyboard sprite sheets are cut into named source rectangles so DrawButton
 * and DrawKey can centre an icon on a point.
 */
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;

using TalmeVo.Framework.Graphics.Primitives;
using TalmeVo.Resources;

namespace TalmeVo.Framework.ScreenManagement
{
    /// <summary>
    /// Initialise adds the one instance to the game's components, and the framework then calls its
    /// Update, Draw, LoadContent and UnloadContent overrides.
    /// </summary>
    public sealed class ScreenManager : DrawableGameComponent
    {
        /// <summary>
        /// Set once by Initialise; every static member reaches the instance state through this
        /// field.
        /// </summary>
        private static ScreenManager _instance;

        /// <summary>
        /// A 5x5 primitive that FadeBackBuffer stretches over the whole viewport. UnloadContent
        /// disposes and nulls it, and only LoadContent creates it again.
        /// </summary>
        private Texture2D _blankTexture;
        private Texture2D _gamePadSpriteSheet;
        /// <summary>
        /// Maps button names to source rectangles in _gamePadSpriteSheet. If the sheet fails to
        /// load, the map is empty rather than null, so DrawButton simply finds no entry.
        /// </summary>
        private Dictionary<string, Rectangle> _gamePadSprites;
        private Texture2D _keyboardSpriteSheet;
        private Dictionary<string, Rectangle> _keyboardSprites;
        /// <summary>
        /// Index 0 is the bottom screen and the last entry is the top. Update walks it from the end
        /// and Draw from the start, so the top screen gets input first and is drawn last.
        /// </summary>
        private List<GameScreen> _screenList = new List<GameScreen>();
        private SpriteBatch _spriteBatch;
        private SpriteFont _spriteFont;

        public static Texture2D BlankTexture
        {
            get
            {
                if (_instance == null) return null;
                return _instance._blankTexture;
            }
        }

        public static ContentManager ContentManager
        {
            get
            {
                if (_instance == null) return null;
                return _instance.Game.Content;
            }
        }

        public static GraphicsDevice GraphicsDevice
        {
            get
            {
                if (_instance == null) return null;
                return _instance.Game.GraphicsDevice;
            }
        }

        /// <summary>
        /// Unlike the other accessors it reads _instance directly, so Initialise must have run
        /// before it is used.
        /// </summary>
        public static Game ParentGame
        {
            get { return _instance.Game; }
        }

        public static SpriteBatch SpriteBatch
        {
            get
            {
                if (_instance == null) return null;
                return _instance._spriteBatch;
            }
        }

        public static SpriteFont SpriteFont
        {
            get
            {
                if (_instance == null) return null;
                return _instance._spriteFont;
            }
        }

        /// <summary>
        /// Only Initialise calls this. DrawOrder 10 sets where the screens are drawn relative to
        /// other drawable components, which are drawn in ascending DrawOrder.
        /// </summary>
        private ScreenManager(Game game)
            : base(game)
        {
            this.DrawOrder = 10;

            // The resources are made now when the graphics device is ready; otherwise LoadContent
            // makes them once it is.
            if (game.GraphicsDevice != null)
                LoadContent();
        }

        /// <summary>
        /// Draws every screen whose state is not Hidden, in list order, so later screens cover
        /// earlier ones. Screens that are still transitioning on or off are drawn too.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            for (int i = 0; i < _screenList.Count; ++i)
            {
                if (_screenList[i].ScreenState != ScreenState.Hidden)
                {
                    _screenList[i].Draw(gameTime);
                }
            }

            base.Draw(gameTime);
        }

        /// <summary>
        /// Each resource is created only while its field is null, so the call from the constructor
        /// and the framework's own call do not create duplicates. After UnloadContent only the
        /// blank texture is null, so only that one is rebuilt.
        /// </summary>
        protected override void LoadContent()
        {
            if (_spriteBatch == null)
                _spriteBatch = new SpriteBatch(base.Game.GraphicsDevice);

            if (_blankTexture == null)
                _blankTexture = new RectanglePrimitive(base.Game.GraphicsDevice, 5, 5);

            if (_spriteFont == null)
                _spriteFont = ResourceHandler.Load<SpriteFont>(base.Game.Services, "defaultfont");

            // The guard is on the dictionary rather than on the sheet. The sheet load is therefore
            // tried once, and a failed load is not retried on later calls.
            if (_gamePadSprites == null)
            {
                _gamePadSpriteSheet = ResourceHandler.Load<Texture2D>(base.Game.Services, "xboxbuttons");
                _gamePadSprites = new Dictionary<string, Rectangle>();
                if (_gamePadSpriteSheet != null)
                    CreateGamePadSprites();
            }

            if (_keyboardSprites == null)
            {
                _keyboardSpriteSheet = ResourceHandler.Load<Texture2D>(base.Game.Services, "pc_keys");
                _keyboardSprites = new Dictionary<string, Rectangle>();
                if (_keyboardSpriteSheet != null)
                    CreateKeyboardSprites();
            }

            base.LoadContent();
        }

        /// <summary>
        /// Unloads each screen and empties the list. The sprite batch, font and sprite sheets are
        /// kept.
        /// </summary>
        protected override void UnloadContent()
        {
            for (int i = 0; i < _screenList.Count; ++i)
                _screenList[i].Unload();

            _screenList.Clear();

            // Cleared as well, so a later LoadContent makes a new one.
            if (_blankTexture != null)
                _blankTexture.Dispose();
            _blankTexture = null;

            base.UnloadContent();
        }

        /// <summary>
        /// Works on a copy of the list so that screens may add or remove screens during their
        /// Update or HandleInput. A screen added in this pass is first updated next frame, and one
        /// removed in this pass is still updated now.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            List<GameScreen> screenList = new List<GameScreen>();

            for (int i = 0; i < _screenList.Count; ++i)
                screenList.Add(_screenList[i]);

            // Starts as whether the game window is active. The topmost screen that is
            // transitioning on or active handles input and clears the flag, so no screen below it
            // receives input this frame.
            bool gotFocus = base.Game.IsActive;
            bool isCoveredByOtherScreen = false;

            while (screenList.Count > 0)
            {
                int index = screenList.Count - 1;
                GameScreen screen = screenList[index];

                screenList.RemoveAt(index);

                screen.Update(gameTime, gotFocus, isCoveredByOtherScreen);

                // Example with the list [Menu, Play, Popup] and the window active. Popup is
                // updated first, handles input, and leaves the covered flag false because it is a
                // popup. Play is updated with no focus and not covered. Play is not a popup, so
                // Menu is updated as covered.
                if ((screen.ScreenState == ScreenState.Transition_On || screen.ScreenState == ScreenState.Active))
                {
                    if (gotFocus == true)
                    {
                        screen.HandleInput(gameTime);
                        gotFocus = false;
                    }

                    if (!screen.IsPopup)
                        isCoveredByOtherScreen = true;
                }
            }
            
            base.Update(gameTime);
        }

        /// <summary>
        /// Returns false and changes nothing when there is no instance. Clearing IsExiting lets a
        /// screen that exited earlier be pushed again. A screen is loaded with the game's content
        /// manager and device only if it is not loaded yet, and it is appended at the top.
        /// </summary>
        public static bool AddScreen(GameScreen gameScreen, PlayerIndex? controllingPlayer)
        {
            if (_instance == null)
                return false;

            gameScreen.ControllingPlayer = controllingPlayer;
            gameScreen.IsExiting = false;

            if (gameScreen.Loaded == false)
                gameScreen.Load(_instance.Game.Content, _instance.Game.GraphicsDevice);

            _instance._screenList.Add(gameScreen);
            
            return true;
        }

        public static void DrawButton(SpriteBatch spriteBatch, Vector2 position, Buttons button)
        {
            DrawButton(spriteBatch, position, button.ToString());
        }

        /// <summary>
        /// Draws with the caller's batch, so the caller must be between Begin and End. It uses
        /// scale 1 and an origin at the centre of the source rectangle, so position is the icon's
        /// centre. Unknown names, or any name when the sheet failed to load, draw nothing.
        /// </summary>
        public static void DrawButton(SpriteBatch spriteBatch, Vector2 position, string button)
        {
            if (_instance == null)
                return;

            if (_instance._gamePadSprites.ContainsKey(button))
            {
                Rectangle sourceRectangle   = _instance._gamePadSprites[button];
                // For example, LeftShoulder's 150x50 rectangle gives an origin of (75, 25).
                Vector2 origin              = new Vector2(sourceRectangle.Width, sourceRectangle.Height) / 2.0f;
            
                spriteBatch.Draw(
                    _instance._gamePadSpriteSheet,
                    position,
                    sourceRectangle,
                    Color.White,
                    0.0f,
                    origin,
                    1.0f,
                    SpriteEffects.None,
                    0.0f);
            }
        }

        public static void DrawKey(SpriteBatch spriteBatch, Vector2 position, Keys key)
        {
            DrawKey(spriteBatch, position, key.ToString());
        }

        /// <summary>
        /// Works like DrawButton but uses the keyboard sheet. Entries added under plain strings,
        /// such as "Equal" or "%", are found the same way when that string is passed here.
        /// </summary>
        public static void DrawKey(SpriteBatch spriteBatch, Vector2 position, string key)
        {
            if (_instance == null)
                return;

            if (_instance._keyboardSprites.ContainsKey(key))
            {
                Rectangle sourceRectangle   = _instance._keyboardSprites[key];
                Vector2 origin              = new Vector2(sourceRectangle.Width, sourceRectangle.Height) / 2.0f;
            
                spriteBatch.Draw(
                    _instance._keyboardSpriteSheet,
                    position,
                    sourceRectangle,
                    Color.White,
                    0,
                    origin,
                    1,
                    SpriteEffects.None,
                    0);
            }
        }

        /// <summary>
        /// Uses black as the fade colour.
        /// </summary>
        public static void FadeBackBuffer(float alpha)
        {
            FadeBackBuffer(Color.Black, alpha);
        }

        /// <summary>
        /// Opens and closes its own Begin/End on the manager's batch, so it must not be called
        /// while that batch is already begun. Color times alpha scales all four channels; with
        /// alpha 0.5 each channel, including the colour's own alpha, is halved.
        /// </summary>
        public static void FadeBackBuffer(Color colour, float alpha)
        {
            if (_instance == null)
                return;

            _instance._spriteBatch.Begin();
            _instance._spriteBatch.Draw(_instance._blankTexture, _instance.Game.GraphicsDevice.Viewport.Bounds, colour * alpha);
            _instance._spriteBatch.End();
        }

        /// <summary>
        /// Returns a copy, so callers can loop over it while screens are added or removed. Returns
        /// an empty array when there is no instance.
        /// </summary>
        public static GameScreen[] GetScreens()
        {
            if (_instance == null)
                return new GameScreen[0];

            return _instance._screenList.ToArray();
        }

        /// <summary>
        /// Later calls are ignored, even when they pass a different game.
        /// </summary>
        public static void Initialise(Game game)
        {
            if (_instance != null) return;

            _instance = new ScreenManager(game);
            game.Components.Add(_instance);
        }

        /// <summary>
        /// Asks every current screen to exit, then pushes a loading screen that carries
        /// screensToLoad. The loading screen shows the text "Loading" in the manager's font. It is
        /// added after the exit calls, so it sits on top of the list.
        /// </summary>
        public static void Load(bool loadingIsSlow, PlayerIndex? controllingPlayer, params GameScreen[] screensToLoad)
        {
            if (_instance == null)
                return;

            GameScreen[] currentScreens = GetScreens();

            for (int i = 0; i < currentScreens.Length; ++i)
                currentScreens[i].ExitScreen();
                
            // A new 2x2 black primitive is made on each call and used as the loading screen's
            // background.
            RectanglePrimitive rect = new RectanglePrimitive(GraphicsDevice, 2, 2, Color.Black);
            LoadingScreen loadingScreen = new LoadingScreen(screensToLoad, loadingIsSlow, "Loading", SpriteFont, rect);
            AddScreen(loadingScreen, controllingPlayer);
        }

        /// <summary>
        /// Does the same as the other Load overload, but the caller chooses the loading text, the
        /// font and the background texture.
        /// </summary>
        public static void Load(bool loadingIsSlow, PlayerIndex? controllingPlayer, string text, SpriteFont spriteFont, Texture2D backgroundTexture, params GameScreen[] screensToLoad)
        {
            if (_instance == null)
                return;

            GameScreen[] currentScreens = GetScreens();

            for (int i = 0; i < currentScreens.Length; ++i)
                currentScreens[i].ExitScreen();

            LoadingScreen loadingScreen = new LoadingScreen(screensToLoad, loadingIsSlow, text, spriteFont, backgroundTexture);
            AddScreen(loadingScreen, controllingPlayer);
        }

        /// <summary>
        /// Unload is called even when the screen is not in the list. The return value only tells
        /// whether it was in the list and removed.
        /// </summary>
        public static bool RemoveScreen(GameScreen gameScreen)
        {
            if (_instance == null)
                return false;

            gameScreen.Unload();
            return _instance._screenList.Remove(gameScreen);
        }

        /// <summary>
        /// Cells on the gamepad sheet are 100x100 at y 0, 200, 300 and 400. "DPad" names the whole
        /// pad, while the other keys are Buttons names. Dictionary.Add throws on a repeated key, so
        /// each name can appear once.
        /// </summary>
        private void CreateGamePadSprites()
        {
            _gamePadSprites.Add(Buttons.LeftStick.ToString(), new Rectangle(0, 0, 100, 100));
            _gamePadSprites.Add("DPad", new Rectangle(100, 0, 100, 100));
            _gamePadSprites.Add(Buttons.RightStick.ToString(), new Rectangle(200, 0, 100, 100));
            _gamePadSprites.Add(Buttons.BigButton.ToString(), new Rectangle(300, 0, 100, 100));
            // The band from y 100 to 200 is shared. The shoulders take its top half across x 0 to
            // 300, the triggers take its full height at x 300 to 400, and the face buttons fill y
            // 150 to 200 under the shoulders.
            _gamePadSprites.Add(Buttons.LeftShoulder.ToString(), new Rectangle(0, 100, 150, 50));
            _gamePadSprites.Add(Buttons.RightShoulder.ToString(), new Rectangle(150, 100, 150, 50));
            _gamePadSprites.Add(Buttons.LeftTrigger.ToString(), new Rectangle(300, 100, 50, 100));
            _gamePadSprites.Add(Buttons.RightTrigger.ToString(), new Rectangle(350, 100, 50, 100));
            _gamePadSprites.Add(Buttons.A.ToString(), new Rectangle(0, 150, 50, 50));
            _gamePadSprites.Add(Buttons.B.ToString(), new Rectangle(50, 150, 50, 50));
            _gamePadSprites.Add(Buttons.X.ToString(), new Rectangle(100, 150, 50, 50));
            _gamePadSprites.Add(Buttons.Y.ToString(), new Rectangle(150, 150, 50, 50));
            _gamePadSprites.Add(Buttons.Back.ToString(), new Rectangle(200, 150, 50, 50));
            _gamePadSprites.Add(Buttons.Start.ToString(), new Rectangle(250, 150, 50, 50));
            _gamePadSprites.Add(Buttons.LeftThumbstickDown.ToString(), new Rectangle(0, 200, 100, 100));
            _gamePadSprites.Add(Buttons.LeftThumbstickLeft.ToString(), new Rectangle(100, 200, 100, 100));
            _gamePadSprites.Add(Buttons.LeftThumbstickRight.ToString(), new Rectangle(200, 200, 100, 100));
            _gamePadSprites.Add(Buttons.LeftThumbstickUp.ToString(), new Rectangle(300, 200, 100, 100));
            _gamePadSprites.Add(Buttons.RightThumbstickDown.ToString(), new Rectangle(0, 300, 100, 100));
            _gamePadSprites.Add(Buttons.RightThumbstickLeft.ToString(), new Rectangle(100, 300, 100, 100));
            _gamePadSprites.Add(Buttons.RightThumbstickRight.ToString(), new Rectangle(200, 300, 100, 100));
            _gamePadSprites.Add(Buttons.RightThumbstickUp.ToString(), new Rectangle(300, 300, 100, 100));
            _gamePadSprites.Add(Buttons.DPadDown.ToString(), new Rectangle(0, 400, 100, 100));
            _gamePadSprites.Add(Buttons.DPadLeft.ToString(), new Rectangle(100, 400, 100, 100));
            _gamePadSprites.Add(Buttons.DPadRight.ToString(), new Rectangle(200, 400, 100, 100));
            _gamePadSprites.Add(Buttons.DPadUp.ToString(), new Rectangle(300, 400, 100, 100));
        }

        /// <summary>
        /// The keyboard sheet is a grid of 50x50 cells, ten per row across x 0 to 450. The left and
        /// right Control, Alt and Shift keys share one rectangle each; only the keys, not the
        /// rectangles, must be unique.
        /// </summary>
        private void CreateKeyboardSprites()
        {
            _keyboardSprites.Add(Keys.NumPad1.ToString(), new Rectangle(0, 0, 50, 50));
            _keyboardSprites.Add(Keys.NumPad2.ToString(), new Rectangle(50, 0, 50, 50));
            _keyboardSprites.Add(Keys.NumPad3.ToString(), new Rectangle(100, 0, 50, 50));
            _keyboardSprites.Add(Keys.NumPad4.ToString(), new Rectangle(150, 0, 50, 50));
            _keyboardSprites.Add(Keys.NumPad5.ToString(), new Rectangle(200, 0, 50, 50));
            _keyboardSprites.Add(Keys.NumPad6.ToString(), new Rectangle(250, 0, 50, 50));
            _keyboardSprites.Add(Keys.NumPad7.ToString(), new Rectangle(300, 0, 50, 50));
            _keyboardSprites.Add(Keys.NumPad8.ToString(), new Rectangle(350, 0, 50, 50));
            _keyboardSprites.Add(Keys.NumPad9.ToString(), new Rectangle(400, 0, 50, 50));
            _keyboardSprites.Add(Keys.NumPad0.ToString(), new Rectangle(450, 0, 50, 50));
            _keyboardSprites.Add(Keys.Q.ToString(), new Rectangle(0, 50, 50, 50));
            _keyboardSprites.Add(Keys.W.ToString(), new Rectangle(50, 50, 50, 50));
            _keyboardSprites.Add(Keys.E.ToString(), new Rectangle(100, 50, 50, 50));
            _keyboardSprites.Add(Keys.R.ToString(), new Rectangle(150, 50, 50, 50));
            _keyboardSprites.Add(Keys.T.ToString(), new Rectangle(200, 50, 50, 50));
            _keyboardSprites.Add(Keys.Y.ToString(), new Rectangle(250, 50, 50, 50));
            _keyboardSprites.Add(Keys.U.ToString(), new Rectangle(300, 50, 50, 50));
            _keyboardSprites.Add(Keys.I.ToString(), new Rectangle(350, 50, 50, 50));
            _keyboardSprites.Add(Keys.O.ToString(), new Rectangle(400, 50, 50, 50));
            _keyboardSprites.Add(Keys.P.ToString(), new Rectangle(450, 50, 50, 50));
            _keyboardSprites.Add(Keys.A.ToString(), new Rectangle(0, 100, 50, 50));
            _keyboardSprites.Add(Keys.S.ToString(), new Rectangle(50, 100, 50, 50));
            _keyboardSprites.Add(Keys.D.ToString(), new Rectangle(100, 100, 50, 50));
            _keyboardSprites.Add(Keys.F.ToString(), new Rectangle(150, 100, 50, 50));
            _keyboardSprites.Add(Keys.G.ToString(), new Rectangle(200, 100, 50, 50));
            _keyboardSprites.Add(Keys.H.ToString(), new Rectangle(250, 100, 50, 50));
            _keyboardSprites.Add(Keys.J.ToString(), new Rectangle(300, 100, 50, 50));
            _keyboardSprites.Add(Keys.K.ToString(), new Rectangle(350, 100, 50, 50));
            _keyboardSprites.Add(Keys.L.ToString(), new Rectangle(400, 100, 50, 50));
            _keyboardSprites.Add(Keys.Space.ToString(), new Rectangle(450, 100, 50, 50));
            _keyboardSprites.Add(Keys.Z.ToString(), new Rectangle(0, 150, 50, 50));
            _keyboardSprites.Add(Keys.X.ToString(), new Rectangle(50, 150, 50, 50));
            _keyboardSprites.Add(Keys.C.ToString(), new Rectangle(100, 150, 50, 50));
            _keyboardSprites.Add(Keys.V.ToString(), new Rectangle(150, 150, 50, 50));
            _keyboardSprites.Add(Keys.B.ToString(), new Rectangle(200, 150, 50, 50));
            _keyboardSprites.Add(Keys.N.ToString(), new Rectangle(250, 150, 50, 50));
            _keyboardSprites.Add(Keys.M.ToString(), new Rectangle(300, 150, 50, 50));
            _keyboardSprites.Add(Keys.LeftControl.ToString(), new Rectangle(350, 150, 50, 50));
            _keyboardSprites.Add(Keys.RightControl.ToString(), new Rectangle(350, 150, 50, 50));
            _keyboardSprites.Add(Keys.LeftAlt.ToString(), new Rectangle(400, 150, 50, 50));
            _keyboardSprites.Add(Keys.RightAlt.ToString(), new Rectangle(400, 150, 50, 50));
            _keyboardSprites.Add(Keys.Delete.ToString(), new Rectangle(450, 150, 50, 50));
            _keyboardSprites.Add(Keys.Down.ToString(), new Rectangle(0, 200, 50, 50));
            _keyboardSprites.Add(Keys.Left.ToString(), new Rectangle(50, 200, 50, 50));
            _keyboardSprites.Add(Keys.Right.ToString(), new Rectangle(100, 200, 50, 50));
            _keyboardSprites.Add(Keys.Up.ToString(), new Rectangle(150, 200, 50, 50));
            _keyboardSprites.Add(Keys.LeftShift.ToString(), new Rectangle(200, 200, 50, 50));
            _keyboardSprites.Add(Keys.RightShift.ToString(), new Rectangle(200, 200, 50, 50));
            _keyboardSprites.Add(Keys.OemMinus.ToString(), new Rectangle(250, 200, 50, 50));
            _keyboardSprites.Add(Keys.OemPlus.ToString(), new Rectangle(300, 200, 50, 50));
            // These symbols are added under literal strings. They can be reached through the
            // string overload of DrawKey, or through the Keys overload only when a Keys name
            // matches the string.
            _keyboardSprites.Add("Equal", new Rectangle(350, 200, 50, 50));
            _keyboardSprites.Add("ForwardSlash", new Rectangle(400, 200, 50, 50));
            _keyboardSprites.Add(Keys.Multiply.ToString(), new Rectangle(450, 200, 50, 50));
            _keyboardSprites.Add(Keys.Enter.ToString(), new Rectangle(0, 250, 50, 50));
            _keyboardSprites.Add("%", new Rectangle(50, 250, 50, 50));
            _keyboardSprites.Add("&", new Rectangle(100, 250, 50, 50));
            _keyboardSprites.Add("@", new Rectangle(150, 250, 50, 50));
            _keyboardSprites.Add("!", new Rectangle(200, 250, 50, 50));
            _keyboardSprites.Add(Keys.OemQuestion.ToString(), new Rectangle(250, 250, 50, 50));
            _keyboardSprites.Add("#", new Rectangle(300, 250, 50, 50));
            _keyboardSprites.Add(Keys.OemBackslash.ToString(), new Rectangle(350, 250, 50, 50));
            _keyboardSprites.Add(Keys.OemPeriod.ToString(), new Rectangle(400, 250, 50, 50));
            _keyboardSprites.Add(Keys.Escape.ToString(), new Rectangle(450, 250, 50, 50));
        }
    }
}
