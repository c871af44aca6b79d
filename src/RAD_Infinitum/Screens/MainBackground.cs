/*
 * Full-screen background screen that loads its texture in Load and stretches it across the
 * viewport.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using TalmeVo.Framework.ScreenManagement;

namespace RAD_Infinitum.Screens
{
  public class MainBackground : BackgroundScreen
  {
    private Viewport _viewport;
    private SpriteBatch _spriteBatch;

    public MainBackground()
      : base() { }
    
    public override void Draw(GameTime gameTime)
    {
      _spriteBatch.Begin();
      // Multiplying white by TransitionAlpha fades the whole texture in and out with the screen's
      // transition.
      _spriteBatch.Draw(BackgroundTexture, _viewport.Bounds, Color.White * TransitionAlpha);
      _spriteBatch.End();
    }

    public override void Load(ContentManager contentManager, GraphicsDevice graphicsDevice)
    {
      base.Load(contentManager, graphicsDevice);
      // Draw uses the viewport captured here, so Load must run before the first draw.
      _viewport = graphicsDevice.Viewport;
      _spriteBatch = new SpriteBatch(graphicsDevice);
      BackgroundTexture = contentManager.Load<Texture2D>(@"Textures\Background");
    }
  }
}
