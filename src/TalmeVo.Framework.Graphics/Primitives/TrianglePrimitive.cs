#region File Description
//-----------------------------------------------------------------------------
// TrianglePrimitive.cs
//
// Creates a basic triangle texture. Vertex culling does not apply in 2D XNA.
//-----------------------------------------------------------------------------
#endregion

#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace TalmeVo.Framework.Graphics.Primitives
{
	/// <summary>
	/// Represents a triangle shape.
	/// </summary>
	public class TrianglePrimitive : Texture2D
	{
		/// <summary>
		/// Instantiates a new instance of a triangle.
		/// </summary>
		/// <param name="graphicsDevice">Main graphics device.</param>
		/// <param name="width">Width of the triangle at it's bottom.</param>
		/// <param name="height">Height of the triangle.</param>
		public TrianglePrimitive(GraphicsDevice graphicsDevice, int width, int height) : base(graphicsDevice, width, height)
		{
			// The buffer is row-major, indexed x + y * width, matching the layout SetData expects.
			Color[] buffer = new Color[width * height];

			for (int x = 0; x < width; x++)
			{
				for (int y = 0; y < height; y++)
				{
					// The half-width of the filled row grows linearly from 0 at the top row to
					// just under width/2 at the bottom, so the apex points up. For width 10,
					// height 10, row 5: (5/10)*5 = 2.5, truncated to 2, filling x from 3 to 7.
					int lineWidth = (int)(((float)y / height) * (width / 2.0f));
					int halfWidth = width / 2;
					if (x >= halfWidth - lineWidth && x <= halfWidth + lineWidth)
						buffer[x + y * width] = Color.White;
					else
						buffer[x + y * width] = Color.Transparent;
				}
			}

			SetData(buffer);
		}

		/// <summary>
		/// Instantiates a new instance of a triangle.
		/// </summary>
		/// <param name="graphicsDevice">Main graphics device.</param>
		/// <param name="width">Width of the triangle at it's bottom.</param>
		/// <param name="height">Height of the triangle.</param>
		/// <param name="colour">Fill colour of the triangle.</param>
		public TrianglePrimitive(GraphicsDevice graphicsDevice, int width, int height, Color colour) : base(graphicsDevice, width, height)
		{
			Color[] buffer = new Color[width * height];

			for (int x = 0; x < width; x++)
			{
				for (int y = 0; y < height; y++)
				{
					int lineWidth = (int)(((float)y / height) * (width / 2.0f));
					int halfWidth = width / 2;
					if (x >= halfWidth - lineWidth && x <= halfWidth + lineWidth)
						buffer[x + y * width] = colour;
					else
						buffer[x + y * width] = Color.Transparent;
				}
			}

			SetData(buffer);
		}

		/// <summary>
		/// Instantiates a new instance of a triangle.
		/// </summary>
		/// <param name="graphicsDevice">Main graphics device.</param>
		/// <param name="width">Width of the triangle at it's bottom.</param>
		/// <param name="height">Height of the triangle.</param>
		/// <param name="lineWidth">Width of the border line.</param>
		public TrianglePrimitive(GraphicsDevice graphicsDevice, int width, int height, int lineWidth) : base(graphicsDevice, width, height)
		{
			Color[] buffer = new Color[width * height];

			for (int x = 0; x < width; x++)
			{
				for (int y = 0; y < height; y++)
				{
					int border = (int)(((float)y / height) * (width / 2.0f));
					int halfWidth = width / 2;
					if (x >= halfWidth - border && x <= halfWidth + border)
					{
						// Inside pixels near either slanted edge or in the bottom lineWidth rows
						// form the outline; other inside pixels are left untouched, so they keep
						// the default transparent value of the new array.
						if (x <= (halfWidth - border + lineWidth) || x >= (halfWidth + border - lineWidth) || y >= height - lineWidth) 
							buffer[x + y * width] = Color.White;
					}
					else
						buffer[x + y * width] = Color.Transparent;
				}
			}

			SetData(buffer);
		}

		/// <summary>
		/// Instantiates a new instance of a triangle.
		/// </summary>
		/// <param name="graphicsDevice">Main graphics device.</param>
		/// <param name="width">Width of the triangle at it's bottom.</param>
		/// <param name="height">Height of the triangle.</param>
		/// <param name="lineWidth">Width of the border line.</param>
		/// <param name="outlineColour">Colour of the triangle's outline.</param>
		/// <param name="backgroundColour">Background colour of the triangle.</param>
		public TrianglePrimitive(GraphicsDevice graphicsDevice, int width, int height, int lineWidth, Color outlineColour, Color backgroundColour) : base(graphicsDevice, width, height)
		{
			Color[] buffer = new Color[width * height];

			for (int x = 0; x < width; x++)
			{
				for (int y = 0; y < height; y++)
				{
					int border = (int)(((float)y / height) * (width / 2.0f));
					int halfWidth = width / 2;

					if (x >= halfWidth - border && x <= halfWidth + border)
					{
						// Same outline test as the border-only constructor, but interior pixels
						// get the background colour instead of staying transparent.
						if (x <= (halfWidth - border + lineWidth) || x >= (halfWidth + border - lineWidth) || y >= height - lineWidth)
							buffer[x + y * width] = outlineColour;
						else
							buffer[x + y * width] = backgroundColour;
					}
					else
						buffer[x + y * width] = Color.Transparent;
				}
			}

			SetData(buffer);
		}
	}
}
