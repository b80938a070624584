using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;
using PrireBex.Game;
using PrireBex.Game.Entities;
using PrireBex.Game.Entities.Management;
using PrireBex.Networking.Messaging.MessageHandlers;
using Xunit;

namespace PrireBex.Tests
{
    /// <summary>
    /// Two machines in one process: the test game runs the hosting module, and a second module on the
    /// same game (its own NetworkManager and session) joins it and is updated by the test.
    /// </summary>
    public class NetworkJobTests : IDisposable
    {
        private readonly string SaveDir = Path.Combine(Path.GetTempPath(), "prirebex-net-" + Guid.NewGuid().ToString("N"));

        public NetworkJobTests()
        {
            System.Environment.SetEnvironmentVariable("SAVE_DIR", SaveDir);
            Guide.SimulateTrialMode = false;
            Player.DefaultAwardList.Clear();
            Player.DefaultAwardList.Add(Award.Create(1, "First", "Won once"));
            Player.DefaultAwardList.Add(Award.Create(2, "Second", "Won twice"));
        }

        public void Dispose()
        {
            // The caller's part on leaving: both machines leave the session, the module it made disposed.
            Client.NetworkManager.LeaveGame();
            if (Third != null) Third.NetworkManager.LeaveGame();
            Host.NetworkManager.LeaveGame();
            Client.Dispose();
            if (Third != null) Third.Dispose();
            Guide.SimulateTrialMode = true;
            Player.DefaultAwardList.Clear();
            System.Environment.SetEnvironmentVariable("SAVE_DIR", null);
            if (Directory.Exists(SaveDir)) Directory.Delete(SaveDir, true);
        }

        /// <summary>A module that keeps the awards the engine announces for its own players.</summary>
        private sealed class NetModule : TestModule
        {
            public readonly List<ushort> Announced = new List<ushort>();

            public NetModule(IDreamscapeGame game) : base(game) { }

            protected override void OnAwardUnlocked(Player p, Award achv)
            {
                if (p.ParentModule == this && !p.IsLocal) Announced.Add(achv.ID);
            }
        }

        private TestGame Game;
        private NetModule Host, Client, Third;

        /// <summary>One frame of the game (the host) and one update of each joining module.</summary>
        private void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++)
            {
                Game.Frames(1);
                Client.Update(1 / 60f);
                if (Third != null) Third.Update(1 / 60f);
            }
        }

        /// <summary>Steps both machines until the condition holds (the client creates entities on its own thread).</summary>
        private void StepUntil(Func<bool> condition)
        {
            for (int i = 0; i < 200 && !condition(); i++)
            {
                Step();
                Thread.Sleep(10);
            }
            Assert.True(condition());
        }

        /// <summary>The game runs the host's module; the joining module is made on the same game.</summary>
        private TestGame NewGame()
        {
            return Game = new TestGame(g => { Client = new NetModule(g); return Host = new NetModule(g); });
        }

        /// <summary>Starts both modules, hosts a system link session on one and joins it from the other.</summary>
        private void Connect()
        {
            Step(4);

            Host.NetworkManager.CreateSystemLinkGame(1, 4);
            var found = NetworkSession.EndFind(NetworkSession.BeginFind(NetworkSessionType.SystemLink, 1, null, null, null));
            bool joined = false;
            Client.NetworkManager.JoinSession(found[0], () => joined = true);
            Assert.True(joined);
        }

        /// <summary>A third machine, made on the same game, joins the session.</summary>
        private void ConnectThird()
        {
            Third = new NetModule(Game);
            Step(4);
            var found = NetworkSession.EndFind(NetworkSession.BeginFind(NetworkSessionType.SystemLink, 1, null, null, null));
            bool joined = false;
            Third.NetworkManager.JoinSession(found[0], () => joined = true);
            Assert.True(joined);
            StepUntil(() => Host.NetworkManager.ActiveSession.RemoteGamers.Count == 2);
        }

        /// <summary>A host entity that is synced before its Initialize has run.</summary>
        private Entity Uninitialized()
        {
            return new PrireBex.Game.Spawn.PlayerSpawnPoint(Host, null, EntityTypeLibrary.GetType("PlayerSpawnPoint")) { IsNetworkMaster = true };
        }

        private static Player Local(GameModule m) { return m.Players.GetPlayer(PlayerIndex.One); }

        private static Player RemoteOf(GameModule m, Player p) { return m.Players.GetPlayer(p.NetGamer.Id); }

        [Fact]
        public void JoiningMachineIsAcceptedSyncedAndKeptInStep()
        {
            using (NewGame())
            {
                Connect();
                var host = Local(Host);
                host.SetSetting(1, 9);
                host.UnlockAward(1);

                // Connection accepted, then the initial data: the host player's settings and awards.
                StepUntil(() => Client.HasConnectionBeenAccepted && RemoteOf(Client, host) != null && RemoteOf(Client, host).Settings[1] == 9);
                var hostOnClient = RemoteOf(Client, host);
                Assert.True(hostOnClient.IsHost);
                Assert.True(hostOnClient.Awards[0].Unlocked);
                Assert.Empty(Client.Announced);
                Assert.NotNull(RemoteOf(Host, Local(Client)));

                // An entity the host creates gets a shadow on the client that follows it.
                var e = Host.EntityFactory.Request(EntityTypeLibrary.GetType("PlayerSpawnPoint"), null, 0, true, true);
                e.SetPosition(new Vector2(200, 300));
                Entity shadow = null;
                StepUntil(() => (shadow = Client.EntityManager.GetNetworkEntity(e.ID)) != null && shadow.Position == new Vector2(200, 300));
                Assert.True(shadow.IsNetworkShadow);
                e.SetPosition(new Vector2(250, 100));
                StepUntil(() => shadow.Position == new Vector2(250, 100));
                e.InvokeMethodOnNetworkShadows("Remove");
                StepUntil(() => shadow.IsFlaggedForRemoval);

                // Score and new awards reach the other machine; a new award is announced there.
                host.GiveScore(5, false);
                host.GiveKill(false);
                host.UnlockAward(2);
                StepUntil(() => hostOnClient.TotalScore == 5 && hostOnClient.Awards[1].Unlocked);
                Assert.Equal(1, hostOnClient.TotalKills);
                Assert.Equal(new ushort[] { 2 }, Client.Announced);

                // A machine leaving takes its player out of the other machine's game.
                byte clientId = Local(Client).NetGamer.Id;
                Client.NetworkManager.LeaveGame();
                StepUntil(() => Host.Players.GetPlayer(clientId) == null);
            }
        }

        [Fact]
        public void JoiningMachineMayNotActForOthersAndEndsWithTheHost()
        {
            using (NewGame())
            {
                Connect();
                StepUntil(() => Client.HasConnectionBeenAccepted && RemoteOf(Client, Local(Host)) != null);

                Assert.Throws<Exception>(() => Client.SendGameEvent((LocalNetworkGamer)Local(Client).NetGamer, 1));
                Assert.Throws<Exception>(() => RemoteOf(Client, Local(Host)).SetSetting(0, 1));
                Assert.Throws<Exception>(() => Client.NetworkManager.MessageManager.AddMessageHandler(new MH_PlayerSettings(Client)));

                // The host leaving ends the session for the client, which drops the host's player.
                Host.NetworkManager.LeaveGame();
                StepUntil(() => !Client.HasConnectionBeenAccepted);
                Assert.Single(Client.Players);
            }
        }

        [Fact]
        public void ManyEntitiesMadeInTheLobbyReachTheJoinedMachineAndAreRemovedThere()
        {
            using (NewGame())
            {
                Connect();
                StepUntil(() => Client.HasConnectionBeenAccepted);

                // Made in one frame, their creations reach the client in one update.
                var made = new List<Entity>();
                for (int i = 0; i < 300; i++)
                    made.Add(Host.EntityFactory.Request(EntityTypeLibrary.GetType("PlayerSpawnPoint"), null, 0, true, true));
                StepUntil(() => made.TrueForAll(e => Client.EntityManager.GetNetworkEntity(e.ID) != null));

                // A sync packet whose record has no length ends there; later packets are read.
                var corrupt = new PacketWriter();
                corrupt.Write((ushort)PrireBex.Networking.Messaging.SystemMessageTypes.ShadowSyncRequest);
                corrupt.Write((ushort)0);
                corrupt.Write(made[0].ID);
                ((LocalNetworkGamer)Local(Host).NetGamer).SendData(corrupt, SendDataOptions.ReliableInOrder);
                made[0].SetPosition(new Vector2(40, 50));
                StepUntil(() => Client.EntityManager.GetNetworkEntity(made[0].ID).Position == new Vector2(40, 50));

                foreach (var e in made) e.InvokeMethodOnNetworkShadows("Remove");
                StepUntil(() => made.TrueForAll(e => Client.EntityManager.GetNetworkEntity(e.ID).IsFlaggedForRemoval));
            }
        }

        [Fact]
        public void EntitiesSyncedBeforeInitializationReachTheirGamersOnce()
        {
            using (NewGame())
            {
                Connect();
                ConnectThird();
                var session = Host.NetworkManager.ActiveSession;

                // One entity synced twice, one synced to each joined machine in turn.
                var twice = Uninitialized();
                Host.NetworkManager.SyncEntityToAllGamers(twice);
                Host.NetworkManager.SyncEntityToAllGamers(twice);
                var each = Uninitialized();
                Host.NetworkManager.SyncEntityToGamer(each, session.RemoteGamers[0]);
                Host.NetworkManager.SyncEntityToGamer(each, session.RemoteGamers[1]);
                twice.Initialize();
                each.Initialize();
                Step();

                // More than a hundred wait at once; a record freed twice above would be handed to
                // two of them, and one never sent.
                var many = new List<Entity>();
                for (int i = 0; i < 101; i++)
                {
                    many.Add(Uninitialized());
                    Host.NetworkManager.SyncEntityToAllGamers(many[i]);
                }
                foreach (var e in many) e.Initialize();

                StepUntil(() => Client.EntityManager.GetNetworkEntity(each.ID) != null && Third.EntityManager.GetNetworkEntity(each.ID) != null
                    && many.TrueForAll(e => Client.EntityManager.GetNetworkEntity(e.ID) != null));
                Assert.NotNull(Client.EntityManager.GetNetworkEntity(twice.ID));
            }
        }
    }
}
