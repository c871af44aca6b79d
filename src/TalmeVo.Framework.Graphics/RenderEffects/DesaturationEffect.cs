#region File Description
//-----------------------------------------------------------------------------
// DesaturationEffect.cs
//
// Implements desaturation over all content drawn by a SpriteBatch.
//-----------------------------------------------------------------------------
#endregion

#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace TalmeVo.Framework.Graphics.RenderEffects
{
	/// <summary>
	/// Desaturates all content to be drawn by a SpriteBatch within the bounds it
	/// has been given control.
	/// </summary>
	public class DesaturationEffect : SpriteRenderSettings
	{
		#region MemberData
		private Vector3 _colour;
		private float _saturation;
		#endregion

		#region Properties
		public Color Colour
		{
			// Alpha is dropped on set, so reading Colour back always gives a fully opaque colour.
			get { return new Color(_colour); }
			set { _colour = value.ToVector3(); }
		}
		public float Saturation
		{
			get { return _saturation; }
			set { _saturation = value; }
		}
		#endregion

		#region Constructors
		public DesaturationEffect(Effect effect, float saturation)
		{
			Effect = effect;
			// These weights sum to 1.0, so a grey pixel keeps its brightness; the shader reads
			// them as "Colour".
			_colour = new Vector3(0.3f, 0.59f, 0.11f);
			_saturation = saturation;
		}
		#endregion

		#region Methods
		public override void Begin(GameTime gameTime, SpriteBatch spriteBatch, Matrix transformMatrix)
		{
			// Both parameter names must exist in the effect file, or the lookup returns null and
			// SetValue throws.
			Effect.Parameters["Colour"].SetValue(_colour);
			Effect.Parameters["Saturation"].SetValue(_saturation);
			base.Begin(gameTime, spriteBatch, transformMatrix);
		}
		#endregion
	}
}
