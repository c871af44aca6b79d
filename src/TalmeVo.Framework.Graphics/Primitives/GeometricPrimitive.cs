using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TalmeVo.Framework.Interfaces;

namespace TalmeVo.Framework.Graphics.Primitives
{
    /// <summary>
    /// Base for primitives built in code: a subclass adds its vertices and indices and then calls
    /// InitialisePrimitive, which copies them into GPU buffers.
    /// </summary>
    public abstract class GeometricPrimitive<T> : IPrimitive where T : struct, IVertexType
    {
        #region private fields
        private BasicEffect _basicEffect;
        private IndexBuffer _indexBuffer;
        private List<ushort> _indices = new List<ushort>();
        private RasterizerState _rasterizerState = RasterizerState.CullCounterClockwise;
        private VertexBuffer _vertexBuffer;
        private List<T> _vertices = new List<T>();
        #endregion

        #region properties
        /// <summary>
        /// The index the next added vertex will have.
        /// </summary>
        protected int CurrentVertex
        {
            get { return _vertices.Count; }
        }

        public RasterizerState RasterizerState
        {
            get { return _rasterizerState; }
            set { _rasterizerState = value; }
        }
        #endregion

        #region methods
        protected void AddIndex(int index)
        {
            _indices.Add((ushort)index);
        }

        protected void AddVertex(T vertex)
        {
            _vertices.Add(vertex);
        }

        /// <summary>
        /// Copies the vertices and indices into GPU buffers and makes the effect Draw(world...)
        /// uses.
        /// </summary>
        protected void InitialisePrimitive(GraphicsDevice graphicsDevice)
        {
            _vertexBuffer = new VertexBuffer(graphicsDevice, typeof(T), _vertices.Count, BufferUsage.None);
            _vertexBuffer.SetData(_vertices.ToArray());
            _indexBuffer = new IndexBuffer(graphicsDevice, IndexElementSize.SixteenBits, _indices.Count, BufferUsage.None);
            _indexBuffer.SetData(_indices.ToArray());
            _basicEffect = new BasicEffect(graphicsDevice);
            _basicEffect.EnableDefaultLighting();
        }

        /// <summary>
        /// Draws the primitive with an effect whose parameters the caller has set.
        /// </summary>
        public void Draw(Effect effect)
        {
            GraphicsDevice graphicsDevice = effect.GraphicsDevice;
            graphicsDevice.RasterizerState = _rasterizerState;
            graphicsDevice.SetVertexBuffer(_vertexBuffer);
            graphicsDevice.Indices = _indexBuffer;
            foreach (EffectPass pass in effect.CurrentTechnique.Passes)
            {
                pass.Apply();
                graphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, _indices.Count / 3);
            }
        }

        /// <summary>
        /// Draws the primitive lit in one colour.
        /// </summary>
        public void Draw(Matrix world, Matrix view, Matrix projection, Color colour)
        {
            _basicEffect.World = world;
            _basicEffect.View = view;
            _basicEffect.Projection = projection;
            _basicEffect.DiffuseColor = colour.ToVector3();
            _basicEffect.Alpha = colour.A / 255.0f;
            Draw(_basicEffect);
        }

        public void Dispose()
        {
            if (_vertexBuffer != null)
                _vertexBuffer.Dispose();
            if (_indexBuffer != null)
                _indexBuffer.Dispose();
            if (_basicEffect != null)
                _basicEffect.Dispose();
        }
        #endregion
    }
}
