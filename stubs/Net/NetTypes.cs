/*
 * Stands in for the small types of XNA 3.1's Microsoft.Xna.Framework.Net (system link and LIVE
 * sessions): enums, event arguments, collections and the found-session list of the in-process
 * replacement in NetworkSession.cs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.Net
{
    public enum NetworkSessionType
    {
        Local,
        SystemLink,
        PlayerMatch,
    }

    public enum NetworkSessionState
    {
        Lobby,
        Playing,
        Ended,
    }

    public enum NetworkSessionEndReason
    {
        HostEndedSession,
    }

    /// <summary>
    /// Delivery guarantees; inside one process every packet arrives, in order.
    /// </summary>
    [Flags]
    public enum SendDataOptions
    {
        Reliable = 1,
        InOrder = 2,
        ReliableInOrder = Reliable | InOrder,
    }

    /// <summary>
    /// Search filter of BeginFind; the code passes none.
    /// </summary>
    public sealed class NetworkSessionProperties
    {
    }

    /// <summary>
    /// One machine (NetworkSession object) taking part in a session.
    /// </summary>
    public sealed class NetworkMachine
    {
        internal NetworkMachine()
        {
        }
    }

    /// <summary>
    /// A live view of a session's gamers.
    /// </summary>
    public sealed class GamerCollection<T> : ReadOnlyCollection<T>
        where T : NetworkGamer
    {
        internal GamerCollection(IList<T> list)
            : base(list)
        {
        }
    }

    /// <summary>
    /// A session found by NetworkSession.BeginFind, to be joined with BeginJoin.
    /// </summary>
    public sealed class AvailableNetworkSession
    {
        internal readonly SharedSession Session;
        internal readonly int MaxLocalGamers;

        internal AvailableNetworkSession(SharedSession session, int maxLocalGamers)
        {
            this.Session = session;
            this.MaxLocalGamers = maxLocalGamers;
        }
    }

    public sealed class AvailableNetworkSessionCollection : ReadOnlyCollection<AvailableNetworkSession>, IDisposable
    {
        internal AvailableNetworkSessionCollection(IList<AvailableNetworkSession> list)
            : base(list)
        {
        }

        /// <summary>
        /// Holds nothing to release.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class GamerJoinedEventArgs : EventArgs
    {
        public GamerJoinedEventArgs(NetworkGamer gamer)
        {
            this.Gamer = gamer;
        }

        public NetworkGamer Gamer { get; private set; }
    }

    public class GamerLeftEventArgs : EventArgs
    {
        public GamerLeftEventArgs(NetworkGamer gamer)
        {
            this.Gamer = gamer;
        }

        public NetworkGamer Gamer { get; private set; }
    }

    public class GameStartedEventArgs : EventArgs
    {
    }

    public class NetworkSessionEndedEventArgs : EventArgs
    {
        public NetworkSessionEndedEventArgs(NetworkSessionEndReason endReason)
        {
            this.EndReason = endReason;
        }

        public NetworkSessionEndReason EndReason { get; private set; }
    }

    /// <summary>
    /// A LIVE game invite accepted from the Guide; there are no invites here.
    /// </summary>
    public class InviteAcceptedEventArgs : EventArgs
    {
    }
}
