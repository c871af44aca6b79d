#region File Description
//-----------------------------------------------------------------------------
// SpriteAnimationRenderer.cs
//
// Renders a collection of animated sprites to the screen with various render effects.
//-----------------------------------------------------------------------------
#endregion

#region Using Statements
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using TalmeVo.Framework;
using TalmeVo.Framework.Interfaces;
#endregion

namespace TalmeVo.Framework.Graphics
{
	/// <summary>
	/// Renders an animated sprite to the screen with render settings.
	/// </summary>
	public class SpriteAnimationRenderer : EntityComponent, IDrawableComponent, ILoadableComponent, IUpdateableComponent
	{
		#region Member Data
		private Dictionary<string, SpriteAnimation> _animationList;
		private SpriteAnimation _currentAnimation;
		private int _drawOrder;
		private bool _enabled;
		private int _frameIndex;
		private bool _loaded;
		private string _playing;
		private SpriteRenderSettings _renderSettings;
		private SpriteBatch _spriteBatch;
		private float _time;
		private int _updateOrder;
		private bool _visible;
		#endregion

		#region Properties
		/// <summary>
		/// Gets or sets the draw order of the drawable component.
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
		/// Gets or sets whether this component is enabled and will be updated imminently.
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
		/// Indicates whether this component has been loaded.
		/// </summary>
		public bool Loaded
		{
			get { return _loaded; }
		}
		/// <summary>
		/// Gets or sets the render settings for this renderer.
		/// </summary>
		public SpriteRenderSettings RenderSettings
		{
			get { return _renderSettings; }
			set
			{
				SpriteRenderSettings oldValue = _renderSettings;
				_renderSettings = value;
				PropertyChanged("RenderSettings", oldValue, value);
			}
		}
		/// <summary>
		/// Gets or sets the update order of the drawable component.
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
		/// Gets or sets whether this component is visible and will draw imminently.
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
		#endregion

		#region Constructors
		/// <summary>
		/// Instantiates an instance of the SpriteAnimationRenderer class.
		/// </summary>
		public SpriteAnimationRenderer()
		{
			_animationList = new Dictionary<string, SpriteAnimation>();
			_currentAnimation = null;
			_drawOrder = 0;
			_enabled = true;
			_frameIndex = 0;
			_loaded = false;
			Name = "SpriteAnimationRenderer";
			_playing = null;
			_renderSettings = new SpriteRenderSettings();
			// Immediate mode draws as each call is made, so shader parameters set in Begin apply
			// right away.
			_renderSettings.SortMode = SpriteSortMode.Immediate;
			_spriteBatch = null;
			_time = 0.0f;
			_updateOrder = 0;
			_visible = true;
		}
		#endregion

		#region Methods
		/// <summary>
		/// Adds an animation to the collection of this renderer.
		/// </summary>
		/// <param name="name">Name of the animation.</param>
		/// <param name="animation">Animation to add.</param>
		public void AddAnimation(string name, SpriteAnimation animation)
		{
			if (!_animationList.ContainsKey(name))
				_animationList.Add(name, animation);
		}

		/// <summary>
		/// Creates a clone of this component.
		/// </summary>
		/// <returns>A clone of this component.</returns>
		public override EntityComponent Clone()
		{
			// Clone this component.
			SpriteAnimationRenderer renderer = new SpriteAnimationRenderer();
			renderer.Name = Name;
			renderer.Transform = Transform.Clone();
			// The animation dictionary is shared with the clone, so adding or removing animations
			// affects both renderers. The clone gets a sprite batch of its own.
			renderer._animationList = _animationList;
			renderer._currentAnimation = _currentAnimation;
			renderer._drawOrder = _drawOrder;
			renderer._enabled = _enabled;
			renderer._frameIndex = _frameIndex;
			renderer._loaded = _loaded;
			renderer._playing = _playing;
			// Render settings are copied so each clone can change its states, though the effect
			// itself stays shared.
			renderer._renderSettings = _renderSettings.Clone();
			renderer._spriteBatch = _spriteBatch == null ? null : new SpriteBatch(_spriteBatch.GraphicsDevice);
			renderer._time = _time;
			renderer._updateOrder = _updateOrder;
			renderer._visible = _visible;
			return renderer;
		}

		/// <summary>
		/// Disposes of all resources locked by this renderer.
		/// </summary>
		public override void Dispose()
		{
			// A renderer that is added again loads a new batch.
			if (_spriteBatch != null)
				_spriteBatch.Dispose();
			_loaded = false;
		}

		/// <summary>
		/// Draws the current animation to the screen with a relative transform.
		/// </summary>
		/// <param name="gameTime">Gametime.</param>
		/// <param name="camera">Camera component.</param>
		public void Draw(GameTime gameTime, CameraComponent camera)
		{
			// Translate the sprite batch with transform calculations.
			Matrix transformMatrix = Matrix.CreateTranslation(-Transform.Centre) *
				Matrix.CreateScale(Transform.Scale) *
				Matrix.CreateRotationZ(Transform.Rotation.Z) *
				Matrix.CreateTranslation(Transform.Position) *
				(Matrix.CreateTranslation(-Parent.Transform.Centre) *
				Matrix.CreateScale(Parent.Transform.Scale) * 
				Matrix.CreateRotationZ(Parent.Transform.Rotation.Z) *
				Matrix.CreateTranslation(Parent.Transform.Position));
			// The batch is created in Load, so Draw before Load passes a null batch.
			_renderSettings.Begin(gameTime, _spriteBatch, transformMatrix);
			// PlayAnimation resets the index when the animation changes, so it stays in range.
			if (_currentAnimation != null)
				_currentAnimation[_frameIndex].Draw(_spriteBatch);
			_renderSettings.End(_spriteBatch);
		}

		/// <summary>
		/// Returns the drawable area of the sprite through bounding box calculations.
		/// </summary>
		/// <returns>BoundingBox.</returns>
		public BoundingBox GetDrawableArea()
		{
			Matrix transformMatrix = Transform.GetMatrix() *
				Parent.Transform.GetMatrix();
			// The box is a fixed 20-unit cube around the origin, transformed, not the real sprite
			// size. All eight corners are bounded, so a rotation still gives a whole box.
			return new BoundingBox(new Vector3(-10), new Vector3(10)).Transform(transformMatrix);
		}

		/// <summary>
		/// Initialises this component.
		/// </summary>
		public override void Initialise()
		{
		}

		/// <summary>
		/// Loads the content of this renderer.
		/// </summary>
		/// <param name="contentManager">Content manager.</param>
		/// <param name="graphicsDevice">Graphics device.</param>
		public void Load(ContentManager contentManager, GraphicsDevice graphicsDevice)
		{
			// A new batch is made on each Load call.
			_spriteBatch = new SpriteBatch(graphicsDevice);
			foreach (SpriteAnimation animation in _animationList.Values)
				animation.Load(contentManager, graphicsDevice);
			_loaded = true;
		}

		/// <summary>
		/// Chooses which animation to play.
		/// </summary>
		/// <param name="name">Name of the animation.</param>
		public void PlayAnimation(string name)
		{
			if (_animationList.ContainsKey(name))
			{
				// Switching to another animation starts it from its first frame, so an index from a
				// longer animation never reaches past the end of a shorter one.
				if (_playing != name)
				{
					_frameIndex = 0;
					_time = 0.0f;
				}
				_currentAnimation = _animationList[name];
				_playing = name;
			}
		}

		/// <summary>
		/// Removes an animation from the collection of this renderer.
		/// </summary>
		/// <param name="name">Name of the animation.</param>
		public void RemoveAnimation(string name)
		{
			if (_animationList.ContainsKey(name))
				_animationList.Remove(name);
		}

		/// <summary>
		/// Progresses the animation towards an end.
		/// </summary>
		/// <param name="gameTime">Gametime.</param>
		public void Update(GameTime gameTime)
		{
			if (_currentAnimation != null)
			{
				_time += (float)gameTime.ElapsedGameTime.TotalSeconds;
				// The loop catches up on several frames after a long update; a FrameRate of 0 or
				// below never ends this loop once time is positive.
				while (_time > _currentAnimation.FrameRate)
				{
					_time -= _currentAnimation.FrameRate;

					if (_currentAnimation.Loop)
						_frameIndex = (_frameIndex + 1) % (_currentAnimation.FrameCount);
					else
						_frameIndex = Math.Min(_frameIndex + 1, _currentAnimation.FrameCount - 1);
				}
			}
		}
		#endregion
	}
}
