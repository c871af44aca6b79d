namespace TalmeVo.Framework
{
    #region Using Statements

    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    #endregion

    /// <summary>
    /// A number of useful extension methods that plug various gaps in the XNA Framework.
    /// </summary>
    public static class XNAExtensions
    {
        /// <summary>
        /// Draws the given string inside the destination area, wrapping it when it hits the width of the area.
        /// The text is split into chunks at the given separator characters and scaled so that it fits the height of the area.
        /// </summary>
        /// <param name="spriteBatch">The sprite batch being used to draw.</param>
        /// <param name="spriteFont">The sprite font to use.</param>
        /// <param name="text">The text to draw.</param>
        /// <param name="destination">A rectangle specifying the destination area to draw the text inside of.</param>
        /// <param name="colour">The colour of drawn text.</param>
        /// <param name="separator">Optional separator characters at which the text is split into chunks.</param>
        /// <example>
        /// <code>
        /// spriteBatch.Begin();
        /// 
        /// spriteBatch.DrawString(Font, "Hello, World! This text is wrapped inside the rectangle.", 
        ///     new Rectangle(100, 100, 200, 50), Color.White, &apos; &apos;);
        /// 
        /// spriteBatch.End();
        /// </code>
        /// </example>
        public static void DrawString(this SpriteBatch spriteBatch, SpriteFont spriteFont, string text,
            Rectangle destination, Color colour,
            params char[] separator)
        {
            // The area's top-left corner is where the first line starts; later lines restart at
            // destination.X.
            Vector2 position = new Vector2(destination.X, destination.Y);
            int maximumWidth = destination.Width;
            int height = destination.Height;

            //determine the minimum lines to cater for autowrapping
            Vector2 totalTextSize = spriteFont.MeasureString(text);

            // Estimated number of wrapped lines at full scale, e.g. text 450 wide in a 200-wide
            // area gives ceil(2.25) = 3 lines. A zero width makes this divide by zero in float,
            // giving infinity or NaN before the int cast.
            int lineCount = (int)System.Math.Ceiling(totalTextSize.X / maximumWidth);

            // One extra line of spacing is reserved beyond the estimate, since wrapping at chunk
            // boundaries can need more lines than the width ratio predicts.
            float fontScaleStep = spriteFont.LineSpacing * (lineCount + 1);

            // Scale that makes lineCount + 1 lines fill the height, e.g. height 50, LineSpacing
            // 20, 3 lines gives 50 / 80 = 0.625.
            float fontScale = height / fontScaleStep;

            // The text is only ever scaled down to fit, never enlarged past its natural size.
            if (fontScale > 1)
            {
                fontScale = 1;
            }

            //split the text into chunks, using the separator char
            string[] chunks = text.Split(separator, System.StringSplitOptions.RemoveEmptyEntries);

            // Empty text, or text made only of separators, yields no chunks and nothing is drawn.
            if (chunks.Length > 0)
            {
                //draw the first chunk in its entirety, no matter what
                spriteBatch.DrawString(spriteFont, chunks[0], position, colour, 0.0f, Vector2.Zero, fontScale, SpriteEffects.None, 0.0f);

                // The pen advances by the scaled width so later chunks line up with the scaled
                // first chunk.
                position.X += (spriteFont.MeasureString(chunks[0]).X * fontScale);

                //draw any following chunks with the specified colour, wrapping where necessary
                for (int i = 1; i < chunks.Length; i++)
                {
                    // Each chunk is measured with a leading space, because the separator removed
                    // by Split is put back as a single space, whatever the separator was.
                    Vector2 measuredWidth = spriteFont.MeasureString(" " + chunks[i]) * fontScale;

                    // Wrap when the next chunk would reach or pass the right edge. A single chunk
                    // wider than the area still draws on its own line and overflows.
                    if (position.X + measuredWidth.X >= destination.X + maximumWidth)
                    {
                        position.X = destination.X;
                        // Line height is scaled by the same factor as the glyphs so wrapped lines
                        // don't leave gaps.
                        position.Y += spriteFont.LineSpacing * fontScale;
                    }

                    // The leading space is drawn at the start of a wrapped line too, so wrapped
                    // lines begin slightly indented.
                    spriteBatch.DrawString(spriteFont, " " + chunks[i], position, colour, 0.0f, Vector2.Zero,
                        fontScale, SpriteEffects.None, 0.0f);

                    // Advance past the space and the chunk, matching what was just drawn.
                    position.X += measuredWidth.X;
                }
            }
        }

        /// <summary>
        /// Draws the given string, wrapping it when it hits the maximum width provided.
        /// The text is split into chunks at the given separator characters.
        /// </summary>
        /// <param name="spriteBatch">The sprite batch being used to draw.</param>
        /// <param name="spriteFont">The sprite font to use.</param>
        /// <param name="text">The text to draw.</param>
        /// <param name="position">The initial position to draw the text at.</param>
        /// <param name="maximumWidth">The maximum width allowed before wrapping takes place.</param>
        /// <param name="colour">The colour of drawn text.</param>
        /// <param name="separator">Optional separator characters at which the text is split into chunks.</param>
        /// <example>
        /// <code>
        /// spriteBatch.Begin();
        /// 
        /// spriteBatch.DrawString(Font, "Hello, World! This text is wrapped at the maximum width.", 
        ///     new Vector2(100, 100), 200, Color.White, &apos; &apos;);
        /// 
        /// spriteBatch.End();
        /// </code>
        /// </example>
        public static void DrawString(this SpriteBatch spriteBatch, SpriteFont spriteFont, string text, Vector2 position, int maximumWidth, Color colour, params char[] separator)
        {
            // The original position is kept so every wrapped line returns to its X.
            Vector2 drawingPosition = position;
            
            //split the text into chunks, using the separator char
            string[] chunks = text.Split(separator, System.StringSplitOptions.RemoveEmptyEntries);

            // Empty text, or text made only of separators, draws nothing.
            if (chunks.Length > 0)
            {
                //draw the first chunk in its entirety, no matter what
                spriteBatch.DrawString(spriteFont, chunks[0], drawingPosition, colour);

                // Unscaled here: this overload always draws at the font's natural size.
                drawingPosition.X += spriteFont.MeasureString(chunks[0]).X;

                //draw any following chunks with the specified colour, wrapping where necessary
                for (int i = 1; i < chunks.Length; i++)
                {
                    // The separator is put back as one space, and that space is counted in the
                    // width test.
                    Vector2 measuredWidth = spriteFont.MeasureString(" " + chunks[i]);

                    // Wrap when reaching or passing position.X + maximumWidth; a chunk wider than
                    // the limit still overflows.
                    if (drawingPosition.X + measuredWidth.X >= position.X + maximumWidth)
                    {
                        drawingPosition.X = position.X;
                        // Lines move down by the font's own spacing, with no scale applied.
                        drawingPosition.Y += spriteFont.LineSpacing;
                    }

                    spriteBatch.DrawString(spriteFont, " " + chunks[i], drawingPosition, colour);

                    drawingPosition.X += measuredWidth.X;
                }
            }
        }

        /// <summary>
        /// Returns the box that bounds all eight corners of the box once transformed, so a
        /// rotation or a negative scale still gives a whole box.
        /// </summary>
        public static BoundingBox Transform(this BoundingBox box, Matrix matrix)
        {
            Vector3[] corners = box.GetCorners();
            for (int i = 0; i < corners.Length; i++)
                corners[i] = Vector3.Transform(corners[i], matrix);
            return BoundingBox.CreateFromPoints(corners);
        }

        /// <summary>
        /// Returns the bottom half of the viewport area.
        /// </summary>
        public static Viewport BottomHalf(this Viewport viewport)
        {
            // Viewport is a struct, so the copy leaves the caller's viewport unchanged.
            Viewport port = viewport;
            // Integer division drops an odd pixel, e.g. height 721 gives 360, so two halves cover
            // 720 rows.
            port.Height /= 2;
            // Offsetting by the halved height puts the top edge at the midpoint, e.g. Y 0 height
            // 720 becomes Y 360 height 360.
            port.Y += port.Height; // Adding to the Y as we moved the height (vert direction) down away from the top of the screen and towards the bottom
            return port;
        }

        /// <summary>
        /// Returns the bottom left quarter of the viewport area.
        /// </summary>
        public static Viewport BottomLeftQuarter(this Viewport viewport)
        {
            // Works on a copy of the struct; the original viewport is left as it was.
            Viewport port = viewport;
            port.Height /= 2;
            port.Width /= 2;
            // Only Y moves, so the quarter stays on the left edge.
            port.Y += port.Height; // Adding to the Y as we moved the height (vert direction) down away from the top of the screen and towards the bottom
            return port;
        }

        /// <summary>
        /// Returns the bottom right quarter of the viewport area.
        /// </summary>
        public static Viewport BottomRightQuarter(this Viewport viewport)
        {
            // Works on a copy of the struct; the original viewport is left as it was.
            Viewport port = viewport;
            port.Height /= 2;
            port.Width /= 2;
            // Width and height are halved before the offsets are added, so each offset is half the
            // original size.
            port.X += port.Width; // Adding to the X as we moved the width (horiz direction) down away from the left of the screen and towards the right
            port.Y += port.Height; // Adding to the Y as we moved the height (vert direction) down away from the top of the screen and towards the bottom
            return port;
        }

        /// <summary>
        /// Returns the left half of the viewport area.
        /// </summary>
        public static Viewport LeftHalf(this Viewport viewport)
        {
            // Width only is halved; X, Y and height stay as given.
            Viewport port = viewport;
            port.Width /= 2;
            return port;
        }

        /// <summary>
        /// Returns the right half of the viewport area.
        /// </summary>
        public static Viewport RightHalf(this Viewport viewport)
        {
            // Works on a copy of the struct; the original viewport is left as it was.
            Viewport port = viewport;
            port.Width /= 2;
            // Offsetting by the halved width puts the left edge at the midpoint, e.g. X 0 width
            // 1280 becomes X 640 width 640.
            port.X += port.Width; // Adding to the X as we moved the width (horiz direction) down away from the left of the screen and towards the right
            return port;
        }

        /// <summary>
        /// Returns the top half of the viewport area.
        /// </summary>
        public static Viewport TopHalf(this Viewport viewport)
        {
            // Height only is halved; the top edge stays where it was.
            Viewport port = viewport;
            port.Height /= 2;
            return port;
        }

        /// <summary>
        /// Returns the top left quarter of the viewport area.
        /// </summary>
        public static Viewport TopLeftQuarter(this Viewport viewport)
        {
            // Both sizes are halved with no offset, so the quarter keeps the original top-left
            // corner.
            Viewport port = viewport;
            port.Height /= 2;
            port.Width /= 2;
            return port;
        }

        /// <summary>
        /// Returns the top right quarter of the viewport area.
        /// </summary>
        public static Viewport TopRightQuarter(this Viewport viewport)
        {
            // Works on a copy of the struct; the original viewport is left as it was.
            Viewport port = viewport;
            port.Height /= 2;
            port.Width /= 2;
            // Only X moves, so the quarter stays on the top edge.
            port.X += port.Width; // Adding to the X as we moved the width (horiz direction) down away from the left of the screen and towards the right
            return port;
        }

        /// <summary>
        /// Sets the parameter on the effect, if the parameter exists.
        /// </summary>
        public static bool SetParameter(this Effect effect, string name, bool value)
        {
            // The lookup by name gives null when the effect has no such parameter, so a missing
            // parameter is skipped and reported rather than raising an error.
            if (effect.Parameters[name] != null)
            {
                effect.Parameters[name].SetValue(value);
                return true;
            }

            // False tells the caller the parameter doesn't exist in this effect and nothing was
            // set.
            return false;
        }

        /// <summary>
        /// Sets the parameter on the effect, if the parameter exists.
        /// </summary>
        public static bool SetParameter(this Effect effect, string name, bool[] value)
        {
            if (effect.Parameters[name] != null)
            {
                effect.Parameters[name].SetValue(value);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Sets the parameter on the effect, if the parameter exists.
        /// </summary>
        public static bool SetParameter(this Effect effect, string name, float value)
        {
            if (effect.Parameters[name] != null)
            {
                effect.Parameters[name].SetValue(value);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Sets the parameter on the effect, if the parameter exists.
        /// </summary>
        public static bool SetParameter(this Effect effect, string name, float[] value)
        {
            if (effect.Parameters[name] != null)
            {
                effect.Parameters[name].SetValue(value);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Sets the parameter on the effect, if the parameter exists.
        /// </summary>
        public static bool SetParameter(this Effect effect, string name, int value)
        {
            if (effect.Parameters[name] != null)
            {
                effect.Parameters[name].SetValue(value);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Sets the parameter on the effect, if the parameter exists.
        /// </summary>
        public static bool SetParameter(this Effect effect, string name, int[] value)
        {
            if (effect.Parameters[name] != null)
            {
                effect.Parameters[name].SetValue(value);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Sets the parameter on the effect, if the parameter exists.
        /// </summary>
        public static bool SetParameter(this Effect effect, string name, Matrix value)
        {
            if (effect.Parameters[name] != null)
            {
                effect.Parameters[name].SetValue(value);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Sets the parameter on the effect, if the parameter exists.
        /// </summary>
        public static bool SetParameter(this Effect effect, string name, Matrix[] value)
        {
            if (effect.Parameters[name] != null)
            {
                effect.Parameters[name].SetValue(value);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Sets the parameter on the effect, if the parameter exists.
        /// </summary>
        public static bool SetParameter(this Effect effect, string name, Quaternion value)
        {
            if (effect.Parameters[name] != null)
            {
                effect.Parameters[name].SetValue(value);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Sets the parameter on the effect, if the parameter exists.
        /// </summary>
        public static bool SetParameter(this Effect effect, string name, Quaternion[] value)
        {
            if (effect.Parameters[name] != null)
            {
                effect.Parameters[name].SetValue(value);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Sets the parameter on the effect, if the parameter exists.
        /// </summary>
        public static bool SetParameter(this Effect effect, string name, string value)
        {
            if (effect.Parameters[name] != null)
            {
                effect.Parameters[name].SetValue(value);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Sets the parameter on the effect, if the parameter exists.
        /// </summary>
        public static bool SetParameter(this Effect effect, string name, Texture value)
        {
            if (effect.Parameters[name] != null)
            {
                effect.Parameters[name].SetValue(value);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Sets the parameter on the effect, if the parameter exists.
        /// </summary>
        public static bool SetParameter(this Effect effect, string name, Vector2 value)
        {
            if (effect.Parameters[name] != null)
            {
                effect.Parameters[name].SetValue(value);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Sets the parameter on the effect, if the parameter exists.
        /// </summary>
        public static bool SetParameter(this Effect effect, string name, Vector2[] value)
        {
            if (effect.Parameters[name] != null)
            {
                effect.Parameters[name].SetValue(value);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Sets the parameter on the effect, if the parameter exists.
        /// </summary>
        public static bool SetParameter(this Effect effect, string name, Vector3 value)
        {
            if (effect.Parameters[name] != null)
            {
                effect.Parameters[name].SetValue(value);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Sets the parameter on the effect, if the parameter exists.
        /// </summary>
        public static bool SetParameter(this Effect effect, string name, Vector3[] value)
        {
            if (effect.Parameters[name] != null)
            {
                effect.Parameters[name].SetValue(value);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Sets the parameter on the effect, if the parameter exists.
        /// </summary>
        public static bool SetParameter(this Effect effect, string name, Vector4 value)
        {
            if (effect.Parameters[name] != null)
            {
                effect.Parameters[name].SetValue(value);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Sets the parameter on the effect, if the parameter exists.
        /// </summary>
        public static bool SetParameter(this Effect effect, string name, Vector4[] value)
        {
            if (effect.Parameters[name] != null)
            {
                effect.Parameters[name].SetValue(value);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Sets a bool array parameter element by element, as MonoGame has no array form.
        /// </summary>
        public static void SetValue(this EffectParameter parameter, bool[] value)
        {
            for (int i = 0; i < value.Length; i++)
            {
                parameter.Elements[i].SetValue(value[i]);
            }
        }

        /// <summary>
        /// Sets a quaternion array parameter element by element, as MonoGame has no array form.
        /// </summary>
        public static void SetValue(this EffectParameter parameter, Quaternion[] value)
        {
            for (int i = 0; i < value.Length; i++)
            {
                parameter.Elements[i].SetValue(value[i]);
            }
        }

        /// <summary>
        /// MonoGame effects hold no string parameters, so, as XNA does for a parameter that is not
        /// a string, this throws.
        /// </summary>
        public static void SetValue(this EffectParameter parameter, string value)
        {
            throw new System.InvalidCastException("The parameter " + parameter.Name + " does not hold a string.");
        }
    }
}
