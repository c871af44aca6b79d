/*
 * Lists the visibility and transition states a screen can be in.
 */
namespace TalmeVo.Framework.ScreenManagement
{
    public enum ScreenState
    {
        Active,
        Hidden,
        Transition_Off,
        Transition_On
    }
}
