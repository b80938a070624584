namespace RabidGophers
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            using (RabidGophersGame game = new RabidGophersGame())
            {
                game.Run();
            }
        }
    }
}
