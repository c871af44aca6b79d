/*
 * Tests the scene graph without a running game: entities and their components, transforms, scenes
 * and octrees. Box is a small component that logs every call made on it and reports a configurable
 * drawable area. That lets each test check which hooks the entity called, in what order, and where
 * it placed the component. The tests cover component naming and lookup, updating only enabled
 * components and drawing only visible ones, cloning, the transform's order of operations, looking
 * up scene entities by name, and octree splitting.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using TalmeVo.Framework;
using TalmeVo.Framework.AI;
using TalmeVo.Framework.Interfaces;
using Xunit;

namespace RADInfinitum.Tests.Framework
{
    public class SceneGraphTests
    {
        /// <summary>
        /// Test component that records Initialise, Update, Draw and Dispose in Log and reports Area
        /// as its drawable bounds.
        /// </summary>
        private class Box : EntityComponent, IDrawableComponent, IUpdateableComponent
        {
            public List<string> Log = new List<string>();
            public BoundingBox Area = new BoundingBox(Vector3.Zero, Vector3.One);
            private bool _enabled = true;
            private bool _visible = true;
            public int DrawOrder { get; set; }
            public int UpdateOrder { get; set; }
            /// <summary>
            /// Passes both the old and the new value to PropertyChanged, so the owning entity
            /// learns of each Enabled or Visible change.
            /// </summary>
            public bool Enabled { get { return _enabled; } set { bool old = _enabled; _enabled = value; PropertyChanged("Enabled", old, value); } }
            public bool Visible { get { return _visible; } set { bool old = _visible; _visible = value; PropertyChanged("Visible", old, value); } }
            /// <summary>
            /// CopyHelper copies the base component's state onto the new Box.
            /// </summary>
            public override EntityComponent Clone() { Box box = new Box(); CopyHelper(box); return box; }
            public override void Dispose() { Log.Add("disposed"); }
            public override void Initialise() { Log.Add("initialised"); }
            public void Draw(GameTime gameTime, CameraComponent camera) { Log.Add("drawn"); }
            public BoundingBox GetDrawableArea() { return Area; }
            public void Update(GameTime gameTime) { Log.Add("updated"); }
        }

        [Fact]
        public void AnEntityUpdatesOnlyEnabledComponentsAndDrawsOnlyVisibleOnes()
        {
            Entity entity = new Entity();
            Box box = new Box { Name = "box" };
            entity.Add(box);

            box.Enabled = false;
            box.Visible = false;
            // With Enabled and Visible both false, neither Update nor Draw may reach the box; the
            // log shows only Initialise, run by Add.
            entity.Update(new GameTime());
            entity.Draw(new GameTime(), null);
            box.Enabled = true;
            entity.Update(new GameTime());

            Assert.Equal(new[] { "initialised", "updated" }, box.Log);
        }

        [Fact]
        public void ComponentsAreFoundByNameAfterARenameAndDisposedWhenRemoved()
        {
            Entity entity = new Entity();
            Box box = new Box { Name = "old" };
            entity.Add(box);

            box.Name = "new";
            // After a rename the component is found only under its new name, and Add refuses a
            // second component with that name.
            Assert.Null(entity["old"]);
            Assert.Same(box, entity["new"]);
            Assert.False(entity.Add(new Box { Name = "new" }));

            Assert.True(entity.Remove("new"));
            // Removal disposes the component and clears its parent.
            Assert.Contains("disposed", box.Log);
            Assert.Null(box.Parent);

            // A rename to a name in use is refused, and the component stays listed.
            Box first = new Box { Name = "first" };
            Box second = new Box { Name = "second" };
            entity.Add(first);
            entity.Add(second);
            // A rename to a name already in use throws, and the component stays listed under its
            // old name.
            Assert.ThrowsAny<System.ArgumentException>(() => second.Name = "first");
            Assert.Same(second, entity["second"]);
        }

        [Fact]
        public void AnEntitysDrawableAreaIsWhereItsComponentsAre()
        {
            Entity entity = new Entity();
            entity.Add(new Box { Name = "far", Area = new BoundingBox(new Vector3(10), new Vector3(11)) });

            // With a single component, the entity's area equals that component's area exactly.
            Assert.Equal(new BoundingBox(new Vector3(10), new Vector3(11)), entity.GetDrawableArea());
        }

        [Fact]
        public void ACloneHasItsOwnComponentsAndTransform()
        {
            Entity entity = new Entity { Name = "Original" };
            entity.Add(new Box { Name = "box" });
            entity.Add(new AICore { Name = "ai" });

            Entity clone = entity.Clone();
            // Moving the clone must leave the original at the origin, which proves each has its
            // own transform.
            clone.Transform.Position = Vector3.One;

            Assert.Equal("Original", clone.Name);
            Assert.NotSame(entity["box"], clone["box"]);
            // The cloned AI component's parent is the clone, not the original.
            Assert.Same(clone, clone["ai"].Parent);
            Assert.Equal(Vector3.Zero, entity.Transform.Position);
        }

        [Fact]
        public void TheTransformCentresScalesRotatesThenMoves()
        {
            Transform transform = new Transform { Centre = new Vector3(1, 0, 0), Scale = new Vector3(2), Position = new Vector3(5, 0, 0) };

            // Subtracting the centre (1,0,0) sends the point to the origin; scaling by 2 leaves it
            // there, and the move puts it at (5,0,0).
            Assert.Equal(new Vector3(5, 0, 0), Vector3.Transform(new Vector3(1, 0, 0), transform.GetMatrix()));
            transform.Rotation = new Vector3(0, MathHelper.PiOver2, 0);
            // (2,0,0) minus the centre is (1,0,0), scaled to (2,0,0); turning 90 degrees about Y
            // gives (0,0,-2), and the move gives (5,0,-2).
            Vector3 moved = Vector3.Transform(new Vector3(2, 0, 0), transform.GetMatrix());
            Assert.Equal(5f, moved.X, 3);
            Assert.Equal(-2f, moved.Z, 3);
        }

        [Fact]
        public void AScenePicksEntitiesByNameAndRemovesThem()
        {
            Scene scene = new Scene();
            Entity a = new Entity { Name = "Drone" };
            Entity b = new Entity { Name = "Drone" };
            Entity c = new Entity { Name = "Enemy_Drone" };
            scene.AddEntity(a);
            scene.AddEntity(b);
            scene.AddEntity(c);

            Assert.Equal(2, scene.GetNamedEntity("Drone").Length);
            // The like-named lookup also matches "Enemy_Drone", so it finds 3 where the exact
            // lookup finds 2.
            Assert.Equal(3, scene.GetLikeNamedEntity("Drone").Length);
            Assert.NotEqual(a.Identifier, b.Identifier);

            scene.RemoveEntity(a);
            Assert.Single(scene.GetNamedEntity("Drone"));
            scene.RemoveEntities("Drone");
            Assert.Empty(scene.GetNamedEntity("Drone"));
            // Only "Enemy_Drone" remains once both entities named exactly "Drone" are gone.
            Assert.Equal(1, scene.EntityCount);

            // A cleared scene numbers its entities from zero again.
            scene.Clear();
            Entity d = new Entity();
            scene.AddEntity(d);
            Assert.Equal(0, d.Identifier);
        }

        [Fact]
        public void AClearedOctreeSplitsAgainAndHoldsNewItems()
        {
            Octree<Box> octree = new Octree<Box>(Vector3.Zero, new Vector3(100), 3, 1);
            octree.Add(new Box { Area = new BoundingBox(new Vector3(1), new Vector3(2)) });
            octree.Add(new Box { Area = new BoundingBox(new Vector3(60), new Vector3(70)) });

            octree.Clear();

            // After Clear, the octree has a first child again but holds no items.
            Assert.NotNull(octree[0]);
            Assert.Empty(octree.GetItems().SelectMany(items => items));
            Box box = new Box { Area = new BoundingBox(new Vector3(60), new Vector3(70)) };
            octree.Add(box);
            octree.Add(new Box { Area = new BoundingBox(new Vector3(61), new Vector3(69)) });
            // The box spans 60 to 70, above the midpoint of 50 on every axis, and the assert finds
            // it in child 7.
            Assert.Contains(box, octree[7].GetItems().SelectMany(items => items));
        }

        [Fact]
        public void AnOctreeLeafThatSplitsKeepsAnItemWhoseAreaIsGivenMaximumFirst()
        {
            Octree<Box> octree = new Octree<Box>(Vector3.Zero, new Vector3(100), 3, 1);
            // The minimum is given as 80 and the maximum as 70, reversed; the item must still be
            // kept when the second add makes the leaf split.
            Box turned = new Box { Area = new BoundingBox(new Vector3(80), new Vector3(70)) };
            octree.Add(turned);
            octree.Add(new Box { Area = new BoundingBox(new Vector3(61), new Vector3(69)) });

            Assert.Contains(turned, octree.GetItems().SelectMany(items => items));
        }
    }
}
