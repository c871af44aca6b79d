using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;

namespace TalmeVo.Framework.Input
{
    /// <summary>
    /// An ordered list of button chords, matched against the newest end of a player's input
    /// buffer by InputManager.CheckSequence.
    /// </summary>
    public class ButtonSequence
    {
        private readonly List<Buttons> _steps;

        /// <summary>
        /// Creates a sequence from its steps, oldest first. Each step is a chord: buttons
        /// pressed together are OR-ed into one value.
        /// </summary>
        /// <param name="subSequence">True to keep the buffer after a match, so a longer
        /// sequence that starts with this one can still complete.</param>
        /// <param name="steps">The chords, in the order they are pressed.</param>
        public ButtonSequence(bool subSequence, params Buttons[] steps)
        {
            SubSequence = subSequence;
            _steps = new List<Buttons>(steps);
        }

        /// <summary>
        /// The number of steps in the sequence.
        /// </summary>
        public int Length
        {
            get { return _steps.Count; }
        }

        /// <summary>
        /// The chord of one step.
        /// </summary>
        public Buttons this[int index]
        {
            get { return _steps[index]; }
        }

        /// <summary>
        /// True when a match leaves the player's buffer as it is.
        /// </summary>
        public bool SubSequence { get; private set; }
    }
}
