/*
 * Checks the AI types: the order in which AICore runs behaviours and its tree, random decisions,
 * the steering behaviours, clone independence, facing and waypoints. Entities made by At are
 * registered in one static Scene that every test shares.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using TalmeVo.Framework;
using TalmeVo.Framework.AI;
using TalmeVo.Framework.AI.Behaviours;
using Xunit;

namespace RADInfinitum.Tests.Framework
{
    public class AITests
    {
        /// <summary>
        /// One thirtieth of a second elapses per frame. Each steering assertion below expects an
        /// Apply to move by the first constructor argument, so speed 1 gives a one-unit step.
        /// </summary>
        private static readonly GameTime Frame = new GameTime(System.TimeSpan.Zero, System.TimeSpan.FromSeconds(1 / 30.0));

        // Entities are told apart by the identifier their scene gives them.
        private static readonly Scene Scene = new Scene();

        /// <summary>
        /// Entities placed with At join the shared scene and so get an identifier. Entities made
        /// with new Entity() alone are never added to it.
        /// </summary>
        private static Entity At(Vector3 position)
        {
            Entity entity = new Entity();
            entity.Transform.Position = position;
            Scene.AddEntity(entity);
            return entity;
        }

        [Fact]
        public void TheRunnerAppliesActiveBehavioursAndThenItsDecisionTree()
        {
            List<string> calls = new List<string>();
            AICore ai = new AICore();
            ai.AddBehaviour("first", new Behaviour((t, o) => calls.Add("behaviour")));
            ai.DecisionTree = new BehaviorNode(new Behaviour((t, o) => calls.Add("tree")));
            Entity owner = new Entity();
            owner.Add(ai);

            // Updating the owner is what drives the attached AICore. Its active behaviour must run
            // before the decision tree.
            owner.Update(Frame);

            Assert.Equal(new[] { "behaviour", "tree" }, calls);
        }

        [Fact]
        public void ARandomDecisionTakesBothBranchesAndAMultiDecisionEveryChild()
        {
            HashSet<string> taken = new HashSet<string>();
            RandomDecision<Entity> decision = new RandomDecision<Entity>(
                new BehaviorNode(new Behaviour((t, o) => taken.Add("true"))),
                new BehaviorNode(new Behaviour((t, o) => taken.Add("false"))));
            RandomMultiDecision<Entity> multi = new RandomMultiDecision<Entity>(
                new BehaviorNode(new Behaviour((t, o) => taken.Add("a"))),
                new BehaviorNode(new Behaviour((t, o) => taken.Add("b"))),
                new BehaviorNode(new Behaviour((t, o) => taken.Add("c"))));

            // Two hundred rounds make it all but certain that every random branch is taken at
            // least once. The count of 5 is the two outcomes of the binary decision plus all three
            // children of the multi-decision.
            for (int i = 0; i < 200; i++)
            {
                decision.MakeDecision(Frame, new Entity());
                multi.MakeDecision(Frame, new Entity());
            }

            Assert.Equal(5, taken.Count);
        }

        [Fact]
        public void SeekAndFollowCloseInWhileFleeAndAvoidBackAway()
        {
            Entity target = At(new Vector3(10, 0, 0));
            Entity seeker = At(Vector3.Zero);
            Entity follower = At(Vector3.Zero);
            Entity fleer = At(Vector3.Zero);
            Entity avoider = At(Vector3.Zero);
            Entity near = At(new Vector3(9.5f, 0, 0));

            new Seek(1, target).Apply(Frame, seeker);
            new Follow(1, 5, target).Apply(Frame, follower);
            // Near, at 9.5, is already within the follow distance of 5 from the target at 10, so
            // it does not move. The follower, 10 away, steps 1 unit closer.
            new Follow(1, 5, target).Apply(Frame, near);
            new Flee(1, target).Apply(Frame, fleer);
            // The target is 10 away, inside the avoid distance of 20, so the avoider steps 1 unit
            // away to x = -1.
            new Avoid(1, 20, target).Apply(Frame, avoider);

            Assert.Equal(new Vector3(1, 0, 0), seeker.Transform.Position);
            Assert.Equal(new Vector3(1, 0, 0), follower.Transform.Position);
            Assert.Equal(new Vector3(9.5f, 0, 0), near.Transform.Position);
            Assert.Equal(new Vector3(-1, 0, 0), fleer.Transform.Position);
            Assert.Equal(new Vector3(-1, 0, 0), avoider.Transform.Position);
        }

        [Fact]
        public void AvoidIgnoresTargetsBeyondItsDistance()
        {
            Entity avoider = At(Vector3.Zero);

            // The target is 10 away, beyond the avoid distance of 5, so Apply leaves the avoider
            // where it is.
            new Avoid(1, 5, At(new Vector3(10, 0, 0))).Apply(Frame, avoider);

            Assert.Equal(Vector3.Zero, avoider.Transform.Position);
        }

        [Fact]
        public void AvoidBacksAwayFromTheNearestOfTargetsOnEitherSide()
        {
            Entity avoider = At(Vector3.Zero);

            // The target at +X is 1 away and the one at -X is 2 away. The avoider backs away from
            // the nearer one, to x = -1.
            new Avoid(1, 5, At(new Vector3(1, 0, 0)), At(new Vector3(-2, 0, 0))).Apply(Frame, avoider);

            Assert.Equal(new Vector3(-1, 0, 0), avoider.Transform.Position);
        }

        [Fact]
        public void TurningOffACloneBehaviourLeavesTheOriginalsOn()
        {
            AICore ai = new AICore();
            ai.AddBehaviour("seek", new Seek(1, At(Vector3.One)));
            // The clone must hold its own behaviour objects, or switching one off would switch off
            // the original's too.
            AICore clone = (AICore)ai.Clone();

            clone["seek"].Active = false;

            Assert.False(clone["seek"].Active);
            Assert.True(ai["seek"].Active);
        }

        [Fact]
        public void FacingBehavioursTurnTowardsTheirTarget()
        {
            Entity turner = new Entity();
            Entity other = new Entity();

            // Forward is -Z; a point on +X lies to the right, which is a negative yaw.
            new FaceDirection(new Vector3(10, 0, -10)) { SpinSpeed = 0.5f }.Apply(Frame, turner);
            // The target lies on -X, to the left of the -Z forward, so the expected yaw is
            // positive.
            new FaceEntity(At(new Vector3(-10, 0, -10))) { SpinSpeed = 0.5f }.Apply(Frame, other);

            Assert.True(turner.Transform.Rotation.Y < 0);
            Assert.True(other.Transform.Rotation.Y > 0);
        }

        [Fact]
        public void AWaypointBehaviourVisitsItsWaypointsInOrder()
        {
            WaypointBehaviour waypoints = new WaypointBehaviour(new Vector3(0, 0, -2), new Vector3(0, 0, -4));
            waypoints.Speed = 1;
            waypoints.LockRotation = true;
            Entity owner = new Entity();

            // Two steps reach the first waypoint, the third dequeues it, the fourth heads on.
            for (int i = 0; i < 4; i++)
                waypoints.Apply(Frame, owner);

            // The fourth step moves one unit from the first waypoint at z = -2 towards z = -4.
            // Only that second waypoint is left in the queue.
            Assert.Equal(new Vector3(0, 0, -3), owner.Transform.Position);
            Assert.Single(waypoints.Waypoints);
        }
    }
}
