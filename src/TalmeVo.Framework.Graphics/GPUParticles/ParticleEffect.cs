#region File Description
//-----------------------------------------------------------------------------
// ParticleEffect.cs
//
// A particle system animated on the GPU. The CPU writes each new particle once
// into a ring buffer and retires it when it has lived its duration; the vertex
// shader moves, sizes, fades and colours every particle from its birth time,
// start position and velocity.
//-----------------------------------------------------------------------------
#endregion

#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using TalmeVo.Framework.Interfaces;
#endregion

namespace TalmeVo.Framework.Graphics.GPUParticles
{
    /// <summary>
    /// One corner of one particle's quad, as the particle shader reads it.
    /// </summary>
    public struct ParticleVertex : IVertexType
    {
        public Vector2 Corner;
        public Vector3 Position;
        public Vector3 Velocity;
        public Color Random;
        public float Time;

        public static readonly VertexDeclaration VertexDeclaration = new VertexDeclaration(
            new VertexElement(0, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 0),
            new VertexElement(8, VertexElementFormat.Vector3, VertexElementUsage.Position, 0),
            new VertexElement(20, VertexElementFormat.Vector3, VertexElementUsage.Normal, 0),
            new VertexElement(32, VertexElementFormat.Color, VertexElementUsage.Color, 0),
            new VertexElement(36, VertexElementFormat.Single, VertexElementUsage.TextureCoordinate, 1));

        VertexDeclaration IVertexType.VertexDeclaration
        {
            get { return VertexDeclaration; }
        }
    }

    /// <summary>
    /// A scene component that draws a particle system; subclasses give it its look through
    /// Settings.
    /// </summary>
    public class ParticleEffect : ISceneComponent
    {
        #region Member Data
        private static readonly Vector2[] _corners = { new Vector2(-1, -1), new Vector2(1, -1), new Vector2(1, 1), new Vector2(-1, 1) };
        private static readonly Random _random = new Random();

        private float _currentTime;
        private Effect _effect;
        // The ring buffer: [_firstActive, _firstFree) are alive, of which [_firstNew, _firstFree)
        // are not yet on the GPU.
        private int _firstActive;
        private int _firstFree;
        private int _firstNew;
        private IndexBuffer _indexBuffer;
        private ParticleVertex[] _particles;
        private ParticleSettings _settings;
        private DynamicVertexBuffer _vertexBuffer;
        #endregion

        #region Properties
        /// <summary>
        /// Returns the settings; change them before the effect is loaded.
        /// </summary>
        public ParticleSettings Settings
        {
            get { return _settings; }
        }
        #endregion

        #region Constructors
        public ParticleEffect()
        {
            _settings = new ParticleSettings();
        }
        #endregion

        #region Methods
        /// <summary>
        /// Adds a particle at a position, moving with a share of the given velocity plus the
        /// settings' random speeds. Returns false, and adds nothing, while the ring buffer is full.
        /// </summary>
        public bool AddParticle(Vector3 position, Vector3 velocity)
        {
            if (_particles == null)
                return false;
            int nextFree = (_firstFree + 1) % _settings.MaxParticles;
            if (nextFree == _firstActive)
                return false;

            velocity *= _settings.EmitterVelocitySensitivity;
            float horizontal = MathHelper.Lerp(_settings.MinHorizontalVelocity, _settings.MaxHorizontalVelocity, (float)_random.NextDouble());
            double angle = _random.NextDouble() * MathHelper.TwoPi;
            velocity.X += horizontal * (float)Math.Cos(angle);
            velocity.Z += horizontal * (float)Math.Sin(angle);
            velocity.Y += MathHelper.Lerp(_settings.MinVerticalVelocity, _settings.MaxVerticalVelocity, (float)_random.NextDouble());
            Color random = new Color((byte)_random.Next(255), (byte)_random.Next(255), (byte)_random.Next(255), (byte)_random.Next(255));

            for (int i = 0; i < 4; i++)
            {
                ParticleVertex vertex = new ParticleVertex();
                vertex.Corner = _corners[i];
                vertex.Position = position;
                vertex.Velocity = velocity;
                vertex.Random = random;
                vertex.Time = _currentTime;
                _particles[_firstFree * 4 + i] = vertex;
            }
            _firstFree = nextFree;
            return true;
        }

        public void Draw(GameTime gameTime, CameraComponent camera)
        {
            if (_particles == null)
                return;
            GraphicsDevice device = _effect.GraphicsDevice;
            if (_vertexBuffer == null)
                CreateBuffers(device);

            // New particles are written to the GPU once, on the first camera that draws them.
            if (_firstNew < _firstFree)
                UploadParticles(_firstNew, _firstFree);
            else if (_firstNew > _firstFree)
            {
                UploadParticles(_firstNew, _settings.MaxParticles);
                UploadParticles(0, _firstFree);
            }
            _firstNew = _firstFree;
            if (_firstActive == _firstFree)
                return;

            device.BlendState = _settings.BlendState;
            device.DepthStencilState = DepthStencilState.DepthRead;
            device.RasterizerState = RasterizerState.CullNone;
            _effect.Parameters["View"].SetValue(camera.View);
            _effect.Parameters["Projection"].SetValue(camera.Projection);
            _effect.Parameters["CurrentTime"].SetValue(_currentTime);
            device.SetVertexBuffer(_vertexBuffer);
            device.Indices = _indexBuffer;
            foreach (EffectPass pass in _effect.CurrentTechnique.Passes)
            {
                pass.Apply();
                if (_firstActive < _firstFree)
                    device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, _firstActive * 6, (_firstFree - _firstActive) * 2);
                else
                {
                    device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, _firstActive * 6, (_settings.MaxParticles - _firstActive) * 2);
                    if (_firstFree > 0)
                        device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, _firstFree * 2);
                }
            }
            device.DepthStencilState = DepthStencilState.Default;
            device.BlendState = BlendState.Opaque;
        }

        /// <summary>
        /// Makes the ring buffer from the settings and loads the particle shader with them.
        /// </summary>
        public void Load(ContentManager contentManager, GraphicsDevice graphicsDevice)
        {
            // A component shared by several scenes is loaded by each; the first load stands.
            if (_particles != null)
                return;
            _particles = new ParticleVertex[_settings.MaxParticles * 4];
            _effect = contentManager.Load<Effect>("Effects\\ParticleEffect").Clone();
            _effect.Parameters["Duration"].SetValue((float)_settings.Duration.TotalSeconds);
            _effect.Parameters["DurationRandomness"].SetValue(_settings.DurationRandomness);
            _effect.Parameters["Gravity"].SetValue(_settings.Gravity);
            _effect.Parameters["EndVelocity"].SetValue(_settings.EndVelocity);
            _effect.Parameters["MinColor"].SetValue(_settings.MinColor.ToVector4());
            _effect.Parameters["MaxColor"].SetValue(_settings.MaxColor.ToVector4());
            _effect.Parameters["StartSize"].SetValue(new Vector2(_settings.MinStartSize, _settings.MaxStartSize));
            _effect.Parameters["EndSize"].SetValue(new Vector2(_settings.MinEndSize, _settings.MaxEndSize));
        }

        /// <summary>
        /// Advances the clock and retires the particles that have lived their duration.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            if (_particles == null)
                return;
            _currentTime += (float)gameTime.ElapsedGameTime.TotalSeconds;
            float longest = (float)_settings.Duration.TotalSeconds * (1 + _settings.DurationRandomness);
            while (_firstActive != _firstFree && _currentTime - _particles[_firstActive * 4].Time >= longest)
            {
                if (_firstNew == _firstActive)
                    _firstNew = (_firstNew + 1) % _settings.MaxParticles;
                _firstActive = (_firstActive + 1) % _settings.MaxParticles;
            }
            // With nothing alive the clock starts again, so it never loses float precision.
            if (_firstActive == _firstFree)
                _currentTime = 0;
        }

        private void CreateBuffers(GraphicsDevice device)
        {
            _vertexBuffer = new DynamicVertexBuffer(device, ParticleVertex.VertexDeclaration, _particles.Length, BufferUsage.WriteOnly);
            int[] indices = new int[_settings.MaxParticles * 6];
            for (int i = 0; i < _settings.MaxParticles; i++)
            {
                indices[i * 6 + 0] = i * 4 + 0;
                indices[i * 6 + 1] = i * 4 + 1;
                indices[i * 6 + 2] = i * 4 + 2;
                indices[i * 6 + 3] = i * 4 + 0;
                indices[i * 6 + 4] = i * 4 + 2;
                indices[i * 6 + 5] = i * 4 + 3;
            }
            _indexBuffer = new IndexBuffer(device, IndexElementSize.ThirtyTwoBits, indices.Length, BufferUsage.WriteOnly);
            _indexBuffer.SetData(indices);
            // Everything in the ring goes up again into the new buffer.
            _firstNew = _firstActive;
        }

        private void UploadParticles(int start, int end)
        {
            int stride = ParticleVertex.VertexDeclaration.VertexStride;
            _vertexBuffer.SetData(start * 4 * stride, _particles, start * 4, (end - start) * 4, stride, SetDataOptions.NoOverwrite);
        }
        #endregion
    }
}
