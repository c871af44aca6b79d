using System;
using Microsoft.Xna.Framework;

namespace TalmeVo.Framework.Physics.Collision
{
	/// <summary>
	/// A line segment between a start and an end point.
	/// </summary>
	public struct BoundingLine
	{
		private Vector2 _endPosition;
		private float _length;
		private float _slope;
		private Vector2 _startPosition;
		public float _yIntercept;



		/// <summary>
		/// Gets the y-coordinate of the start point closest to the bottom of the screen.
		/// </summary>
		public float Bottom { get { return Math.Max(this._startPosition.Y, _endPosition.Y); } }

		/// <summary>
		/// The two ends of the line.
		/// </summary>
		internal Vector2 Start { get { return _startPosition; } }
		internal Vector2 End { get { return _endPosition; } }

		/// <summary>
		/// Gets the x-coordinate of the start point in the left-most position.
		/// </summary>
		public float Left { get { return Math.Min(_startPosition.X, _endPosition.X); } }

		/// <summary>
		/// Gets the x-coordinate of the start point in the right-most position.
		/// </summary>
		public float Right { get { return Math.Max(_startPosition.X, _endPosition.X); } }

		/// <summary>
		/// Gets the y-coordinate of the points closest to the top of the screen.
		/// </summary>
		public float Top { get { return Math.Min(_startPosition.Y, _endPosition.Y); } }


		/// <summary>
		/// Slope and intercept are derived once here, so the endpoints must not change without
		/// recomputing them. A vertical segment (equal X) gives an infinite slope, and equal
		/// endpoints give NaN. Example: (0,0) to (2,4) gives length ~4.47, slope 2 and intercept 0.
		/// </summary>
		public BoundingLine(Vector2 startPosition, Vector2 endPosition)
		{
			_startPosition = startPosition;
			_endPosition = endPosition;

			_length = GetLength(startPosition, endPosition);
			_slope = GetSlope(startPosition, endPosition);
			_yIntercept = GetYIntercept(startPosition, _slope);

		}


		/// <summary>
		/// Determines whether a point is contained by this BoundingLine.
		/// </summary>
		/// <param name="point"></param>
		/// <returns></returns>
		public bool Contains(Vector2 point)
		{
			// The bounding-box test runs first, so points on the infinite line but beyond either
			// end are rejected before the line equation is tried.
			float leftestX = Math.Min(_startPosition.X, _endPosition.X);
			float rightestX = Math.Max(_startPosition.X, _endPosition.X);
			float topY = Math.Min(_startPosition.Y, _endPosition.Y);
			float bottomY = Math.Max(_startPosition.Y, _endPosition.Y);

			// Check if the point is within the bouding points.
			if (point.X < leftestX || point.X > rightestX)
			{
				return false;
			}
			if (point.Y < topY || point.Y > bottomY)
			{
				return false;
			}

			// The point is on the line when its distance from it, the cross product over the
			// length, is within a thousandth, so vertical lines and rounding are taken too.
			if (Math.Abs((_endPosition.X - _startPosition.X) * (point.Y - _startPosition.Y) - (_endPosition.Y - _startPosition.Y) * (point.X - _startPosition.X)) <= 0.001f * _length)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Gets a vector that is a direction rebounded off this BoundingLine.
		/// </summary>
		/// <param name="direction"></param>
		/// <returns></returns>
		/// <example>
		/// <code>
		///		// The player is colliding with this BoundingLine.
		///     Vector2 playerVelocity = new Vector2(1f, 1f);
		///     playerVelocity = boundingLineParent.BoundingLine.GetRebound(playerVelocity);
		///     
		/// </code>
		/// </example>
		public Vector2 GetRebound(Vector2 direction)
		{
			// The length is kept so the rebound only changes direction and the returned vector has
			// the same speed as the input.
			float velocityLength = direction.Length();
			if (float.IsInfinity(_slope))
			{
				// If the lines slope is infinity
				// Then the lines normal is horizontal.
				// So we just reverse the horizontal velocity.
				direction = new Vector2(-direction.X, direction.Y);
			}
			else if (_slope == 0f)
			{
				// If the lines slope is 0
				// Then the lines normal is vertical.
				// So we just reverse the vertical velocity.
				direction = new Vector2(direction.X, -direction.Y);
			}
			// Checks for 45 degree lines, uses the simplified version.
			else if (_slope == 1f || _slope == -1f)
			{
				// For slope 1, swapping the components mirrors across y = x; the -1 case also
				// negates both. Example: (1,0) off a slope-1 line gives (0,1).
				direction = new Vector2(direction.Y, direction.X) * _slope;
			}
			else
			{
				// Calculate the normal of the direction / velocity.
				Vector2 toDirection = (_startPosition - _endPosition);
				// Vector2.Reflect expects a unit normal, so the direction is normalised before
				// rotating it 90 degrees into the normal.
				toDirection.Normalize();
				Vector2 normal = new Vector2(toDirection.Y, -toDirection.X);

				direction = Vector2.Reflect(direction, normal);
			}
			
			direction.Normalize();
			return (direction * velocityLength);
		}

		/// <summary>
		/// Determines whether this instance intersects the specified BoundingLine.
		/// </summary>
		/// <param name="other"></param>
		/// <returns></returns>
		public Vector2 Intersects(BoundingLine other)
		{
			Vector2 intersectionPoint;
			this.Intersects(other, out intersectionPoint);
			return intersectionPoint;
		}

		/// <summary>
		/// Determines whether this instance intersects the specified BoundingLine.
		/// </summary>
		/// <param name="other"></param>
		/// <param name="intersectionPoint"></param>
		/// <returns></returns>
		public bool Intersects(BoundingLine other, out Vector2 intersectionPoint)
		{
			// Both segments are treated as start + t * delta. The shared denominator is their
			// cross product, which is zero for parallel segments; s and t then become infinite or
			// NaN, and the range test below fails for them.
			float s1x1 = this._endPosition.X - this._startPosition.X;
			float s1y1 = this._endPosition.Y - this._startPosition.Y;
			float s2x1 = other._endPosition.X - other._startPosition.X;
			float s2y1 = other._endPosition.Y - other._startPosition.Y;

			// Checks for precise segment intersection.
			float s = (-s1y1 * (_startPosition.X - other._startPosition.X) + s1x1 * (_startPosition.Y - other._startPosition.Y)) / (-s2x1 * s1y1 + s1x1 * s2y1);
			float t = (s2x1 * (_startPosition.Y - other._startPosition.Y) - s2y1 * (_startPosition.X - other._startPosition.X)) / (-s2x1 * s1y1 + s1x1 * s2y1);

			// If the segments are within the specified bounds they are intersecting.
			if (s >= 0 && s <= 1 && t >= 0 && t <= 1)
			{
				// Calculates the intersection point.
				float x = _startPosition.X + t * s1x1;
				float y = _startPosition.Y + t * s1y1;

				intersectionPoint = new Vector2(x, y);
				return true;
			}

			// No collision, return the zero vector.
			intersectionPoint = Vector2.Zero;
			return false;
		}

		/// <summary>
		/// Determines whether this instance intersects the specified rectangle.
		/// </summary>
		/// <param name="rectangle"></param>
		/// <returns></returns>
		public bool Intersects(BoundingRectangle rectangle)
		{
			// The box is truncated to integers, and below it gets +1 in width and height so
			// horizontal or vertical segments still have a non-zero area for the rectangle test.
			int x = (int)Math.Min(_startPosition.X, _endPosition.X);
			int y = (int)Math.Min(_startPosition.Y, _endPosition.Y);
			int width = (int)Math.Abs(_startPosition.X - _endPosition.X);
			int height = (int)Math.Abs(_startPosition.Y - _endPosition.Y);

			if (rectangle.Intersects(new BoundingRectangle(x, y, width + 1, height + 1)))
			{
				int left = (int)Math.Max(x, rectangle.Left);
				int top = (int)Math.Max(y, rectangle.Top);
				int right = (int)Math.Min(x + width, rectangle.Right);
				int bottom = (int)Math.Min(y + height, rectangle.Bottom);

				// Prevents collision of inifinite slope.
				if (float.IsInfinity(_slope))
				{
					// X is constant on a vertical line, so this only asks whether that X falls
					// inside the overlap columns.
					for (int i = top; i <= bottom; i++)
					{
						float xpos = _startPosition.X;
						if (xpos >= left && xpos <= right)
						{
							return true;
						}
					}
				}
				else
				{
					// Checks for a point on a line that is within the Max / Min area.
					for (int i = left; i <= right; i++)
					{
						float pointY = _slope * i + _yIntercept;
						if (pointY >= top && pointY <= bottom)
						{
							return true;
						}
					}
				}
			}
			return false;
		}

		// Can move to a trigger bounding line if we need an actually shape for the line.
		/// <summary>
		/// Determines whether this intance intersects the specified circle.
		/// </summary>
		/// <param name="ellipse"></param>
		/// <returns></returns>
		public bool Intersects(BoundingEllipse ellipse)
		{
			int x = (int)Math.Min(_startPosition.X, _endPosition.X);
			int y = (int)Math.Min(_startPosition.Y, _endPosition.Y);
			int width = (int)Math.Abs(_startPosition.X - _endPosition.X);
			int height = (int)Math.Abs(_startPosition.Y - _endPosition.Y);

			if (ellipse.Intersects(new BoundingRectangle(x, y, width, height)))
			{
				int left = (int)Math.Max(Left, ellipse.Left);
				int top = (int)Math.Max(Top, ellipse.Top);
				int right = (int)Math.Min(Right, ellipse.Right);
				int bottom = (int)Math.Min(Bottom, ellipse.Bottom);

				// A vertical or horizontal line's box is the line itself, so the ellipse test
				// above settles it.
				if (float.IsInfinity(_slope) || _slope == 0)
				{
					return true;
				}

				// Samples integer X from left up to, but not including, right, and accepts a Y
				// strictly between top and bottom.
				for (int i = left; i < right; i++)
				{
					float pointY = _slope * i + _yIntercept;
					if (pointY > top && pointY < bottom)
					{
						return true;
					}
				}
			}
			return false;
		}



		#region Private Methods

		/// <summary>
		/// Gets the length of a line from two vector points.
		/// </summary>
		/// <param name="startPosition"></param>
		/// <param name="endPosition"></param>
		/// <returns></returns>
		private static float GetLength(Vector2 startPosition, Vector2 endPosition)
		{
			float a = startPosition.X - endPosition.X;
			float b = startPosition.Y - endPosition.Y;
			float c = (a * a) + (b * b);
			return (float)Math.Sqrt(c);
		}

		/// <summary>
		/// Gets the slope, or gradient, of a line from two vector points.
		/// </summary>
		/// <param name="startPosition"></param>
		/// <param name="endPosition"></param>
		/// <returns></returns>
		private static float GetSlope(Vector2 startPosition, Vector2 endPosition)
		{

			// A zero X difference yields infinity, or NaN when both points are equal; GetRebound
			// and Intersects(BoundingRectangle) test for infinity.
			return ((endPosition.Y - startPosition.Y) / (endPosition.X - startPosition.X));
		}

		/// <summary>
		/// Gets the y-intercept of the line on y = ax + b.
		/// </summary>
		/// <param name="point"></param>
		/// <param name="slope"></param>
		/// <returns></returns>
		private static float GetYIntercept(Vector2 point, float slope)
		{
			float yIntercept = -(slope * point.X) + point.Y;
			return yIntercept;
		}

		#endregion


		#region Overriden Methods

		public override string ToString()
		{
			return "BoundingLine " + _startPosition.X + ", " + _startPosition.Y + " : " + _endPosition.X + ", " + _endPosition.Y + ".";
		}

		#endregion
	}
}
