using System;
namespace PrireBex.Diagnostics.Console
{
    public abstract class ConsoleCommand
    {
        protected IDreamscapeGame Game { get; set; }
        string trigger;

        /// <summary>
        /// Binds a game to this command, so that the command can change any settings
        /// it needs to.
        /// </summary>
        /// <param name="g">The game to bind to</param>
        public void BindGame(IDreamscapeGame g)
        {
            Game = g;
        }

        public string CommandString
        {
            get { return trigger; }
            set { trigger = value; }
        }

        public abstract void Execute(params string[] args);
    }
}
