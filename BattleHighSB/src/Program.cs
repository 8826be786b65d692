namespace BattleHighSB
{
#if WINDOWS || XBOX
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            using (BHRoot game = new BHRoot())
            {
                game.Run();
            }
        }
    }
#endif
}
