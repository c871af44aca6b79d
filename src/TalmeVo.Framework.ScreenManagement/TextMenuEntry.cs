using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TalmeVo.Framework.ScreenManagement
{
    /// <summary>
    /// Menu entry drawn as text centred on its position, pulsing in size while selected.
    /// </summary>
    public class TextMenuEntry : MenuEntry
    {
        private string _text;

        public string Text
        {
            get { return _text; }
            set { _text = value; }
        }

        public TextMenuEntry(string text)
        {
            _text = text;
        }

        public override void Draw(MenuScreen screen, bool isSelected, GameTime gameTime)
        {
            // Draw the selected entry in the selected entry colour, otherwise the entry colour.
            Color color = isSelected ? MenuScreen.SelectedEntryColour : MenuScreen.EntryColour;
            
            // Pulsate the size of the selected menu entry.            
            double time = gameTime.TotalGameTime.TotalSeconds;

            // Ranges 0 to 2, so at full selection fade the scale swings between 1.0 and 1.1.
            float pulsate = MenuScreen.PulsateSelected ? (float)Math.Sin(time * 6) + 1 : 0;

            float scale = 1 + pulsate * 0.05f * _selectionFade;

            // Modify the alpha to fade text out during transitions.
            color *= screen.TransitionAlpha;

            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont spriteFont = screen.SpriteFont;
            Vector2 origin = new Vector2(GetWidth(screen) / 2f, GetHeight(screen) / 2f);
            // Draw text, centered on the middle of each line.            
            spriteBatch.DrawString(spriteFont, _text, _position, color, 0, origin, scale, SpriteEffects.None, 0);
        }

        /// <summary>
        /// One font line high, regardless of any line breaks in the text.
        /// </summary>
        public override int GetHeight(MenuScreen screen)
        {
            return screen.SpriteFont.LineSpacing;
        }

        public override int GetWidth(MenuScreen screen)
        {
            return (int) screen.SpriteFont.MeasureString(_text).X;
        }
    }
}
