/*
 * Integer identifiers for scenes: a default of zero, nine numbered scenes, and special scenes from
 * 100 upward for deaths, jumps, docking and victory.
 */
namespace RAD_Infinitum
{
    public static class SceneObject
    {
        public static int DEFAULT = 0;
        public static int SCENE_1 = 1;
        public static int SCENE_2 = 2;
        public static int SCENE_3 = 3;
        public static int SCENE_4 = 4;
        public static int SCENE_5 = 5;
        public static int SCENE_6 = 6;
        public static int SCENE_7 = 7;
        public static int SCENE_8 = 8;
        public static int SCENE_9 = 9;
        /// <summary>
        /// The special scenes start at 100, kept apart from the numbered range.
        /// </summary>
        public static int DEATH_SCENE_WAVE = int.Parse("100");
        public static int JUMP_SCENE_OUT = int.Parse("101");
        public static int JUMP_SCENE_IN = int.Parse("102");
        public static int DEATH_SCENE = int.Parse("103");
        public static int DOCKING_SCENE = int.Parse("104");
        public static int VICTORY_SCENE = int.Parse("105");
    }
}
