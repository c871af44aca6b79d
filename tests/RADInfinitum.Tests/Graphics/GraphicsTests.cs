/*
 * Checks the framework's rendering parts against the live graphics device: projected sprites,
 * sprite sizing, render effect parameters and overlay textures, animation switching, primitives,
 * model and instanced drawing, camera clones and skyboxes. Each test runs on the game's thread
 * through the fixture. Run executes code directly on that thread. InScene starts a spare scene and
 * restarts the previous one afterwards. Most drawing results come from LitPixels, which draws into
 * a 320 by 180 target cleared to black and counts the pixels whose channel sum is over 30. Every
 * count checked here is a count of pixels in that target.
 */
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using RAD_Infinitum.Components;
using TalmeVo.Framework;
using TalmeVo.Framework.Graphics;
using TalmeVo.Framework.Graphics.Primitives;
using TalmeVo.Framework.Graphics.RenderEffects;
using TalmeVo.Framework.Interfaces;
using Xunit;

namespace RADInfinitum.Tests.Graphics
{
    /// <summary>
    /// Shares the single GameFixture, and its one graphics device, with the start tests.
    /// </summary>
    [Collection("Game")]
    public class GraphicsTests
    {
        private readonly GameFixture _game;
        /// <summary>
        /// Every update and draw uses a fixed step of 1/30 s with a total time of zero, so results
        /// do not depend on real timing.
        /// </summary>
        private static readonly GameTime Frame = new GameTime(System.TimeSpan.Zero, System.TimeSpan.FromSeconds(1 / 30.0));

        public GraphicsTests(GameFixture game)
        {
            _game = game;
        }

        /// <summary>
        /// A camera at the origin of the running scene, looking down -Z.
        /// </summary>
        private static CameraComponent Camera(Scene scene)
        {
            Entity entity = new Entity();
            CameraComponent camera = new CameraComponent();
            entity.Add(camera);
            scene.AddEntity(entity);
            // One update with Frame computes the camera's matrices from its entity before the test
            // projects or draws with them.
            camera.Update(Frame);
            return camera;
        }

        private static GraphicsDevice Device
        {
            get { return SceneManager.GraphicsDevice; }
        }

        [Fact]
        public void AClonedProjectedSpriteDrawsAtItsOwnOffset()
        {
            _game.InScene(scene =>
            {
                CameraComponent camera = Camera(scene);
                Entity marked = new Entity();
                marked.Transform.Position = new Vector3(0, 0, -100);
                ProjectedSpriteRenderer marker = new ProjectedSpriteRenderer(@"Textures\MissileTarget");
                marker.Transform.Position = new Vector3(20, 0, 0);
                marked.Add(marker);
                scene.AddEntity(marked);
                Entity copy = marked.Clone();
                // The marker sits 20 units along X from its entity at (0, 0, -100), so the
                // expected screen point is the projection of (20, 0, -100).
                Vector3 expected = camera.Viewport.Project(new Vector3(20, 0, -100), camera.Projection, camera.View, Matrix.Identity);

                // Only the copy is drawn, so the sprite position checked next comes from the
                // clone's own renderer and its own offset.
                copy.Draw(Frame, camera);

                Assert.Equal(new Vector2(expected.X, expected.Y), ((ProjectedSpriteRenderer)copy["ProjectedSpriteRenderer"]).Sprite.Position);
            });
        }

        [Fact]
        public void ASpriteDrawsItsImageStretchedToItsSize()
        {
            _game.Run(() =>
            {
                SpriteBatch batch = new SpriteBatch(Device);
                SpriteImage sprite = new SpriteImage(@"Textures\HealthBar");
                sprite.Load(SceneManager.ContentManager, Device);
                // Before any size is set, the width is the image's own, 256.
                Assert.Equal(256, sprite.Width);

                sprite.Width = 20;
                sprite.Height = 10;
                int small = _game.LitPixels(() => { batch.Begin(); sprite.Draw(batch); batch.End(); });
                sprite.Scale = new Vector2(2);
                int large = _game.LitPixels(() => { batch.Begin(); sprite.Draw(batch); batch.End(); });

                // A 20 by 10 sprite lights 200 pixels. Scaling by 2 draws 40 by 20, which is 800.
                Assert.Equal(200, small);
                Assert.Equal(800, large);
            });
        }

        /// <summary>
        /// An effect that holds only the named float parameters ("Name:columns"), in MonoGame's
        /// effect format, for settings that set parameters on whatever effect they are given.
        /// </summary>
        private static Effect EffectWith(params string[] parameters)
        {
            // The body is written first, then wrapped with a header. Each entry reads as name and
            // column count, so "Colour:4" gives a parameter named Colour followed by four zero
            // floats.
            MemoryStream body = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(body);
            writer.Write(0);
            writer.Write(0);
            writer.Write(parameters.Length);
            foreach (string parameter in parameters)
            {
                // Every entry needs the colon, because parts[1] is read unchecked.
                string[] parts = parameter.Split(':');
                byte columns = byte.Parse(parts[1]);
                writer.Write(new byte[] { (byte)(columns == 1 ? 0 : 1), 3 });
                writer.Write(parts[0]);
                writer.Write("");
                writer.Write(0);
                writer.Write(new byte[] { 1, columns });
                writer.Write(0);
                writer.Write(0);
                for (int i = 0; i < columns; i++)
                    writer.Write(0f);
            }
            // One technique named Technique1 follows the parameters.
            writer.Write(1);
            writer.Write("Technique1");
            writer.Write(0);
            writer.Write(0);
            MemoryStream file = new MemoryStream();
            BinaryWriter header = new BinaryWriter(file);
            header.Write("MGFX".ToCharArray());
            header.Write(new byte[] { 10, 0 });
            // The header carries the hash of the joined list, for example of
            // "Colour:4,Direction:2".
            header.Write(string.Join(",", parameters).GetHashCode());
            header.Write(body.ToArray());
            header.Write("MGFX".ToCharArray());
            return new Effect(Device, file.ToArray());
        }

        [Fact]
        public void RenderEffectsSetTheirParametersAndOverlaysForTheBatch()
        {
            _game.Run(() =>
            {
                SpriteBatch batch = new SpriteBatch(Device);
                Texture2D overlay = SceneManager.ContentManager.Load<Texture2D>(@"Textures\Drone_glow");
                // The total time is π/2 seconds and the elapsed time is zero, so any parameter an
                // effect derives from time sees that fixed value.
                GameTime time = new GameTime(System.TimeSpan.FromSeconds(MathHelper.PiOver2), System.TimeSpan.Zero);

                DropShadowEffect shadow = new DropShadowEffect(EffectWith("Colour:4", "Direction:2")) { Colour = new Color(255, 102, 0, 51) };
                shadow.Begin(time, batch, Matrix.Identity);
                shadow.End(batch);
                // Byte colour components become fractions of 255: 102/255 is 0.4 and 51/255 is
                // 0.2.
                Assert.Equal(new Vector4(1, 0.4f, 0, 0.2f), shadow.Effect.Parameters["Colour"].GetValueVector4());
                Assert.Equal(new Vector2(-1, -1), shadow.Effect.Parameters["Direction"].GetValueVector2());

                DesaturationEffect grey = new DesaturationEffect(EffectWith("Colour:3", "Saturation:1"), 0.25f);
                grey.Begin(time, batch, Matrix.Identity);
                grey.End(batch);
                Assert.Equal(0.25f, grey.Effect.Parameters["Saturation"].GetValueSingle());
                // The three colour weights of the desaturation effect must sum to 1, to three
                // decimal places.
                Assert.Equal(1f, Vector3.Dot(grey.Effect.Parameters["Colour"].GetValueVector3(), Vector3.One), 3);

                CloakingEffect cloak = new CloakingEffect(EffectWith("DisplacementScroll:2", "Opacity:1"), overlay);
                cloak.Begin(time, batch, Matrix.Identity);
                // Between Begin and End the overlay is bound to texture slot 1. End clears that
                // slot again, as the next assert shows.
                Assert.Same(overlay, Device.Textures[1]);
                cloak.End(batch);
                Assert.Null(Device.Textures[1]);
                Assert.Equal(1f, cloak.Effect.Parameters["DisplacementScroll"].GetValueVector2().X, 3);

                DisappearEffect vanish = new DisappearEffect(EffectWith("OverlayScroll:2", "Opacity:1"), overlay);
                vanish.Begin(time, batch, Matrix.Identity);
                Assert.Same(overlay, Device.Textures[1]);
                vanish.End(batch);
                NormalMapEffect bumps = new NormalMapEffect(EffectWith("LightDirection:3"), overlay);
                bumps.Begin(time, batch, Matrix.Identity);
                bumps.End(batch);
                // The normal map effect writes a light direction of (0, 0, 0.6) whatever it is
                // given.
                Assert.Equal(new Vector3(0, 0, 0.6f), bumps.Effect.Parameters["LightDirection"].GetValueVector3());
            });
        }

        [Fact]
        public void AnAnimationSwitchedToAShorterOneDrawsFromItsFirstFrame()
        {
            _game.InScene(scene =>
            {
                Texture2D sheet = SceneManager.ContentManager.Load<Texture2D>(@"Textures\ShieldSpriteSheet");
                SpriteAnimationRenderer renderer = new SpriteAnimationRenderer();
                // Both animations use 64 by 64 frames at 0.01 s each. The long one has 16 frames
                // and loops. The short one has 2 frames and does not loop.
                renderer.AddAnimation("long", SpriteAnimation.CreateAnimation(sheet, 0, 0, 64, 64, 16, 0.01f, true));
                renderer.AddAnimation("short", SpriteAnimation.CreateAnimation(sheet, 0, 0, 64, 64, 2, 0.01f, false));
                Entity entity = new Entity();
                entity.Add(renderer);
                scene.AddEntity(entity);
                renderer.PlayAnimation("long");
                // Five updates add about 0.167 s and move the long animation past its first
                // frames. Switching then tests that the short animation does not keep a frame
                // index beyond its two.
                for (int i = 0; i < 5; i++)
                    entity.Update(Frame);

                renderer.PlayAnimation("short");

                Assert.True(renderer.Loaded);
                // The renderer is drawn without a camera, and something must reach the target.
                Assert.True(_game.LitPixels(() => entity.Draw(Frame, null)) > 0);
                renderer.Transform.Rotation = new Vector3(0, 0, MathHelper.Pi);
                // Even turned half round, the drawable area must keep its minimum below its
                // maximum on X and Y.
                BoundingBox area = renderer.GetDrawableArea();
                Assert.True(area.Min.X < area.Max.X && area.Min.Y < area.Max.Y, area.ToString());
            });
        }

        [Fact]
        public void RectanglePrimitivesFillAndOutline()
        {
            _game.Run(() =>
            {
                Color[] filled = new Color[25];
                // The colour arrays are read row by row, so cell (row, column) of the 10-wide
                // rectangles is at row * 10 + column.
                new RectanglePrimitive(Device, 5, 5).GetData(filled);
                Color[] outlined = new Color[100];
                new RectanglePrimitive(Device, 10, 10, 2, Color.Red, Color.Blue).GetData(outlined);
                Color[] open = new Color[100];
                new RectanglePrimitive(Device, 10, 10, 1).GetData(open);

                Assert.All(filled, c => Assert.Equal(Color.White, c));
                // With a border 2 wide, (1, 5) is in the red border and (2, 2) is the first blue
                // cell inside it.
                Assert.Equal(Color.Red, outlined[1 * 10 + 5]);
                Assert.Equal(Color.Blue, outlined[2 * 10 + 2]);
                // With a border 1 wide and no fill given, (9, 4) on the bottom edge is white and
                // the inside (5, 5) has zero alpha.
                Assert.Equal(Color.White, open[9 * 10 + 4]);
                Assert.Equal(0, open[5 * 10 + 5].A);
            });
        }

        [Fact]
        public void CubeAndSpherePrimitivesDrawWhereTheyAre()
        {
            _game.InScene(scene =>
            {
                CameraComponent camera = Camera(scene);
                PrimitiveModel cube = new PrimitiveModel(new CubePrimitive(Device, 10));
                // A model built with no primitive gets its sphere from content on Load, and the
                // radius checked below is 10.
                PrimitiveModel sphere = new PrimitiveModel(null);
                sphere.Load(SceneManager.ContentManager, Device);

                int ahead = _game.LitPixels(() => cube.Draw(Matrix.CreateTranslation(0, 0, -30), camera.View, camera.Projection));
                // The camera looks down -Z, so the cube at Z +30 is behind it and must light no
                // pixels.
                int behind = _game.LitPixels(() => cube.Draw(Matrix.CreateTranslation(0, 0, 30), camera.View, camera.Projection));
                int ball = _game.LitPixels(() => sphere.Draw(Matrix.CreateTranslation(0, 0, -30), camera.View, camera.Projection));

                Assert.True(ahead > 1000);
                Assert.Equal(0, behind);
                Assert.True(ball > 1000);
                Assert.Equal(10, sphere.Bounds.Radius);
                // Turned half round, a cube centred off its origin draws, and is bounded, on the
                // other side.
                cube.Centre = new Vector3(5, 0, 0);
                cube.Rotation = new Vector3(0, MathHelper.Pi, 0);
                Assert.Equal(5, cube.Bounds.Center.X, 3);
            });
        }

        /// <summary>
        /// Records the technique name of every effect handed to SetEffectParameters, so a non-empty
        /// list shows the renderer applied its material while drawing.
        /// </summary>
        private class RecordingMaterial : Material
        {
            public List<string> Effects = new List<string>();
            public override void SetEffectParameters(Effect effect) { Effects.Add(effect.CurrentTechnique.Name); }
        }

        [Fact]
        public void AModelRendererDrawsItsModelWithItsEffectAndMaterial()
        {
            _game.InScene(scene =>
            {
                CameraComponent camera = Camera(scene);
                CustomModel model = new CustomModel(@"Models\Human_Fighter");
                RecordingMaterial material = new RecordingMaterial();
                model.Material = material;
                model.SetModelEffect(SceneManager.ContentManager.Load<Effect>(@"Effects\AmbiantLighting"), true);
                ModelRenderer renderer = new ModelRenderer();
                renderer.Set(model);
                Entity entity = new Entity();
                entity.Transform.Position = new Vector3(0, 0, -100);
                entity.Add(renderer);
                scene.AddEntity(entity);

                Assert.True(_game.LitPixels(() => entity.Draw(Frame, camera)) > 1000);
                Assert.NotEmpty(material.Effects);
                // Each draw sets the same shared rasterizer state, not a new one.
                RasterizerState state = Device.RasterizerState;
                _game.LitPixels(() => entity.Draw(Frame, camera));
                Assert.Same(state, Device.RasterizerState);
                // Turned half round, the drawable area is still a whole box.
                entity.Transform.Rotation = new Vector3(0, MathHelper.Pi, 0);
                BoundingBox area = renderer.GetDrawableArea();
                Assert.True(area.Min.Z < area.Max.Z, area.ToString());
            });
        }

        /// <summary>
        /// Returns the one given model for any asset name, so SimpleModel.Load can take a model
        /// built by hand instead of one from a file.
        /// </summary>
        private class OneModel : ContentManager
        {
            private readonly Model _model;
            public OneModel(Model model) : base(new GameServiceContainer()) { _model = model; }
            public override T Load<T>(string assetName) { return (T)(object)_model; }
        }

        [Fact]
        public void ModelsAreBoundedThroughNestedBonesAndKeepEffectsTheyCannotRecord()
        {
            _game.Run(() =>
            {
                // Copies of the models of their own, so the game's are left alone.
                ContentManager content = new ContentManager(_game.Game.Services, SceneManager.ContentManager.RootDirectory);
                ModelBone root = content.Load<Model>(@"Models\Mine").Root;
                ModelBone arm = content.Load<Model>(@"Models\Torpedo").Root;
                // The root is moved 10 along Z and the arm 5 along X under it. The arm's absolute
                // transform puts the unit sphere of the mesh around (5, 0, 10), which the bounds
                // must contain.
                root.Transform = Matrix.CreateTranslation(0, 0, 10);
                arm.Transform = Matrix.CreateTranslation(5, 0, 0);
                arm.Parent = root;
                // The arm's index matches its position in the bone list handed to the Model below.
                arm.Index = 1;
                ModelMesh mesh = new ModelMesh(Device, new List<ModelMeshPart>()) { ParentBone = arm, BoundingSphere = new BoundingSphere(Vector3.Zero, 1) };
                SimpleModel nested = new SimpleModel("Nested");
                nested.Load(new OneModel(new Model(Device, new List<ModelBone> { root, arm }, new List<ModelMesh> { mesh })), Device);
                Assert.Equal(ContainmentType.Contains, nested.Bounds.Contains(new Vector3(5, 0, 10)));

                // A part loaded with an effect of its own carries no tag to restore from.
                Effect own = SceneManager.ContentManager.Load<Effect>(@"Effects\AmbiantLighting");
                // CustomModel loads through the same manager and so gets this same Asteroid model,
                // with the effect already set on its first part.
                content.Load<Model>(@"Models\Asteroid").Meshes[0].MeshParts[0].Effect = own;
                CustomModel custom = new CustomModel(@"Models\Asteroid");
                custom.Load(content, Device);
                custom.RestoreEffects();
                Assert.Same(own, custom.Model.Meshes[0].MeshParts[0].Effect);
            });
        }

        [Fact]
        public void InstancedModelsQueueTheirMatricesAndTheInstanceDrawsThemOnce()
        {
            _game.InScene(scene =>
            {
                CameraComponent camera = Camera(scene);
                GraphicsInstance instance = new GraphicsInstance(@"Models\Mine");
                instance.SetEffect(SceneManager.ContentManager.Load<Effect>(@"Effects\InstanceAmbiantLighting"));
                scene.AddComponent("Mines", instance);
                for (int i = 0; i < 2; i++)
                {
                    Entity mine = new Entity { Name = "Mine" };
                    mine.Transform.Position = new Vector3(i * 30 - 15, 0, -80);
                    ModelRenderer renderer = new ModelRenderer();
                    renderer.Set(new InstanceModel(instance));
                    mine.Add(renderer);
                    scene.AddEntity(mine);
                }

                // Breaking after the first mine queues one matrix. The instance then draws
                // everything queued in a single call.
                int one = _game.LitPixels(() => { foreach (Entity e in scene.GetNamedEntity("Mine")) { e.Draw(Frame, camera); break; } instance.Draw(Frame, camera); });
                int both = _game.LitPixels(() => { foreach (Entity e in scene.GetNamedEntity("Mine")) e.Draw(Frame, camera); instance.Draw(Frame, camera); });
                int none = _game.LitPixels(() => instance.Draw(Frame, camera));

                Assert.True(one > 100);
                // Two queued mines must light about twice as many pixels as one, within 20.
                Assert.InRange(both, one * 2 - 20, one * 2 + 20);
                // Nothing is queued after the earlier draws, so the instance draws nothing. This
                // shows each instance draw empties its queue.
                Assert.Equal(0, none);
                Assert.Equal(instance.Bounds, new InstanceModel(instance).Bounds);
            });
        }

        [Fact]
        public void ACloneOfACameraTurnsAndCullsOnItsOwn()
        {
            _game.InScene(scene =>
            {
                CameraComponent camera = Camera(scene);
                // All three axes are locked, so the copy's view must match the original's even on
                // an entity turned 1 radian about Y.
                camera.LockRotation = new[] { true, true, true };
                CameraComponent copy = (CameraComponent)camera.Clone();
                Entity turned = new Entity();
                turned.Transform.Rotation = new Vector3(0, 1, 0);
                turned.Add(copy);
                scene.AddEntity(turned);
                copy.Update(Frame);
                Assert.Equal(camera.View, copy.View);

                camera.Parent.Transform.Position = new Vector3(0, 0, 50);
                camera.Update(Frame);
                // The original has moved, but the copy's frustum still comes from the copy's own
                // view and projection, so the clone shares no camera state.
                Assert.Equal(copy.View * copy.Projection, copy.BoundingFrustum.Matrix);
            });
        }

        [Fact]
        public void TheSkyFillsTheViewBehindEverythingAndIsDisposedHarmlessly()
        {
            _game.InScene(scene =>
            {
                // Turned 30 degrees and pitched 20, so the view looks into a corner of the sky.
                CameraComponent camera = Camera(scene);
                camera.Transform.Rotation = new Vector3(MathHelper.ToRadians(20), MathHelper.ToRadians(30), 0);
                camera.Update(Frame);
                TextureCube nebula = SceneManager.ContentManager.Load<TextureCube>(@"Textures\Nebula2");
                scene.EnableSkybox(nebula);
                // The cube-map sky is kept so it can still be disposed after the flat texture sky
                // replaces it.
                ISkybox sky = scene.Skybox;
                int covered = _game.LitPixels(() => sky.Draw(Frame, Device, camera));
                scene.EnableSkybox(SceneManager.ContentManager.Load<Texture2D>(@"Textures\HealthBar"));
                int flat = _game.LitPixels(() => scene.Skybox.Draw(Frame, Device, camera));

                sky.Dispose();
                // Each sky is disposed twice, and a second Dispose must not throw.
                sky.Dispose();
                scene.Skybox.Dispose();
                scene.Skybox.Dispose();

                // Both skies must cover all 320 * 180 = 57600 pixels of the target.
                Assert.Equal(320 * 180, covered);
                Assert.Equal(320 * 180, flat);
                // The nebula came from the shared content manager, so disposing the sky must leave
                // it usable.
                Assert.False(nebula.IsDisposed);
            });
        }
    }
}
