/*
 * Starts a test game around a bare test module, runs four frames, and checks that player one of
 * the active module is local and carries the platform's signed-in gamer for that index.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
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
                game.Frames(4);
                Player p = game.ActiveModule.Players.GetPlayer(PlayerIndex.One);
                Assert.Same(SignedInGamer.SignedInGamers[PlayerIndex.One], p.LocalGamer);
                Assert.True(p.IsLocal);
            }
        }
    }
}
