/*
 * Gives an entity an axis-aligned 2D rectangular collider, 100 by 100 at the origin before
 * transforms, and tests it against rectangle, ellipse and rotatable rectangle colliders. Bounds
 * builds the world box from the collider's and then the parent's centre, scale and position, snaps
 * it to ints and caches it. Update clears the cache ahead of the base class's event step. Other
 * kinds of pair go to the other collider with looping turned off.
 */
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace TalmeVo.Framework.Physics.Collision
{
    public class RectangleCollider : Collider
    {
        /// <summary>
        /// Stores the non-transformed bounds of this collider.
        /// </summary>
        private BoundingRectangle _bounds;
        /// <summary>
        /// Stores the transformed bounds of this collider.
        /// </summary>
        private BoundingRectangle _transformedBounds;

        /// <summary>
        /// Gets the rectangular bounds of this collider object.
        /// </summary>
        public BoundingRectangle Bounds
        {
            get
            {
                // Zero width and height mean the cache is empty; a box whose transformed size is
                // really zero is rebuilt on each read.
                if (_transformedBounds.Height == 0 && _transformedBounds.Width == 0)
                {
                    // The own chain runs before the parent's and has no rotation. With centre 0,
                    // scale 0.5, position (20, 30) and a neutral parent, the 100 by 100 box
                    // becomes 20 to 70 across and 30 to 80 down.
                    Matrix transform = Matrix.CreateTranslation(-Transform.Centre) * Matrix.CreateScale(Transform.Scale) * Matrix.CreateTranslation(Transform.Position) * (Matrix.CreateTranslation(-Parent.Transform.Centre) * Matrix.CreateScale(Parent.Transform.Scale) * Matrix.CreateTranslation(Parent.Transform.Position));

                    Vector2 topLeft = new Vector2(_bounds.Left, _bounds.Top);
                    Vector2 topRight = new Vector2(_bounds.Right, _bounds.Top);
                    Vector2 bottomLeft = new Vector2(_bounds.Left, _bounds.Bottom);
                    Vector2 bottomRight = new Vector2(_bounds.Right, _bounds.Bottom);

                    Vector2.Transform(ref topLeft, ref transform, out topLeft);
                    Vector2.Transform(ref topRight, ref transform, out topRight);
                    Vector2.Transform(ref bottomLeft, ref transform, out bottomLeft);
                    Vector2.Transform(ref bottomRight, ref transform, out bottomRight);

                    // Min and max over all four corners keep the box ordered under a negative
                    // scale.
                    Vector2 min = Vector2.Min(Vector2.Min(topLeft, topRight), Vector2.Min(bottomLeft, bottomRight));
                    Vector2 max = Vector2.Max(Vector2.Max(topLeft, topRight), Vector2.Max(bottomLeft, bottomRight));

                    // The casts drop fractions, snapping the box to whole units.
                    _transformedBounds = new BoundingRectangle((int)min.X, (int)min.Y, (int)(max.X - min.X), (int)(max.Y - min.Y));
                }

                return _transformedBounds;
            }
        }

        public RectangleCollider()
        {
            Name = "RectangleCollider";
            _bounds = new BoundingRectangle(0, 0, 100, 100);
            _transformedBounds = new BoundingRectangle(0, 0, 0, 0);
        }

        public override EntityComponent Clone()
        {
            RectangleCollider copy = new RectangleCollider();

            CopyColliderProperties(copy);

            copy._bounds = _bounds;

            return copy;
        }
        public override void Draw(GameTime gameTime, CameraComponent camera)
        {
            BoundingRectangle bounds = Bounds;
            DrawLines(camera, OutlineLines(new[] { new Vector3(bounds.Left, bounds.Top, 0), new Vector3(bounds.Right, bounds.Top, 0),
                new Vector3(bounds.Right, bounds.Bottom, 0), new Vector3(bounds.Left, bounds.Bottom, 0) }));
        }
        public override bool  Intersects(Collider other, bool loop)
        {
            RectangleCollider rectangleCollider = other as RectangleCollider;
            EllipseCollider ellipseCollider = other as EllipseCollider;
            RotateableRectangleCollider rotateableRectangleCollider = other as RotateableRectangleCollider;

            if (rectangleCollider != null)
            {
                // Both sides use BoundingRectangle.Intersects, so rectangles that share only an
                // edge do not collide.
                return rectangleCollider.Bounds.Intersects(Bounds);
            }
            else if (ellipseCollider != null)
            {
                // The pair is judged by the ellipse's own test, the same call EllipseCollider
                // makes for it.
                return ellipseCollider.Bounds.Intersects(Bounds);
            }
            else if (rotateableRectangleCollider != null)
            {
                // The first edge seeds the running box, so at least one line is needed.
                BoundingLine boundingLine = rotateableRectangleCollider.Bounds[0];

                float top = boundingLine.Top;
                float bottom = boundingLine.Bottom;
                float left = boundingLine.Left;
                float right = boundingLine.Right;
                BoundingRectangle rectangle = Bounds;

                foreach (BoundingLine line in rotateableRectangleCollider.Bounds)
                {
                    if (line.Intersects(rectangle))
                    {
                        return true;
                    }

                    // Top and left keep the smallest values and bottom and right the largest, so
                    // the box bounds the whole outline.
                    if (top > line.Top)
                    {
                        top = line.Top;
                    }
                    if (bottom < line.Bottom)
                    {
                        bottom = line.Bottom;
                    }
                    if (left > line.Left)
                    {
                        left = line.Left;
                    }
                    if (right < line.Right)
                    {
                        right = line.Right;
                    }
                }

                // When no edge touches, the box around all edges stands in for the outline, so a
                // rectangle lying inside it still counts.
                BoundingRectangle boundingRectangle = new BoundingRectangle(left, top, right - left, bottom - top);

                return boundingRectangle.Intersects(rectangle);
            }
            else if (loop)
            {
                // Passing false stops the other collider from handing the pair straight back.
                return other.Intersects(this, false);
            }

            return false;
        }
        public override void Load(ContentManager contentManager, GraphicsDevice graphicsDevice)
        {
            Loaded = true;
        }
        public override void Update(GameTime gameTime)
        {
            // The cache is emptied before the base events, so handlers see bounds built from
            // current transforms.
            _transformedBounds = new BoundingRectangle(0, 0, 0, 0);

            base.Update(gameTime);
        }
    }
}
