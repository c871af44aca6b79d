/*
 * Pairs a level's setup and start actions; SetupAndStart runs setup first and then start, skipping
 * either one that is null.
 */
namespace RAD_Infinitum.Screens
{
  internal struct LevelMethods
  {
    public System.Action Setup;
    public System.Action Start;

    public LevelMethods(System.Action setup, System.Action start)
    {
      Setup = setup;
      Start = start;
    }

    public void SetupAndStart()
    {
      if (Setup != null)
        Setup();
      if (Start != null)
        Start();
    }
  }
}
