/*
 * Draws a sprite in screen space at the on-screen position of a point attached to its parent
 * entity, scaled by the projected depth. Load creates the sprite from its source path and builds a
 * sprite batch. Draw then projects the point through the given camera each frame. After about
 * three seconds of drawing, the component removes itself from its parent. Property setters report
 * each change with its old and new value.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using TalmeVo.Framework;
using TalmeVo.Framework.Graphics;
using TalmeVo.Framework.Interfaces;

namespace RAD_Infinitum.Components
{
  public class ProjectedSpriteRenderer : EntityComponent, IDrawableComponent, ILoadableComponent
  {
    private int _drawOrder = 0;
    /// <summary>
    /// Seconds this renderer has spent drawing; it only advances in Draw calls that have both a
    /// sprite and a parent.
    /// </summary>
    private float _elapsedTime;
    private bool _loaded = false;
    private ISprite _sprite = null;
    private SpriteBatch _spriteBatch = null;
    private string _spriteSource;
    private bool _visible = true;

    // IDrawableComponent
    public int DrawOrder
    {
      get { return _drawOrder; }
      set
      {
        var old = _drawOrder;
        _drawOrder = value;
        PropertyChanged("DrawOrder", old, value);
      }
    }

    // ILoadableComponent
    public bool Loaded
    {
      get { return _loaded; }
    }

    public ISprite Sprite
    {
      get { return _sprite; }
      set
      {
        var old = _sprite;
        _sprite = value;
        PropertyChanged("Sprite", old, value);
      }
    }

    public string SpriteSource
    {
      get { return _spriteSource; }
      set
      {
        var old = _spriteSource;
        _spriteSource = value;
        PropertyChanged("SpriteSource", old, value);
      }
    }

    // IDrawableComponent
    public bool Visible
    {
      get { return _visible; }
      set
      {
        var old = _visible;
        _visible = value;
        PropertyChanged("Visible", old, value);
      }
    }

    public ProjectedSpriteRenderer(string spriteSource)
    {
      Name = "ProjectedSpriteRenderer";
      _spriteSource = spriteSource;
    }

    public override void Dispose()
    {
      // The batch is released, and a renderer that is added again loads a new one.
      if (_spriteBatch != null)
        _spriteBatch.Dispose();
      _loaded = false;
    }

    // IDrawableComponent
    public void Draw(GameTime gameTime, CameraComponent camera)
    {
      if (_sprite == null || Parent == null)
        return;

      // Once the renderer has drawn for more than three seconds, it detaches itself from its
      // parent and draws nothing more.
      _elapsedTime += (float)gameTime.ElapsedGameTime.TotalSeconds;
      if (_elapsedTime > 3.0f)
      {
        Parent.Remove(this);
        return;
      }

      // The component's own position is an offset in the parent's space, converted to world space
      // with the parent's matrix.
      var worldPosition = Vector3.Transform(Transform.Position, Parent.Transform.GetMatrix());
      var projected = camera.Viewport.Project(worldPosition, camera.Projection, camera.View, Matrix.Identity);
      if (camera.BoundingFrustum.Contains(worldPosition) == ContainmentType.Disjoint)
        return;

      _sprite.Position = new Vector2(projected.X, projected.Y);
      _sprite.Origin = new Vector2(_sprite.Width / 4.0f + 13.0f, _sprite.Height / 2.0f + 13.0f);
      // Viewport.Project returns depth in Z, between the viewport's min and max depth, and that
      // value becomes a uniform scale.
      _sprite.Scale = new Vector2(projected.Z);
      // Each renderer begins and ends its own batch, which exists only after Load has run.
      _spriteBatch.Begin();
      _sprite.Draw(_spriteBatch);
      _spriteBatch.End();
    }

    public override void Initialise() { }

    // ILoadableComponent
    public void Load(ContentManager contentManager, GraphicsDevice graphicsDevice)
    {
      // A non-empty source path replaces any sprite set through the Sprite property; with an empty
      // path, a sprite assigned earlier is loaded instead.
      if (!string.IsNullOrEmpty(_spriteSource))
        _sprite = new SpriteImage(_spriteSource);
      if (_sprite != null)
        _sprite.Load(contentManager, graphicsDevice);
      _spriteBatch = new SpriteBatch(graphicsDevice);
      _loaded = true;
    }

    public override EntityComponent Clone()
    {
      // The clone shares the same sprite instance, gets a batch and transform of its own, and
      // starts its own lifetime at zero.
      return new ProjectedSpriteRenderer(_spriteSource) { _drawOrder = _drawOrder, _loaded = _loaded, _visible = _visible, _sprite = _sprite,
        _spriteBatch = _spriteBatch == null ? null : new SpriteBatch(_spriteBatch.GraphicsDevice), Transform = Transform.Clone() };
    }

    // IDrawableComponent
    public BoundingBox GetDrawableArea()
    {
      // Returns an empty default box, so the renderer reports no drawable area.
      return new BoundingBox();
    }
  }
}
