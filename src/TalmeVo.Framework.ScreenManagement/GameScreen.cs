using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace TalmeVo.Framework.ScreenManagement
{
	/// <summary>
	/// This class represents screens in a StackScreenManager.
	/// </summary>
	public abstract class GameScreen
	{
		#region Fields

		/// <summary>
		/// Passed to ScreenManager.AddScreen by ShowScreen; null means no single player is named.
		/// </summary>
		private PlayerIndex? _controllingPlayer;

		private bool _isExiting;
		private bool _isPopup;
		private bool _hasFocus = true;
		private bool _loaded;

		private ScreenState _screenState = ScreenState.Transition_On;

		private TimeSpan _transitionOffTime = TimeSpan.Zero;
		private TimeSpan _transitionOnTime = TimeSpan.Zero;
		/// <summary>
		/// Ranges from 0 (fully shown) to 1 (fully transitioned off); UpdateTransition clamps it
		/// into this range when a transition ends.
		/// </summary>
		private float _transitionPosition = 0;

		#endregion
		#region Properties

		/// <summary>
		/// Which player (if any) is controlling this screen.
		/// </summary>
		public PlayerIndex? ControllingPlayer
		{
			get { return _controllingPlayer; }
			protected internal set { _controllingPlayer = value; }
		}

		/// <summary>
		/// Whether or not this screens state is active.
		/// "Active" states, are ones that allow input (i.e.: Running or TranistionOn states).
		/// </summary>
		public bool IsActive
		{
			// Transition_On counts as active, so a screen takes input while it is still fading in;
			// Transition_Off and Hidden never do.
			get { return _hasFocus && ((_screenState == ScreenState.Transition_On) || (_screenState == ScreenState.Active)); }
		}

		/// <summary>
		/// Whether or not this screens state is exiting.
		/// </summary>
		public bool IsExiting
		{
			get { return _isExiting; }
			protected internal set { _isExiting = value; }
		}

		/// <summary>
		/// Whether or not this screen is a popup.
		/// A popup screen is one which is removed from the screen stack when the next screen is put on top off it, even when it's still doing its TransitionOff.
		/// </summary>
		public bool IsPopup
		{
			get { return _isPopup; }
			protected set { _isPopup = value; }
		}

		/// <summary>
		/// Whether or not this screens assets have been loaded.
		/// </summary>
		public bool Loaded
		{
			get { return _loaded; }
		}

		/// <summary>
		/// The screens current display state.
		/// </summary>
		public ScreenState ScreenState
		{
			get { return _screenState; }
			protected set { _screenState = value; }
		}

		/// <summary>
		/// The screens current alpha transition progress.
		/// </summary>
		public float TransitionAlpha
		{
			// Inverse of the position, e.g. a position of 0.25 gives an alpha of 0.75.
			get { return 1f - _transitionPosition; }
		}

		/// <summary>
		/// How long this screens TransitionOff type transition normally takes to complete.
		/// </summary>
		///  <remarks>
		/// Setting this to TimeSpan.Zero means it's instant (i.e.: just removes the object from the list).
		/// </remarks>
		public TimeSpan TransitionOffTime
		{
			get { return _transitionOffTime; }
			protected set { _transitionOffTime = value; }
		}

		/// <summary>
		/// How long this screens TransitionOn type transition normally takes to complete.
		/// </summary>
		/// <remarks>
		/// Setting this to TimeSpan.Zero means it's instant (i.e.: instantly becomes active).
		/// </remarks>
		public TimeSpan TransitionOnTime
		{
			get { return _transitionOnTime; }
			protected set { _transitionOnTime = value; }
		}

		/// <summary>
		/// The screens current progress as a normalised value (progress or regress value, 0.0 = active, 1.0 = transiton off/on).
		/// </summary>
		public float TransitionPosition
		{
			get { return _transitionPosition; }
			protected set { _transitionPosition = value; }
		}

		#endregion

		#region Constructor

		public GameScreen()
		{
		}

		#endregion

		#region Draw/Update

		/// <summary>
		/// This method defines how a screen should be drawn and should be overridden to provide screen-specific drawing behaviour.
		/// </summary>
		/// <param name="gameTime">A snapshot of the current game time.</param>
		public virtual void Draw(GameTime gameTime)
		{
		}

		/// <summary>
		/// This method defines how a screen should be updated and should be overridden to provide screen-specifc update behaviour.
		/// </summary>
		/// <param name="gameTime">A snapshot of the current game time.</param>
		/// <param name="hasFocus">Whether or not this screen has focus.</param>
		/// <param name="covered">Whether or not this screen is covered by another screen.</param>
		public virtual void Update(GameTime gameTime, bool hasFocus, bool covered)
		{
			// Stored before the state changes so that IsActive reflects this frame's focus.
			this._hasFocus = hasFocus;

			// Is this screen exiting?
			if(_isExiting)
			{
				// Exiting is checked before covered, so an exiting screen keeps moving towards 1
				// even while covered.
				_screenState = ScreenState.Transition_Off;
				// False means the position has reached 1, so the screen is removed on the same
				// frame its fade-out finishes.
				if (!UpdateTransition(gameTime, _transitionOffTime, 1))
				{
					// If no uptime is left, then this screen no longer exists.
					ScreenManager.RemoveScreen(this);
				}
			}
			else if (covered)
			{
				// Is this screen covered?
				if (UpdateTransition(gameTime, _transitionOffTime, 1))
				{
					// If this screen should transition off, set it's state accordingly.
					_screenState = ScreenState.Transition_Off;
				}
				else
				{
					// Otherwis set it to hidden.
					_screenState = ScreenState.Hidden;
				}
			}
			else
			{
				// This screen is active; set it's state accordingly.
				if (UpdateTransition(gameTime, _transitionOnTime, -1))
				{
					// Uncovered screens move back towards 0 using the on time and become Active
					// once they reach it.
					_screenState = ScreenState.Transition_On;
				}
				else
				{
					_screenState = ScreenState.Active;
				}
			}
		}

		#endregion
		#region Input Handling

		/// <summary>
		/// This method defines how the screen should handle any input.
		/// Called only when the screen has focus.
		/// </summary>
		/// <param name="gameTime">A snapshot of the current game time.</param>
		public virtual void HandleInput(GameTime gameTime)
		{
		}

		#endregion
		#region Load/Unload

		/// <summary>
		/// This method defines how screen-related assets, content and other information should be loaded and belongs in this method's body.
		/// When overriding, remember to call base.Load.
		/// </summary>
		/// <param name="contentManager">The ContentManager instance.</param>
		/// <param name="graphicsDevice">The GraphicsDevice instance.</param>
		public virtual void Load(ContentManager contentManager, GraphicsDevice graphicsDevice)
		{
			// Overrides that skip base.Load leave Loaded false.
			_loaded = true;
		}

		#endregion

		#region ExitScreen/ShowScreen

		/// <summary>
		/// Triggers the screen into the exiting state.
		/// </summary>
		public void ExitScreen()
		{
			// Is the TransitionOffTime zero?
			if (TransitionOffTime == TimeSpan.Zero)
			{
				// If so, remove this screen.
				ScreenManager.RemoveScreen(this);
			}
			else
			{
				// Otherwise trigger the exiting state.
				_isExiting = true;
			}
		}

		/// <summary>
		/// Makes this screen visible by adding itself to the screens list and performing the 'becoming visible' transition effects.
		/// </summary>
		public void ShowScreen()
		{
			// Re-adds this screen with whatever ControllingPlayer it currently has.
			ScreenManager.AddScreen(this, _controllingPlayer);
		}

		#endregion

		#region Misc

		/// <summary>
		/// Helper method that assits screen transitions.
		/// </summary>
		/// <param name="gameTime">A snapshot of the current game time.</param>
		/// <param name="time">The transition time.</param>
		/// <param name="direction">The transition direction.</param>
		/// <returns>Whether the transition position has reached it's end.</returns>
		private bool UpdateTransition(GameTime gameTime, TimeSpan time, int direction)
		{
			float transitionDelta;
			// A zero duration moves the whole 0 to 1 range in one step, so the transition ends on
			// the first update.
			if (time == TimeSpan.Zero)
			{
				transitionDelta = 1.0f;	
			}
			else
			{
				// Fraction of the transition covered this frame, e.g. a 16.7 ms frame with a 500
				// ms time gives about 0.033, so roughly 30 frames.
				transitionDelta = (float)(gameTime.ElapsedGameTime.TotalMilliseconds / time.TotalMilliseconds);
			}

			_transitionPosition += transitionDelta * direction;

			// Only the end in the direction of travel is checked; overshoot past it is clamped
			// back before reporting completion.
			if (((direction < 0) && (_transitionPosition <= 0)) || ((direction > 0) && (_transitionPosition >= 1)))
			{
				_transitionPosition = MathHelper.Clamp(_transitionPosition, 0f, 1f);
				return false;
			}

			return true;
		}

		/// <summary>
		/// This method defines how a screen should unload and artefacts, such as bind textures, should be disposed and assigned null.
		/// When ovedrriding, remember to call base.Unload.
		/// </summary>
		public virtual void Unload()
		{
			// Overrides that skip base.Unload leave Loaded true.
			_loaded = false;
		}

		#endregion
	}
}
