/*
 * Console command matched by the string EXIT that quits through Game.Exit, ignoring all arguments.
 */
using System;

namespace PrireBex.Diagnostics.Console.Commands
{
    class ExitCommand : ConsoleCommand
    {
        public ExitCommand()
        {
            CommandString = "EXIT";
        }

        public override void Execute(params string[] args)
        {
            Game.Exit();
        }
    }
}
