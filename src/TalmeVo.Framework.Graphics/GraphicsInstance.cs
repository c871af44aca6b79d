using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using TalmeVo.Framework.Interfaces;

namespace TalmeVo.Framework.Graphics
{
    /// <summary>
    /// Collects world matrices through AddInstance and, in Draw, renders every collected copy of
    /// the model with one instanced call per mesh part and pass, then empties the list. Instances
    /// must therefore be added again before every Draw.
    /// </summary>
    public class GraphicsInstance : ISceneComponent
    {
        #region constructors

        public GraphicsInstance(string modelSource)
        {
            _applyEffect = false;
            // Placeholder sphere of radius 10 at the origin, so scene management has bounds before
            // Load replaces them with the model's merged bounds.
            _bounds = new BoundingSphere(Vector3.Zero, 10);
            _instanceTransforms = new List<Matrix>();
            _modelSource = modelSource;
        }

        public GraphicsInstance(Model model)
        {
            _applyEffect = false;
            _bounds = new BoundingSphere(Vector3.Zero, 10);
            _instanceTransforms = new List<Matrix>();
            _model = model;
            // An empty source makes Load skip the content manager and keep the model given here.
            _modelSource = "";
        }

        #endregion

        #region properties

        /// <summary>
        /// Holds the bounding sphere for when a model is loaded. Fakes a bounding sphere
        /// when the model is not loaded so that it can be used for scene management.
        /// </summary>
        public BoundingSphere Bounds
        {
            get { return _bounds; }
        }

        /// <summary>
        /// Sets up the VertexDeclaration used when instancing this object type
        /// </summary>
        protected static VertexDeclaration InstanceVertexDeclaration;

        /// <summary>
        /// Holds the model that will be rendered
        /// </summary>
        public Model Model
        {
            get { return _model; }
            set { _model = value; }
        }

        /// <summary>
        /// Holds the reference to the model to be rendered
        /// </summary>
        public string ModelSource
        {
            get { return _modelSource; }
            set { _modelSource = value; }
        }

        #endregion

        #region ISceneComponent Members

        /// <summary>
        /// Adds a new instance of this model to the renderer
        /// </summary>
        /// <param name="world">The world matrix of the instance</param>
        public void AddInstance(Matrix world)
        {
            // Matrices pile up until the next Draw, which draws and then clears them.
            _instanceTransforms.Add(world);
        }

        /// <summary>
        /// Forces this model to be rendered
        /// </summary>
        /// <param name="gameTime">The current timing state.</param>
        /// <param name="camera">The camera supplying the view and projection.</param>
        public void Draw(GameTime gameTime, CameraComponent camera)
        {
            // don't do anything if nothing to do
            if (_instanceTransforms.Count == 0)
                return;

            // Set BlendState
            _graphicsDevice.BlendState = BlendState.Opaque;
            _graphicsDevice.DepthStencilState = DepthStencilState.Default;
            _graphicsDevice.RasterizerState = RasterizerState.CullCounterClockwise;

            // If our vertex buffer is empty or not large enough, create a new one
            if (_vertexBuffer == null || _instanceTransforms.Count > _vertexBuffer.VertexCount)
            {
                // The buffer only ever grows. It is replaced when too small and kept when larger,
                // so after 50 instances a frame of 30 writes 30 matrices into the existing 50-slot
                // buffer.
                if (_vertexBuffer != null)
                    _vertexBuffer.Dispose();

                // One vertex per instance, laid out by InstanceVertexDeclaration as a single
                // 64-byte Matrix.
                _vertexBuffer = new DynamicVertexBuffer(_graphicsDevice, InstanceVertexDeclaration,
                                                        _instanceTransforms.Count, BufferUsage.WriteOnly);
            }

            // Put the world transforms into a vertex buffer
            _vertexBuffer.SetData(_instanceTransforms.ToArray(), 0, _instanceTransforms.Count, SetDataOptions.Discard);

            foreach (var mesh in _model.Meshes)
            {
                foreach (var part in mesh.MeshParts)
                {
                    // Unbind the instance buffer before refilling it
                    _graphicsDevice.SetVertexBuffer(null);
                    // Discard lets the driver hand back fresh memory instead of waiting for the
                    // GPU to finish reading the data used by the previous part's draw.
                    _vertexBuffer.SetData(_instanceTransforms.ToArray(), 0, _instanceTransforms.Count, SetDataOptions.Discard);

                    // Tell the GPU to read from both the model vertex buffer plus our instanceVertexBuffer.
                    _graphicsDevice.SetVertexBuffers(
                        new VertexBufferBinding(part.VertexBuffer, part.VertexOffset, 0),
                        new VertexBufferBinding(_vertexBuffer, 0, 1)
                        );

                    // The instance stream is bound with frequency 1, so its matrix advances once
                    // per instance while the model stream advances once per vertex.
                    _graphicsDevice.Indices = part.IndexBuffer;

                    var effect = part.Effect;
                    // World carries only the mesh's bone transform. Per-copy placement comes from
                    // the instance stream, so the effect has to combine the two itself.
                    effect.SetParameter("World", _modelTransform[mesh.ParentBone.Index]);
                    effect.SetParameter("View", camera.View);
                    effect.SetParameter("Projection", camera.Projection);

                    foreach (var pass in effect.CurrentTechnique.Passes)
                    {
                        pass.Apply();

                        // Draws the part once for each collected matrix. Vertex indices count from
                        // the VertexOffset given in the binding above, which is why the base
                        // vertex is 0.
                        _graphicsDevice.DrawInstancedPrimitives(PrimitiveType.TriangleList, 0, 0,
                                                                part.NumVertices, part.StartIndex, part.PrimitiveCount,
                                                                _instanceTransforms.Count);
                    }
                }
            }

            // Clearing here means a frame with no AddInstance calls draws nothing.
            _instanceTransforms.Clear();
        }

        /// <summary>
        /// Loads the content necessary for thi scene component. 
        /// </summary>
        public void Load( ContentManager contentManager, GraphicsDevice graphicsDevice )
        {
            _graphicsDevice = graphicsDevice;

            // load the model if the source is set
            if ( !String.IsNullOrEmpty( _modelSource ) )
            {
                // A set source overrides any model passed to the constructor. If neither is given,
                // _model is null and the lines below fail.
                _model = contentManager.Load<Model>( _modelSource );
            }

            // grab model transforms an reset bounding sphere
            _modelTransform = new Matrix[_model.Bones.Count];
            // Absolute transforms, so a mesh under a nested bone is placed through every parent.
            _model.CopyAbsoluteBoneTransformsTo( _modelTransform );
            // Merging starts from a zero-radius sphere at the origin, so the resulting bounds
            // always contain the origin.
            BoundingSphere mergedSphere = new BoundingSphere( Vector3.Zero, 0 );
            // The loop runs over meshes. Each mesh's sphere is moved by the transform of its
            // parent bone before merging.
            for ( int meshIndex = 0 ; meshIndex < _model.Meshes.Count ; meshIndex++ )
            {
                var boundingSphere = _model.Meshes[ meshIndex ].BoundingSphere.Transform( _modelTransform[ _model.Meshes[ meshIndex ].ParentBone.Index ] );
                mergedSphere = BoundingSphere.CreateMerged( mergedSphere , boundingSphere );
            }
            _bounds = mergedSphere;

            // set the effect if it is waiting for the model to load
            if ( _applyEffect )
            {
                // Applies an effect that SetEffect was given before any model existed.
                SetEffect( _effect , _model );
            }
        }

        /// <summary>
        /// Sets the effect to be applied to the model.
        /// </summary>
        /// <param name="effect">The effect to be applied to the model.</param>
        public void SetEffect(Effect effect)
        {
            // hold the effect
            _effect = effect;

            // if the model is not loaded wait for it to be loaded to apply the effect
            if (_model == null)
            {
                // Deferred: Load applies the stored effect once the model is there.
                _applyEffect = true;
                return;
            }

            // model is loaded so turn off this flag and apply the effect
            _applyEffect = false;
            // Every call clones the effect again, replacing the part effects set by earlier calls.
            SetEffect(_effect, _model);
        }

        /// <summary>
        /// Updates the component for the current elapsed time.
        /// </summary>
        /// <param name="gameTime">The current timing state.</param>
        public void Update( GameTime gameTime )
        {
        }

        #endregion

        #region private functions
        /// <summary>
        /// Each part gets its own clone so that the World, View and Projection set per part in Draw
        /// stay separate. A part's existing Texture is carried over when the old effect has one.
        /// Otherwise the clone keeps whatever texture the source effect held.
        /// </summary>
        private static void SetEffect(Effect effect, Model model)
        {
            foreach (var mesh in model.Meshes)
            {
                foreach (var part in mesh.MeshParts)
                {
                    var newEffect = effect.Clone();
                    Texture2D texture = null;

                    // The parameter indexer yields null when the old effect declares no Texture.
                    if (part.Effect.Parameters["Texture"] != null)
                        texture = part.Effect.Parameters["Texture"].GetValueTexture2D();

                    if (texture != null)
                        newEffect.SetParameter("Texture", texture);

                    part.Effect = newEffect;
                }
            }
        }
        #endregion

        #region private fields

        private bool _applyEffect;
        private BoundingSphere _bounds;
        private Effect _effect;
        private GraphicsDevice _graphicsDevice;
        private List<Matrix> _instanceTransforms;
        private string _modelSource;
        private Model _model;

        /// <summary>
        /// Holds the bone transforms of the model
        /// </summary>
        private Matrix[] _modelTransform;

        /// <summary>
        /// Holds the vertex buffer supplied to the model renderer
        /// </summary>
        private DynamicVertexBuffer _vertexBuffer;

        /// <summary>
        /// Instance layout: four Vector4 rows at byte offsets 0, 16, 32 and 48 make up one 64-byte
        /// Matrix per instance. The shader must read them as BLENDWEIGHT0 to BLENDWEIGHT3.
        /// </summary>
        static GraphicsInstance()
        {
            VertexElement[] instanceStreamElements =
                new VertexElement[]
                {
                    new VertexElement(0, VertexElementFormat.Vector4, VertexElementUsage.BlendWeight, 0),
                    new VertexElement(16, VertexElementFormat.Vector4, VertexElementUsage.BlendWeight, 1),
                    new VertexElement(32, VertexElementFormat.Vector4, VertexElementUsage.BlendWeight, 2),
                    new VertexElement(48, VertexElementFormat.Vector4, VertexElementUsage.BlendWeight, 3),
                };

            InstanceVertexDeclaration = new VertexDeclaration(instanceStreamElements);
        }

        #endregion
    }
}
