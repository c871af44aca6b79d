/*
 * Modes of play, numbered from one: cut scene, open world and survival.
 */
namespace RAD_Infinitum
{
    public enum GameMode
    {
        CutScene = 1,
        OpenWorld,
        Survival
    }
}
