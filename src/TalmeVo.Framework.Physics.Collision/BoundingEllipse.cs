using System;
using Microsoft.Xna.Framework;

namespace TalmeVo.Framework.Physics.Collision
{
	/// <summary>
	/// An axis-aligned ellipse. _position is the top-left corner and _size holds the width and
	/// height, so the centre is _position + _size / 2.
	/// </summary>
	public struct BoundingEllipse
	{
		private Vector2 _position;
		private Vector2 _size;


		/// <summary>
		/// Gets the y-coordinate of the ellipse's top edge, plus height.
		/// </summary>
		public float Bottom { get { return (_position.Y + (_size.Y)); } }

		/// <summary>
		/// Gets the height of the ellipse.
		/// </summary>
		public float Height { get { return _size.Y; } }

		/// <summary>
		/// Gets the x-coordinate of the ellipse's left edge.
		/// </summary>
		public float Left { get { return (_position.X); } }

		/// <summary>
		/// Gets the x-coordinate of the left edge, plus the width.
		/// </summary>
		public float Right { get { return (_position.X + _size.X); } }

		/// <summary>
		/// Gets the y-coordinate of the ellipse's top edge.
		/// </summary>
		public float Top { get { return _position.Y; } }

		/// <summary>
		/// Gets the width of the ellipse.
		/// </summary>
		public float Width { get { return _size.X; } }

		public float X { get { return _position.X; } }
		public float Y { get { return _position.Y; } }


		public BoundingEllipse(float x, float y, float width, float height)
		{
			_position = new Vector2(x, y);
			_size = new Vector2(width, height);
		}


		/// <summary>
		/// Determines whether this circle contains a point.
		/// </summary>
		/// <param name="point"></param>
		/// <returns></returns>
		public bool Contains(Vector2 point)
		{
			float distance = Vector2.Distance(point, _position + _size/2);
			// The radii are half the larger and half the smaller dimension. Example: a 10x4
			// ellipse gives radiusP 5 and radiusN 2.
			float radiusP = Math.Max(_size.X, _size.Y) / 2;  //The typical radius of the BoundingCircle
			float radiusN = Math.Min(_size.X, _size.Y) / 2; //The other radius of the BoundingCircle

			// If the distance is greater than the BoundingCircle radius,
			// the point cannot be within the volume.
			if (distance > radiusP)
			{
				return false;
			}
			// If the distance to a point is within the smaller radius
			// then it is definitly within the BoundingCircle volume.
			else if (distance <= radiusN)
			{
				return true;
			}
			// If the distance reaches between the two measurements,
			//	then we need to check a little further.
			else
			{
				// Perform a reduced scale calculation.
				Vector2 posRadius = point - (_position + _size/2);
				posRadius.Normalize();
				// This is the distance from the centre to the border in the point's direction,
				// (width * height / 2) / |(x * height, y * width)| for the unit direction (x, y).
				// Example: size (10,4) gives 5 along (1,0) and 2 along (0,1).
				float scale = _size.X * _size.Y / 2 / (posRadius * new Vector2(_size.Y, _size.X)).Length();

				return (distance <= scale);
			}
		}

		public bool Intersects(BoundingEllipse other)
		{
			Vector2 posA = _position + _size/2;
			Vector2 posB = other._position + other._size/2;
 
			float distance = Vector2.Distance(posB, posA); //Check the distance between the origins of the 2 BoundingCircles

			// These are the sums of both ellipses' smaller and larger radii. Beyond the larger sum
			// they cannot touch; within the smaller sum they always do.
			float radiusN = (Math.Min(other._size.X, other._size.Y) + Math.Min(_size.X, _size.Y)) / 2; //The smallest ScaleRadius
			float radiusP = (Math.Max(other._size.X, other._size.Y) + Math.Max(_size.X, _size.Y)) / 2; //The largest ScaleRadius

			if (distance >= radiusP) //If the distance is larger than the largest ScaleRadius, they are not colliding
				return false;

			if (distance < radiusN) //If the distance is smaller than the smallest ScaleRadius, they are colliding
				return true;

			Vector2 normalDifference = posA - posB;
			normalDifference.Normalize(); //Normalize the displacement

			// In between, the code finds other's border point along the line between the centres,
			// then this ellipse's extent toward that point, and compares their sum with the centre
			// distance.
			Vector2 scale = normalDifference * new Vector2(other._size.Y, other._size.X);
			float radius2 = other._size.X * other._size.Y / 2 / scale.Length(); //Get the distance from the centreof the BoundingCircle origin, to intersection between the border and the normalDifference.
			Vector2 intersection = posB + normalDifference * radius2; //Get the point where the normalDifference intersects with the border of the BoundingCircle

			Vector2 toIntersect = intersection - posA;
			toIntersect.Normalize(); //Normalize

			// Perform a reduced scale calculation.
			float scale2 = _size.X * _size.Y / 2 / (toIntersect * new Vector2(_size.Y, _size.X)).Length(); 

			return distance <= scale2 + radius2; //If the distance is smaller than the scale + the distance to the dfference, it is colliding
		}

		public bool Intersects(BoundingRectangle other)
		{
			Vector2 posA = _position + _size/2;
			Vector2 posB = new Vector2(other.X + other.Width/2, other.Y + other.Height/2);

			// Both shapes are truncated to integer rectangles as a coarse first rejection.
			Rectangle RectangleA = new Rectangle((int)X, (int)Y, (int)Width, (int)Height);
			Rectangle RectangleB = new Rectangle((int)other.X, (int)other.Y, (int)other.Width, (int)other.Height);

			if (RectangleA.Intersects(RectangleB))
			{
				Vector2 VectorA = new Vector2(other.Left, other.Top);
				Vector2 VectorB = new Vector2(other.Right, other.Top);
				Vector2 VectorC = new Vector2(other.Left, other.Bottom);
				Vector2 VectorD = new Vector2(other.Right, other.Bottom);

				// Any rectangle corner inside the ellipse counts as a hit.
				if (Contains(VectorA))
				{
					return true;
				}
				if (Contains(VectorB))
				{
					return true;
				}
				if (Contains(VectorC))
				{
					return true;
				}
				if (Contains(VectorD))
				{
					return true;
				}

				// With no corner inside, the rectangle's point nearest the centre decides: the
				// ellipse holds some point of the rectangle only if it holds that one.
				if (!Contains(Vector2.Clamp(posA, VectorA, VectorD)))
					return false;

				return true;
			}

			return false;
		}


		public override string ToString()
		{
			return "BoundingCircle, Position: " + _position.X + ", " + _position.Y + 
				", width: " + _size.X + " height: " + _size.Y + ".";
		}
	}
}
