/*
 * A console command with the trigger string RANDOM that parses two integer arguments and prints
 * the result of DreamRandom.Integer.
 */
using PrireBex.Diagnostics.Console;
using System;
namespace PrireBex.Diagnostics.Console.Commands
{
    class RandomCommand : ConsoleCommand
    {
        public RandomCommand()
        {
            CommandString = "RANDOM";
        }

        public override void Execute(params string[] args)
        {
            PrireBex.Console.WriteLine(DreamRandom.Integer(int.Parse(args[1]), int.Parse(args[2])));
        }
    }
}
