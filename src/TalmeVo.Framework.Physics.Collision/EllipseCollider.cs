/*
 * Gives an entity a 2D elliptical collider whose untransformed box is 100 by 100 at the origin,
 * and tests it against rectangle, ellipse and rotatable rectangle colliders. Bounds maps that box
 * through the collider's and the parent's centre, scale and position into an int-snapped world box
 * and caches it. Update clears the cache before the base class turns the last collision pass into
 * events. Pairs it cannot judge go to the other collider once.
 */
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace TalmeVo.Framework.Physics.Collision
{
    public class EllipseCollider : Collider
    {
        /// <summary>
        /// Stores the non-transformed bounds of this collider object.
        /// </summary>
        private BoundingEllipse _bounds;
        /// <summary>
        /// Stores the transformed bounds of this collider.
        /// </summary>
        private BoundingEllipse _transformedBounds;

        /// <summary>
        /// Gets the elliptical bounds of this collider object.
        /// </summary>
        public BoundingEllipse Bounds
        {
            get
            {
                // A zero width and height marks the cache as empty, as the constructor and Update
                // leave it. A box that really transforms to zero size is rebuilt on every read.
                if (_transformedBounds.Height == 0 && _transformedBounds.Width == 0)
                {
                    // Each chain moves the centre to the origin, scales there, then moves to the
                    // position, with the collider's chain applied before the parent's; rotation
                    // plays no part. With centre (50, 50), scale 2, position 0 and a neutral
                    // parent, the 100 by 100 box spans -100 to 100 on each axis.
                    Matrix transform = Matrix.CreateTranslation(-Transform.Centre) * Matrix.CreateScale(Transform.Scale) * Matrix.CreateTranslation(Transform.Position) * (Matrix.CreateTranslation(-Parent.Transform.Centre) * Matrix.CreateScale(Parent.Transform.Scale) * Matrix.CreateTranslation(Parent.Transform.Position));

                    Vector2 topLeft = new Vector2(_bounds.Left, _bounds.Top);
                    Vector2 topRight = new Vector2(_bounds.Right, _bounds.Top);
                    Vector2 bottomLeft = new Vector2(_bounds.Left, _bounds.Bottom);
                    Vector2 bottomRight = new Vector2(_bounds.Right, _bounds.Bottom);

                    Vector2.Transform(ref topLeft, ref transform, out topLeft);
                    Vector2.Transform(ref topRight, ref transform, out topRight);
                    Vector2.Transform(ref bottomLeft, ref transform, out bottomLeft);
                    Vector2.Transform(ref bottomRight, ref transform, out bottomRight);

                    // The minimum and maximum over all four corners keep the box the right way
                    // round even under a negative scale.
                    Vector2 min = Vector2.Min(Vector2.Min(topLeft, topRight), Vector2.Min(bottomLeft, bottomRight));
                    Vector2 max = Vector2.Max(Vector2.Max(topLeft, topRight), Vector2.Max(bottomLeft, bottomRight));

                    // The int casts drop fractions, so a minimum of 10.7 and a width of 20.9
                    // become 10 and 20.
                    _transformedBounds = new BoundingEllipse((int)min.X, (int)min.Y, (int)(max.X - min.X), (int)(max.Y - min.Y));
                }

                return _transformedBounds;
            }
        }

        public EllipseCollider()
        {
            Name = "EllipseCollider";
            _bounds = new BoundingEllipse(0, 0, 100, 100);
            _transformedBounds = new BoundingEllipse(0, 0, 0, 0);
        }

        public override EntityComponent Clone()
        {
            EllipseCollider copy = new EllipseCollider();

            CopyColliderProperties(copy);

            // Only the untransformed box is copied; the copy's cache starts empty, so its first
            // read of Bounds uses its own transforms.
            copy._bounds = _bounds;

            return copy;
        }
        public override void Draw(GameTime gameTime, CameraComponent camera)
        {
            BoundingEllipse bounds = Bounds;
            // The outline lies in the z = 0 plane, centred half the width and half the height in
            // from the box's top-left corner.
            Vector3 radii = new Vector3(bounds.Width / 2, bounds.Height / 2, 0);
            DrawLines(camera, EllipseLines(new Vector3(bounds.X, bounds.Y, 0) + radii, radii, false));
        }
        public override bool  Intersects(Collider other, bool loop)
        {
            RectangleCollider rectangleCollider = other as RectangleCollider;
            EllipseCollider ellipseCollider = other as EllipseCollider;
            RotateableRectangleCollider rotateableRectangleCollider = other as RotateableRectangleCollider;

            if (rectangleCollider != null)
            {
                BoundingEllipse ellipseBounds = Bounds;

                return ellipseBounds.Intersects(rectangleCollider.Bounds);
            }
            else if (ellipseCollider != null)
            {
                return Bounds.Intersects(ellipseCollider.Bounds);
            }
            else if (rotateableRectangleCollider != null)
            {
                // The first edge seeds the running box, so the other collider must hold at least
                // one line.
                BoundingLine boundingLine = rotateableRectangleCollider.Bounds[0];

                float top = boundingLine.Top;
                float bottom = boundingLine.Bottom;
                float left = boundingLine.Left;
                float right = boundingLine.Right;
                BoundingEllipse ellipse = Bounds;

                foreach (BoundingLine line in rotateableRectangleCollider.Bounds)
                {
                    if (line.Intersects(ellipse))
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

                // With no edge touching, the ellipse is tested against the axis-aligned box around
                // all edges, which also catches an ellipse lying wholly inside the outline.
                BoundingRectangle boundingRectangle = new BoundingRectangle(left, top, right - left, bottom - top);

                return ellipse.Intersects(boundingRectangle);
            }
            else if (loop)
            {
                // The false flag lets the other collider answer without handing the pair back, so
                // two colliders that both lack a case stop after one exchange.
                return other.Intersects(this, false);
            }

            return false;
        }
        public override void Load(ContentManager contentManager, GraphicsDevice graphicsDevice)
        {
            // Going through the property raises the Loaded change event.
            Loaded = true;
        }
        public override void Update(GameTime gameTime)
        {
            // Clearing first means a collision handler that reads Bounds gets it rebuilt from
            // current transforms.
            _transformedBounds = new BoundingEllipse(0, 0, 0, 0);

            base.Update(gameTime);
        }
    }
}
