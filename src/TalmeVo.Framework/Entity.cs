using System;
using System.Collections;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using TalmeVo.Framework.Interfaces;


namespace TalmeVo.Framework
{
	/// <summary>
	/// A named set of components. Drawable components are kept sorted by DrawOrder and updateable
	/// ones by UpdateOrder, and those lists are resorted when a component reports a property
	/// change.
	/// </summary>
	public sealed class Entity : IEnumerable<KeyValuePair<string, EntityComponent>>
	{
		// =================================================================================
		// Private fields
		// =================================================================================
		
		/// <summary>
		/// List of components on the entity.
		/// </summary>
		private Dictionary<string, EntityComponent> _componentList;
		
		/// <summary>
		/// Content manager instance. 
		/// </summary>
		internal ContentManager _contentManager;
		
		/// <summary>
		/// The draw order for the entity. 
		/// </summary>
		private int _drawOrder;
		
		/// <summary>
		/// List of components on the entity implementing IDrawableComponent interface. 
		/// </summary>
		private List<IDrawableComponent> _drawableComponents;
		
		/// <summary>
		/// Whether the entity is enabled. 
		/// </summary>
		private bool _enabled;
		
		/// <summary>
		/// Graphics device instance. 
		/// </summary>
		internal GraphicsDevice _graphicsDevice;
		
		/// <summary>
		/// List of components on the entity implementing the ILoadableComponent interface. 
		/// </summary>
		private List<ILoadableComponent> _loadableComponents;
		
		/// <summary>
		/// Whether the entity is loaded. 
		/// </summary>
		private bool _loaded;
		
		/// <summary>
		/// Unique identifer of the entity. 
		/// </summary>
		private int _identifier;
		
		/// <summary>
		/// Name of the entity. 
		/// </summary>
		private string _name;
		
		/// <summary>
		/// Unique identifier of the scene the entity belongs to. 
		/// </summary>
		private int _scene;
		
		/// <summary>
		/// The transformation for the entity.
		/// </summary>
		private Transform _transform;
		
		/// <summary>
		/// List of components on the entity implementing the IUpdateableComponent interface. 
		/// </summary>
		private List<IUpdateableComponent> _updateableComponents;
		
		/// <summary>
		/// The update order for the entity. 
		/// </summary>
		private int _updateOrder;
		
		/// <summary>
		/// Whether the entity is visible. 
		/// </summary>
		private bool _visible;
		
		// =================================================================================
		// Public indexors
		// =================================================================================
		
		/// <summary>
		/// Gets the entity component with the specified name.
		/// </summary>
		public EntityComponent this[string name]
		{
			// Returns null instead of throwing when no component has that name.
			get
			{
				if (_componentList.ContainsKey(name))
					return _componentList[name];
				
				return null;
			}
		}

		// =================================================================================
		// Public properties
		// =================================================================================
		
		/// <summary>
		/// Gets or sets the draw order for the entity.
		/// </summary>
		/// <remarks>Higher values are drawn on top of lower values.</remarks>
		public int DrawOrder
		{
			get { return _drawOrder; }
			set { _drawOrder = value; }
		}
		
		/// <summary>
		/// Gets or sets whether the entity is enabled. 
		/// </summary>
		/// <remarks>Disabling an entity means that it will no longer receive updates.</remarks>
		public bool Enabled
		{
			get { return _enabled; }
			set { _enabled = value; }
		}

		/// <summary>
		/// Gets or sets the unique identifier of the entity.
		/// </summary>
		public int Identifier
		{
			get { return _identifier; }
			internal set { _identifier = value; }
		}

		/// <summary>
		/// Gets whether the entity is loaded.
		/// </summary>
		public bool Loaded
		{ 
			get { return _loaded; }
		}
		
		/// <summary>
		/// Gets or sets the name of the entity. 
		/// </summary>
		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}

		/// <summary>
		/// Gets the unique identifier for the scene the entity belongs to. 
		/// </summary>
		public int Scene
		{
			get { return _scene; }
			internal set { _scene = value; }
		}
		
		/// <summary>
		/// Gets the transformation for the entity.
		/// </summary>
		public Transform Transform
		{
			get { return _transform; }
		}

		/// <summary>
		/// Gets or sets the update order for the entity.
		/// </summary>
		/// <remarks>Higher values are updated after lower values (such as calculating physics occuring before rendering).</remarks>
		public int UpdateOrder
		{
			get { return _updateOrder; }
			set { _updateOrder = value; }
		}

		/// <summary>
		/// Gets or sets whether the entity is visible.
		/// </summary>
		public bool Visible
		{
			get { return _visible; }
			set { _visible = value; }
		}

		
		// =================================================================================
		// Constructor method
		// =================================================================================
		
		/// <summary>
		/// Creates a new entity.
		/// </summary>
		public Entity()
		{
			// Initialise private fields.
			_componentList = new Dictionary<string, EntityComponent>();
			_drawableComponents = new List<IDrawableComponent>();
			_loadableComponents = new List<ILoadableComponent>();
			_updateableComponents = new List<IUpdateableComponent>();			
			_drawOrder = 0;
			_enabled = true;
			_identifier = -1;
			_loaded = false;
			_name = "Entity";
			_scene = -1;
			_transform = new Transform();
			_updateOrder = 0;
			_visible = true;
		}
		
		
		/// <summary>
		/// Adds an existing component to the entity.
		/// </summary>
		/// <param name="component">The component to add to the entity.</param>
		/// <returns>True if the component is added, false otherwise.</returns>
		public bool Add(EntityComponent component)
		{
			// Names are unique within an entity. A clash is rejected before the component is taken
			// from its current parent, so a failed Add leaves that parent unchanged.
			if (_componentList.ContainsKey(component.Name))
				return false;
			
			// If the component is already attached to an entity, remove it from that entity.
			if (component.Parent != null)
				component.Parent.Remove(component.Name); 

			// Set the parent of the component.
			component.Parent = this;
			
			// Perform pre-addition configuration on the component.
			component.Initialise();
			
			// Add the component to the component list.
			_componentList.Add(component.Name, component);
			// Subscribing keeps the sorted lists and the name key in step with later changes to
			// the component's properties.
			component.PropertyChangedEvent += PropertyChangeEvent;
			
			// Get references to the component with various interfaces.
			IDrawableComponent drawableComponent = component as IDrawableComponent;
			// One component may implement several of these interfaces and then sits in several
			// lists.
			ILoadableComponent loadableComponent = component as ILoadableComponent;
			IUpdateableComponent updateableComponent = component as IUpdateableComponent;

			// Add the component to the draw list (if it is visible).
			if (drawableComponent != null && drawableComponent.Visible)
			{
				// Only visible components enter the draw list; a later Visible change adds or
				// removes them through PropertyChangeEvent. Equal DrawOrder values keep the order
				// in which the components were added.
				for (int i = 0; i <= _drawableComponents.Count; i++)
				{
					if (i == _drawableComponents.Count)
					{
						_drawableComponents.Add(drawableComponent);
						break;
					}
					
					if (_drawableComponents[i].DrawOrder > drawableComponent.DrawOrder)
					{
						_drawableComponents.Insert(i, drawableComponent);
						break;
					}
				}
			}
			
			// Add the component to the load list, and load it if the entity is already loaded.
			if (loadableComponent != null)
			{
				// Every loadable component is tracked whatever its state, so Load reaches
				// components that were added before the entity loaded.
				_loadableComponents.Add(loadableComponent);
				
				// Uses the devices stored by the entity's last Load.
				if (_loaded && !loadableComponent.Loaded)
					loadableComponent.Load(_contentManager, _graphicsDevice);
			}
			
			// Add the component to the update list (if it is enabled).
			if (updateableComponent != null && updateableComponent.Enabled)
			{
				// Only enabled components enter the update list, under the same stable insertion
				// rule as the draw list.
				for (int i = 0; i <= _updateableComponents.Count; i++)
				{
					if (i == _updateableComponents.Count)
					{
						_updateableComponents.Add(updateableComponent);
						break;
					}
					
					if (_updateableComponents[i].UpdateOrder > updateableComponent.UpdateOrder)
					{
						_updateableComponents.Insert(i, updateableComponent);
						break;
					}
				}
			}
			
			return true;
		}


		/// <summary>
		/// Creates a copy whose components are cloned through their own Clone and attached to the
		/// copy. The identifier is copied too, so the copy equals the original until a scene
		/// assigns it a new identifier. Scene membership is not copied.
		/// </summary>
		public Entity Clone()
		{
			Entity clonedEntity = new Entity();
			clonedEntity._contentManager = _contentManager;
			clonedEntity._drawOrder = _drawOrder;
			clonedEntity._enabled = _enabled;
			clonedEntity._graphicsDevice = _graphicsDevice;
			clonedEntity._identifier = _identifier;
			clonedEntity._loaded = _loaded;
			clonedEntity._name = _name;
			// The transform is cloned, so moving the copy does not move the original.
			clonedEntity._transform = _transform.Clone();
			clonedEntity._updateOrder = _updateOrder;
			clonedEntity._visible = _visible;
			
			// Clone all components.
			EntityComponent[] components = new EntityComponent[_componentList.Count];
			_componentList.Values.CopyTo(components, 0);
			for (int i = 0; i < components.Length; i++)
			{
				// Guards against two source components that share a key.
				if (!clonedEntity._componentList.ContainsKey(components[i].Name))
				{
					EntityComponent clonedComponent = components[i].Clone();
					clonedComponent.Parent = clonedEntity;
					clonedEntity._componentList.Add(clonedComponent.Name, clonedComponent);
					// Unlike Add, the parent is set and the dictionary entry added before
					// Initialise runs.
					clonedComponent.Initialise();
					clonedComponent.PropertyChangedEvent += PropertyChangeEvent;
					
					IDrawableComponent drawableComponent = clonedComponent as IDrawableComponent;
					ILoadableComponent loadableComponent = clonedComponent as ILoadableComponent;
					IUpdateableComponent updateableComponent = clonedComponent as IUpdateableComponent;
					
					if (drawableComponent != null && drawableComponent.Visible)
					{
						for (int j = 0; j <= clonedEntity._drawableComponents.Count; j++)
						{
							if (j == clonedEntity._drawableComponents.Count)
							{
								clonedEntity._drawableComponents.Add(drawableComponent);
								break;
							}
							
							if (clonedEntity._drawableComponents[j].DrawOrder > drawableComponent.DrawOrder)
							{
								clonedEntity._drawableComponents.Insert(j, drawableComponent);
								break;
							}
						}
					}
					
					// The copy's components are not loaded here even when the copied _loaded flag
					// is true, and Load skips components that already report Loaded.
					if (loadableComponent != null)
						clonedEntity._loadableComponents.Add(loadableComponent);
					
					if (updateableComponent != null && updateableComponent.Enabled)
					{
						for (int j = 0; j <= clonedEntity._updateableComponents.Count; j++)
						{
							if (j == clonedEntity._updateableComponents.Count)
							{
								clonedEntity._updateableComponents.Add(updateableComponent);
								break;
							}
							
							if (clonedEntity._updateableComponents[j].UpdateOrder > updateableComponent.UpdateOrder)
							{
								clonedEntity._updateableComponents.Insert(j, updateableComponent);
								break;
							}
						}
					}
				}
			} 
			
			return clonedEntity;
		}
		
		
		/// <summary>
		/// Determines whether a specific component is attached to the entity.
		/// </summary>
		/// <param name="component">The instance of the component to search for.</param>
		/// <returns>True if the component is attached, false otherwise.</returns>
		public bool Contains(EntityComponent component)
		{
			return _componentList.ContainsValue(component);
		}


		/// <summary>
		/// Determines whether a component with a specific name is attached to the entity.
		/// </summary>
		/// <param name="name">The name of the component to search for.</param>
		/// <returns>True if the component is attached, false otherwise.</returns>
		public bool Contains(string name)
		{
			return _componentList.ContainsKey(name);
		}
		
		
		/// <summary>
		/// Disposes all components attached to the entity.
		/// </summary>
		public void Dispose()
		{
			// Components are disposed without clearing their Parent or unsubscribing their events.
			foreach (EntityComponent component in _componentList.Values)
				component.Dispose();
			
			_componentList.Clear();
			_drawableComponents.Clear();
			_loadableComponents.Clear();
			_updateableComponents.Clear();
		}
		
		
		/// <summary>
		/// Draws the entity.
		/// </summary>
		/// <remarks>Usually only called by the scene.</remarks>
		/// <param name="gameTime">Game timing state.</param>
		/// <param name="camera">The camera with which to draw the entity.</param>
		public void Draw(GameTime gameTime, CameraComponent camera)
		{
			// Draw all drawable components in an ordered fashion.
			for (int i = 0; i < _drawableComponents.Count; i++)
				_drawableComponents[i].Draw(gameTime, camera);
		}
		
		
		/// <summary>
		/// Determines whether the specified object is equal to the specified entity.
		/// </summary>
		/// <param name="obj">The object to compare.</param>
		/// <returns>True if the objects are equal, false otherwise.</returns>
		public override bool Equals(object obj)
		{
			Entity entity = obj as Entity;
			if (entity == null)
				return false;
			
			// Equality and hash use only the identifier, so every entity that has not been given
			// an identifier (-1) equals every other such entity.
			return _identifier.Equals(entity._identifier);
		}

		
		/// <summary>
		/// Returns a hash code for the current instance.
		/// </summary>
		/// <returns>A hash code for the instance.</returns>
		public override int GetHashCode()
		{
			return _identifier.GetHashCode();
		}
		
		
		/// <summary>
		/// Loads all content for the entity.
		/// </summary>
		/// <param name="contentManager">Content manager instance.</param>
		/// <param name="graphicsDevice">Graphics device instance.</param>
		public void Load(ContentManager contentManager, GraphicsDevice graphicsDevice)
		{
			// Store the content manager.
			_contentManager = contentManager;
			
			// Store the graphics device.
			_graphicsDevice = graphicsDevice;
				
			// Load all loadable components.
			for (int i = 0; i < _loadableComponents.Count; i++)
				if (!_loadableComponents[i].Loaded)
					_loadableComponents[i].Load(contentManager, graphicsDevice);
			
			// Mark the entity as loaded.
			_loaded = true;
		}
		
		
		/// <summary>
		/// Removes an existing component from the entity.
		/// </summary>
		/// <param name="component">The component to be removed.</param>
		/// <returns>True if the component is removed, false otherwise.</returns>
		public bool Remove(EntityComponent component)
		{
			return Remove(component.Name);
		}


		/// <summary>
		/// Removes an existing component from the entity.
		/// </summary>
		/// <param name="name">The name of the component to be removed.</param>
		/// <returns>True if the component is removed, false otherwise.</returns>
		public bool Remove(string name)
		{
			if (_componentList.ContainsKey(name))
			{
				// Dispose runs while Parent is still set, so the component's dispose logic can
				// reach the entity (a collider leaves its scene's collision lists through it).
				EntityComponent component = _componentList[name];
				component.Dispose();
				component.Parent = null;
				// The key is taken from the component's current name, which matches the dictionary
				// key while name changes go through PropertyChangeEvent.
				_componentList.Remove(component.Name);
				component.PropertyChangedEvent -= PropertyChangeEvent;
				
				IDrawableComponent drawableComponent = component as IDrawableComponent;
				ILoadableComponent loadableComponent = component as ILoadableComponent;
				IUpdateableComponent updateableComponent = component as IUpdateableComponent;
				
				if (drawableComponent != null)
					_drawableComponents.Remove(drawableComponent);
				
				if (loadableComponent != null)
					_loadableComponents.Remove(loadableComponent);
				
				if (updateableComponent != null)
					_updateableComponents.Remove(updateableComponent);
				
				return true;
			}
			
			return false;
		}

		
		/// <summary>
		/// Returns the entity name.
		/// </summary>
		/// <returns>The entity name.</returns>
		public override string ToString()
		{
			return _name;
		}
		
		
		/// <summary>
		/// Updates the entity.
		/// </summary>
		/// <remarks>Usually only called by the scene.</remarks>
		/// <param name="gameTime">Game timing state.</param>
		public void Update(GameTime gameTime)
		{
			// Update all updateable components in an ordered fashion.
			IUpdateableComponent[] components = new IUpdateableComponent[_updateableComponents.Count];
			// Iterates a snapshot, so a component that changes its own Enabled or UpdateOrder
			// during its update does not disturb this pass.
			_updateableComponents.CopyTo(components);
			for (int i = 0; i < components.Length; i++)
				components[i].Update(gameTime);
		}
		
		/// <summary>
		/// Gets the area the drawable components occupy in the world.
		/// </summary>
		internal BoundingBox GetDrawableArea()
		{
			// The result starts from the first visible drawable component's area, or a default box
			// when there is none, and grows by merging each other one's.
			BoundingBox drawableArea = _drawableComponents.Count > 0 ? _drawableComponents[0].GetDrawableArea() : new BoundingBox();
			
			for (int i = 1; i < _drawableComponents.Count; i++)
				drawableArea = BoundingBox.CreateMerged(drawableArea, _drawableComponents[i].GetDrawableArea());
			
			return drawableArea;
		}


		/// <summary>
		/// Notifies the entity of any changes to watched properties in an entity component.
		/// </summary>
		/// <param name="sender">The component class that has changed.</param>
		/// <param name="e">The property change event arguments.</param>
		private static void PropertyChangeEvent(object sender, PropertyChangeEventArgs e)
		{
			// The handler is static and finds the entity through the sender's Parent. The values
			// are compared with ==, which on object compares references, so boxed numbers count as
			// changed even when they are equal.
			if (e.OldValue == e.NewValue) return;   // No need to do anything if the value hasn't changed.
			Entity parentEntity = (sender as EntityComponent).Parent;
			
			if (e.PropertyName == "DrawOrder")
			{
				IDrawableComponent foundComponent = sender as IDrawableComponent;
				
				if (foundComponent != null)
				{
					// Remove the component from the list.
					if (!parentEntity._drawableComponents.Contains(foundComponent))
						return;	
					// Remove then reinsert places the component by its new DrawOrder. Components
					// that are not in the list are hidden ones and stay out.
					parentEntity._drawableComponents.Remove(foundComponent);
					
					// Re-add the component to the list.
					for (int i = 0; i <= parentEntity._drawableComponents.Count; i++)
					{
						if (i == parentEntity._drawableComponents.Count)
						{
							parentEntity._drawableComponents.Add(foundComponent);
							break;
						}
						
						if (parentEntity._drawableComponents[i].DrawOrder > foundComponent.DrawOrder)
						{
							parentEntity._drawableComponents.Insert(i, foundComponent);
							break;
						}
					}
				}
			}
			else if (e.PropertyName == "Enabled")
			{
				IUpdateableComponent foundComponent = sender as IUpdateableComponent;
				
				if (foundComponent != null)
				{
					// Enabled decides membership in the update list; the Contains checks keep a
					// component from being added twice.
					if (foundComponent.Enabled)
					{
						// Re-add the component to the list.
						if (!parentEntity._updateableComponents.Contains(foundComponent))
						{
							for (int i = 0; i <= parentEntity._updateableComponents.Count; i++)
							{
								if (i == parentEntity._updateableComponents.Count)
								{
									parentEntity._updateableComponents.Add(foundComponent);
									break;
								}
								
								if (parentEntity._updateableComponents[i].UpdateOrder > foundComponent.UpdateOrder)
								{
									parentEntity._updateableComponents.Insert(i, foundComponent);
									break;
								}
							}	
						}
					}
					else
					{
						// Remove the component from the list.
						if (parentEntity._updateableComponents.Contains(foundComponent))
						{
							parentEntity._updateableComponents.Remove(foundComponent);
						}
					}
				}
			}
			else if (e.PropertyName == "Name")
			{
				EntityComponent foundComponent = sender as EntityComponent;
				
				// Moves the entry to the new key, so lookups by the old name stop finding the
				// component. The new key is added first, so a name already in use throws before
				// the old entry goes, and the component stays listed. An equal name keeps its key.
				if ((string)e.OldValue != (string)e.NewValue && parentEntity._componentList.ContainsKey((string)e.OldValue))
				{
					parentEntity._componentList.Add((string)e.NewValue, foundComponent);
					parentEntity._componentList.Remove((string)e.OldValue);
				}
			}
			else if (e.PropertyName == "UpdateOrder")
			{
				IUpdateableComponent foundComponent = sender as IUpdateableComponent;
				
				if (foundComponent != null)
				{
					// Remove the component from the list.
					if (!parentEntity._updateableComponents.Contains(foundComponent))
						return;
					// Reinserted in the same stable way, so a component moved to an order it
					// shares with others goes after them.
					parentEntity._updateableComponents.Remove(foundComponent);
					
					// Re-add the component to the list.
					for (int i = 0; i <= parentEntity._updateableComponents.Count; i++)
					{
						if (i == parentEntity._updateableComponents.Count)
						{
							parentEntity._updateableComponents.Add(foundComponent);
							break;
						}
						
						if (parentEntity._updateableComponents[i].UpdateOrder > foundComponent.UpdateOrder)
						{
							parentEntity._updateableComponents.Insert(i, foundComponent);
							break;
						}
					}
				}
			}
			else if (e.PropertyName == "Visible")
			{
				IDrawableComponent foundComponent = sender as IDrawableComponent;
				
				if (foundComponent != null)
				{
					// Visible decides membership in the draw list, the same way Enabled does for
					// the update list.
					if (foundComponent.Visible)
					{
						// Re-add the component to the list.
						if (!parentEntity._drawableComponents.Contains(foundComponent))
						{
							for (int i = 0; i <= parentEntity._drawableComponents.Count; i++)
							{
								if (i == parentEntity._drawableComponents.Count)
								{
									parentEntity._drawableComponents.Add(foundComponent);
									break;
								}
								
								if (parentEntity._drawableComponents[i].DrawOrder > foundComponent.DrawOrder)
								{
									parentEntity._drawableComponents.Insert(i, foundComponent);
									break;
								}
							}	
						}
					}
					else
					{
						// Remove the component from the list.
						if (parentEntity._drawableComponents.Contains(foundComponent))
							parentEntity._drawableComponents.Remove(foundComponent);
					}
				}
			}
		}
		
		
		// =================================================================================
		// IEnumerable<KeyValuePair<string, EntityComponent>> interface
		// =================================================================================
	
		
		/// <summary>
		/// Returns an enumerator that iterates through this entity.
		/// </summary>
		/// <returns>An enumerator.</returns>
		public IEnumerator<KeyValuePair<string, EntityComponent>> GetEnumerator()
		{
			// Enumerates the component dictionary directly. Adding, removing or renaming a
			// component during enumeration makes the enumerator throw.
			return _componentList.GetEnumerator();
		}
		
		
		/// <summary>
		/// Returns an enumerator that iterates through this entity.
		/// </summary>
		/// <returns>An enumerator.</returns>
		IEnumerator IEnumerable.GetEnumerator()
		{
			return _componentList.GetEnumerator();
		}
	}
}
