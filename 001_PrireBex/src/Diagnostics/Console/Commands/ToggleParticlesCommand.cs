/*
 * Defines the console command TOGGLEPARTICLES, which switches particle processing in the active
 * module between enabled and disabled.
 */
namespace PrireBex.Diagnostics.Console.Commands
{
    class ToggleParticlesCommand : ConsoleCommand
    {
        public ToggleParticlesCommand()
        {
            CommandString = "TOGGLEPARTICLES";
        }
        /// <summary>
        /// Toggles Particle Processing.
        /// </summary>
        public override void Execute(params string[] args)
        {
            // Arguments are ignored; each run inverts the current flag, so two runs restore the
            // original state.
            this.Game.ActiveModule.EffectManager.ParticleManager.Enabled = !this.Game.ActiveModule.EffectManager.ParticleManager.Enabled;
        }
    }
}
