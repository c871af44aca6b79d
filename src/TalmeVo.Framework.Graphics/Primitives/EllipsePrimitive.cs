#region File Description
//-----------------------------------------------------------------------------
// EllipsePrimitive.cs
//
// Creates a basic ellipse texture. Vertex culling does not apply in 2D XNA.
//-----------------------------------------------------------------------------
#endregion

#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace TalmeVo.Framework.Graphics.Primitives
{
	/// <summary>
	/// Represents an ellipse shape.
	/// </summary>
	public class EllipsePrimitive : Texture2D
	{
		/// <summary>
		/// Instantiates a new instance of an ellipse.
		/// </summary>
		/// <param name="graphicsDevice">Main graphics device.</param>
		/// <param name="width">Width of the ellipse.</param>
		/// <param name="height">Height of the ellipse.</param>
		public EllipsePrimitive(GraphicsDevice graphicsDevice, int width, int height) : base(graphicsDevice, width, height)
		{
			// Integer division puts the centre on a whole pixel; for odd sizes it sits half a
			// pixel left of and above the true middle.
			Vector2 centre = new Vector2(width / 2, height / 2);
			Color[] buffer = new Color[width * height];

			for (int x = 0; x < width; x++)
			{
				for (int y = 0; y < height; y++)
				{
					Vector2 pixel = new Vector2(x, y);
					float distanceToCentre = Vector2.Distance(centre, pixel);
					Vector2 direction = pixel - centre;
					// The centre pixel has no direction, so it takes UnitX to avoid normalising a
					// zero vector.
					if (direction != Vector2.Zero)
						direction.Normalize();
					else
						direction = Vector2.UnitX;
					// Half the length of the unit direction scaled by (width, height) is the edge
					// distance used for this direction. For width 20, height 10 it gives 10 along
					// x and 5 along y; diagonal directions give values between.
					float distanceToEdgeAlong = ((direction * new Vector2(width, height)).Length() / 2.0f);

					if (distanceToCentre <= distanceToEdgeAlong)
						buffer[x + y * width] = Color.White;
					else
						buffer[x + y * width] = Color.Transparent;
				}
			}

			SetData(buffer);
		}

		/// <summary>
		/// Instantiates a new instance of an ellipse.
		/// </summary>
		/// <param name="graphicsDevice">Main graphics device.</param>
		/// <param name="width">Width of the ellipse.</param>
		/// <param name="height">Height of the ellipse.</param>
		/// <param name="colour">Fill colour of the ellipse.</param>
		public EllipsePrimitive(GraphicsDevice graphicsDevice, int width, int height, Color colour)
			: base(graphicsDevice, width, height)
		{
			Vector2 centre = new Vector2(width / 2, height / 2);
			Color[] buffer = new Color[width * height];

			for (int x = 0; x < width; x++)
			{
				for (int y = 0; y < height; y++)
				{
					Vector2 pixel = new Vector2(x, y);
					float distanceToCentre = Vector2.Distance(centre, pixel);
					Vector2 direction = pixel - centre;
					if (direction != Vector2.Zero)
						direction.Normalize();
					else
						direction = Vector2.UnitX;
					float distanceToEdgeAlong = ((direction * new Vector2(width, height)).Length() / 2.0f);

					if (distanceToCentre <= distanceToEdgeAlong)
						buffer[x + y * width] = colour;
					else
						buffer[x + y * width] = Color.Transparent;
				}
			}

			SetData(buffer);
		}

		/// <summary>
		/// Instantiates a new instance of an ellipse.
		/// </summary>
		/// <param name="graphicsDevice">Main graphics device.</param>
		/// <param name="width">Width of the ellipse.</param>
		/// <param name="height">Height of the ellipse.</param>
		/// <param name="lineWidth">Width of the border line.</param>
		public EllipsePrimitive(GraphicsDevice graphicsDevice, int width, int height, int lineWidth) : base(graphicsDevice, width, height)
		{
			Vector2 centre = new Vector2(width / 2, height / 2);
			Color[] buffer = new Color[width * height];

			for (int x = 0; x < width; x++)
			{
				for (int y = 0; y < height; y++)
				{
					Vector2 pixel = new Vector2(x, y);
					float distanceToCentre = Vector2.Distance(centre, pixel);
					Vector2 direction = pixel - centre;
					if (direction != Vector2.Zero)
						direction.Normalize();
					else
						direction = Vector2.UnitX;
					float distanceToEdgeAlong = ((direction * new Vector2(width, height)).Length() / 2.0f);

					// A pixel is on the ring when it lies within lineWidth inside the edge
					// distance; a lineWidth at or above the half-size fills the whole shape.
					if (distanceToCentre <= distanceToEdgeAlong && distanceToCentre >= (distanceToEdgeAlong - lineWidth))
						buffer[x + y * width] = Color.White;
					else
						buffer[x + y * width] = Color.Transparent;
				}
			}

			SetData(buffer);
		}

		/// <summary>
		/// Instantiates a new instance of an ellipse.
		/// </summary>
		/// <param name="graphicsDevice">Main graphics device.</param>
		/// <param name="width">Width of the ellipse.</param>
		/// <param name="height">Height of the ellipse.</param>
		/// <param name="lineWidth">Width of the border line.</param>
		/// <param name="outlineColour">Colour of the ellipse's outline.</param>
		/// <param name="backgroundColour">Background colour of the ellipse.</param>
		public EllipsePrimitive(GraphicsDevice graphicsDevice, int width, int height, int lineWidth, Color outlineColour, Color backgroundColour) : base(graphicsDevice, width, height)
		{
			Vector2 centre = new Vector2(width / 2, height / 2);
			Color[] buffer = new Color[width * height];

			for (int x = 0; x < width; x++)
			{
				for (int y = 0; y < height; y++)
				{
					Vector2 pixel = new Vector2(x, y);
					float distanceToCentre = Vector2.Distance(centre, pixel);
					Vector2 direction = pixel - centre;
					if (direction != Vector2.Zero)
						direction.Normalize();
					else
						direction = Vector2.UnitX;
					float distanceToEdgeAlong = ((direction * new Vector2(width, height)).Length() / 2.0f);

					// The ring is tested first so outline wins over background where both hold.
					if (distanceToCentre <= distanceToEdgeAlong && distanceToCentre >= (distanceToEdgeAlong - lineWidth))
						buffer[x + y * width] = outlineColour;
					else if (distanceToCentre <= distanceToEdgeAlong)
						buffer[x + y * width] = backgroundColour;
					else
						buffer[x + y * width] = Color.Transparent;
				}
			}

			SetData(buffer);
		}
	}
}
