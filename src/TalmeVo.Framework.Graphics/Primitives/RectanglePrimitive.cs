#region File Description
//-----------------------------------------------------------------------------
// RectanglePrimitive.cs
//
// Creates a basic rectangle texture.
//-----------------------------------------------------------------------------
#endregion

#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace TalmeVo.Framework.Graphics.Primitives
{
	/// <summary>
	/// Represents a rectangle shape.
	/// </summary>
	public class RectanglePrimitive : Texture2D
	{
		/// <summary>
		/// Instantiates a new instance of a rectangle filled with opaque white.
		/// </summary>
		/// <param name="graphicsDevice">Main graphics device.</param>
		/// <param name="width">Width of the rectangle.</param>
		/// <param name="height">Height of the rectangle.</param>
		public RectanglePrimitive(GraphicsDevice graphicsDevice, int width, int height) : this(graphicsDevice, width, height, Color.White)
		{
		}

		/// <summary>
		/// Instantiates a new instance of a rectangle.
		/// </summary>
		/// <param name="graphicsDevice">Main graphics device.</param>
		/// <param name="width">Width of the rectangle.</param>
		/// <param name="height">Height of the rectangle.</param>
		/// <param name="colour">Fill colour of the rectangle.</param>
		public RectanglePrimitive(GraphicsDevice graphicsDevice, int width, int height, Color colour) : base(graphicsDevice, width, height)
		{
			Color[] buffer = new Color[width * height];
			for (int i = 0; i < buffer.Length; i++)
				buffer[i] = colour;
			SetData(buffer);
		}

		/// <summary>
		/// Instantiates a new instance of a rectangle outline in white.
		/// </summary>
		/// <param name="graphicsDevice">Main graphics device.</param>
		/// <param name="width">Width of the rectangle.</param>
		/// <param name="height">Height of the rectangle.</param>
		/// <param name="lineWidth">Width of the border line.</param>
		public RectanglePrimitive(GraphicsDevice graphicsDevice, int width, int height, int lineWidth) : this(graphicsDevice, width, height, lineWidth, Color.White, Color.Transparent)
		{
		}

		/// <summary>
		/// Instantiates a new instance of a rectangle.
		/// </summary>
		/// <param name="graphicsDevice">Main graphics device.</param>
		/// <param name="width">Width of the rectangle.</param>
		/// <param name="height">Height of the rectangle.</param>
		/// <param name="lineWidth">Width of the border line.</param>
		/// <param name="outlineColour">Colour of the rectangle's outline.</param>
		/// <param name="backgroundColour">Background colour of the rectangle.</param>
		public RectanglePrimitive(GraphicsDevice graphicsDevice, int width, int height, int lineWidth, Color outlineColour, Color backgroundColour) : base(graphicsDevice, width, height)
		{
			Color[] buffer = new Color[width * height];
			for (int x = 0; x < width; x++)
			{
				for (int y = 0; y < height; y++)
				{
					// Pixels within lineWidth of any edge form the outline.
					if (x < lineWidth || y < lineWidth || x >= width - lineWidth || y >= height - lineWidth)
						buffer[x + y * width] = outlineColour;
					else
						buffer[x + y * width] = backgroundColour;
				}
			}
			SetData(buffer);
		}
	}
}
