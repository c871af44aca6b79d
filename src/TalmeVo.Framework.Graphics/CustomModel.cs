/*
 * Loads a content model and lets its mesh parts be drawn either with their own BasicEffect or with
 * a supplied effect. A supplied effect takes each part's diffuse colour, texture and specular
 * power. Load resolves absolute bone transforms, merges the mesh spheres into Bounds, and tags
 * every BasicEffect part with a MeshTag before any effect swap, so SetModelEffect only replaces
 * tagged parts. An effect set before Load is kept and applied at the end of Load. Draw,
 * CacheEffects and RestoreEffects read the loaded model, so Load must have loaded one first.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace TalmeVo.Framework.Graphics
{
    public struct CustomModel : IModel
    {
        /// <summary>
        /// Model-space sphere around all meshes, placed by their bones; it stays an empty sphere
        /// until Load runs GenerateBounds.
        /// </summary>
        private BoundingSphere _bounds;
        /// <summary>
        /// Effect and copy flag from the last SetModelEffect call, kept so Load can apply them once
        /// the model exists.
        /// </summary>
        private bool _copyEffect;
        private Effect _effect;
        private Material _material;
        private Model _model;
        private string _modelSource;
        /// <summary>
        /// Absolute bone transforms indexed by bone index; empty until Load fills one entry per
        /// bone.
        /// </summary>
        private Matrix[] _modelTransform;

        public BoundingSphere Bounds { get { return _bounds; } }
        public Material Material { get { return _material; } set { _material = value; } }
        public Microsoft.Xna.Framework.Graphics.Model Model { get { return _model; } set { _model = value; } }
        public string ModelSource { get { return _modelSource; } }
        public Matrix[] ModelTransform { get { return _modelTransform; } set { _modelTransform = value; } }

        /// <summary>
        /// Chaining this() zeroes every field first, because a struct constructor must leave all
        /// fields assigned. A null or empty source makes Load do nothing.
        /// </summary>
        public CustomModel(string modelSource) : this()
        {
            _bounds = new BoundingSphere();
            _modelSource = modelSource;
            _material = null;
            _model = null;
            _modelTransform = new Matrix[] { };
            _copyEffect = false;
            _effect = null;
        }

        public void Draw(Matrix world, Matrix view, Matrix projection)
        {
            for (int j = 0; j < _model.Meshes.Count; j++)
            {
                // Bone transform first, then world: a mesh whose bone offsets it 2 units along X,
                // drawn with a world translation of 5 along X, lands at 7.
                Matrix worldMatrix = _modelTransform[_model.Meshes[j].ParentBone.Index] * world;

                for (int i = 0; i < _model.Meshes[j].MeshParts.Count; i++)
                {
                    Effect effect = _model.Meshes[j].MeshParts[i].Effect;

                    // BasicEffect parts get the matrices through its properties plus default
                    // lighting; Material is not applied to them.
                    if (effect is BasicEffect)
                    {
                        ((BasicEffect)effect).World = worldMatrix;
                        ((BasicEffect)effect).View = view;
                        ((BasicEffect)effect).Projection = projection;
                        ((BasicEffect)effect).EnableDefaultLighting();
                    }
                    else
                    {
                        // Other effects take the matrices by parameter name; an effect that lacks
                        // one of these names simply goes without it rather than failing.
                        SetEffectParameter(effect, "World", worldMatrix);
                        SetEffectParameter(effect, "View", view);
                        SetEffectParameter(effect, "Projection", projection);

                        if (_material != null)
                        {
                            _material.SetEffectParameters(effect);
                        }
                    }
                }

                // The mesh is drawn once, after the loop has prepared the effects of all its
                // parts.
                _model.Meshes[j].Draw();
            }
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

            // Order matters: the bounds need the bone transforms just copied, and the tags must
            // exist before SetModelEffect, which only replaces tagged parts.
            GenerateBounds();
            GenerateTags();

            if (_effect != null)
            {
                SetModelEffect(_effect, _copyEffect);
            }
        }

        /// <summary>
        /// Always records the arguments, even before Load, so a later Load can apply them. On a
        /// loaded model, each tagged part gets the effect with its own texture, TextureEnabled,
        /// diffuse colour and specular power set by name; untagged parts keep their effect.
        /// </summary>
        public void SetModelEffect(Effect effect, bool copyEffect)
        {
            _effect = effect;
            _copyEffect = copyEffect;

            if (_model == null)
            {
                return;
            }

            Effect newEffect = effect;

            for (int j = 0; j < _model.Meshes.Count; j++)
            {
                for (int i = 0; i < _model.Meshes[j].MeshParts.Count; i++)
                {
                    // With copyEffect true each part gets its own clone holding its own values.
                    // With false, all tagged parts share one instance, whose parameters end up
                    // holding those written for the last tagged part.
                    if (copyEffect)
                    {
                        newEffect = effect.Clone();
                    }

                    // A direct cast: a null Tag yields null and the part is skipped, but a Tag of
                    // another type throws InvalidCastException.
                    MeshTag tag = (MeshTag)_model.Meshes[j].MeshParts[i].Tag;

                    if (tag != null)
                    {
                        // TextureEnabled is written in both branches, so a shared or cloned effect
                        // never keeps the flag written for an earlier part.
                        if (tag.Texture != null)
                        {
                            SetEffectParameter(newEffect, "BasicTexture", tag.Texture);
                            SetEffectParameter(newEffect, "TextureEnabled", true);
                        }
                        else
                        {
                            SetEffectParameter(newEffect, "TextureEnabled", false);
                        }

                        SetEffectParameter(newEffect, "DiffuseColor", tag.Colour);
                        SetEffectParameter(newEffect, "SpecularPower", tag.SpecularPower);

                        _model.Meshes[j].MeshParts[i].Effect = newEffect;
                    }
                }
            }
        }

        /// <summary>
        /// Records each part's current effect in its tag so RestoreEffects can put it back. Parts
        /// with no tag are skipped.
        /// </summary>
        public void CacheEffects()
        {
            for (int j = 0; j < _model.Meshes.Count; j++)
            {
                for (int i = 0; i < _model.Meshes[j].MeshParts.Count; i++)
                {
                    // Unlike SetModelEffect, this uses as, so a Tag of another type is skipped
                    // rather than thrown on.
                    MeshTag tag = _model.Meshes[j].MeshParts[i].Tag as MeshTag;
                    if (tag != null)
                        tag.CachedEffect = _model.Meshes[j].MeshParts[i].Effect;
                }
            }
        }

        /// <summary>
        /// Starts from a zero-radius sphere at the origin, so the result always encloses the model
        /// origin. For example, one mesh sphere centred at (10,0,0) with radius 1 merges to centre
        /// (5.5,0,0) and radius 5.5. With no meshes, Bounds stays that zero sphere.
        /// </summary>
        private void GenerateBounds()
        {
            BoundingSphere bounds = new BoundingSphere(Vector3.Zero, 0);

            for (int i = 0; i < _model.Meshes.Count; i++)
            {
                // Each mesh sphere is moved into model space by its parent bone's absolute
                // transform before the merge.
                BoundingSphere meshBounds = _model.Meshes[i].BoundingSphere.Transform(_modelTransform[_model.Meshes[i].ParentBone.Index]);
                bounds = BoundingSphere.CreateMerged(bounds, meshBounds);
            }

            _bounds = bounds;
        }

        /// <summary>
        /// Only BasicEffect parts are tagged. The tag copies the values SetModelEffect later passes
        /// on, and CachedEffect keeps the original effect for RestoreEffects. Parts with other
        /// effects keep any Tag they already had.
        /// </summary>
        private void GenerateTags()
        {
            for (int j = 0; j < _model.Meshes.Count; j++)
            {
                for (int i = 0; i < _model.Meshes[j].MeshParts.Count; i++)
                {
                    BasicEffect effect = _model.Meshes[j].MeshParts[i].Effect as BasicEffect;

                    if (effect != null)
                    {
                        MeshTag tag = new MeshTag(effect.DiffuseColor, effect.Texture, effect.SpecularPower);
                        tag.CachedEffect = effect;

                        _model.Meshes[j].MeshParts[i].Tag = tag;
                    }
                }
            }
        }

        /// <summary>
        /// Puts back each part's recorded effect. Parts with no tag, or whose tag holds no effect,
        /// are left as they are.
        /// </summary>
        public void RestoreEffects()
        {
            for (int j = 0; j < _model.Meshes.Count; j++)
            {
                for (int i = 0; i < _model.Meshes[j].MeshParts.Count; i++)
                {
                    MeshTag tag = _model.Meshes[j].MeshParts[i].Tag as MeshTag;
                    if (tag != null && tag.CachedEffect != null)
                    {
                        _model.Meshes[j].MeshParts[i].Effect = tag.CachedEffect;
                    }
                }
            }
        }

        /// <summary>
        /// Looks the parameter up by name and returns quietly if the effect has none. The boxed
        /// value is matched on its runtime type, so a Texture2D takes the Texture branch and a
        /// float SpecularPower takes the float branch. A type not listed, such as a Color, is
        /// ignored without error.
        /// </summary>
        private void SetEffectParameter(Effect effect, string paramName, object val)
        {
            if (effect.Parameters[paramName] == null)
            {
                return;
            }

            if (val is bool)
            {
                effect.Parameters[paramName].SetValue((bool)val);
            }
            else if (val is bool[])
            {
                effect.Parameters[paramName].SetValue((bool[])val);
            }
            else if (val is float)
            {
                effect.Parameters[paramName].SetValue((float)val);
            }
            else if (val is float[])
            {
                effect.Parameters[paramName].SetValue((float[])val);
            }
            else if (val is int)
            {
                effect.Parameters[paramName].SetValue((int)val);
            }
            else if (val is int[])
            {
                effect.Parameters[paramName].SetValue((int[])val);
            }
            else if (val is Matrix)
            {
                effect.Parameters[paramName].SetValue((Matrix)val);
            }
            else if (val is Matrix[])
            {
                effect.Parameters[paramName].SetValue((Matrix[])val);
            }
            else if (val is Quaternion)
            {
                effect.Parameters[paramName].SetValue((Quaternion)val);
            }
            else if (val is Quaternion[])
            {
                effect.Parameters[paramName].SetValue((Quaternion[])val);
            }
            else if (val is string)
            {
                effect.Parameters[paramName].SetValue((string)val);
            }
            else if (val is Texture)
            {
                effect.Parameters[paramName].SetValue((Texture)val);
            }
            else if (val is Vector2)
            {
                effect.Parameters[paramName].SetValue((Vector2)val);
            }
            else if (val is Vector2[])
            {
                effect.Parameters[paramName].SetValue((Vector2[])val);
            }
            else if (val is Vector3)
            {
                effect.Parameters[paramName].SetValue((Vector3)val);
            }
            else if (val is Vector3[])
            {
                effect.Parameters[paramName].SetValue((Vector3[])val);
            }
            else if (val is Vector4)
            {
                effect.Parameters[paramName].SetValue((Vector4)val);
            }
            else if (val is Vector4[])
            {
                effect.Parameters[paramName].SetValue((Vector4[])val);
            }
        }
    }
}
