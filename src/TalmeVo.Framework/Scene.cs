using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using TalmeVo.Framework.Interfaces;


namespace TalmeVo.Framework
{
	/// <summary>
	/// Owns the entities, scene components and cameras of one scene, and keeps entities in two
	/// lists: one sorted by DrawOrder and one by UpdateOrder.
	/// </summary>
	public sealed class Scene
	{
		// =================================================================================
		// Private fields
		// =================================================================================
		
		/// <summary>
		/// List of all camera components.
		/// </summary>
		private List<CameraComponent> _cameraList;
		
		/// <summary>
		/// List of all scene components. 
		/// </summary>
		private Dictionary<string, ISceneComponent> _componentList;

		/// <summary>
		/// Sorted list of all drawable entities. 
		/// </summary>
		private List<Entity> _drawableSort;

		/// <summary>
		/// Whether culling is enabled.
		/// </summary>
		private bool _enableCulling;

		/// <summary>
		/// List of all entities. 
		/// </summary>
		private Dictionary<int, Entity> _entityList;
		
		/// <summary>
		/// Unique identifier of the scene. 
		/// </summary>
		private int _identifier;

		/// <summary>
		/// Whether the scene is loaded. 
		/// </summary>
		private bool _loaded;

		/// <summary>
		/// List of all named entities. 
		/// </summary>
		private Dictionary<string, List<Entity>> _namedEntityList;
		
		/// <summary>
		/// The next search identifier.
		/// </summary>
		private int _nextIdentifier;
		
		/// <summary>
		/// The scene skybox (if any). 
		/// </summary>
		private ISkybox _skybox;
		
		/// <summary>
		/// Sorted list of all updatable entities. 
		/// </summary>
		private List<Entity> _updateableSort;
		

		// =================================================================================
		// Public properties
		// =================================================================================
		
		/// <summary>
		/// Gets or sets whether culling is enabled.
		/// </summary>
		public bool EnableCulling
		{
			get { return _enableCulling; }
			set { _enableCulling = value; }
		}

		/// <summary>
		/// Gets the unique identifier of the scene.
		/// </summary>
		public int Identifier
		{
			get { return _identifier; }
			internal set { _identifier = value; }
		}
		
		/// <summary>
		/// Gets the number of entities in the scene.
		/// </summary>
		public int EntityCount
		{
			get { return _entityList.Count; }
		}

		/// <summary>
		/// Gets or sets the skybox of the scene.
		/// </summary>
		public ISkybox Skybox
		{
			get { return _skybox; }
			set { _skybox = value; }
		}

		
		// =================================================================================
		// Constructor method
		// =================================================================================
		
		/// <summary>
		/// Creates a new scene.
		/// </summary>
		public Scene()
		{
			_cameraList = new List<CameraComponent>();
			_componentList = new Dictionary<string, ISceneComponent>();
			_drawableSort = new List<Entity>();
			_enableCulling = false;
			_entityList = new Dictionary<int, Entity>();
			_identifier = -1;
			_namedEntityList = new Dictionary<string, List<Entity>>();
			_nextIdentifier = 0;
			_updateableSort = new List<Entity>();
		}


		/// <summary>
		/// Cameras register themselves here for the next Draw only, because Draw empties this list
		/// once every camera has drawn. Returns false if the same camera is already queued, so a
		/// camera draws at most once per frame.
		/// </summary>
		internal bool AddCamera(CameraComponent camera)
		{
			if (_cameraList.Contains(camera)) return false;			
			_cameraList.Add(camera);
			return true;
		}


		/// <summary>
		/// Adds an existing scene component to the scene.
		/// </summary>
		/// <param name="name">The name to identify the component.</param>
		/// <param name="component">The scene component.</param>
		/// <returns>True if scene component is added, false otherwise.</returns>
		public bool AddComponent(string name, ISceneComponent component)
		{
			// Do not allow duplicate [name]. 
			if (_componentList.ContainsKey(name))
				return false;
			
			// A component added before LoadContent is loaded there; one added after the scene is
			// loaded is loaded at once below.
			_componentList.Add(name, component);
			
			// Load the component if the scene is loaded.
			if (_loaded)
				component.Load(SceneManager.ContentManager, SceneManager.GraphicsDevice);
			
			return true;
		}
		
		
		/// <summary>
		/// Adds an existing entity to the scene.
		/// </summary>
		/// <remarks>If the identifier of the entity has not been set or the identifier
		/// has already been used then the next unused identifier will be set.</remarks>
		/// <param name="entity">The entity to be added.</param>
		public void AddEntity(Entity entity)
		{
			// Set the next identifier if this one has already been used.
			if (entity.Identifier == -1 || _entityList.ContainsKey(entity.Identifier))
			{
				// Skips identifiers that are already in use. With entities 0, 1 and 3 present and
				// _nextIdentifier at 0, the loop stops at 2. The counter is not advanced past the
				// value it assigns, so the next call starts its search at that same value.
				while (_entityList.ContainsKey(_nextIdentifier))
					_nextIdentifier++;
				
				entity.Identifier = _nextIdentifier;
			} 
			
			// Set the scene of the entity.
			entity.Scene = _identifier;
			
			// Add entity to the entity list.
			_entityList.Add(entity.Identifier, entity);
			
			// Add entity to the sorted draw list.
			for (int i = 0; i <= _drawableSort.Count; i++)
			{
				// Reaching the end means no entity has a higher DrawOrder, so the new entity goes
				// last.
				if (i == _drawableSort.Count)
				{
					_drawableSort.Add(entity);
					break;
				} 
				
				// The strict comparison puts a new entity after any existing ones with the same
				// DrawOrder. For orders [0, 5, 5, 9], a new 5 lands at index 3, so entities with
				// equal order keep the order in which they were added.
				if (_drawableSort[i].DrawOrder > entity.DrawOrder)
				{
					_drawableSort.Insert(i, entity);
					break;
				}
			}
			
			// Add entity to the sorted update list.
			for (int i = 0; i <= _updateableSort.Count; i++)
			{
				// Same insertion rule as the draw list, keyed on UpdateOrder.
				if (i == _updateableSort.Count)
				{
					_updateableSort.Add(entity);
					break;
				} 
				
				if (_updateableSort[i].UpdateOrder > entity.UpdateOrder)
				{
					_updateableSort.Insert(i, entity);
					break;
				}
			}
			
			// Add entity with its name to the named list.
			if (!String.IsNullOrEmpty(entity.Name)) 
			{
				// Names need not be unique, so each name maps to a list of entities.
				if (!_namedEntityList.ContainsKey(entity.Name))
					_namedEntityList.Add(entity.Name, new List<Entity>());
				
				_namedEntityList[entity.Name].Add(entity);
			}
			
			// Load the entity if the scene is loaded.
			if (_loaded && !entity.Loaded)
				entity.Load(SceneManager.ContentManager, SceneManager.GraphicsDevice);
		}
		
		
		/// <summary>
		/// Clears the scene.
		/// </summary>
		public void Clear()
		{
			// Clears every collection, including the queued cameras, and marks the scene unloaded,
			// so later additions wait for the next LoadContent.
			_cameraList.Clear();
			_componentList.Clear();
			_drawableSort.Clear();
			_entityList.Clear();
			_loaded = false;
			_namedEntityList.Clear();
			_nextIdentifier = 0;
			_updateableSort.Clear();
			
			// Clear disposes the skybox and lets it go, so Draw no longer calls it.
			if (_skybox != null)
				_skybox.Dispose();
			_skybox = null;
		}
		
		
		/// <summary>
		/// Determines if a specific scene component is contained in the scene.
		/// </summary>
		/// <param name="component">The instance of the component to search for.</param>
		/// <returns>True if the component is contained, false otherwise.</returns>
		public bool ContainsComponent(ISceneComponent component)
		{
			return _componentList.ContainsValue(component);
		}


		/// <summary>
		/// Determines if a specific scene component is contained in the scene.
		/// </summary>
		/// <param name="name">The name of the component to search for.</param>
		/// <returns>True if the component is contained, false otherwise.</returns>
		public bool ContainsComponent(string name)
		{
			return _componentList.ContainsKey(name);	
		}


		/// <summary>
		/// Determines if a specific entity is contained in the scene.
		/// </summary>
		/// <param name="entity">The entity to search for.</param>
		/// <returns>True if the entity is contained, false otherwise.</returns>
		public bool ContainsEntity(Entity entity)
		{
			return _entityList.ContainsValue(entity);
		}
		
		
		/// <summary>
		/// Determines if a specific entity is contained in the scene.
		/// </summary>
		/// <param name="identifier">The unique identifier of the entity to search for.</param>
		/// <returns>True if the entity is contained, false otherwise.</returns>
		public bool ContainsEntity(int identifier)
		{
			return _entityList.ContainsKey(identifier);
		}


		/// <summary>
		/// Draws each queued camera's view in its own viewport: skybox first, then entities in
		/// DrawOrder, then scene components. Afterwards it empties the camera queue and restores
		/// the viewport.
		/// </summary>
		public void Draw(GameTime gameTime)
		{
			// Get a handle on the graphics device.
			GraphicsDevice graphicsDevice = SceneManager.GraphicsDevice;
			
			// Store the original viewport.
			Viewport origViewport = graphicsDevice.Viewport;
			
			// Draw entities using each camera.
			for (int i = 0; i < _cameraList.Count; i++)
			{
				CameraComponent camera = _cameraList[i];
				// The frustum is read once per camera and only used when culling is on. An entity
				// is skipped only when its area is fully outside the frustum; an area that merely
				// intersects it is still drawn.
				BoundingFrustum cameraFrustum = camera.BoundingFrustum;
				graphicsDevice.Viewport = camera.Viewport;
				
				// Draw the skybox.
				if (_skybox != null)
					_skybox.Draw(gameTime, graphicsDevice, camera);
					
				// Draw all drawable entities.
				for (int j = 0; j < _drawableSort.Count; j++)
					if (_drawableSort[j].Visible)
						if (!_enableCulling || cameraFrustum.Contains(_drawableSort[j].GetDrawableArea()) != ContainmentType.Disjoint)
							_drawableSort[j].Draw(gameTime, camera);
				
				// Draw all scene components.
				List<ISceneComponent> components = new List<ISceneComponent>(_componentList.Values);
				// Components are drawn from a snapshot of the dictionary values, so a Draw call
				// that adds or removes a scene component does not break this loop.
				for (int j = 0; j < components.Count; j++)
					components[j].Draw(gameTime, camera);
				components.Clear();
			}
			
			// Clear out the camera list.
			_cameraList.Clear();
			
			// Restore the original viewport.
			graphicsDevice.Viewport = origViewport;
		}

		
		/// <summary>
		/// Returns a scene component with the specified name.
		/// </summary>
		/// <param name="name">The name identifying the scene component.</param>
		/// <returns>The scene component whose name matches [name]. If a match is not found then returns null.</returns>
		public ISceneComponent GetComponent(string name)
		{
			if (_componentList.ContainsKey(name))
				return _componentList[name];
			
			return null;
		}
		
		
		/// <summary>
		/// Gets an entity with the specified identifier.
		/// </summary>
		/// <param name="identifier">The identifier.</param>
		/// <returns>The entity with the identifier, or null if no entity is found.</returns>
		public Entity GetEntity(int identifier)
		{
			if (_entityList.ContainsKey(identifier))
				return _entityList[identifier];
			
			return null;
		}
		
		
		/// <summary>
		/// Gets all entities with the specified name.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <returns>A collection of entities if there are any.</returns>
		public Entity[] GetNamedEntity(string name)
		{
			if (_namedEntityList.ContainsKey(name))
			{
				// Returns a copy, so changing the returned array does not change the scene's name
				// index. A name that is not present gives an empty array, not null.
				Entity[] entities = new Entity[_namedEntityList[name].Count];
				_namedEntityList[name].CopyTo(entities);
				return entities;
			}
			
			return new Entity[0];
		}
		
		
		/// <summary>
		/// Gets a collection of entities like the specified name.
		/// </summary>
		/// <param name="name">The partial name to match.</param>
		/// <returns>A collection of entities if there are any.</returns>
		public Entity[] GetLikeNamedEntity(string name)
		{
			// Matching is an ordinal substring test on each distinct name. An empty pattern
			// matches every named entity.
			List<Entity> matchList = new List<Entity>();
			foreach (string foundName in _namedEntityList.Keys)
				if (foundName.Contains(name))
					matchList.AddRange(_namedEntityList[foundName]);
			
			return matchList.ToArray();
		}
		
		
		/// <summary>
		/// Loads the scene content.
		/// </summary>
		/// <param name="contentManager">Content manager instance.</param>
		/// <param name="graphicsDevice">Graphics device instance.</param>
		public void LoadContent(ContentManager contentManager, GraphicsDevice graphicsDevice)
		{
			// Load all entities.
			foreach (Entity entity in _entityList.Values)
			{
				// Sets the entity's scene again, because this scene's identifier may have been
				// assigned after the entity was added.
				entity.Scene = _identifier;
				
				if (!entity.Loaded)
					entity.Load(contentManager, graphicsDevice);
			}
			
			// Load all scene components.
			List<ISceneComponent> components = new List<ISceneComponent>(_componentList.Values);
			// Entities load before scene components. Components are loaded from a snapshot of the
			// dictionary values.
			for (int i = 0; i < components.Count; i++)
				components[i].Load(contentManager, graphicsDevice);
			components.Clear();
			
			// Mark the scene as loaded.
			_loaded = true;
		}
		
		
		/// <summary>
		/// Removes an existing scene component.
		/// </summary>
		/// <param name="name">The name of the component.</param>
		/// <returns>True if the component is removed, false otherwise.</returns>
		public bool RemoveComponent(string name)
		{
			// Removing a component does not unload or dispose it; the caller keeps ownership.
			return (_componentList.ContainsKey(name) && _componentList.Remove(name));
		}
		
		
		/// <summary>
		/// Removes an entity from the scene.
		/// </summary>
		/// <param name="entity">The entity to be removed.</param>
		public void RemoveEntity(Entity entity)
		{
			// Removal goes by identifier, so any entity with the same identifier in this scene is
			// the one removed.
			RemoveEntity(entity.Identifier);
		}
		
		
		/// <summary>
		/// Removes an entity from the scene.
		/// </summary>
		/// <param name="identifier">The unique identifier of the entity to be removed.</param>
		public void RemoveEntity(int identifier)
		{
			if (_entityList.ContainsKey(identifier))
			{
				// The entity is disposed before it is unlinked, so its components are gone even if
				// the caller still holds a reference to it.
				Entity entity = _entityList[identifier];
				entity.Dispose();
				_entityList.Remove(identifier);
				// List.Remove compares with Entity.Equals, which compares identifiers, so this
				// removes the first entry with the same identifier.
				_drawableSort.Remove(entity);
				_updateableSort.Remove(entity);
				// The name is read at removal time. If the entity was renamed after being added,
				// the entry under its old name is not found here.
				if (entity.Name != null && _namedEntityList.ContainsKey(entity.Name) && _namedEntityList[entity.Name].Contains(entity))
					_namedEntityList[entity.Name].Remove(entity);
			}
		}


		/// <summary>
		/// Removes all entities with the specified name.
		/// </summary>
		/// <param name="name">The name.</param>
		public void RemoveEntities(string name)
		{
			if (_namedEntityList.ContainsKey(name))
			{
				// The named list is removed as a whole after the loop, so it is not changed while
				// it is being walked.
				for (int i = 0; i < _namedEntityList[name].Count; i++)
				{
					_namedEntityList[name][i].Dispose();
					_entityList.Remove(_namedEntityList[name][i].Identifier);
					_drawableSort.Remove(_namedEntityList[name][i]);
					_updateableSort.Remove(_namedEntityList[name][i]);
				}
				
				_namedEntityList.Remove(name);
			}
		}


		/// <summary>
		/// Updates enabled entities in UpdateOrder, then every scene component. Disabled entities
		/// are skipped, but scene components always update.
		/// </summary>
		public void Update(GameTime gameTime)
		{
			// Update entities in order of their update order.
			Entity[] entities = new Entity[_updateableSort.Count];
			// Iterates a snapshot so that entity updates which add or remove entities do not
			// change the sequence being walked. An entity removed during this pass still gets its
			// update if it comes later in the snapshot.
			_updateableSort.CopyTo(entities);
			for (int i = 0; i < entities.Length; i++)
				if (entities[i].Enabled)
					entities[i].Update(gameTime);
			entities = null;
				
			// Update scene components.
			List<ISceneComponent> components = new List<ISceneComponent>(_componentList.Values);
			for (int i = 0; i < components.Count; i++)
				components[i].Update(gameTime);
			components.Clear();
		}
	}
}
