namespace RAD_Infinitum
{
#if WINDOWS || XBOX
    static class Program
    {
        static void Main(string[] args)
        {
            using (RAD_Infinitum_Game game = new RAD_Infinitum_Game())
            {
                if (System.Array.IndexOf(args, "--virtual-pad") >= 0) game.Components.Add(new VirtualGamePad(game));
                game.Run();
            }
        }
    }
#endif
}
