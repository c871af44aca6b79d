/*
 * Entity component that owns one IModel and ties it to the scene loop: Load loads it, Update
 * advances it when it is animated, and Draw places it with the component and entity transforms and
 * the camera matrices. The _loaded flag decides when a model gets loaded. A model set before Load
 * waits for Load, and a model set afterwards is loaded at once through SceneManager's shared
 * content manager and device. Each order and visibility setter reports the old and new value
 * through PropertyChanged, even when the two are equal.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using TalmeVo.Framework.Interfaces;

namespace TalmeVo.Framework.Graphics
{
    public class ModelRenderer : EntityComponent, IDrawableComponent, ILoadableComponent, IUpdateableComponent
    {
        private int _drawOrder;
        private bool _enabled;
        private bool _loaded;
        private IModel _model;
        private int _updateOrder;
        private bool _visible;

        public int DrawOrder
        {
            get
            {
                return _drawOrder;
            }

            set
            {
                int oldValue = _drawOrder;
                _drawOrder = value;

                PropertyChanged("DrawOrder", oldValue, value);
            }
        }
        public bool Enabled
        {
            get
            {
                return _enabled;
            }

            set
            {
                bool oldValue = _enabled;
                _enabled = value;

                PropertyChanged("Enabled", oldValue, value);
            }
        }
        public bool Loaded { get { return _loaded; } }
        public int UpdateOrder
        {
            get
            {
                return _updateOrder;
            }

            set
            {
                int oldValue = _updateOrder;
                _updateOrder = value;

                PropertyChanged("UpdateOrder", oldValue, value);
            }
        }
        public bool Visible
        {
            get
            {
                return _visible;
            }

            set
            {
                bool oldValue = _visible;
                _visible = value;

                PropertyChanged("Visible", oldValue, value);
            }
        }

        public ModelRenderer() : base()
        {
            _drawOrder = 9;
            _enabled = false;
            _loaded = false;
            _model = null;
            Name = "ModelRenderer";
            _updateOrder = 0;
            _visible = true;
        }

        /// <summary>
        /// The clone gets its own copy of Transform but shares the same IModel object, so loading
        /// or changing effects through one affects the other. Because the _loaded flag is copied, a
        /// later Set on the clone loads at once.
        /// </summary>
        public override EntityComponent Clone()
        {
            ModelRenderer component = new ModelRenderer();
            component.Name = Name;
            component.Transform = Transform.Clone();
            component._drawOrder = _drawOrder;
            component._enabled = _enabled;
            component._loaded = _loaded;
            component._model = _model;
            component._updateOrder = _updateOrder;
            component._visible = _visible;

            return component;
        }

        public override void Dispose()
        {

        }

        public void Draw(GameTime gameTime, CameraComponent camera)
        {
            if (_model != null)
            {
                // Component transform first, then the entity's, so the component sits offset
                // within the entity.
                Matrix matrix = Transform * Parent.Transform;

                GraphicsDevice device = SceneManager.GraphicsDevice;
                // Opaque blending, default depth testing and counter-clockwise culling are set
                // before every draw, so state left on the shared device by earlier draws does not
                // carry over.
                device.BlendState = BlendState.Opaque;
                device.DepthStencilState = DepthStencilState.Default;
                device.RasterizerState = RasterizerState.CullCounterClockwise;

                _model.Draw(matrix, camera.View, camera.Projection);
            }
        }

        /// <summary>
        /// All eight corners of the local box are transformed and bounded, so a rotation or a
        /// negative scale still gives the whole box. With no model, this gives a zero-size box at
        /// the world position.
        /// </summary>
        public BoundingBox GetDrawableArea()
        {
            BoundingBox localBox = new BoundingBox();

            if (_model != null)
            {
                // The box is the cube around the sphere: centre (0,1,0) with radius 2 gives
                // (-2,-1,-2) to (2,3,2).
                localBox = BoundingBox.CreateFromSphere(_model.Bounds);
            }

            Matrix worldMatrix = Transform.GetMatrix() * Parent.Transform.GetMatrix();

            return localBox.Transform(worldMatrix);
        }

        public override void Initialise()
        {
            
        }

        /// <summary>
        /// Marks the component loaded even when it has no model, so a model set afterwards is
        /// loaded straight away in Set.
        /// </summary>
        public void Load(ContentManager contentManager, GraphicsDevice graphicsDevice)
        {
            if (_model != null)
            {
                _model.Load(contentManager, graphicsDevice);
            }

            _loaded = true;
        }

        /// <summary>
        /// A null model returns false and keeps the current one. Otherwise the model is stored and,
        /// if Load has already run, loaded now.
        /// </summary>
        public bool Set(IModel model)
        {
            if (model == null)
            {
                return false;
            }

            _model = model;

            if (_loaded)
            {
                model.Load(SceneManager.ContentManager, SceneManager.GraphicsDevice);
            }

            return true;
        }

        public bool Set(string modelSource)
        {
            // SimpleModel is a struct, so it is boxed when stored as IModel; Load then changes
            // that boxed copy, which is the one _model keeps.
            IModel model = new SimpleModel(modelSource);
            return Set(model);
        }

        public void Update(GameTime gameTime)
        {
            IAnimatedModel animatedModel = _model as IAnimatedModel;

            if (animatedModel != null)
            {
                animatedModel.Update(gameTime);
            }
        }
    }
}
