namespace Itano
{
#if WINDOWS || XBOX
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            using (ItanoGame game = new ItanoGame(args))
            {
                game.Run();
            }
        }
    }
#endif
}
