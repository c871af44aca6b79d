namespace RAD_Infinitum
{
#if WINDOWS || XBOX
    static class Program
    {
        static void Main(string[] args)
        {
            using (RAD_Infinitum_Game game = new RAD_Infinitum_Game())
            {
                game.Run();
            }
        }
    }
#endif
}
