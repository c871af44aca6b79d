using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TalmeVo.Framework.Graphics.Materials
{
    /// <summary>
    /// A material for rendering a single, directional lighting
    /// source, but only affecting pixels of a specific colour.
    /// </summary>
    public class ColourReplacementMaterial : Material
    {
        #region constructors

        /// <summary>
        /// Creates a new ColourReplacementMaterial instance.
        /// </summary>
        public ColourReplacementMaterial()
        {
            // Ambient 0.2 and diffuse 0.8 add up to 1.0 per channel.
            AmbientLight = new Vector3( 0.2f );
            LightColour = new Vector3( 0.8f );
            LightDirection = new Vector3( -1 );
            // (-1, -1, -1) normalised is about (-0.577, -0.577, -0.577). The setter does not
            // normalise, so later values must be unit length already.
            LightDirection = Vector3.Normalize( LightDirection );
            TargetColour = Color.White;
        }

        #endregion

        #region properties

        /// <summary>
        /// Gets or sets the ambient lighing colour.
        /// </summary>
        public Vector3 AmbientLight
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the diffuse lighting colour.
        /// </summary>
        public Vector3 LightColour
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the incoming light direction.
        /// </summary>
        public Vector3 LightDirection
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the target pixel colour.
        /// </summary>
        public Color TargetColour
        {
            get;
            set;
        }

        #endregion

        /// <summary>
        /// Sets the effect parameters.
        /// </summary>
        public override void SetEffectParameters( Effect effect )
        {
            // Each value is set only when the effect declares it, so effects missing some of these
            // parameters still work with this material.
            if ( effect.Parameters[ "AmbientLight" ] != null )
            {
                effect.Parameters[ "AmbientLight" ].SetValue( AmbientLight );
            }

            if ( effect.Parameters[ "LightColour" ] != null )
            {
                effect.Parameters[ "LightColour" ].SetValue( LightColour );
            }
            
            if ( effect.Parameters[ "LightDirection" ] != null )
            {
                effect.Parameters[ "LightDirection" ].SetValue( LightDirection );
            }

            if ( effect.Parameters[ "TargetColour" ] != null )
            {
                // Colour goes to the shader as 0–1 floats, so White becomes (1, 1, 1, 1).
                effect.Parameters[ "TargetColour" ].SetValue( TargetColour.ToVector4() );
            }
        }
    }
}
