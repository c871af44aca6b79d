#region File Description
//-----------------------------------------------------------------------------
// SpriteRenderSettings.cs
//
// This object details all of the initial render states that will be applied
// to a SpriteBatch when it is given control to draw graphics.
//-----------------------------------------------------------------------------
#endregion

#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using TalmeVo.Framework;
#endregion

namespace TalmeVo.Framework.Graphics
{
	/// <summary>
	/// Stores render information for a SpriteBatch.
	/// </summary>
	public class SpriteRenderSettings
	{
		#region Member Data
		private BlendState _blendState;
		private DepthStencilState _depthStencilState;
		private Effect _effect;
		private RasterizerState _rasterizerState;
		private SamplerState _samplerState;
		private SpriteSortMode _sortMode;
		#endregion

		#region Properties
		public BlendState BlendState
		{
			get { return _blendState; }
			set { _blendState = value; }
		}
		public DepthStencilState DepthStencilState
		{
			get { return _depthStencilState; }
			set { _depthStencilState = value; }
		}
		public Effect Effect
		{
			get { return _effect; }
			set { _effect = value; }
		}
		public RasterizerState RasterizerState
		{
			get { return _rasterizerState; }
			set { _rasterizerState = value; }
		}
		public SamplerState SamplerState
		{
			get { return _samplerState; }
			set { _samplerState = value; }
		}
		public SpriteSortMode SortMode
		{
			get { return _sortMode; }
			set { _sortMode = value; }
		}
		#endregion

		#region Constructors
		/// <summary>
		/// Instantiates a new SpriteRenderSettings object with default parameters.
		/// </summary>
		public SpriteRenderSettings()
		{
			// Set default parameters.
			_blendState = BlendState.AlphaBlend;
			// No depth testing, so overlap between sprites is decided by the sort mode, not by a
			// depth buffer.
			_depthStencilState = DepthStencilState.None;
			_effect = null;
			_rasterizerState = RasterizerState.CullCounterClockwise;
			_samplerState = SamplerState.LinearClamp;
			// BackToFront sorts by each sprite's layer depth, with higher depths drawn first.
			_sortMode = SpriteSortMode.BackToFront;
		}
		#endregion

		#region Methods
		/// <summary>
		/// Begins a new sprite drawing and applies the initial render settings.
		/// </summary>
		/// <param name="gameTime">Game time.</param>
		/// <param name="spriteBatch">The target SpriteBatch object to apply the render settings on.</param>
		/// <param name="transformMatrix">A matrix to apply to all content to be drawn onscreen.</param>
		public virtual void Begin(GameTime gameTime, SpriteBatch spriteBatch, Matrix transformMatrix)
		{
			// The settings are passed in the order of SpriteBatch.Begin's full overload; a derived
			// effect must set its shader parameters before this call, since the batch captures the
			// effect here.
			spriteBatch.Begin(_sortMode, _blendState, _samplerState, _depthStencilState, _rasterizerState, _effect, transformMatrix);
		}

		/// <summary>
		/// Makes a near copy of this object. Note that the effect will be a shallow
		/// copy.
		/// </summary>
		/// <returns>A clone of this object.</returns>
		internal SpriteRenderSettings Clone()
		{
			// The state objects and the effect are shared references, so changing a parameter on
			// the effect changes it for both copies.
			SpriteRenderSettings settings = new SpriteRenderSettings();
			settings._blendState = _blendState;
			settings._depthStencilState = _depthStencilState;
			settings._effect = _effect;
			settings._rasterizerState = _rasterizerState;
			settings._samplerState = _samplerState;
			settings._sortMode = _sortMode;
			return settings;
		}

		/// <summary>
		/// Ends a drawing of a SpriteBatch.
		/// </summary>
		/// <param name="spriteBatch">The target SpriteBatch object to apply the render settings on.</param>
		public virtual void End(SpriteBatch spriteBatch)
		{
			// Derived effects that bind extra textures unbind them only after this call, once the
			// batch has flushed its draws.
			spriteBatch.End();
		}
		#endregion
	}
}
