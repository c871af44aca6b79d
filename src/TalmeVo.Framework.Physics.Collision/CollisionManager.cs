using System;
using System.Collections.Generic;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using TalmeVo.Framework.Graphics;

namespace TalmeVo.Framework.Physics.Collision
{
	/// <summary>
	/// A single instance, created by Initialise or InitialiseAsThread and reached through static
	/// methods. Colliders are grouped first by scene and then by IFFTag.
	/// </summary>
	public class CollisionManager : GameComponent
	{


		// ---- VARIABLES ----

		private static Thread _collisionThread;
		private static CollisionManager _instance;


		private float _elapsedTime;
		/// <summary>
		/// That is 0.1 seconds between collision passes, and it can be changed through
		/// SetMaxElapsedTime.
		/// </summary>
		private float _maxElapsedTime = 1f / 10f; // 10 times per second.

		private Dictionary<int, Dictionary<int, List<Collider>>> _colliderList;
		private List<Collider> _pendingColliders;
		private static int _pass;


		// ---- CONSTRUCTOR ----

		/// <summary>
		/// Initialises a new instance of CollisionManager.
		/// </summary>
		/// <param name="game"></param>
		private CollisionManager(Game game) : base (game)
		{
			this._colliderList = new Dictionary<int, Dictionary<int, List<Collider>>>();
			this._pendingColliders = new List<Collider>();
		}



		// ---- MAIN METHODS ----

		/// <summary>
		/// Updates object states, can only run 10 times per second.
		/// </summary>
		/// <param name="gameTime"></param>
		public override void Update(GameTime gameTime)
		{
			if (!SceneManager.IsActive)
				return;

			_elapsedTime += (float)gameTime.ElapsedGameTime.TotalSeconds;
			if(_elapsedTime < _maxElapsedTime)
				return;
			// Subtracting instead of zeroing keeps the remainder, so the average rate holds. A
			// long frame still runs only one pass per call.
			_elapsedTime -= _maxElapsedTime;
			_pass++;

			// Every static method that changes the lists locks this same dictionary, so
			// registration cannot interleave with a pass.
			lock (_colliderList)
			{
				// Colliders registered while their parent had scene -1 wait here until a scene is
				// set. The i-- after RemoveAt keeps the next element from being skipped.
				for (int i = 0; i < _pendingColliders.Count; i++)
				{
					if (_pendingColliders[i].Parent.Scene != -1)
					{
						AddCollider(_pendingColliders[i]);
						_pendingColliders.RemoveAt(i);
						i--;
					}
				}

				int currentScene = SceneManager.CurrentScene;
				if (!_colliderList.ContainsKey(currentScene))
				{
					// When the current scene has no colliders, this returns before base.Update.
					return;
				}

				Dictionary<int, List<Collider>> collidersByTag = _colliderList[currentScene];
				// The passes iterate array copies, so changes to the lists made on this thread
				// while events are requested do not disturb the loops.
				Collider[] walls = new Collider[0];
				if (collidersByTag.ContainsKey((int)IFFTag.Wall))
				{
					walls = new Collider[collidersByTag[(int)IFFTag.Wall].Count];
					collidersByTag[(int)IFFTag.Wall].CopyTo(walls);
				}
				Collider[] enemies = new Collider[0];
				if (collidersByTag.ContainsKey((int)IFFTag.Enemy))
				{
					enemies = new Collider[collidersByTag[(int)IFFTag.Enemy].Count];
					collidersByTag[(int)IFFTag.Enemy].CopyTo(enemies);
				}
				Collider[] npcs = new Collider[0];
				if (collidersByTag.ContainsKey((int)IFFTag.NonPlayer))
				{
					npcs = new Collider[collidersByTag[(int)IFFTag.NonPlayer].Count];
					collidersByTag[(int)IFFTag.NonPlayer].CopyTo(npcs);
				}
				Collider[] triggers = new Collider[0];
				if (collidersByTag.ContainsKey((int)IFFTag.Trigger))
				{
					triggers = new Collider[collidersByTag[(int)IFFTag.Trigger].Count];
					collidersByTag[(int)IFFTag.Trigger].CopyTo(triggers);
				}

				// Pairs checked: NPC with NPC (j starts at i + 1, so each pair is tested once),
				// NPC with wall, enemy and trigger, wall with enemy and trigger, and enemy with
				// trigger. Walls, enemies and triggers are never tested against their own kind.
				// Disabled parents and pairs where both colliders are static are skipped, and both
				// sides of a hit receive the event.
				for (int i = 0; i < npcs.Length; i++)
				{
					Collider npc = npcs[i];
					if (!npc.Parent.Enabled)
					{
						continue;
					}
					bool npcStatic = npc.Static;
					for (int j = i + 1; j < npcs.Length; j++)
					{
						Collider otherNpc = npcs[j];
						if (!otherNpc.Parent.Enabled)
						{
							continue;
						}
						if (npcStatic)
						{
							if (otherNpc.Static)
								continue;
						}
						if (npc.Intersects(otherNpc, true))
						{
							npc.RequestEvent(otherNpc);
							otherNpc.RequestEvent(npc);
						}
					}


					for (int j = 0; j < walls.Length; j++)
					{
						Collider wall = walls[j];
						if (!wall.Parent.Enabled)
						{
							continue;
						}
						if (npcStatic)
						{
							if (wall.Static)
								continue;
						}
						if (npc.Intersects(wall, true))
						{
							npc.RequestEvent(wall);
							wall.RequestEvent(npc);
						}
					}

					for (int j = 0; j < enemies.Length; j++)
					{
						Collider enemy = enemies[j];
						if (!enemy.Parent.Enabled)
						{
							continue;
						}
						if (npcStatic)
						{
							if (enemy.Static)
								continue;
						}
						if (npc.Intersects(enemy, true))
						{
							npc.RequestEvent(enemy);
							enemy.RequestEvent(npc);
						}
					}

					for (int j = 0; j < triggers.Length; j++)
					{
						Collider trigger = triggers[j];
						if (!trigger.Parent.Enabled)
						{
							continue;
						}
						if (npcStatic)
						{
							if (trigger.Static)
								continue;
						}
						if (npc.Intersects(trigger, true))
						{
							npc.RequestEvent(trigger);
							trigger.RequestEvent(npc);
						}
					}
				}

				for (int i = 0; i < walls.Length; i++)
				{
					Collider wall = walls[i];
					if (!wall.Parent.Enabled)
					{
						continue;
					}
					bool wallStatic = wall.Static;
					for (int j = 0; j < enemies.Length; j++)
					{
						Collider enemy = enemies[j];
						if (!enemy.Parent.Enabled)
						{
							continue;
						}
						if (wallStatic)
						{
							if (enemy.Static)
								continue;
						}
						if (wall.Intersects(enemy, true))
						{
							wall.RequestEvent(enemy);
							enemy.RequestEvent(wall);
						}
					}

					for (int j = 0; j < triggers.Length; j++)
					{
						Collider trigger = triggers[j];
						if (!trigger.Parent.Enabled)
						{
							continue;
						}
						if (wallStatic)
						{
							if (trigger.Static)
								continue;
						}
						if (wall.Intersects(trigger, true))
						{
							wall.RequestEvent(trigger);
							trigger.RequestEvent(wall);
						}
					}
				}

				for (int i = 0; i < enemies.Length; i++)
				{
					Collider enemy = enemies[i];
					if (!enemy.Parent.Enabled)
					{
						continue;
					}
					bool enemyStatic = enemy.Static;
					for (int j = 0; j < triggers.Length; j++)
					{
						Collider trigger = triggers[j];
						if (!trigger.Parent.Enabled)
						{
							continue;
						}
						if (enemyStatic)
						{
							if (trigger.Static)
								continue;
						}
						if (enemy.Intersects(trigger, true))
						{
							enemy.RequestEvent(trigger);
							trigger.RequestEvent(enemy);
						}
					}
				}
			}

			base.Update(gameTime);
		}



		// ---- INTERNAL METHODS ----

		internal static void AddCollider(Collider collider)
		{
			if (_instance != null)
			{
				lock (_instance._colliderList)
				{
					// A collider whose parent has no scene yet (-1) is parked in
					// _pendingColliders; Update moves it once the scene is assigned.
					if (collider.Parent.Scene != -1)
					{
						int scene = collider.Parent.Scene;
						int tag = (int)collider.Tag;
						if (!_instance._colliderList.ContainsKey(scene))
						{
							_instance._colliderList.Add(scene, new Dictionary<int, List<Collider>>());
						}
						if (!_instance._colliderList[scene].ContainsKey(tag))
						{
							_instance._colliderList[scene].Add(tag, new List<Collider>());
						}
						_instance._colliderList[scene][tag].Add(collider);
						return;
					}

					_instance._pendingColliders.Add(collider);
				}
			}
			else
			{
				// Adding needs an instance, whereas removal and clearing silently do nothing
				// without one.
				throw new NullReferenceException("CollisionManager has not been initialised");
			}
		}

		internal static void RemoveCollider(Collider collider)
		{
			if (_instance == null)
			{
				return;
			}
			lock (_instance._colliderList)
			{
				// The lookup uses the parent's current scene and tag, so a collider is only found
				// if neither has changed since it was added. One still waiting in _pendingColliders
				// for a scene is taken from there.
				_instance._pendingColliders.Remove(collider);
				int scene = collider.Parent.Scene;
				int tag = (int)collider.Tag;
				if (_instance._colliderList.ContainsKey(scene))
				{
					if (_instance._colliderList[scene].ContainsKey(tag))
					{
						_instance._colliderList[scene][tag].Remove(collider);
					}
				}
			}
		}


		// ---- STATIC METHODS ----
		/// <summary>
		/// Counts the collision passes run so far; colliders turn each pass into events once.
		/// </summary>
		internal static int Pass
		{
			get { return _pass; }
		}

		/// <summary>
		/// Clears this list of any Colliders.
		/// </summary>
		public static void Clear()
		{
			if (_instance == null)
			{
				return;
			}
			lock (_instance._colliderList)
			{
				_instance._colliderList.Clear();
				_instance._pendingColliders.Clear();
			}
		}

		public static void Clear(int scene)
		{
			if (_instance == null)
			{
				return;
			}
			lock (_instance._colliderList)
			{
				if (_instance._colliderList.ContainsKey(scene))
				{
					// Empties every tag list for the scene but keeps the scene entry itself.
					_instance._colliderList[scene].Clear();
				}
			}
		}

		public static void Initialise(Game game)
		{
			// Only the first call creates the instance; later calls, including InitialiseAsThread,
			// are ignored.
			if (_instance != null)
			{
				// We already initialised this thing!
				return;
			}
			_instance = new CollisionManager(game);
			game.Components.Add(_instance);
		}

		public static void InitialiseAsThread(Game game, int processorAffinity)
		{
			if (_instance != null)
			{
				// We already initialised this thing!
				return;
			}
			_instance = new CollisionManager(game);
			// The thread calls Update in an endless loop; the instance is not added to
			// game.Components in this path. IsBackground lets the process exit without stopping
			// the thread.
			_collisionThread = new Thread(() =>
			{
				GameTime gameTime = new GameTime();
				while (true)
				{
					gameTime.ElapsedGameTime = TimeSpan.FromSeconds(1f/60f);
					gameTime.TotalGameTime += gameTime.ElapsedGameTime;
					// Update our game component.
					_instance.Update(gameTime);
				}
			});
			_collisionThread.IsBackground = true;
			_collisionThread.Start();
		}

		/// <summary>
		/// Returns the first collider's parent that intersects with a technically infinite ray from a mouse position.
		/// </summary>
		/// <param name="position"></param>
		/// <param name="camera"></param>
		/// <returns></returns>
		/// <remarks>
		/// Note that the return Collider is the child of a parent. This means that this is dependent upon teh developer referencing their own
		/// Colliders when using the SelectCollider method.
		/// </remarks>
		public static Collider SelectCollider(Vector2 position, CameraComponent camera, IFFTag tag)
		{
			if (_instance != null)
			{
				// Picks the nearest hit along the ray among colliders of the given tag that are
				// inside the camera frustum.
				// The lists are read under the same lock that guards their changes.
				Collider[] visibleColliders;
				lock (_instance._colliderList)
				{
					visibleColliders = GetVisibleColliders(camera, tag);
				}
				Ray pickRay = GetPickRay(position.X, position.Y, camera);

				float distance;
				return NearestAlongRay(pickRay, visibleColliders, out distance);
			}
			else
			{
				throw new NullReferenceException("CollisionManager has not been initialised");
			}
		}

		public static Collider ClosestCollider(Vector3 position, Vector3 direction, IFFTag tag, out float distance)
		{
			if (_instance != null)
			{
				distance = float.MaxValue;

				if (!SceneManager.IsActive)
				{
					return null;
				}
				int scene = SceneManager.CurrentScene;
				int intTag = (int)tag;

				if (!_instance._colliderList.ContainsKey(scene) ||
					!_instance._colliderList[scene].ContainsKey(intTag))
				{
					return null;
				}

				lock (_instance._colliderList)
				{
					return NearestAlongRay(new Ray(position, Vector3.Normalize(direction)), _instance._colliderList[scene][intTag], out distance);
				}
			}

			throw new NullReferenceException("CollisionManager has not been initialised");
		}


		/// <summary>
		/// Sets the maximum elapsed time allowed between each update of collision.
		/// </summary>
		/// <param name="value"></param>
		public static void SetMaxElapsedTime(float value)
		{
			// The value is clamped to 0.01..1 seconds, and it is dropped if the manager has not
			// been initialised.
			value = MathHelper.Clamp(value, 0.01f, 1f);
			if (_instance != null)
			{
				_instance._maxElapsedTime = value;
			}
		}



		// ---- PRIVATE METHODS ----
		/// <summary>
		/// Returns the collider of an enabled entity that the ray hits first, and how far along
		/// the ray; only cube and sphere colliders can be hit. Because the comparison is strict,
		/// the earlier collider wins when two distances are equal.
		/// </summary>
		private static Collider NearestAlongRay(Ray ray, IEnumerable<Collider> colliders, out float distance)
		{
			Collider nearest = null;
			distance = float.MaxValue;
			foreach (Collider collider in colliders)
			{
				if (!collider.Parent.Enabled)
				{
					continue;
				}

				CubeCollider cube = collider as CubeCollider;
				SphereCollider sphere = collider as SphereCollider;
				// Ray.Intersects returns null on a miss.
				float? hit = null;
				if (cube != null)
				{
					hit = ray.Intersects(cube.Bounds);
				}
				else if (sphere != null)
				{
					hit = ray.Intersects(sphere.Bounds);
				}

				if (hit != null && hit < distance)
				{
					distance = (float)hit;
					nearest = collider;
				}
			}
			return nearest;
		}


		private static Ray GetPickRay(float startX, float startY, CameraComponent camera)
		{
			// Unproject maps depth 0 to the near plane and depth 1 to the far plane, so these two
			// points define the ray through the mouse; world is identity.
			Vector3 startPoint = new Vector3(startX, startY, 0);
			Vector3 endPoint = new Vector3(startX, startY, 1);
			Matrix world = Matrix.Identity;
			Vector3 nearPoint, farPoint, direction;

			Viewport viewport = camera.Viewport;

			nearPoint = viewport.Unproject(startPoint, camera.Projection, camera.View, world);
			farPoint = camera.Viewport.Unproject(endPoint, camera.Projection, camera.View, world);

			direction = farPoint - nearPoint;
			direction.Normalize();

			return new Ray(nearPoint, direction);
		}

		/// <summary>
		/// Returns all colliders marked on the visibility list.
		/// </summary>
		/// <returns></returns>
		private static Collider[] GetVisibleColliders(CameraComponent camera, IFFTag tag)
		{
			if (!SceneManager.IsActive)
			{
				return new Collider[0];
			}
			int scene = SceneManager.CurrentScene;
			int intTag = (int)tag;
			if (!_instance._colliderList.ContainsKey(scene)
				|| !_instance._colliderList[scene].ContainsKey(intTag))
			{
				return new Collider[0];
			}
			List<Collider> visibleColliders = new List<Collider>();
			Collider collider;
			int i;
			bool intersects;
			CubeCollider cube;
			SphereCollider sphere;
			BoundingFrustum frustum = camera.BoundingFrustum;
			for (i = 0; i < _instance._colliderList[scene][intTag].Count; i++)
			{
				collider = _instance._colliderList[scene][intTag][i];
				if (!collider.Parent.Enabled)
				{
					continue;
				}
				if (!collider.Tag.Equals(tag))
				{
					continue;
				}
				intersects = false;
				cube = collider as CubeCollider;
				sphere = collider as SphereCollider;
				if (cube != null)
				{
					// Anything not Disjoint counts, so colliders only partly inside the frustum
					// are pickable. Only cube and sphere colliders can ever be returned.
					if (frustum.Contains(cube.Bounds) != ContainmentType.Disjoint)
					{
						intersects = true;
					}
				}
				else if (sphere != null)
				{
					if (frustum.Contains(sphere.Bounds) != ContainmentType.Disjoint)
					{
						intersects = true;
					}
				}
				if (intersects)
				{
					visibleColliders.Add(collider);
				}
			}
			Collider[] result = new Collider[visibleColliders.Count];
			visibleColliders.CopyTo(result);
			return result;
		}

	}
}
