/*
 * Holds process-wide settings as plain public statics that any code can read or change: music and
 * background indices, difficulty flags, a per-controller Y-inversion table, the current game mode
 * and the level's bounding box.
 */
using Microsoft.Xna.Framework;

namespace RAD_Infinitum
{
    /// <summary>
    /// Class that holds all the values for the settings of the game.
    /// </summary>
    public class GameSettings
    {
        // Setting values //

        public static int EngineBackground = -1;
        public static int BackgroundMusic = -1;
        public static int TensionMusic = -1;
        public static int Difficulty = 1;
        public static bool EnableEasy = false;
        public static bool EnableVeryHard = false;

        /// <summary>
        /// Holds one slot per PlayerIndex, One to Four, indexed by the enum's integer value, and
        /// every controller starts inverted.
        /// </summary>
        private static bool[] _invertY = new bool[4] {true, true, true, true};
        public static bool GetInvertY(PlayerIndex controllingPlayer)
        {
            return _invertY[(int)controllingPlayer];
        }
        public static void SetInvertY(PlayerIndex controllingPlayer, bool value)
        {
            _invertY[(int)controllingPlayer] = value;
        }

        public static GameMode GameMode = RAD_Infinitum.GameMode.CutScene;

        /// <summary>
        /// The box is centred on the origin and spans 20000 units on X and Z and 10000 on Y, and
        /// OOBBehaviour tests positions against it.
        /// </summary>
        public static BoundingBox LevelBounds = new BoundingBox(
            new Vector3(-10000.0f, -5000.0f, -10000.0f), 
            new Vector3(10000.0f, 5000.0f, 10000.0f));
    }
}
