/*
 * Raises OutOfBoundsEvent when its owner's position lies outside GameSettings.LevelBounds, and
 * InsideOfBoundsEvent otherwise, with the owner as the sender. One of the two events fires on
 * every Apply call, not only when the owner crosses the boundary.
 */
using System;
using System.Linq;
using TalmeVo.Framework;
using TalmeVo.Framework.AI;
using Microsoft.Xna.Framework;

namespace RAD_Infinitum.Behaviours
{
    public class OOBBehaviour : IBehaviour
    {
        private bool _active;

        public bool Active
        {
            get { return _active; }
            set { _active = value; }
        }

        public event EventHandler OutOfBoundsEvent;

        public event EventHandler InsideOfBoundsEvent;

        public OOBBehaviour()
        {
            _active = true;
        }

        public void Apply(GameTime gameTime, Entity owner)
        {
            // Only Disjoint counts as out of bounds, so a point lying exactly on the box surface
            // raises the inside event.
            if (GameSettings.LevelBounds.Contains(owner.Transform.Position) == ContainmentType.Disjoint)
            {
                if (OutOfBoundsEvent != null)
                {
                    OutOfBoundsEvent(owner, new EventArgs());
                }
            }
            else
            {
                if (InsideOfBoundsEvent != null)
                {                
                    InsideOfBoundsEvent(owner, new EventArgs());
                }
            }
        }
    }
}
