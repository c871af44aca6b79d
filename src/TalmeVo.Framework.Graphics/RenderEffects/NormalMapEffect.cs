#region File Description
//-----------------------------------------------------------------------------
// NormalMapEffect.cs
//
// Implements a directional light using a normal map over all SpriteBatch
// oriented graphics.
//-----------------------------------------------------------------------------
#endregion

#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace TalmeVo.Framework.Graphics.RenderEffects
{
	/// <summary>
	/// Implements a directional light using a normal map over what a SpriteBatch draws.
	/// </summary>
	public class NormalMapEffect : SpriteRenderSettings
	{
		#region MemberData
		private Texture2D _normalMap;
		private Vector3 _lightDirection;
		#endregion

		#region Properties
		public Vector3 LightDirection
		{
			get { return _lightDirection; }
			set { _lightDirection = value; }
		}
		#endregion

		#region Constructors
		/// <summary>
		/// Instantiates a new instance of the NormalMapEffect class.
		/// </summary>
		/// <param name="effect">Effect file to use to draw sprites onscreen.</param>
		/// <param name="normalMap">Normal map texture.</param>
		public NormalMapEffect(Effect effect, Texture2D normalMap)
		{
			Effect = effect;
			_normalMap = normalMap;
			// The light points straight along +z by default.
			_lightDirection = new Vector3(0.0f, 0.0f, 0.6f);
			// Alpha blending is already the base default; it is set again here.
			BlendState = BlendState.AlphaBlend;
		}
		#endregion

		#region Methods
		public override void Begin(GameTime gameTime, SpriteBatch spriteBatch, Matrix transformMatrix)
		{
			Effect.Parameters["LightDirection"].SetValue(_lightDirection);
			// The normal map sits in slot 1 next to the sprite texture in slot 0.
			spriteBatch.GraphicsDevice.Textures[1] = _normalMap;
			base.Begin(gameTime, spriteBatch, transformMatrix);
		}

		public override void End(SpriteBatch spriteBatch)
		{
			base.End(spriteBatch);
			// Unbound only after End, once the batch has drawn with it.
			spriteBatch.GraphicsDevice.Textures[1] = null;
		}
		#endregion
	}
}
