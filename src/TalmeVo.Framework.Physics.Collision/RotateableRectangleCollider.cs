/*
 * A collider for a rectangle that can rotate. It keeps the rectangle untransformed and, on demand,
 * turns it into four world-space edge lines using its own transform and then its parent's. Those
 * lines are cached until the next Update clears them. Intersection tests against plain rectangles,
 * ellipses and other rotatable rectangles first look for an edge that hits, and otherwise compare
 * the axis-aligned box around the edges. For any other collider type the test is handed back to
 * that collider once, with loop set to false.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace TalmeVo.Framework.Physics.Collision
{
	public class RotateableRectangleCollider : Collider
	{
		/// <summary>
		/// Local rectangle before any transform; the constructor sets it to left 0, top 0, width
		/// 100, height 100.
		/// </summary>
		private BoundingRectangle _bounds;
		/// <summary>
		/// Cache of the transformed edges; an empty array marks it as stale, and Bounds rebuilds it
		/// whenever the length is not 4.
		/// </summary>
		private BoundingLine[] _transformedBounds;

		public BoundingLine[] Bounds
		{
			get
			{
				if (_transformedBounds.Length != 4)
				{
					// XNA multiplies row vectors, so these steps apply left to right: move the
					// centre to the origin, scale, rotate about Z only, move to the position, then
					// do the same with the parent's transform.
					Matrix transformMatrix = Matrix.CreateTranslation(-Transform.Centre) *
						Matrix.CreateScale(Transform.Scale) *
						Matrix.CreateRotationZ(Transform.Rotation.Z) *
						Matrix.CreateTranslation(Transform.Position) *
						(
						Matrix.CreateTranslation(-Parent.Transform.Centre) *
						Matrix.CreateScale(Parent.Transform.Scale) *
						Matrix.CreateRotationZ(Parent.Transform.Rotation.Z) *
						Matrix.CreateTranslation(Parent.Transform.Position)
						);

					Vector2 topLeft = new Vector2(_bounds.Left, _bounds.Top);
					Vector2 topRight = new Vector2(_bounds.Right, _bounds.Top);
					Vector2 bottomLeft = new Vector2(_bounds.Left, _bounds.Bottom);
					Vector2 bottomRight = new Vector2(_bounds.Right, _bounds.Bottom);
					Vector2.Transform(ref topLeft, ref transformMatrix, out topLeft);
					Vector2.Transform(ref topRight, ref transformMatrix, out topRight);
					Vector2.Transform(ref bottomLeft, ref transformMatrix, out bottomLeft);
					Vector2.Transform(ref bottomRight, ref transformMatrix, out bottomRight);

					// Edges are stored as top, left, right, bottom, so each corner is shared by
					// two edges.
					_transformedBounds = new BoundingLine[4];
					_transformedBounds[0] = new BoundingLine(topLeft, topRight);
					_transformedBounds[1] = new BoundingLine(topLeft, bottomLeft);
					_transformedBounds[2] = new BoundingLine(topRight, bottomRight);
					_transformedBounds[3] = new BoundingLine(bottomLeft, bottomRight);
				}

				return _transformedBounds;
			}
		}

		public RotateableRectangleCollider()
		{
			Name = "RotateableRectangleCollider";

			_bounds = new BoundingRectangle(0.0f, 0.0f, 100.0f, 100.0f);
			// Starting empty forces the first read of Bounds to compute the edges.
			_transformedBounds = new BoundingLine[0];
		}

		public override EntityComponent Clone()
		{
			RotateableRectangleCollider clonedComponent = new RotateableRectangleCollider();
			CopyColliderProperties(clonedComponent);

			// Only the local rectangle is set here; the clone's edge cache stays empty, so its
			// edges come from the clone's own transforms.
			clonedComponent._bounds = _bounds;

			return clonedComponent;
		}

		/// <summary>
		/// Draws the four edges of the rotated rectangle.
		/// </summary>
		public override void Draw(GameTime gameTime, CameraComponent camera)
		{
			BoundingLine[] bounds = Bounds;
			// Each edge adds its start and end in turn, so four edges give eight points.
			Vector3[] points = new Vector3[bounds.Length * 2];
			for (int i = 0; i < bounds.Length; i++)
			{
				points[i * 2] = new Vector3(bounds[i].Start, 0);
				points[i * 2 + 1] = new Vector3(bounds[i].End, 0);
			}
			DrawLines(camera, points);
		}

		public override bool Intersects(Collider other, bool loop)
		{
			RectangleCollider otherRectangleCollider = other as RectangleCollider;
			EllipseCollider otherEllipseCollider = other as EllipseCollider;
			RotateableRectangleCollider otherRotateableRectangleCollider = other as RotateableRectangleCollider;

			if (otherRectangleCollider != null)
			{
				BoundingLine[] bounds = Bounds;
				// Extents are seeded from edge 0 rather than from extreme values, which relies on
				// Bounds holding four edges.
				float boundingTop = bounds[0].Top;
				float boundingBottom = bounds[0].Bottom;
				float boundingLeft = bounds[0].Left;
				float boundingRight = bounds[0].Right;

				BoundingRectangle otherBounds = otherRectangleCollider.Bounds;

				// Each edge is tested first, and the same pass widens the extents: smallest Top
				// and Left, largest Bottom and Right.
				for (int i = 0; i < bounds.Length; i++)
				{
					if (bounds[i].Intersects(otherBounds))
					{
						return true;
					}

					if (boundingTop > bounds[i].Top)
					{
						boundingTop = bounds[i].Top;
					}

					if (boundingBottom < bounds[i].Bottom)
					{
						boundingBottom = bounds[i].Bottom;
					}

					if (boundingLeft > bounds[i].Left)
					{
						boundingLeft = bounds[i].Left;
					}

					if (boundingRight < bounds[i].Right)
					{
						boundingRight = bounds[i].Right;
					}
				}

				// Reached only when no edge hits. For example, extents left 0, right 20, top 0,
				// bottom 20 give a box at 0,0 with width and height 20, and that box still catches
				// the other rectangle lying wholly inside.
				BoundingRectangle bounding = new BoundingRectangle(boundingLeft, boundingTop, boundingRight - boundingLeft, boundingBottom - boundingTop);

				return bounding.Intersects(otherBounds);
			}
			else if (otherEllipseCollider != null)
			{
				BoundingLine[] bounds = Bounds;
				float boundingTop = bounds[0].Top;
				float boundingBottom = bounds[0].Bottom;
				float boundingLeft = bounds[0].Left;
				float boundingRight = bounds[0].Right;

				BoundingEllipse otherBounds = otherEllipseCollider.Bounds;

				for (int i = 0; i < bounds.Length; i++)
				{
					if (bounds[i].Intersects(otherBounds))
					{
						return true;
					}

					if (boundingTop > bounds[i].Top)
					{
						boundingTop = bounds[i].Top;
					}

					if (boundingBottom < bounds[i].Bottom)
					{
						boundingBottom = bounds[i].Bottom;
					}

					if (boundingLeft > bounds[i].Left)
					{
						boundingLeft = bounds[i].Left;
					}

					if (boundingRight < bounds[i].Right)
					{
						boundingRight = bounds[i].Right;
					}
				}

				BoundingRectangle bounding = new BoundingRectangle(boundingLeft, boundingTop, boundingRight - boundingLeft, boundingBottom - boundingTop);

				// The ellipse bounds run this test against the box, not the other way round.
				return otherBounds.Intersects(bounding);
			}
			else if (otherRotateableRectangleCollider != null)
			{
				Vector2 intersectionPoint;

				BoundingLine[] boundsA = Bounds;
				BoundingLine[] boundsB = otherRotateableRectangleCollider.Bounds;

				float boundingATop = boundsA[0].Top;
				float boundingABottom = boundsA[0].Bottom;
				float boundingALeft = boundsA[0].Left;
				float boundingARight = boundsA[0].Right;

				float boundingBTop = boundsB[0].Top;
				float boundingBBottom = boundsB[0].Bottom;
				float boundingBLeft = boundsB[0].Left;
				float boundingBRight = boundsB[0].Right;

				// All 16 pairs of edges are compared; B's extents are gathered in the inner loop
				// and A's in the outer loop.
				for (int i = 0; i < boundsA.Length; i++)
				{
					for (int j = 0; j < boundsB.Length; j++)
					{
						if (boundsA[i].Intersects(boundsB[j], out intersectionPoint))
						{
							return true;
						}

						if (boundingBTop > boundsB[j].Top)
						{
							boundingBTop = boundsB[j].Top;
						}

						if (boundingBBottom < boundsB[j].Bottom)
						{
							boundingBBottom = boundsB[j].Bottom;
						}

						if (boundingBLeft > boundsB[j].Left)
						{
							boundingBLeft = boundsB[j].Left;
						}

						if (boundingBRight < boundsB[j].Right)
						{
							boundingBRight = boundsB[j].Right;
						}
					}

					if (boundingATop > boundsA[i].Top)
					{
						boundingATop = boundsA[i].Top;
					}

					if (boundingABottom < boundsA[i].Bottom)
					{
						boundingABottom = boundsA[i].Bottom;
					}

					if (boundingALeft > boundsA[i].Left)
					{
						boundingALeft = boundsA[i].Left;
					}

					if (boundingARight < boundsA[i].Right)
					{
						boundingARight = boundsA[i].Right;
					}
				}

				// With no crossing edges, the two enclosing boxes are compared, which covers one
				// rectangle lying inside the other.
				BoundingRectangle boundingA = new BoundingRectangle(boundingALeft, boundingATop, boundingARight - boundingALeft, boundingABottom - boundingATop);
				BoundingRectangle boundingB = new BoundingRectangle(boundingBLeft, boundingBTop, boundingBRight - boundingBLeft, boundingBBottom - boundingBTop);

				return boundingA.Intersects(boundingB);
			}

			// Unknown collider types are asked once to test against this collider, with loop
			// false.
			if (loop)
			{
				return other.Intersects(this, false);
			}

			return false;
		}

		public override void Load(ContentManager contentManager, GraphicsDevice graphicsDevice)
		{
			// Nothing is loaded; the component is only marked as loaded.
			Loaded = true;
		}

		public override void Update(GameTime gameTime)
		{
			// The cache is cleared on every update, so transform changes made since then show up
			// on the next read of Bounds.
			_transformedBounds = new BoundingLine[0];
			
			base.Update(gameTime);
		}
	}
}
