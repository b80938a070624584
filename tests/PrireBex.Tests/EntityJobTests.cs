using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using PrireBex.Game;
using PrireBex.Game.Entities;
using PrireBex.Game.Entities.Management;
using Xunit;

namespace PrireBex.Tests
{
    public class EntityJobTests
    {
        [Fact]
        public void Probe1()
        {
            using (var game = new TestGame(g => new TestModule(g)))
            {
                game.Frames(2);
                var m = game.ActiveModule;
                var e = m.EntityFactory.Request(EntityTypeLibrary.GetType("RigidDecoration"), null, 0, true, true);
                e.Remove();
                m.EntityFactory.FinalizeRecycle();
                var e2 = m.EntityFactory.Request(EntityTypeLibrary.GetType("RigidDecoration"), null, 0, true, true);
                Assert.Same(e, e2);
            }
        }
        [Fact]
        public void Probe2()
        {
            using (var game = new TestGame(g => new TestModule(g)))
            {
                game.Frames(2);
            }
        }
    }
}
