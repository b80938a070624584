/*
 * Keeps the game's networking in step with the current network session, which may be local, system
 * link or player match. It creates or joins that session, hooks its join, leave, start and end
 * events to player registration, and tells remote machines about entities. Entities that are not
 * yet initialized wait in a list of pooled records, and Update sends them once they are ready.
 * Each Update sends that backlog, then shadow sync data and batched method invokes, then pumps the
 * session and reads incoming messages. Only the first local gamer sends and reads game messages;
 * data for any other local gamer is read and thrown away.
 */
using System;
using System.Collections.Generic;
using PrireBex.Game;
using PrireBex.Game.Entities;
using PrireBex.Networking.Messaging;
using Microsoft.Xna.Framework.Net;
using PrireBex.Networking.Messaging.Messages;
using PrireBex.Networking.Sync;

namespace PrireBex.Networking
{
    public class NetworkManager : IDisposable
    {
        public delegate void NetworkEventDelegate();
        public event NetworkEventDelegate OnGameStarted;


        public bool IsServer
        {
            get { return ActiveSession != null && ActiveSession.Host != null && ActiveSession.Host.IsLocal; }
        }
        public NetworkSession ActiveSession { get; private set; }
        public GameModule ParentModule { get; private set; }
        public MessageManager MessageManager { get; private set; }
        public NetworkEntityRequestManager EntityRequestManager { get; private set; }

        /// <summary>
        /// Pool of spare records, filled with 100 at construction; when it runs dry a new record is
        /// allocated, and Update returns every sent record here, so the pool can grow past 100.
        /// </summary>
        private Queue<SyncEntityToGamerRecord> FreeEntitySyncs = new Queue<SyncEntityToGamerRecord>();
        /// <summary>
        /// Entities waiting for Initialized before their creation message can go out; a record with
        /// a null ToGamer means all remote gamers.
        /// </summary>
        private List<SyncEntityToGamerRecord> PendingEntitySyncs = new List<SyncEntityToGamerRecord>();

        NetworkEventDelegate JoinSessionCallback;

        class SyncEntityToGamerRecord
        {
            public Entity Entity;
            public NetworkGamer ToGamer;
        }

        /// <summary>
        /// Scratch reader and sender slot used only to drain packets for local gamers other than
        /// the first.
        /// </summary>
        Microsoft.Xna.Framework.Net.PacketReader PacketBurner = new Microsoft.Xna.Framework.Net.PacketReader();
        NetworkGamer BurnedGamer;

        /// <summary>
        /// One reused creation message; its fields are overwritten on every send.
        /// </summary>
        NM_CreateEntity EntityCreateMessage;

        public NetworkManager(GameModule gm)
        {
            ParentModule = gm;
            MessageManager = new MessageManager(this);
            EntityRequestManager = new NetworkEntityRequestManager(gm);
            EntityCreateMessage = new NM_CreateEntity();
            for (int i = 0; i < 100; i++) FreeEntitySyncs.Enqueue(new SyncEntityToGamerRecord());
        }
        /// <summary>
        /// Linear search that returns the first pending record for the entity, or null; when one
        /// entity has several records, later ones are not seen.
        /// </summary>
        SyncEntityToGamerRecord GetPendingRecordForEntity(Entity e)
        {
            lock (PendingEntitySyncs)
            {
                for (int i = 0; i < PendingEntitySyncs.Count; i++)
                    if (PendingEntitySyncs[i].Entity == e) return PendingEntitySyncs[i];
            }
            return null;
        }
        public Boolean IsSendingEntitySyncs { get { return PendingEntitySyncs.Count > 0; } }
        /// <summary>
        /// Throws if any gamer already has the entity, because the broadcast would give them a
        /// second copy.
        /// </summary>
        public void SyncEntityToAllGamers(Entity e)
        {
            if (e.SentToGamers.Count > 0) throw new Exception("Cannot send to all gamers if it has already been sent to some!");
            if (ActiveSession.SessionType == NetworkSessionType.Local) return;
            if (e.Initialized)
            {
                LocalNetworkGamer g = ActiveSession.LocalGamers[0];
                // -1 marks an entity with no controlling player; the id is narrowed to short for
                // the message.
                int pid = e.ControllingPlayer != null ? e.ControllingPlayer.NetGamer.Id : -1;
                SendEntityCreationToClient(g, (short)pid, e.Type, e.ID, e.IsImplemented, e.EditorGUID);
                // Every gamer remote at this moment is marked as having the entity, so later
                // SyncEntityToGamer calls for them return early.
                e.SentToGamers.AddRange(ActiveSession.RemoteGamers);
            }
            else
            {
                SyncEntityToGamerRecord r = GetPendingRecordForEntity(e);
                // An entity already waiting keeps its one record, so it is sent once.
                if (r == null)
                {
                    lock (FreeEntitySyncs) r = FreeEntitySyncs.Count > 0 ? FreeEntitySyncs.Dequeue() : new SyncEntityToGamerRecord();
                    r.Entity = e;
                    r.ToGamer = null;
                    lock(PendingEntitySyncs)PendingEntitySyncs.Add(r);
                }
            }
        }
        /// <summary>
        /// Returns without sending for a local session, a local gamer, or a gamer already in
        /// SentToGamers.
        /// </summary>
        public void SyncEntityToGamer(Entity e, NetworkGamer g)
        {
            if (g == null) throw new Exception("Use SyncEntityToAllGamers method to send entity to all gamers");
            if (ActiveSession.SessionType == NetworkSessionType.Local) return;
            if (g.IsLocal) return;
            if (e.SentToGamers.Contains(g)) return;

            if (e.Initialized)
            {
                LocalNetworkGamer l = ActiveSession.LocalGamers[0];
                int pid = e.ControllingPlayer != null ? e.ControllingPlayer.NetGamer.Id : -1;
                SendEntityCreationToClient(l, (short)pid, e.Type, e.ID, e.IsImplemented, g, e.EditorGUID);
            }
            else
            {
                SyncEntityToGamerRecord r = GetPendingRecordForEntity(e);
                // A record waiting to go to all gamers covers g too; one waiting for another
                // gamer keeps that gamer, and g gets a record of its own.
                if (r == null || r.ToGamer != null)
                {
                    lock (FreeEntitySyncs) r = FreeEntitySyncs.Count > 0 ? FreeEntitySyncs.Dequeue() : new SyncEntityToGamerRecord();
                    r.Entity = e;
                    r.ToGamer = g;
                    lock (PendingEntitySyncs) PendingEntitySyncs.Add(r);
                }
            }
            // The gamer is marked even when the send is only queued, so a second call before
            // Update returns at the Contains check instead of queuing twice.
            e.SentToGamers.Add(g);
        }

        /// <summary>
        /// Sets all message fields and sends while holding the message's lock, so another caller
        /// cannot overwrite the fields before this send.
        /// </summary>
        void SendEntityCreationToClient(LocalNetworkGamer src, short gamerID, UInt16 type, UInt16 sid, Boolean implement, System.Guid entityGuid)
        {
            lock (EntityCreateMessage)
            {
                EntityCreateMessage.GamerID = gamerID;
                EntityCreateMessage.EntityType = type;
                EntityCreateMessage.ShadowID = sid;
                EntityCreateMessage.Implement = implement;
                EntityCreateMessage.EditorGUID = entityGuid;
                MessageManager.SendMessageToAllClients(src, EntityCreateMessage, Microsoft.Xna.Framework.Net.SendDataOptions.ReliableInOrder);
            }
        }
        /// <summary>
        /// Same as the overload above, but sends to one gamer rather than to all clients.
        /// </summary>
        void SendEntityCreationToClient(LocalNetworkGamer src, short gamerID, UInt16 type, UInt16 sid, Boolean implement, NetworkGamer gamer, System.Guid entityGuid)
        {
            lock (EntityCreateMessage)
            {
                EntityCreateMessage.GamerID = gamerID;
                EntityCreateMessage.EntityType = type;
                EntityCreateMessage.ShadowID = sid;
                EntityCreateMessage.Implement = implement;
                EntityCreateMessage.EditorGUID = entityGuid;
                MessageManager.SendMessageToClient(src, EntityCreateMessage, gamer, Microsoft.Xna.Framework.Net.SendDataOptions.ReliableInOrder);
            }
        }

        public void CreateSinglePlayerGame(int localGamers, int totalGamers)
        { ActiveSession = NetworkSession.Create(NetworkSessionType.Local, localGamers, totalGamers); PrepareNewSession(); }

        public void CreateSystemLinkGame(int localGamers, int totalGamers)
        { ActiveSession = NetworkSession.Create(NetworkSessionType.SystemLink, localGamers, totalGamers); PrepareNewSession(); }

        public void CreatePlayerMatchGame(int localGamers, int totalGamers)
        { ActiveSession = NetworkSession.Create(NetworkSessionType.PlayerMatch, localGamers, totalGamers); PrepareNewSession(); }

        /// <summary>
        /// Drops any entity syncs left from a previous session. A session that is missing or
        /// already ended goes straight to SessionEnded as if the host had ended it, so players are
        /// unregistered.
        /// </summary>
        private void PrepareNewSession()
        {
            PendingEntitySyncs.Clear();
            if (ActiveSession != null && ActiveSession.SessionState != NetworkSessionState.Ended)
            {
                // Only the host counts as accepted at once; for a client this flag starts false.
                ParentModule.HasConnectionBeenAccepted = ActiveSession.Host.IsLocal;
                ActiveSession.SessionEnded += new EventHandler<NetworkSessionEndedEventArgs>(SessionEnded);
                ActiveSession.GamerJoined += new EventHandler<GamerJoinedEventArgs>(GamerJoinedSession);
                ActiveSession.GameStarted += new EventHandler<GameStartedEventArgs>(GameStarted);
                ActiveSession.GamerLeft += new EventHandler<GamerLeftEventArgs>(GamerLeftSession);
            }
            else SessionEnded(ActiveSession, new NetworkSessionEndedEventArgs(NetworkSessionEndReason.HostEndedSession));
        }
        /// <summary>
        /// If JoinInvited returns null, the previous ActiveSession value is replaced with null and
        /// no setup runs.
        /// </summary>
        public void JoinInvitedSession(int localGamerCount)
        {
            ActiveSession = NetworkSession.JoinInvited(localGamerCount);
            if (ActiveSession != null) PrepareNewSession();
        }

        /// <summary>
        /// Starts an asynchronous join; EndJoinSession runs when it completes, and callBack is
        /// stored until then.
        /// </summary>
        public void JoinSession(AvailableNetworkSession session, NetworkEventDelegate callBack)
        {
            try
            {
                JoinSessionCallback = callBack;
                NetworkSession.BeginJoin(session, EndJoinSession, null);

            }
            catch
            {
                throw new Exception("Failed to begin joining the network session.");
            }
        }

        /// <summary>
        /// Any failure in EndJoin is swallowed, so ActiveSession keeps its previous value. The
        /// stored callback is invoked whether or not the join worked.
        /// </summary>
        public void EndJoinSession(IAsyncResult result)
        {
            try { ActiveSession = NetworkSession.EndJoin(result); }
            catch { }

            if (ActiveSession != null) PrepareNewSession();
            JoinSessionCallback.Invoke();
        }

        public void LeaveGame()
        {
            if (ActiveSession != null)
            {
                // if we're the host and the game is still being simulated "end" it now.
                if (ActiveSession.IsHost)
                {
                    if (ActiveSession.SessionState == NetworkSessionState.Playing) ActiveSession.EndGame();
                }
                ActiveSession.Dispose();
                ActiveSession = null;
            }
            // Walks backwards, so an entry is not skipped if unregistering removes a player from
            // the list.
            for (int i = ParentModule.Players.Count - 1; i >= 0; i--) ParentModule.UnRegisterPlayer(ParentModule.Players[i]);
        }
        /// <summary>
        /// A machine is new when no registered player's gamer is on it; players with no gamer are
        /// ignored.
        /// </summary>
        public Boolean IsNewMachine(NetworkMachine machine)
        {
            for (int i = 0; i < ParentModule.Players.Count; i++)
            {
                if (ParentModule.Players[i].NetGamer != null && ParentModule.Players[i].NetGamer.Machine == machine)
                    return false;
            }
            return true;
        }
        /// <summary>
        /// Checks for a new machine before this gamer's player is registered, so the first gamer
        /// from a machine gets true.
        /// </summary>
        private void GamerJoinedSession(object sender, GamerJoinedEventArgs e)
        {
            //check to see if this player has joined from a mahcine we haven't seen before
            Boolean newMachine = IsNewMachine(e.Gamer.Machine);

            Player player = null;
            // A local gamer reuses the player already tied to its controller index, if one exists;
            // a remote gamer always gets a new player.
            if (e.Gamer.IsLocal)
            {
                LocalNetworkGamer g = e.Gamer as LocalNetworkGamer;
                player = ParentModule.Players.GetPlayer(g.SignedInGamer.PlayerIndex);

                if (player == null)
                {
                    player = new Player(ParentModule);
                    player.SetGamer(e.Gamer);
                    player.SetPlayerIndex(g.SignedInGamer.PlayerIndex);
                }
                else
                {
                    player.SetGamer(e.Gamer);
                }
            }
            else
            {
                player = new Player(ParentModule);
                player.SetGamer(e.Gamer);
            }
            // The colour follows the gamer's position in AllGamers; for example, the third gamer
            // in that list gets PlayerColors[2].
            player.Color = Player.PlayerColors[ActiveSession.AllGamers.IndexOf(e.Gamer)];

            ParentModule.RegisterNewPlayer(player, newMachine);
        }
        private void GamerLeftSession(object sender, GamerLeftEventArgs e)
        {
            Player player = ParentModule.Players.GetPlayer(e.Gamer);

            // Walks backwards so that removing an entity does not skip the next one; only entities
            // this player controls are removed.
            for (int i = ParentModule.EntityManager.ActiveEntities.Count - 1; i >= 0; i--)
            {
                if (ParentModule.EntityManager.ActiveEntities[i].ControllingPlayer == player)
                    ParentModule.EntityManager.ActiveEntities[i].Remove();
            }

            //make sure to not remove the player until after the world einformation
            //has hcnaged (in case scripts want to check values of who left and what not
            ParentModule.UnRegisterPlayer(player);
        }

        private void GameStarted(object sender, GameStartedEventArgs e)
        {
            if (OnGameStarted != null) OnGameStarted.Invoke();
        }

        /// <summary>
        /// Notifies the module with the end reason first, then unregisters every player from the
        /// end of the list.
        /// </summary>
        private void SessionEnded(object sender, NetworkSessionEndedEventArgs e)
        {
            ParentModule.CurrentNetworkSessionEnded(e.EndReason);
            for (int i = ParentModule.Players.Count - 1; i >= 0; i--) ParentModule.UnRegisterPlayer(ParentModule.Players[i]);
        }


        /// <summary>
        /// elapsed is not read here; work happens once per call.
        /// </summary>
        public void Update(float elapsed)
        {
            if (ActiveSession != null)
            {
                if (ActiveSession.SessionType != NetworkSessionType.Local)
                {
                    lock (PendingEntitySyncs)
                    {
                        // Only initialized entities are sent; the others stay in the list until a
                        // later Update finds them ready.
                        for (int i = 0; i < PendingEntitySyncs.Count; i++)
                        {
                            if (PendingEntitySyncs[i].Entity.Initialized)
                            {
                                if (PendingEntitySyncs[i].ToGamer == null)
                                {
                                    LocalNetworkGamer l = ActiveSession.LocalGamers[0];
                                    int pid = PendingEntitySyncs[i].Entity.ControllingPlayer != null ? PendingEntitySyncs[i].Entity.ControllingPlayer.NetGamer.Id : -1;
                                    SendEntityCreationToClient(l, (short)pid,
                                        PendingEntitySyncs[i].Entity.Type, PendingEntitySyncs[i].Entity.ID,
                                        PendingEntitySyncs[i].Entity.IsImplemented, PendingEntitySyncs[i].Entity.EditorGUID);
                                    // For a broadcast, SentToGamers is filled only now, with the
                                    // gamers who are remote at send time.
                                    PendingEntitySyncs[i].Entity.SentToGamers.AddRange(ActiveSession.RemoteGamers);
                                }
                                else
                                {
                                    LocalNetworkGamer l = ActiveSession.LocalGamers[0];
                                    int pid = PendingEntitySyncs[i].Entity.ControllingPlayer != null ? PendingEntitySyncs[i].Entity.ControllingPlayer.NetGamer.Id : -1;
                                    SendEntityCreationToClient(l, (short)pid,
                                        PendingEntitySyncs[i].Entity.Type, PendingEntitySyncs[i].Entity.ID,
                                        PendingEntitySyncs[i].Entity.IsImplemented, PendingEntitySyncs[i].ToGamer,
                                        PendingEntitySyncs[i].Entity.EditorGUID);
                                }
                                // Forces a full state sync right after the creation message, so
                                // the new copy gets current values.
                                PendingEntitySyncs[i].Entity.ForceFullSync();
                                lock (FreeEntitySyncs) FreeEntitySyncs.Enqueue(PendingEntitySyncs[i]);
                                // Removing shifts the next record into slot i, so i is stepped
                                // back to check that slot on the next pass.
                                PendingEntitySyncs.RemoveAt(i);
                                i--;
                            }
                        }
                    }
                    UpdateSyncShadows();
                }
                // Session events such as a gamer leaving or the session ending are raised from
                // inside this call, and a handler may clear ActiveSession.
                ActiveSession.Update();
                // if we reset the network manager sometime within this update frame, it may already be null, which causes us to throw an error if
                // we don't check again here.
                if (ActiveSession != null)
                {
                    if (ActiveSession.SessionState != NetworkSessionState.Ended)
                        MessageManager.ReceiveMessagesFromGamers(ActiveSession.LocalGamers[0]);
                    // Loop starts at 1: gamer 0 was read above, and packets for the other local
                    // gamers are drained so they do not pile up.
                    for (int i = 1; i < ActiveSession.LocalGamers.Count; i++)
                    {
                        while (ActiveSession.LocalGamers[i].IsDataAvailable)
                        {
                            ActiveSession.LocalGamers[i].ReceiveData(PacketBurner, out BurnedGamer);
                            // Moving to the end discards any unread bytes, so each packet is
                            // skipped whole.
                            PacketBurner.Position = PacketBurner.Length;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Works in three steps: one packet with every local sync object that needs syncing, one
        /// reliable batch of queued method invokes, then running the method invokes that were
        /// received for local shadows.
        /// </summary>
        void UpdateSyncShadows()
        {
            INetworkSyncObject sObj;
            // The sync writer's lock is held from BeginSyncPacket to SendSyncPacket, so no other
            // writer can add to the packet halfway.
            lock (ParentModule.NetworkManager.MessageManager.SyncPacketWriter)
            {
                ParentModule.NetworkManager.MessageManager.BeginSyncPacket(SystemMessageTypes.ShadowSyncRequest);
                lock (ParentModule.ShadowManager.LocalNetworkObjects)
                {
                    for (int i = 0; i < ParentModule.ShadowManager.LocalNetworkObjects.Count; i++)
                    {
                        sObj = ParentModule.ShadowManager.LocalNetworkObjects[i];
                        if (sObj.RequiresNetworkSync)
                            ParentModule.NetworkManager.MessageManager.WriteSyncMessage(sObj);
                    }
                }
                ParentModule.NetworkManager.MessageManager.SendSyncPacket();
            }
            lock (MessageManager.PacketWriter)
            {
                if (ParentModule.ShadowManager.ActiveMethodInvokes > 0)
                {
                    //this should never go off because we have done a lock
                    if (MessageManager.PacketWriter.Length > 0) throw new Exception("Packet writer is currently in use!");

                    // Layout: the message type once, then a ShadowID and a method name for each
                    // queued invoke, in queue order.
                    MessageManager.PacketWriter.Write((UInt16)SystemMessageTypes.ShadowMethodInvoke);
                    for (int i = 0; i < ParentModule.ShadowManager.ActiveMethodInvokes; i++)
                    {
                        MessageManager.PacketWriter.Write(ParentModule.ShadowManager.PendingNetworkShadowMethodInvokes[i].ShadowID);
                        MessageManager.PacketWriter.Write(ParentModule.ShadowManager.PendingNetworkShadowMethodInvokes[i].MethodName);
                    }
                    LocalNetworkGamer mg = ActiveSession.LocalGamers[0];
                    mg.SendData(MessageManager.PacketWriter, SendDataOptions.Reliable);
                    // Only the count is reset; the invoke entries stay in the array and are
                    // overwritten the next time.
                    ParentModule.ShadowManager.ActiveMethodInvokes = 0;
                }
            }
            // Scans every slot of the fixed-size request queue, not just a count of filled ones.
            for (int i = 0; i < NetworkShadowManager.C_MESSAGE_QUEUE_LENGTH; i++)
            {
                if (ParentModule.ShadowManager.PendingLocalShadowMethodInvokeRequest[i].IsPending)
                {
                    if (ParentModule.ShadowManager.ActiveShadows.ContainsKey(
                        ParentModule.ShadowManager.PendingLocalShadowMethodInvokeRequest[i].Method.ShadowID))
                    {
                        INetworkShadowSyncObject obj = ParentModule.ShadowManager.ActiveShadows[
                            ParentModule.ShadowManager.PendingLocalShadowMethodInvokeRequest[i].Method.ShadowID];

                        // Looks up a public method by name on the shadow's runtime type and calls
                        // it with no arguments.
                        obj.GetType().GetMethod(ParentModule.ShadowManager.PendingLocalShadowMethodInvokeRequest[i].Method.MethodName).Invoke(obj, null);

                        ParentModule.ShadowManager.PendingLocalShadowMethodInvokeRequest[i].IsPending = false;
                    }
                    else
                    {
                        // A request for a shadow that does not exist yet waits one more Update. It
                        // is dropped once it has waited C_MAX_MESSAGE_PEND_DURATION updates.
                        ParentModule.ShadowManager.PendingLocalShadowMethodInvokeRequest[i]
                            .PendingDuration++;
                        if (ParentModule.ShadowManager.PendingLocalShadowMethodInvokeRequest[i]
                            .PendingDuration >= NetworkShadowManager.C_MAX_MESSAGE_PEND_DURATION)
                            ParentModule.ShadowManager.PendingLocalShadowMethodInvokeRequest[i].IsPending = false;

                    }
                }
            }
        }

        /// <summary>
        /// Disposes only the entity request manager; the session is closed by LeaveGame, not here.
        /// </summary>
        public void Dispose()
        {
            EntityRequestManager.Dispose();
        }
    }
}
