// Stand-in for XNA's Microsoft.Xna.Framework.GamerServices, the console's sign-in and
// marketplace service, which MonoGame does not have. It signs nobody in and sells nothing: the
// game always runs as the trial, and only a test may say otherwise.
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("RADInfinitum.Tests")]

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// The component XNA required before Guide could be used; here it does nothing.
    /// </summary>
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game)
            : base(game)
        {
        }
    }

    /// <summary>
    /// The marketplace's answer to whether the game was bought: never.
    /// </summary>
    public static class Guide
    {
        private static bool _isTrialMode = true;

        /// <summary>
        /// True: this is the trial. Only a test sets it.
        /// </summary>
        public static bool IsTrialMode
        {
            get { return _isTrialMode; }
            internal set { _isTrialMode = value; }
        }
    }
}
