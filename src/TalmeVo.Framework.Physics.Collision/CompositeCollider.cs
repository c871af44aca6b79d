using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace TalmeVo.Framework.Physics.Collision
{
    /// <summary>
    /// This collider is designed to collide with sphere colliders, cube colliders and other composite colliders.
    /// It will detect and return the names of the sub colliders of another composite collider that are colliding,
    /// whereas, collider will only return itself.
    /// </summary>
    public class CompositeCollider : Collider
    {
        /// <summary>
        /// True if this collider is colliding with another.
        /// </summary>
        private bool _collision;
        /// <summary>
        /// A list of sub colliders colliding with another collider.
        /// </summary>
        private List<string> _currentlyColliding;
        /// <summary>
        /// The main sphere bounding this collider.
        /// </summary>
        private BoundingSphere _mainSphere;
        /// <summary>
        /// Transformed main sphere bounding this collider.
        /// </summary>
        private BoundingSphere _mainSphereTransformed;
        /// <summary>
        /// Stores the names of the sub spheres for reference.
        /// </summary>
        private List<string> _subNames;
        /// <summary>
        /// A collection of sub colliders and their local positions from the centre sphere.
        /// </summary>
        private Dictionary<string, BoundingSphere> _subSpheres;
        /// <summary>
        /// An array of transformed sub spheres.
        /// </summary>
        private BoundingSphere[] _subSpheresTransformed;

        /// <summary>
        /// Gets an array of all the collider names that where colliding with another collider.
        /// </summary>
        public string[] CurrentlyColliding
        {
            // Returns a copy, so callers cannot change the internal list. The list is cleared at
            // the end of Update, so only the current frame's names are returned.
            get
            {
                string[] copy = new string[_currentlyColliding.Count];

                _currentlyColliding.CopyTo(copy);

                return copy;
            }
        }
        /// <summary>
        /// Gets the transformed main bounds of this collider. This is the fastest bounding sphere.
        /// </summary>
        public BoundingSphere MainBounds
        {
            get
            {
                // A zero radius means the cache is empty. Update clears it, so the transform is
                // worked out once per frame.
                if (_mainSphereTransformed.Radius.Equals(0f))
                {
                    Matrix combinedTransforms = Transform * Parent.Transform;

                    _mainSphereTransformed = _mainSphere.Transform(combinedTransforms);
                }

                return _mainSphereTransformed;
            }
        }
        /// <summary>
        /// Gets an array of the transformed bounds of all the sub colliders.
        /// </summary>
        public BoundingSphere[] SubBounds
        {
            get
            {
                // An empty array means the cache is not built yet. With no sub colliders, it is
                // built again on every read.
                if (_subSpheresTransformed.Length.Equals(0))
                {
                    Matrix combinedTransforms = Transform * Parent.Transform;
                    BoundingSphere[] arrayCopy = new BoundingSphere[_subSpheres.Count];
                    
                    // Dictionary value order is taken to match the order of _subNames, and the
                    // name lookup by index relies on that.
                    _subSpheres.Values.CopyTo(arrayCopy, 0);

                    // Each sub sphere goes through the same combined transform as the main sphere.
                    for (int count = 0; count < arrayCopy.Length; count++)
                    {
                        arrayCopy[count] = arrayCopy[count].Transform(combinedTransforms);
                    }

                    _subSpheresTransformed = arrayCopy;
                }

                return _subSpheresTransformed;
            }
        }

        public CompositeCollider()
        {
            Name = "CompositeCollider";
            _collision = false;
            _currentlyColliding = new List<string>();
            _mainSphere = new BoundingSphere(Vector3.Zero, 10);
            _mainSphereTransformed = new BoundingSphere(Vector3.Zero, 0);
            _subNames = new List<string>();
            _subSpheres = new Dictionary<string, BoundingSphere>();
            // An empty array marks SubBounds as not yet computed.
            _subSpheresTransformed = new BoundingSphere[0];
        }
        /// <summary>
        /// Adds a sub collider to this collider. This will extend the main sphere.
        /// </summary>
        /// <param name="name">Name of the sub collider.</param>
        /// <param name="position">local position from the centre of the entity.</param>
        /// <param name="radius">Size of the bounding sphere.</param>
        public void AddSubCollider(string name, Vector3 position, float radius)
        {
            BoundingSphere subSphere = new BoundingSphere(position, radius);

            // Dictionary.Add throws on a duplicate name, which keeps the two collections in step.
            _subSpheres.Add(name, subSphere);
            _subNames.Add(name);

            // The main sphere always grows to hold every sub sphere, so a miss on it rules out
            // every sub collider. It starts from a radius of 10 at the origin.
            _mainSphere = BoundingSphere.CreateMerged(_mainSphere, subSphere);
        }
        public override void Draw(GameTime gameTime, CameraComponent camera)
        {
            List<Vector3> points = new List<Vector3>();
            foreach (BoundingSphere sphere in SubBounds)
            {
                points.AddRange(EllipseLines(sphere.Center, new Vector3(sphere.Radius), true));
            }
            DrawLines(camera, points.ToArray());
        }
        /// <summary>
        /// Tests the main spheres first and only then the sub spheres. It returns true only when at
        /// least one of this collider's sub spheres touches.
        /// </summary>
        public override bool  Intersects(Collider other, bool loop)
        {
            // Both colliders must be loaded, so neither one's bounds are read before Load.
            if (!_loaded || !other.Loaded)
            {
                return false;
            }

            BoundingSphere mainSphere = MainBounds;

            SphereCollider sphereCollider = other as SphereCollider;
            CubeCollider cubeCollider = other as CubeCollider;
            CompositeCollider compositeCollider = other as CompositeCollider;

            List<string> newColliding = new List<string>();

            if (sphereCollider != null)
            {
                BoundingSphere otherSphere = sphereCollider.Bounds;

                if (mainSphere.Intersects(otherSphere))
                {
                    _collision = true;

                    BoundingSphere[] subSpheres = SubBounds;

                    for (int count = 0; count < subSpheres.Length; count++)
                    {
                        if (subSpheres[count].Intersects(otherSphere))
                        {
                            newColliding.Add(_subNames[count]);
                        }
                    }
                }
            }
            else if (cubeCollider != null)
            {
                BoundingBox cubeBounds = cubeCollider.Bounds;

                if (mainSphere.Intersects(cubeBounds))
                {
                    _collision = true;

                    BoundingSphere[] subSpheres = SubBounds;

                    for (int count = 0; count < subSpheres.Length; count++)
                    {
                        if (subSpheres[count].Intersects(cubeBounds))
                        {
                            newColliding.Add(_subNames[count]);
                        }
                    }
                }
            }
            else if (compositeCollider != null)
            {
                BoundingSphere otherMainSphere = compositeCollider.MainBounds;

                if (mainSphere.Intersects(otherMainSphere))
                {
                    _collision = true;
                    // Also marks the other composite, because the sub pairs found here are added
                    // to both colliders at once.
                    compositeCollider._collision = true;

                    BoundingSphere[] subSpheres = SubBounds;

                    for (int count = 0; count < subSpheres.Length; count++)
                    {
                        // A sub sphere that misses the other main sphere cannot touch any of the
                        // other's sub spheres, so the inner loop is skipped.
                        if (subSpheres[count].Intersects(otherMainSphere))
                        {
                            BoundingSphere[] otherSubSpheres = compositeCollider.SubBounds;

                            for (int otherCount = 0; otherCount < compositeCollider._subSpheres.Count; otherCount++)
                            {
                                if (subSpheres[count].Intersects(otherSubSpheres[otherCount]))
                                {
                                    // A sub sphere touching several of the other's is named once.
                                    if (!newColliding.Contains(_subNames[count]))
                                        newColliding.Add(_subNames[count]);
                                    // Names are added to the other collider without duplicate
                                    // checks. If both sides test each other in the same frame, its
                                    // list can hold the same name twice.
                                    compositeCollider._currentlyColliding.Add(compositeCollider._subNames[otherCount]);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                if (loop)
                {
                    return other.Intersects(this, false);
                }
            }

            // A main sphere hit with no sub sphere touching still returns false, even though
            // _collision is set.
            if (newColliding.Count > 0)
            {
                _currentlyColliding.AddRange(newColliding.ToArray());

                return true;
            }

            return false;
        }
        public override void Load(ContentManager contentManager, GraphicsDevice graphicsDevice)
        {
            _loaded = true;
        }
        public override void Update(GameTime gameTime)
        {
            // Clearing both caches makes MainBounds and SubBounds work out their values again from
            // the transforms after this frame.
            _mainSphereTransformed = new BoundingSphere(Vector3.Zero, 0);
            _subSpheresTransformed = new BoundingSphere[0];

            base.Update(gameTime);

            // Cleared after base.Update, so subscribers to the collision events can still read
            // this frame's names in CurrentlyColliding.
            _currentlyColliding.Clear();
        }

        /// <summary>
        /// Copies the main sphere, sub spheres and other properties to a temporary composite collider.
        /// </summary>
        /// <returns>Component copy.</returns>
        public override EntityComponent Clone()
        {
            // A copy for another entity. The transformed caches start empty, so they are worked
            // out again for the copy's transforms.
            CompositeCollider copy = new CompositeCollider();

            copy.Name = Name;
            copy.Transform = Transform.Clone();
            CopyColliderProperties(copy);

            copy._collision = _collision;
            copy._mainSphere = _mainSphere;
            // The name list and sphere dictionary are copied, so adding a sub collider to either
            // collider changes only that one, along with its own main sphere.
            copy._subNames = new List<string>(_subNames);
            copy._subSpheres = new Dictionary<string, BoundingSphere>(_subSpheres);

            return copy;
        }
    }
}
