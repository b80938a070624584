using System;
using Microsoft.Xna.Framework;
using PrireBex;
using PrireBex.Game;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PrireBex.Tests
{
    /// <summary>
    /// The host's part for tests: a DreamscapeGame whose LoadContent sets the module the test makes,
    /// stepped one frame at a time under the test display.
    /// </summary>
    public sealed class TestGame : DreamscapeGame
    {
        private readonly Func<TestGame, GameModule> CreateModule;

        public TestGame(Func<TestGame, GameModule> createModule)
        {
            this.CreateModule = createModule;
            this.IsFixedTimeStep = false;
        }

        protected override void LoadContent()
        {
            base.LoadContent();
            if (this.CreateModule != null) SetActiveGame(this.CreateModule(this));
        }

        /// <summary>Runs the given number of frames (the first one initializes the game).</summary>
        public void Frames(int count)
        {
            for (int i = 0; i < count; i++) RunOneFrame();
        }
    }

    /// <summary>The smallest module a host can run: it only loads nothing.</summary>
    public class TestModule : GameModule
    {
        public TestModule(IDreamscapeGame game) : base(game)
        {
            PrireBex.Settings.Environment.GameName = "PrireBexTests";
        }

        public override void LoadGame() { }
    }
}
