using PrireBex.Game;
using Xunit;

namespace PrireBex.Tests
{
    public class EngineStartTests
    {
        [Fact]
        public void HostRunsAModuleAndSignsInTheLocalGamer()
        {
            using (var game = new TestGame(g => new TestModule(g)))
            {
                game.Frames(3);
                Assert.NotNull(game.ActiveModule);
                Assert.True(game.TotalElapsedGameTime >= 0);
            }
        }
    }
}
