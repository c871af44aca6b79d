/*
 * Gives an entity a spherical collider of radius 10 at the local origin and tests it against cube
 * and sphere colliders, passing any other kind to the other collider once. Bounds transforms the
 * sphere by the combined collider and parent transform and caches it. Update empties the cache
 * ahead of the base event step, and a hit also sets a collision flag.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace TalmeVo.Framework.Physics.Collision
{
    public class SphereCollider : Collider
    {
        /// <summary>
        /// Radius, position.
        /// </summary>
        private BoundingSphere _bounds;
        /// <summary>
        /// True if this collider is collising another.
        /// </summary>
        private bool _collision;
        /// <summary>
        /// Stores the transformed bounding sphere.
        /// </summary>
        private BoundingSphere _transformedBounds;

        /// <summary>
        /// Returns the spherical bounds of this sphere. Returns the transformed bounds.
        /// </summary>
        public BoundingSphere Bounds
        {
            get
            {
                // A zero radius marks the cache as empty. The framework transform moves the centre
                // and scales the radius by the largest axis scale, so radius 10 under scale (1, 3,
                // 2) becomes 30.
                if (_transformedBounds.Radius.Equals(0f))
                {
                    Matrix combinedTransforms = Transform * Parent.Transform;

                    _transformedBounds = _bounds.Transform(combinedTransforms);
                }

                return _transformedBounds;
            }
        }

        public SphereCollider()
        {
            Name = "SphereCollider";
            _bounds = new BoundingSphere(Vector3.Zero, 10);
            _collision = false;
            _transformedBounds = new BoundingSphere(Vector3.Zero, 0);
        }

        public override EntityComponent Clone()
        {
            SphereCollider copy = new SphereCollider();

            CopyColliderProperties(copy);

            copy._bounds = _bounds;
            copy._collision = _collision;

            return copy;
        }
        public override void Draw(GameTime gameTime, CameraComponent camera)
        {
            // Draws three great circles of the world-space sphere.
            DrawLines(camera, EllipseLines(Bounds.Center, new Vector3(Bounds.Radius), true));
        }
        public override bool  Intersects(Collider other, bool loop)
        {
            CubeCollider cubeCollider = other as CubeCollider;
            SphereCollider sphereCollider = other as SphereCollider;

            if (cubeCollider != null)
            {
                if (cubeCollider.Bounds.Intersects(Bounds))
                {
                    _collision = true;
                    return true;
                }
            }
            else if (sphereCollider != null)
            {
                if (sphereCollider.Bounds.Intersects(Bounds))
                {
                    _collision = true;
                    return true;
                }
            }
            else
            {
                // Composite colliders are reached this way, since they test spheres themselves;
                // the false flag keeps the pair from coming back.
                if (loop)
                {
                    if (other.Intersects(this, false))
                    {
                        _collision = true;
                        return true;
                    }
                }
            }

            return false;
        }
        public override void Load(ContentManager contentManager, GraphicsDevice graphicsDevice)
        {
            Loaded = true;
        }
        public override void Update(GameTime gameTime)
        {
            // Emptying the cache before the base events means any handler reading Bounds gets it
            // rebuilt from current transforms.
            _transformedBounds = new BoundingSphere(Vector3.Zero, 0);

            base.Update(gameTime);
        }
    }
}
