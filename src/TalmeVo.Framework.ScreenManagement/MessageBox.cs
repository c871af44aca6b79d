/*
 * Shows a modal prompt: a message centred in the viewport over a dimmed back buffer, with a row of
 * button or key glyphs and captions beneath it. Each instance listens to one kind of input list
 * (gamepad buttons, input options or keys), chosen by the constructor used, while the other lists
 * stay empty. When HandleInput sees a listed input pressed by the controlling player, it passes
 * the entry's index and the pressing player to the action delegate and marks the screen as
 * exiting. The two static helpers build and show the common OK and OK/Cancel boxes.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using TalmeVo.Framework.Graphics.Primitives;

using XnaInput = Microsoft.Xna.Framework.Input;
using WmeInput = TalmeVo.Framework.Input;

namespace TalmeVo.Framework.ScreenManagement
{
    /// <summary>
    /// Receives the index of the chosen entry in the box's input list and the player who pressed
    /// it.
    /// </summary>
    public delegate void MessageBoxAction(int selectedEntry, PlayerIndex controllingPlayer);

    public class MessageBox : GameScreen
    {
        private MessageBoxAction _actions;
        private Texture2D _backgroundTexture;
        private Buttons[] _buttons;
        private string[] _captions;
        private WmeInput.InputOptions[] _inputOptions;
        private Keys[] _keys;
        private string _message;
        private SpriteFont _spriteFont;

        public Texture2D BackgroundTexture
        {
            get { return _backgroundTexture; }
            set { _backgroundTexture = value; }
        }

        public string Message
        {
            get { return _message; }
            set { _message = value; }
        }

        public SpriteFont SpriteFont
        {
            get { return _spriteFont; }
            set { _spriteFont = value; }
        }

        /// <summary>
        /// Holds the shared defaults for the public constructors; it reads ScreenManager's graphics
        /// device and font, so those must exist before any box is built.
        /// </summary>
        private MessageBox()
        {
            _actions = null;
            // The default background is a 100 by 100 rectangle primitive; Draw stretches it to fit
            // the message.
            _backgroundTexture = new RectanglePrimitive(ScreenManager.GraphicsDevice, 100, 100, 1, Color.White, Color.Black);
            _buttons = new Buttons[] {};
            _captions = new string[] {};
            _inputOptions = new WmeInput.InputOptions[] {};
            _keys = new Keys[] {};
            _message = "";
            _spriteFont = ScreenManager.SpriteFont;
        }

        public MessageBox(string message, Buttons[] buttons, string[] captions, MessageBoxAction actions)
            : this()
        {
            // Lengths are compared only when both arrays are given; a null array becomes empty, so
            // captions without buttons are still accepted.
            if (buttons != null && captions != null && buttons.Length != captions.Length)
                throw new ArgumentException("If an array of buttons is supplied with an array of captions, they must be of equal length");
            _actions = actions;
            // The arrays are cloned so that later changes to the caller's arrays do not alter the
            // box.
            _buttons = buttons != null ? buttons.Clone() as Buttons[] : new Buttons[] {};
            _captions = captions != null ? captions.Clone() as string[] : new string[] {};
            _message = message;
        }

        public MessageBox(string message, WmeInput.InputOptions[] inputOptions, string[] captions, MessageBoxAction actions)
            : this()
        {
            if (inputOptions != null && captions != null && inputOptions.Length != captions.Length)
                throw new ArgumentException("If an array of input options is supplied with an array of captions, they must be of equal length");
            _actions = actions;
            _captions = captions != null ? captions.Clone() as string[] : new string[] {};
            _inputOptions = inputOptions != null ? inputOptions.Clone() as WmeInput.InputOptions[] : new WmeInput.InputOptions[] {};
            _message = message;
        }

        public MessageBox(string message, Keys[] keys, string[] captions, MessageBoxAction actions)
            : this()
        {
            if (keys != null && captions != null && keys.Length != captions.Length)
                throw new ArgumentException("If an array of keys is supplied with an array of captions, they must be of equal length");
            _actions = actions;
            _captions = captions != null ? captions.Clone() as string[] : new string[] {};
            _keys = keys != null ? keys.Clone() as Keys[] : new Keys[] {};
            _message = message;
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            // Dims what is already drawn by two thirds of the transition alpha.
            ScreenManager.FadeBackBuffer(TransitionAlpha * 2.0f / 3);
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Vector2 viewSize = new Vector2(viewport.Width, viewport.Height);
            Vector2 textSize = _spriteFont.MeasureString(_message);
            Vector2 textPosition = new Vector2(viewport.X, viewport.Y) + (viewSize - textSize) / 2;
            // The panel extends 32 px to each side of the text, 16 px above it and 80 px below it,
            // leaving room for the glyph row at +25 and the caption row at +55.
            Rectangle backgroundRectangle = new Rectangle((int) textPosition.X - 32, (int) textPosition.Y - 16, (int) textSize.X + 64, (int) textSize.Y + 96);
            Color color = Color.White * TransitionAlpha;
            float bottomAlign = textPosition.Y + textSize.Y;
            spriteBatch.Begin();
            spriteBatch.Draw(_backgroundTexture, backgroundRectangle, color);
            int buttonCount = _buttons.Length;
            for (int i = 0; i < _buttons.Length; i ++)
            {
                // Glyphs are right-aligned in 50 px slots: with two buttons and a panel right edge
                // at 500, the first is drawn at x 400 and the second at x 450.
                Vector2 buttonPosition = new Vector2(backgroundRectangle.Right - 50 * buttonCount, bottomAlign + 25);
                ScreenManager.DrawButton(spriteBatch, buttonPosition, _buttons[i]);
                buttonCount--;
            }
            buttonCount = _keys.Length;
            for (int i = 0; i < _keys.Length; i++)
            {
                Vector2 buttonPosition = new Vector2(backgroundRectangle.Right - 50 * buttonCount, bottomAlign + 25);
                ScreenManager.DrawKey(spriteBatch, buttonPosition, _keys[i]);
                buttonCount--;
            }
            buttonCount = _captions.Length;
            for (int i = 0; i < _captions.Length; i ++)
            {
                // Captions use the same slots as the glyphs but are centred on each slot position
                // and drawn at 85% size.
                Vector2 buttonCaptionOrigin = _spriteFont.MeasureString(_captions[i]) / 2;
                Vector2 buttonCaptionPosition = new Vector2(backgroundRectangle.Right - 50 * buttonCount, bottomAlign + 55);
                spriteBatch.DrawString(_spriteFont, _captions[i], buttonCaptionPosition, color, 0f, buttonCaptionOrigin, 0.85f, SpriteEffects.None, 0f);
                buttonCount--;
            }
            spriteBatch.DrawString(_spriteFont, _message, textPosition, color);
            spriteBatch.End();
            base.Draw(gameTime);
        }

        public override void HandleInput(GameTime gameTime)
        {
            PlayerIndex controllingPlayer = 0;
            bool wasPressed = false;
            int selectedButton = -1;
            // Within each list the first pressed entry is taken, and its index matches the caption
            // drawn at the same position.
            for (int i = 0; i < _buttons.Length; i ++)
            {
                if (WmeInput.InputManager.IsPressed(_buttons[i], ControllingPlayer, out controllingPlayer))
                {
                    wasPressed = true;
                    selectedButton = i;
                    break;
                }
            }
            for (int i = 0; i < _inputOptions.Length; i ++)
            {
                if (_inputOptions[i].IsPressed(ControllingPlayer, out controllingPlayer))
                {
                    wasPressed = true;
                    selectedButton = i;
                    break;
                }
            }
            for (int i = 0; i < _keys.Length; i++)
            {
                if (WmeInput.InputManager.IsPressed(_keys[i], ControllingPlayer, out controllingPlayer))
                {
                    wasPressed = true;
                    selectedButton = i;
                    break;
                }
            }
            if (wasPressed)
            {
                // The action is called at most once per frame, and then the box closes.
                _actions(selectedButton, controllingPlayer);
                IsExiting = true;
            }
            base.HandleInput(gameTime);
        }

        public static void ShowMessageBox(string message, PlayerIndex? controllingPlayer)
        {
            // An empty callback, so pressing A only closes the box.
            MessageBoxAction action = delegate(int index, PlayerIndex playerIndex)
                                    { };
            new MessageBox(message, new[] {Buttons.A}, new[] {"OK"}, action) {ControllingPlayer = controllingPlayer}.ShowScreen();
        }

        public static void ShowDialogueBox(string message, MessageBoxAction actions, PlayerIndex? controllingPlayer)
        {
            // The action receives 0 for A (OK) and 1 for B (Cancel).
            new MessageBox(message, new[] {Buttons.A, Buttons.B}, new[] {"OK", "Cancel"}, actions) {ControllingPlayer = controllingPlayer}.ShowScreen();
        }
    }
}
