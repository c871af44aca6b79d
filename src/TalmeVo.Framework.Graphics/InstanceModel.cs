using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace TalmeVo.Framework.Graphics
{
    /// <summary>
    /// One entity's view of a shared GraphicsInstance: drawing it queues the entity's world
    /// matrix on the instance, which the scene then draws for every entity in one instanced call.
    /// The instance is loaded as a scene component, so Load does nothing here.
    /// </summary>
    public class InstanceModel : IModel
    {
        private GraphicsInstance _instance;

        public InstanceModel(GraphicsInstance instance)
        {
            _instance = instance;
        }

        public BoundingSphere Bounds
        {
            get { return _instance.Bounds; }
        }

        public void Draw(Matrix world, Matrix view, Matrix projection)
        {
            _instance.AddInstance(world);
        }

        public void Load(ContentManager contentManager, GraphicsDevice graphicsDevice)
        {
        }
    }
}
