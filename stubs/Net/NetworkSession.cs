/*
 * Stands in for XNA 3.1's NetworkSession (system link and LIVE sessions) with a working
 * replacement inside one process, without sockets. Create makes a session and hosts it; Find
 * lists the sessions of this process that have not ended; Join makes another NetworkSession
 * object (another machine) on the same session. Each machine enters with its signed-in gamers,
 * and SendData puts the packet into the receive queues of the recipients' machines. Events
 * (GamerJoined, GamerLeft, SessionEnded) are queued and raised by Update, for every machine and
 * for its own gamers as well. When the host leaves, the session ends for everyone.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    /// <summary>
    /// The state the machines of one session share.
    /// </summary>
    internal sealed class SharedSession
    {
        /// <summary>
        /// Sessions that have not ended, for Find. Also the lock of all session state.
        /// </summary>
        internal static readonly List<SharedSession> Open = new List<SharedSession>();

        internal readonly NetworkSessionType Type;
        internal readonly List<NetworkSession> Machines = new List<NetworkSession>();
        /// <summary>
        /// Every gamer of the session, as the machine it plays on sees it.
        /// </summary>
        internal readonly List<LocalNetworkGamer> Gamers = new List<LocalNetworkGamer>();
        internal NetworkSessionState State = NetworkSessionState.Lobby;
        internal NetworkSession Host;
        internal byte HostId;
        internal byte NextId;

        internal SharedSession(NetworkSessionType type)
        {
            this.Type = type;
        }
    }

    public sealed class NetworkSession : IDisposable
    {
        private static readonly object Sync = SharedSession.Open;

        internal readonly SharedSession Shared;
        internal readonly NetworkMachine OwnMachine = new NetworkMachine();

        private readonly List<NetworkGamer> All = new List<NetworkGamer>();
        private readonly List<LocalNetworkGamer> Local = new List<LocalNetworkGamer>();
        private readonly List<NetworkGamer> Remote = new List<NetworkGamer>();
        private readonly Queue<Action> PendingEvents = new Queue<Action>();
        private bool IsEnded = false;
        private bool IsDisposed = false;

        private int BytesSentThisSecond = 0;
        private int BytesReceivedThisSecond = 0;
        private DateTime SecondStart = DateTime.UtcNow;

        private NetworkSession(SharedSession shared)
        {
            this.Shared = shared;
            this.AllGamers = new GamerCollection<NetworkGamer>(All);
            this.LocalGamers = new GamerCollection<LocalNetworkGamer>(Local);
            this.RemoteGamers = new GamerCollection<NetworkGamer>(Remote);
        }

        #region Events

        /// <summary>
        /// Invites come from LIVE, which is not here, so this is never raised.
        /// </summary>
        public static event EventHandler<InviteAcceptedEventArgs> InviteAccepted
        {
            add { }
            remove { }
        }

        public event EventHandler<GamerJoinedEventArgs> GamerJoined;
        public event EventHandler<GamerLeftEventArgs> GamerLeft;
        public event EventHandler<NetworkSessionEndedEventArgs> SessionEnded;

        /// <summary>
        /// Nothing starts a game (NetworkSession.StartGame is never called), so this is never raised.
        /// </summary>
        public event EventHandler<GameStartedEventArgs> GameStarted
        {
            add { }
            remove { }
        }

        #endregion

        #region Properties

        public GamerCollection<NetworkGamer> AllGamers { get; private set; }
        public GamerCollection<LocalNetworkGamer> LocalGamers { get; private set; }
        public GamerCollection<NetworkGamer> RemoteGamers { get; private set; }

        public NetworkGamer Host
        {
            get
            {
                lock (Sync)
                {
                    foreach (var gamer in All)
                        if (gamer.IsHost)
                            return gamer;
                    return null;
                }
            }
        }

        public bool IsHost { get { return Shared.Host == this; } }
        public NetworkSessionState SessionState { get { return IsEnded ? NetworkSessionState.Ended : Shared.State; } }
        public NetworkSessionType SessionType { get { return Shared.Type; } }
        public int BytesPerSecondSent { get; private set; }
        public int BytesPerSecondReceived { get; private set; }

        #endregion

        #region Create, Find, Join

        /// <summary>
        /// Hosts a new session, entered by up to maxLocalGamers signed-in gamers.
        /// </summary>
        public static NetworkSession Create(NetworkSessionType sessionType, int maxLocalGamers, int maxGamers)
        {
            var session = new NetworkSession(new SharedSession(sessionType));
            lock (Sync)
            {
                session.Shared.Host = session;
                SharedSession.Open.Add(session.Shared);
                session.Enter(maxLocalGamers);
            }
            return session;
        }

        public static IAsyncResult BeginCreate(NetworkSessionType sessionType, int maxLocalGamers, int maxGamers, AsyncCallback callback, object asyncState)
        {
            return CompletedAsyncResult.Complete(Create(sessionType, maxLocalGamers, maxGamers), callback, asyncState);
        }

        public static NetworkSession EndCreate(IAsyncResult result)
        {
            return (NetworkSession)CompletedAsyncResult.ResultOf(result);
        }

        /// <summary>
        /// Lists the sessions of this type in this process that have not ended.
        /// </summary>
        public static IAsyncResult BeginFind(NetworkSessionType sessionType, int maxLocalGamers, NetworkSessionProperties searchProperties, AsyncCallback callback, object asyncState)
        {
            var found = new List<AvailableNetworkSession>();
            lock (Sync)
            {
                foreach (var shared in SharedSession.Open)
                    if (shared.Type == sessionType)
                        found.Add(new AvailableNetworkSession(shared, maxLocalGamers));
            }
            return CompletedAsyncResult.Complete(new AvailableNetworkSessionCollection(found), callback, asyncState);
        }

        public static AvailableNetworkSessionCollection EndFind(IAsyncResult result)
        {
            return (AvailableNetworkSessionCollection)CompletedAsyncResult.ResultOf(result);
        }

        /// <summary>
        /// Joins as a new machine with up to the maxLocalGamers given to BeginFind. A session that
        /// has ended meanwhile gives a session already in the Ended state.
        /// </summary>
        public static IAsyncResult BeginJoin(AvailableNetworkSession availableSession, AsyncCallback callback, object asyncState)
        {
            var session = new NetworkSession(availableSession.Session);
            lock (Sync)
            {
                if (SharedSession.Open.Contains(session.Shared))
                    session.Enter(availableSession.MaxLocalGamers);
                else
                    session.IsEnded = true;
            }
            return CompletedAsyncResult.Complete(session, callback, asyncState);
        }

        public static NetworkSession EndJoin(IAsyncResult result)
        {
            return (NetworkSession)CompletedAsyncResult.ResultOf(result);
        }

        /// <summary>
        /// No invite can have been accepted (see InviteAccepted): there is nothing to join.
        /// </summary>
        public static NetworkSession JoinInvited(int maxLocalGamers)
        {
            return null;
        }

        /// <summary>
        /// Adds this machine and its gamers; every machine learns of each new gamer, and this one
        /// of the gamers already there. Called under the lock.
        /// </summary>
        private void Enter(int maxLocalGamers)
        {
            Shared.Machines.Add(this);
            foreach (var gamer in Shared.Gamers)
                AddGamer(gamer);

            for (int i = 0; i < Gamer.SignedInGamers.Count && i < maxLocalGamers; i++)
            {
                var gamer = new LocalNetworkGamer(this, Shared.NextId++, Gamer.SignedInGamers[i]);
                // The host is the hosting machine's first gamer.
                if (IsHost && Local.Count == 0)
                    Shared.HostId = gamer.Id;

                Shared.Gamers.Add(gamer);
                foreach (var machine in Shared.Machines)
                    machine.AddGamer(gamer);
            }
        }

        /// <summary>
        /// Adds this machine's view of a gamer (the gamer itself if it plays here).
        /// </summary>
        private void AddGamer(LocalNetworkGamer gamer)
        {
            var view = gamer.Session == this ? gamer : new NetworkGamer(this, gamer.Id, gamer.Gamertag, gamer.Machine);
            All.Add(view);
            if (view == gamer)
                Local.Add(gamer);
            else
                Remote.Add(view);

            PendingEvents.Enqueue(() =>
            {
                if (GamerJoined != null)
                    GamerJoined(this, new GamerJoinedEventArgs(view));
            });
        }

        #endregion

        #region Data

        /// <summary>
        /// Delivers a packet to one gamer, or (recipient null) to every gamer of the session, each
        /// receiving it from its own machine's view of the sender.
        /// </summary>
        internal void Send(LocalNetworkGamer sender, byte[] data, NetworkGamer recipient)
        {
            lock (Sync)
            {
                foreach (var target in Shared.Gamers)
                {
                    if (recipient != null && target.Id != recipient.Id)
                        continue;

                    target.Deliver(data, target.Session.FindGamer(sender.Id));
                    Interlocked.Add(ref BytesSentThisSecond, data.Length);
                }
            }
        }

        internal void CountReceived(int bytes)
        {
            Interlocked.Add(ref BytesReceivedThisSecond, bytes);
        }

        private NetworkGamer FindGamer(byte id)
        {
            foreach (var gamer in All)
                if (gamer.Id == id)
                    return gamer;
            return null;
        }

        #endregion

        #region Update, End, Dispose

        /// <summary>
        /// Raises the queued events and, once a second, updates the byte rates.
        /// </summary>
        public void Update()
        {
            var now = DateTime.UtcNow;
            if (now - SecondStart >= TimeSpan.FromSeconds(1))
            {
                BytesPerSecondSent = Interlocked.Exchange(ref BytesSentThisSecond, 0);
                BytesPerSecondReceived = Interlocked.Exchange(ref BytesReceivedThisSecond, 0);
                SecondStart = now;
            }

            while (true)
            {
                Action raise;
                lock (Sync)
                {
                    if (PendingEvents.Count == 0)
                        break;
                    raise = PendingEvents.Dequeue();
                }
                raise();
            }
        }

        /// <summary>
        /// Returns the session from Playing to the lobby.
        /// </summary>
        public void EndGame()
        {
            lock (Sync)
                Shared.State = NetworkSessionState.Lobby;
        }

        /// <summary>
        /// Leaves the session. The host leaving ends it for every machine (HostEndedSession);
        /// otherwise the others see this machine's gamers leave.
        /// </summary>
        public void Dispose()
        {
            lock (Sync)
            {
                if (IsDisposed)
                    return;
                IsDisposed = true;
                IsEnded = true;

                Shared.Machines.Remove(this);
                foreach (var gamer in All)
                    gamer.IsDisposed = true;
                foreach (var gamer in Local)
                    Shared.Gamers.Remove(gamer);

                if (IsHost)
                {
                    SharedSession.Open.Remove(Shared);
                    foreach (var machine in Shared.Machines)
                        machine.End(NetworkSessionEndReason.HostEndedSession);
                }
                else
                {
                    foreach (var machine in Shared.Machines)
                        foreach (var gamer in Local)
                            machine.RemoveGamer(gamer.Id);
                }
            }
        }

        private void End(NetworkSessionEndReason reason)
        {
            IsEnded = true;
            PendingEvents.Enqueue(() =>
            {
                if (SessionEnded != null)
                    SessionEnded(this, new NetworkSessionEndedEventArgs(reason));
            });
        }

        private void RemoveGamer(byte id)
        {
            var view = FindGamer(id);
            All.Remove(view);
            Remote.Remove(view);
            view.IsDisposed = true;
            PendingEvents.Enqueue(() =>
            {
                if (GamerLeft != null)
                    GamerLeft(this, new GamerLeftEventArgs(view));
            });
        }

        #endregion
    }
}
