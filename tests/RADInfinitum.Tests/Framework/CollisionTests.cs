/*
 * Exercises the collision system through real game objects: shape-to-shape overlap tests for the
 * 3D and 2D collider kinds, the standalone 2D bounds, and the enter, stay and exit events raised
 * by the collision manager's passes. Most tests run inside the shared game fixture, through Run or
 * InScene, so that colliders can load their content and graphics. The With helper builds every
 * test entity the same way: it names it after its tag, places it, tags its collider and can attach
 * a log of events. It then either adds the entity to a scene or loads it on its own.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using TalmeVo.Framework;
using TalmeVo.Framework.Physics.Collision;
using Xunit;

namespace RADInfinitum.Tests.Framework
{
    [Collection("Game")]
    public class CollisionTests
    {
        /// <summary>
        /// Shared fixture from the "Game" collection; every test here drives the same game instance
        /// through it.
        /// </summary>
        private readonly GameFixture _game;
        /// <summary>
        /// One frame of 1/30 s elapsed at zero total time, passed to every Update and Draw call so
        /// frame-based timers advance by a fixed step.
        /// </summary>
        private static readonly GameTime Frame = new GameTime(System.TimeSpan.Zero, System.TimeSpan.FromSeconds(1 / 30.0));

        public CollisionTests(GameFixture game)
        {
            _game = game;
        }

        /// <summary>
        /// Builds an entity named after the tag, moves it to the position and hands it the
        /// collider. A null scene means the entity is loaded directly with the scene manager's
        /// content and graphics device, which is enough for direct Intersects calls. A null log
        /// attaches no event handlers.
        /// </summary>
        private static Entity With(Scene scene, Collider collider, IFFTag tag, Vector3 position, List<string> log)
        {
            Entity entity = new Entity { Name = tag.ToString() };
            entity.Transform.Position = position;
            // The tag is set before the collider is added, so it is already in place when the
            // entity is added to a scene or loaded.
            collider.Tag = tag;
            if (log != null)
            {
                // Each handler appends one word per event, so the log's order is the order the
                // events fired in.
                collider.OnCollisionEnter += (c, o) => log.Add("enter");
                collider.OnCollisionStay += (c, o) => log.Add("stay");
                collider.OnCollisionExit += (c, o) => log.Add("exit");
            }
            entity.Add(collider);
            if (scene != null)
                scene.AddEntity(entity);
            else
                entity.Load(SceneManager.ContentManager, SceneManager.GraphicsDevice);
            return entity;
        }

        [Fact]
        public void EachColliderKindFindsItsOverlaps()
        {
            _game.Run(() =>
            {
                // Five 3D colliders: the sphere, cube and composite all overlap near the origin,
                // the composite through its nose sub-collider, while the sphere at x=100 is clear
                // of every other one.
                Collider sphere = new SphereCollider();
                Collider cube = new CubeCollider();
                CompositeCollider composite = new CompositeCollider();
                composite.AddSubCollider("Nose", new Vector3(0, 0, 30), 5);
                With(null, sphere, IFFTag.General, Vector3.Zero, null);
                With(null, cube, IFFTag.General, new Vector3(15, 0, 0), null);
                With(null, composite, IFFTag.General, new Vector3(0, 0, -25), null);
                Collider far = new SphereCollider();
                With(null, far, IFFTag.General, new Vector3(100, 0, 0), null);

                Assert.True(sphere.Intersects(cube, true));
                Assert.True(cube.Intersects(sphere, true));
                Assert.True(composite.Intersects(sphere, true));
                // Checked in both directions for the sphere and cube, because each collider kind
                // runs its own test against the other.
                Assert.False(sphere.Intersects(far, true));

                Collider rectangle = new RectangleCollider();
                Collider ellipse = new EllipseCollider();
                Collider rotated = new RotateableRectangleCollider();
                Collider farRectangle = new RectangleCollider();
                With(null, rectangle, IFFTag.General, Vector3.Zero, null);
                // The 2D shapes are 100 wide from their position; an ellipse meets a rectangle
                // where it holds one of the rectangle's corners.
                With(null, ellipse, IFFTag.General, new Vector3(60, 60, 0), null);
                With(null, rotated, IFFTag.General, new Vector3(50, 0, 0), null);
                With(null, farRectangle, IFFTag.General, new Vector3(500, 0, 0), null);

                Assert.True(rectangle.Intersects(ellipse, true));
                Assert.True(ellipse.Intersects(rotated, true));
                Assert.True(rotated.Intersects(rectangle, true));
                // The rectangle at 500 is far past the 100-wide reach of the one at the origin, so
                // this is the negative case for the 2D shapes.
                Assert.False(rectangle.Intersects(farRectangle, true));
            });
        }

        [Fact]
        public void TwoDimensionalBoundsFollowTheirTrueOutlines()
        {
            // A 10 by 4 ellipse reaches about 2.6 along its diagonal, not 3.8.
            BoundingEllipse ellipse = new BoundingEllipse(0, 0, 10, 4);
            // The point and the second ellipse sit where a box-shaped test would still report a
            // hit. These checks therefore fail only if the curve itself is used.
            Assert.False(ellipse.Contains(new Vector2(7.26f, 4.26f)));
            Assert.False(ellipse.Intersects(new BoundingEllipse(4.6f, 4.6f, 10, 4)));

            // A vertical line has no finite slope, so this checks that case separately from a
            // sloped one.
            Assert.True(new BoundingLine(Vector2.Zero, new Vector2(0, 10)).Contains(new Vector2(0, 5)));
            // On the line from (0,0) to (10,3), y is 0.3x, so x=7 gives y=2.1 exactly.
            Assert.True(new BoundingLine(Vector2.Zero, new Vector2(10, 3)).Contains(new Vector2(7, 2.1f)));

            BoundingEllipse circle = new BoundingEllipse(5, 0, 10, 10);
            // One horizontal and one vertical line against a circle, so both orientations of the
            // line test are checked.
            Assert.True(new BoundingLine(new Vector2(0, 5), new Vector2(20, 5)).Intersects(circle));
            Assert.True(new BoundingLine(new Vector2(10, -5), new Vector2(10, 15)).Intersects(circle));
        }

        [Fact]
        public void AShapeWhollyInsideATurnedRectangleMeetsIt()
        {
            _game.Run(() =>
            {
                // A 400 square turned 45 degrees about the origin into a diamond centred near (0, 283),
                // holding shapes away from its centre.
                Collider turned = new RotateableRectangleCollider();
                Entity square = With(null, turned, IFFTag.General, Vector3.Zero, null);
                // A scale of 4 turns the default 100-wide shape into the 400 square the comment
                // above describes, and the quarter-turn about Z makes it a diamond.
                square.Transform.Scale = new Vector3(4);
                square.Transform.Rotation = new Vector3(0, 0, MathHelper.PiOver4);
                Collider rectangle = new RectangleCollider();
                Collider ellipse = new EllipseCollider();
                // The rectangle and ellipse both sit at (-50, 100), well inside the diamond, so
                // neither touches its edges; only a containment check can find them.
                With(null, rectangle, IFFTag.General, new Vector3(-50, 100, 0), null);
                With(null, ellipse, IFFTag.General, new Vector3(-50, 100, 0), null);

                // Each pair is asked both ways, since the turned rectangle and the other shape
                // each run their own test.
                Assert.True(rectangle.Intersects(turned, false));
                Assert.True(turned.Intersects(rectangle, false));
                Assert.True(ellipse.Intersects(turned, false));
                Assert.True(turned.Intersects(ellipse, false));
            });
        }

        [Fact]
        public void AMirroredCubeAndACloneOfACompositeKeepTheirOwnShapes()
        {
            _game.Run(() =>
            {
                Collider cube = new CubeCollider();
                Entity mirrored = With(null, cube, IFFTag.General, Vector3.Zero, null);
                // A negative X scale mirrors the cube; it must still overlap the sphere at the
                // same spot rather than lose or invert its box.
                mirrored.Transform.Scale = new Vector3(-1, 1, 1);
                Collider sphere = new SphereCollider();
                With(null, sphere, IFFTag.General, Vector3.Zero, null);
                Assert.True(cube.Intersects(sphere, false));

                CompositeCollider composite = new CompositeCollider();
                composite.AddSubCollider("Nose", new Vector3(0, 0, 30), 5);
                With(null, composite, IFFTag.General, Vector3.Zero, null);
                // The clone gets a second sub-collider; the original must keep only its nose. This
                // shows the copy holds its own list of sub-bounds.
                CompositeCollider copy = (CompositeCollider)composite.Clone();
                copy.AddSubCollider("Tail", new Vector3(0, 0, -30), 5);
                Assert.Single(composite.SubBounds);
            });
        }

        [Fact]
        public void ALastingContactEntersOnceStaysAndExitsOnce()
        {
            // The log is read after InScene returns, so it collects every event raised during the
            // scene.
            List<string> log = new List<string>();
            _game.InScene(scene =>
            {
                With(scene, new SphereCollider(), IFFTag.Friendly, Vector3.Zero, log);
                // The drone is 5 units off, close enough that the two default spheres overlap.
                Entity drone = With(scene, new SphereCollider(), IFFTag.Enemy, new Vector3(5, 0, 0), null);

                // Events follow collision passes, not frames. Pass one gives "enter", passes two
                // and three give "stay", and the frames in between add nothing.
                for (int pass = 0; pass < 3; pass++)
                {
                    _game.CollisionPass();
                    // Several frames run between two passes.
                    for (int frame = 0; frame < 6; frame++)
                        scene.Update(Frame);
                }
                // Moving the drone to 100 breaks contact, so the next pass gives "exit" and the
                // pass after it gives nothing, which leaves exactly the four expected entries.
                drone.Transform.Position = new Vector3(100, 0, 0);
                for (int pass = 0; pass < 2; pass++)
                {
                    _game.CollisionPass();
                    scene.Update(Frame);
                    scene.Update(Frame);
                }
            });

            Assert.Equal(new[] { "enter", "stay", "stay", "exit" }, log);
        }

        [Fact]
        public void ThePlayerSideMeetsEveryOtherSideButNotItself()
        {
            Dictionary<IFFTag, int> hits = new Dictionary<IFFTag, int>();
            _game.InScene(scene =>
            {
                Collider player = new SphereCollider();
                // Counts Enter events keyed by the other collider's tag, so each side's total is
                // the number of its colliders the player met.
                player.OnCollisionEnter += (c, o) => hits[o.Tag] = hits.ContainsKey(o.Tag) ? hits[o.Tag] + 1 : 1;
                With(scene, player, IFFTag.Friendly, Vector3.Zero, null);
                With(scene, new SphereCollider(), IFFTag.Friendly, Vector3.One, null);
                With(scene, new SphereCollider(), IFFTag.Enemy, Vector3.One, null);
                With(scene, new SphereCollider(), IFFTag.Environment, Vector3.One, null);
                With(scene, new CubeCollider(), IFFTag.EnemyCruiser, Vector3.One, null);
                List<string> droneLog = new List<string>();
                // This drone at z=-12 is the one that separates the counts. It logs its own events
                // through droneLog, and together with the enemy at (1,1,1) it gives the player's
                // two Enemy hits.
                With(scene, new SphereCollider(), IFFTag.Enemy, new Vector3(0, 0, -12), droneLog);

                _game.CollisionPass();
                scene.Update(Frame);

                // Environment, EnemyCruiser and waypoints (General) share one group.
                Assert.Equal(2, hits[IFFTag.Enemy]);
                // Only the asteroid has the Environment tag, yet the count is 2, so the cruiser's
                // contact is also reported under Environment.
                Assert.Equal(2, hits[IFFTag.Environment]);
                Assert.False(hits.ContainsKey(IFFTag.Friendly));
                // The drone at -12 touches both friendlies, the asteroid and the cruiser, but not
                // the other drone.
                Assert.Equal(4, droneLog.Count);
            });
        }

        [Fact]
        public void TheClosestColliderIsTheNearestOfItsTagAlongTheRay()
        {
            _game.InScene(scene =>
            {
                // Along the ray from the origin toward -Z, the enemies are the cube at -50 and the
                // sphere at -100. The Environment sphere at -20 has the wrong tag, and the enemy
                // at x=100 is off the ray.
                With(scene, new SphereCollider(), IFFTag.Enemy, new Vector3(0, 0, -100), null);
                Entity near = With(scene, new CubeCollider(), IFFTag.Enemy, new Vector3(0, 0, -50), null);
                With(scene, new SphereCollider(), IFFTag.Environment, new Vector3(0, 0, -20), null);
                With(scene, new SphereCollider(), IFFTag.Enemy, new Vector3(100, 0, -10), null);
                // A collision pass runs before the query so the new colliders are known to the
                // manager.
                _game.CollisionPass();

                float distance;
                Collider found = CollisionManager.ClosestCollider(Vector3.Zero, Vector3.Forward, IFFTag.Enemy, out distance);

                Assert.Same(near, found.Parent);
                // The 40 is where the ray meets the near cube, 10 short of its position at -50;
                // the farther sphere at -100 loses.
                Assert.Equal(40f, distance, 3);
                // Nothing of the Enemy tag lies behind the origin, so the backward ray finds null.
                Assert.Null(CollisionManager.ClosestCollider(Vector3.Zero, Vector3.Backward, IFFTag.Enemy, out distance));
            });
        }

        [Fact]
        public void ARemovedColliderLeavesItsSceneAndAMovedOneFollowsItsNewEntity()
        {
            List<string> log = new List<string>();
            _game.InScene(scene =>
            {
                Entity player = With(scene, new SphereCollider(), IFFTag.Friendly, Vector3.Zero, log);
                Entity drone = With(scene, new SphereCollider(), IFFTag.Enemy, Vector3.One, null);
                _game.CollisionPass();

                // The drone's collider is removed after the first pass, so the player has already
                // logged its "enter".
                Assert.True(drone.Remove("SphereCollider"));
                Collider moved = (Collider)player["SphereCollider"];
                Entity other = With(scene, new CubeCollider(), IFFTag.Trigger, new Vector3(500, 0, 0), null);
                // Adding the player's collider to another entity takes it off the player, as the
                // null lookup below shows, and sets the new entity as its parent.
                other.Add(moved);
                _game.CollisionPass();
                scene.Update(Frame);

                Assert.Null(player["SphereCollider"]);
                Assert.Same(other, moved.Parent);
            });
            // Only "enter": neither removing the drone's collider nor moving the player's one to
            // an entity at 500 raises an exit or a second enter on that collider.
            Assert.Equal(new[] { "enter" }, log);
        }

        [Fact]
        public void AVisibleColliderDrawsItsBounds()
        {
            _game.InScene(scene =>
            {
                // The camera looks down -Z at the plane the 2D colliders lie in.
                Entity camera = new Entity();
                camera.Transform.Position = new Vector3(0, 0, 60);
                CameraComponent lens = new CameraComponent();
                camera.Add(lens);
                scene.AddEntity(camera);
                // The camera runs one update before any collider draws through it.
                camera.Update(Frame);
                CompositeCollider composite = new CompositeCollider();
                // A single hull sub-collider of size 10 gives the composite something to draw at
                // the origin.
                composite.AddSubCollider("Hull", Vector3.Zero, 10);
                Collider[] colliders = { new SphereCollider(), new CubeCollider(), composite,
                    new RectangleCollider(), new EllipseCollider(), new RotateableRectangleCollider() };
                foreach (Collider collider in colliders)
                {
                    Entity entity = With(scene, collider, IFFTag.General, Vector3.Zero, null);
                    // Counts lit pixels while the entity draws; a hidden collider must draw
                    // nothing.
                    Assert.Equal(0, _game.LitPixels(() => entity.Draw(Frame, lens)));
                    collider.Visible = true;
                    // Over 20 lit pixels once Visible is set; the type name in the message says
                    // which collider kind failed.
                    Assert.True(_game.LitPixels(() => entity.Draw(Frame, lens)) > 20, collider.GetType().Name);
                }
            });
        }
    }
}
