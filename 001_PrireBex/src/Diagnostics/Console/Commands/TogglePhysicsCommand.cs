using System;
using Microsoft.Xna.Framework.Input;

namespace PrireBex.Diagnostics.Console.Commands
{
    class TogglePhysicsCommand : ConsoleCommand
    {
        public TogglePhysicsCommand() 
        { 
            CommandString = "TOGGLEPHYSICS";
        }

        /// <summary>
        /// Runs this command
        /// </summary>
        /// <param name="args">Arguments if any passed to the command; Always ignore args[0], that is the command name; Always in the form "ARG=PARAMETER"</param>
        public override void Execute(params string[] args)
        {
            if (Game.ActiveModule.PhysicsSimulator != null)
            {
                Game.ActiveModule.PhysicsSimulator.Enabled = !Game.ActiveModule.PhysicsSimulator.Enabled;
                if (!Game.ActiveModule.PhysicsSimulator.Enabled) PrireBex.Console.WriteLine("Physics Simulator Disabled!");
                else PrireBex.Console.WriteLine("Physics Simulator Enabled!");
            }
            else PrireBex.Console.WriteLine("No Physics Simulator Active!");
        }
    }
}
