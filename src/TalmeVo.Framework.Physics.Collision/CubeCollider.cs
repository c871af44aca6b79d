using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using TalmeVo.Framework.Graphics;

namespace TalmeVo.Framework.Physics.Collision
{
	/// <summary>
	/// Represents a Cube bounding volume.
	/// </summary>
	public class CubeCollider : Collider
	{
		/// <summary>
		/// _bounds is the untransformed local box; _transformedBounds caches it in world space.
		/// </summary>
		private BoundingBox _bounds;
		private bool _collision;
		private BoundingBox _transformedBounds;
		/// <summary>
		/// Gets the transformed bounding area of this collider.
		/// </summary>
		public BoundingBox Bounds { get
			{
				// A box with Min equal to Max marks the cache as stale. Update resets it every
				// frame, so the matrices are rebuilt at most once per update. The order is: move
				// the centre to the origin, scale, then move to the position, first for this
				// transform and then for the parent's.
				if (_transformedBounds.Max == _transformedBounds.Min)
				{
					Matrix childMatrix = Matrix.CreateTranslation(-Transform.Centre) * Matrix.CreateScale(Transform.Scale) * Matrix.CreateTranslation(Transform.Position);
					Matrix parentMatrix = Matrix.CreateTranslation(-Parent.Transform.Centre) * Matrix.CreateScale(Parent.Transform.Scale) * Matrix.CreateTranslation(Parent.Transform.Position);
					Matrix finalMatrix = childMatrix * parentMatrix;
					// Only the Min and Max corners are transformed; no rotation matrix is part of
					// the chain. A negative scale swaps them on its axis, so each axis is sorted.
					Vector3 max = Vector3.Transform(_bounds.Max, finalMatrix);
					Vector3 min = Vector3.Transform(_bounds.Min, finalMatrix);
					_transformedBounds = new BoundingBox(Vector3.Min(min, max), Vector3.Max(min, max));
				}
				return _transformedBounds;
			} }


		/// <summary>
		/// Initialises a new instance of a cube collider.
		/// </summary>
		public CubeCollider() : base()
		{
			this.Name = "CubeCollider";
			// The default box is a 20-unit cube centred on the local origin.
			_bounds = new BoundingBox(new Vector3(-10, -10, -10), new Vector3(10, 10, 10));
			_collision = false;
		}


		/// <summary>
		/// Creates a copy of this CubeCollider.
		/// </summary>
		/// <returns></returns>
		public override EntityComponent Clone()
		{
			CubeCollider cube = new CubeCollider();
			CopyColliderProperties(cube);
			cube._bounds = _bounds;
			cube._collision = _collision;
			return cube;
		}

		/// <summary>
		/// Draws the edges of the collider's box.
		/// </summary>
		/// <param name="gameTime"></param>
		/// <param name="camera"></param>
		public override void Draw(GameTime gameTime, CameraComponent camera)
		{
			DrawLines(camera, BoxLines(Bounds));
		}


		/// <summary>
		/// Determines whether this collider intersects another collider.
		/// </summary>
		/// <param name="other"></param>
		/// <param name="loop"></param>
		/// <returns></returns>
		public override bool Intersects(Collider other, bool loop)
		{
			// Cubes and spheres are tested directly. Any other type is asked to test against this
			// cube with loop false, which stops the two from calling each other without end.
			CubeCollider otherCube = other as CubeCollider;
			SphereCollider otherSphere = other as SphereCollider;
			if (otherCube != null)
			{
				if (otherCube.Bounds.Intersects(Bounds))
				{
					// _collision is only ever set to true here; this method never clears it.
					_collision = true;
					return true;
				}
			}
			else if (otherSphere != null)
			{
				if (otherSphere.Bounds.Intersects(Bounds))
				{
					_collision = true;
					return true;
				}
			}
			else if (loop)
			{
				if (other.Intersects(this, false))
				{
					_collision = true;
					return true;
				}
			}

			return false;
		}


		/// <summary>
		/// Called once by the entity parenting this component, AFTER Awake and during Start().
		/// </summary>
		/// <param name="contentManager"></param>
		/// <param name="graphicsDevice"></param>
		public override void Load(ContentManager contentManager, GraphicsDevice graphicsDevice)
		{
			this.Loaded = true;
		}

		/// <summary>
		/// Updates the state of this Component and it's dependencies/components.
		/// </summary>
		/// <param name="gameTime"></param>
		public override void Update(GameTime gameTime)
		{
			// Resetting to a zero-size box makes the next Bounds read recompute from the current
			// transforms.
			_transformedBounds = new BoundingBox(Vector3.Zero, Vector3.Zero);
			base.Update(gameTime);
		}
	}
}
