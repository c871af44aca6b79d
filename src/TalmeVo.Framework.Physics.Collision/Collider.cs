using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using TalmeVo.Framework.Interfaces;

namespace TalmeVo.Framework.Physics.Collision
{
	/// <summary>
	/// Raised with the collider and the other collider it involves.
	/// </summary>
	public delegate void ColliderEventHandler(Collider collider, Collider other);

	/// <summary>
	/// Coarse role tag for colliders. CollisionManager groups colliders by the tag's value and
	/// tests NonPlayer against NonPlayer, Wall, Enemy and Trigger, Wall against Enemy and Trigger,
	/// and Enemy against Trigger; the other names share those values. The game's Friendly ships
	/// and shots are in the Wall group, so they meet Enemy drones and bolts and everything in the
	/// Trigger group (Environment, EnemyCapital, EnemyCruiser and General waypoints) but not each
	/// other.
	/// </summary>
	public enum IFFTag
	{
		Wall = 0, Enemy = 1, NonPlayer = 2, Trigger = 3,
		Friendly = Wall, Environment = Trigger, EnemyCapital = Trigger, EnemyCruiser = Trigger,
		Friend = Friendly, Foe = Enemy, Obstacle = Trigger, General = Trigger
	}

    /// <summary>
    /// Base for every collider component. Each frame, the collision pass reports overlaps through
    /// RequestEvent and Update turns them into enter, stay and exit events, so the pass has to run
    /// before Update for that frame's results to be seen.
    /// </summary>
    public abstract class Collider : EntityComponent, IDrawableComponent, ILoadableComponent, IUpdateableComponent
    {
        /// <summary>
        /// A list of all other collidable objects that are testing collision against this collider.
        /// </summary>
        protected List<Collider> _collisionList;
        /// <summary>
        /// sets the order that this component is drawn against other drawable components.
        /// </summary>
        private int _drawOrder;
        /// <summary>
        /// Determines if this component is enabled.
        /// </summary>
        private bool _enabled;
        /// <summary>
        /// Determines if the component has loaded its data.
        /// </summary>
        protected bool _loaded;
        /// <summary>
        /// Keeps track of all other collidable objects that are currently colliding this collider.
        /// </summary>
        protected List<Collider> _previousCollisionList;
        /// <summary>
        /// The CollisionManager pass whose results this collider last turned into events.
        /// </summary>
        private int _lastPass;
        /// <summary>
        /// Determines if the collider is static (never collides).
        /// </summary>
        private bool _static;
        /// <summary>
        /// Determines the tag for this collider.
        /// </summary>
        protected IFFTag _tag;
        /// <summary>
        /// Sets the order that this component is updated against other updateable components.
        /// </summary>
        private int _updateOrder;
        /// <summary>
        /// Determines if the collider shows its collision bounds when drawn.
        /// </summary>
        private bool _visible;

        /// <summary>
        /// Sets the order that this component is drawn against other drawable components.
        /// </summary>
        public int DrawOrder
        {
            get { return _drawOrder; }
            set
            {
                int oldValue = _drawOrder;
                _drawOrder = value;
                PropertyChanged("DrawOrder", oldValue, value);
            }
        }

        /// <summary>
        /// Determines if this component is enabled.
        /// </summary>
        public bool Enabled
        {
            get { return _enabled; }
            set
            {
                bool oldValue = _enabled;
                _enabled = value;
                PropertyChanged("Enabled", oldValue, value);
            }
        }
        /// <summary>
        /// Determines if the collider has loaded its data. In addition raises a property change event when the value is changed.
        /// </summary>
        public bool Loaded
        {
            get { return _loaded; }
            protected set
            {
                bool oldValue = _loaded;
                _loaded = value;
                PropertyChanged("Loaded", oldValue, value);
            }
        }
        /// <summary>
        /// Determines if the collider is static (never collides).
        /// </summary>
        public bool Static
        {
            get { return _static; }
            set { _static = value; }
        }
        /// <summary>
        /// Contains the IFF tag for this collider.
        /// </summary>
        public IFFTag Tag
        {
            get { return _tag; }
            set
            {
                IFFTag oldValue = _tag;
                _tag = value;
                PropertyChanged("Tag", oldValue, value);
            }
        }
        /// <summary>
        /// Sets the order that this component is updated against other updateable components.
        /// </summary>
        public int UpdateOrder
        {
            get { return _updateOrder; }
            set
            {
                int oldValue = _updateOrder;
                _updateOrder = value;
                PropertyChanged("UpdateOrder", oldValue, value);
            }
        }

        /// <summary>
        /// Determines if the collider shows its collision bounds when drawn.
        /// </summary>
        public bool Visible
        {
            get { return _visible; }
            set
            {
                bool oldValue = _visible;
                _visible = value;
                PropertyChanged("Visible", oldValue, value);
            }
        }

        /// <summary>
        /// Raised when this collider first collides with another.
        /// </summary>
        public event ColliderEventHandler OnCollisionEnter;
        /// <summary>
        /// Raised when this collider is no longer colliding with another.
        /// </summary>
        public event ColliderEventHandler OnCollisionExit;
        /// <summary>
        /// Raised when this collider continues to collide with another.
        /// </summary>
        public event ColliderEventHandler OnCollisionStay;

        /// <summary>
        /// A new collider is enabled, hidden and not static, and draws and updates at order 9 with
        /// the General tag.
        /// </summary>
        public Collider()
        {
            _collisionList = new List<Collider>();
            _drawOrder = 9;
            _enabled = true;
            Name = "Collider";
            _static = false;
            _previousCollisionList = new List<Collider>();
            _tag = IFFTag.General;
            _updateOrder = 9;
            _visible = false;
        }

        /// <summary>
        /// Takes the collider out of the CollisionManager so it gets no more overlap tests.
        /// </summary>
        public override void Dispose()
        {
            CollisionManager.RemoveCollider(this);
        }
        /// <summary>
        /// Returns a box that bounds the draw area of this collider.
        /// </summary>
        /// <returns>Bounding box of the drawable area.</returns>
        public virtual BoundingBox GetDrawableArea()
        {
            // Combines the collider's own transform with its parent entity's transform, so the
            // area follows the entity.
            Matrix transform = Transform.GetMatrix() * Parent.Transform.GetMatrix();

            // Maps a fixed 20 unit cube centred on the local origin, from -10 to 10 on each axis,
            // through the combined transform, and bounds all eight of its corners, so a rotation
            // or a negative scale still gives the whole box.
            return new BoundingBox(new Vector3(-10), new Vector3(10)).Transform(transform);
        }
        /// <summary>
        /// Registers with the CollisionManager so the collider takes part in overlap tests.
        /// </summary>
        public override void Initialise()
        {
            CollisionManager.AddCollider(this);
        }
        /// <summary>
        /// Turns this frame's overlaps into events. A collider in both the current and the previous
        /// list raises stay. One found only in the current list raises enter. One left only in the
        /// previous list raises exit.
        /// </summary>
        public virtual void Update(GameTime gameTime)
        {
            // The lists change only when CollisionManager runs a pass, which may be less often
            // than every frame, so each pass's results are turned into events once.
            if (_lastPass == CollisionManager.Pass)
            {
                return;
            }
            _lastPass = CollisionManager.Pass;
            for (int count = 0; count < _collisionList.Count; count++)
            {
                Collider other = _collisionList[count];

                if (_previousCollisionList.Contains(other))
                {
                    if (OnCollisionStay != null)
                    {
                        OnCollisionStay(this, other);
                    }

                    // Taking matched colliders out of the previous list leaves only those that
                    // stopped touching, and those are what the exit loop reports.
                    _previousCollisionList.Remove(other);
                }
                else
                {
                    if (OnCollisionEnter != null)
                    {
                        OnCollisionEnter(this, other);
                    }
                }
            }
            
            for (int count = 0; count < _previousCollisionList.Count; count++)
            {
                if (OnCollisionExit != null)
                {
                    OnCollisionExit(this, _previousCollisionList[count]);
                }
            }

            // The current list becomes the previous list for next frame. The current list is then
            // emptied so the next collision pass starts with nothing.
            _previousCollisionList.Clear();
            _previousCollisionList.AddRange(_collisionList);

            _collisionList.Clear();
        }

        /// <summary>
        /// Copies the shared state to a clone. Event handlers are shared, so the clone's events
        /// call the same subscribers. Static and the collision lists are not copied.
        /// </summary>
        protected void CopyColliderProperties(Collider copy)
        {
            CopyHelper(copy);

            copy._drawOrder = _drawOrder;
            copy._enabled = _enabled;
            copy._loaded = _loaded;
            copy._tag = _tag;
            copy._updateOrder = _updateOrder;
            copy._visible = _visible;
            copy.OnCollisionEnter = OnCollisionEnter;
            copy.OnCollisionExit = OnCollisionExit;
            copy.OnCollisionStay = OnCollisionStay;
        }


        /// <summary>
        /// Records an overlap for this frame. The Contains check keeps the list free of duplicates,
        /// so each other collider raises at most one event per frame.
        /// </summary>
        internal void RequestEvent(Collider other)
        {
            if (!_collisionList.Contains(other))
            {
                _collisionList.Add(other);
            }

            return;
        }


        public abstract void Draw(GameTime gameTime, CameraComponent camera);
        /// <summary>
        /// The effect that draws visible colliders' bounds.
        /// </summary>
        private static BasicEffect _boundsEffect;
        /// <summary>
        /// Draws line segments, given as pairs of world points, with the camera, in the bounds
        /// colour.
        /// </summary>
        protected static void DrawLines(CameraComponent camera, Vector3[] points)
        {
            if (points.Length == 0)
            {
                return;
            }
            GraphicsDevice device = SceneManager.GraphicsDevice;
            if (_boundsEffect == null || _boundsEffect.GraphicsDevice != device)
            {
                _boundsEffect = new BasicEffect(device);
                _boundsEffect.VertexColorEnabled = true;
            }
            VertexPositionColor[] vertices = new VertexPositionColor[points.Length];
            for (int i = 0; i < points.Length; i++)
            {
                vertices[i] = new VertexPositionColor(points[i], Color.LimeGreen);
            }
            _boundsEffect.World = Matrix.Identity;
            _boundsEffect.View = camera.View;
            _boundsEffect.Projection = camera.Projection;
            foreach (EffectPass pass in _boundsEffect.CurrentTechnique.Passes)
            {
                pass.Apply();
                device.DrawUserPrimitives(PrimitiveType.LineList, vertices, 0, vertices.Length / 2);
            }
        }
        /// <summary>
        /// Line pairs around a closed outline of points.
        /// </summary>
        protected static Vector3[] OutlineLines(Vector3[] outline)
        {
            Vector3[] points = new Vector3[outline.Length * 2];
            for (int i = 0; i < outline.Length; i++)
            {
                points[i * 2] = outline[i];
                points[i * 2 + 1] = outline[(i + 1) % outline.Length];
            }
            return points;
        }
        /// <summary>
        /// Line pairs of an ellipse's outline in the plane z = 0, or of a sphere's three great
        /// circles when depth is true.
        /// </summary>
        protected static Vector3[] EllipseLines(Vector3 centre, Vector3 radii, bool depth)
        {
            const int segments = 24;
            List<Vector3> points = new List<Vector3>();
            for (int plane = 0; plane < (depth ? 3 : 1); plane++)
            {
                Vector3[] outline = new Vector3[segments];
                for (int i = 0; i < segments; i++)
                {
                    float a = MathHelper.TwoPi * i / segments;
                    Vector2 p = new Vector2((float)Math.Cos(a), (float)Math.Sin(a));
                    Vector3 offset = plane == 0 ? new Vector3(p.X, p.Y, 0) : plane == 1 ? new Vector3(p.X, 0, p.Y) : new Vector3(0, p.X, p.Y);
                    outline[i] = centre + offset * radii;
                }
                points.AddRange(OutlineLines(outline));
            }
            return points.ToArray();
        }
        /// <summary>
        /// Line pairs of a box's twelve edges.
        /// </summary>
        protected static Vector3[] BoxLines(BoundingBox box)
        {
            // GetCorners gives the near face (0-3) and then the far face (4-7), each in order.
            Vector3[] c = box.GetCorners();
            List<Vector3> points = new List<Vector3>();
            points.AddRange(OutlineLines(new[] { c[0], c[1], c[2], c[3] }));
            points.AddRange(OutlineLines(new[] { c[4], c[5], c[6], c[7] }));
            for (int i = 0; i < 4; i++)
            {
                points.Add(c[i]);
                points.Add(c[i + 4]);
            }
            return points.ToArray();
        }
        /// <summary>
        /// When loop is true and this type cannot test the other type itself, the call is handed to
        /// other with loop false. Passing false stops the two from calling each other forever.
        /// </summary>
        public abstract bool Intersects(Collider other, bool loop);
        public abstract void Load(ContentManager contentManager, GraphicsDevice graphicsDevice);
    }
}
