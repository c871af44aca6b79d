/*
 * Loads a content model, resolves its absolute bone transforms and merges every mesh's sphere into
 * Bounds, then draws it with the effects the model already carries. Load must have loaded a model
 * before Draw, and a null or empty source makes Load do nothing.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace TalmeVo.Framework.Graphics
{
    public struct SimpleModel : IModel
    {
        private BoundingSphere _bounds;
        private Model _model;
        private string _modelSource;
        private Matrix[] _modelTransform;

        public BoundingSphere Bounds { get { return _bounds; } }
        public Model Model { get { return _model; } set { _model = value; } }
        public string ModelSource { get { return _modelSource; } }
        public Matrix[] ModelTransform { get { return _modelTransform; } set { _modelTransform = value; } }

        public SimpleModel(string modelSource) : this()
        {
            _bounds = new BoundingSphere();
            _modelSource = modelSource;
            _model = null;
            _modelTransform = new Matrix[] { };
        }

        public void Draw(Matrix world, Matrix view, Matrix projection)
        {
            // Model.Draw applies the bone transforms and matrices itself, so _modelTransform
            // serves only the bounds here.
            _model.Draw(world, view, projection);
        }

        public void Load(ContentManager contentManager, GraphicsDevice graphicsDevice)
        {
            if (string.IsNullOrEmpty(_modelSource))
            {
                return;
            }

            _model = contentManager.Load<Model>(_modelSource);
            _modelTransform = new Matrix[_model.Bones.Count];

            // Absolute transforms, so a mesh under a nested bone is placed through every parent.
            _model.CopyAbsoluteBoneTransformsTo(_modelTransform);

            GenerateBounds();
        }

        /// <summary>
        /// Starts from a zero-radius sphere at the origin, so Bounds always encloses the model
        /// origin. A bone scaled by 2 doubles its mesh sphere's radius before the merge.
        /// </summary>
        private void GenerateBounds()
        {
            BoundingSphere bounds = new BoundingSphere(Vector3.Zero, 0);

            for (int i = 0; i < _model.Meshes.Count; i++)
            {
                BoundingSphere meshBounds = _model.Meshes[i].BoundingSphere.Transform(_modelTransform[_model.Meshes[i].ParentBone.Index]);
                bounds = BoundingSphere.CreateMerged(bounds, meshBounds);
            }

            _bounds = bounds;
        }
    }
}
