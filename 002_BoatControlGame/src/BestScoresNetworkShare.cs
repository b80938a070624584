/*
 * Shares best scores with other players over Xbox LIVE by alternating two phases, both driven by
 * Update each frame. In the sharing phase it searches for a player match session, joins one and
 * sends the local best scores to its host. In the receiving phase it hosts such a session and
 * reads the scores sent to it. After each phase ReturnToIdleState pauses for 25 seconds and
 * records the phase that ended, so the next phase is the other one. Update and the asynchronous
 * callbacks share the static session, status and countdown, and trial mode or a gamer without LIVE
 * or online privileges drops the share back to idle.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.GamerServices;

namespace BoatControl.Game
{
    static class BestScoresNetworkShare
    {
        /// <summary>
        /// First byte of every packet; the host reads scores only when a packet starts with this
        /// value.
        /// </summary>
        const byte C_SHAREMESSAGE_ID = 1;
        /// <summary>
        /// All three are seconds, counted down by Update: the pause between phases, the time
        /// allowed for finding and joining a host, and how long a hosted session stays open.
        /// </summary>
        const float C_IDLE_DELAY = 25;
        const float C_SHARE_DELAY = 120;
        const float C_RECEIVE_DELAY = 300;

        public static BestScoresNetworkShareStatus Status { get; private set; }

        static NetworkSession CurrentSession;
        /// <summary>
        /// Countdown for the current status; it starts at zero, so the first Update begins sharing
        /// at once.
        /// </summary>
        static float CurrentDelay = 0;
        static NetworkGamer LastShare;
        /// <summary>
        /// Phase that ended most recently; it chooses the next phase, so sharing and receiving take
        /// turns.
        /// </summary>
        static BestScoresNetworkShareStatus LastAction = BestScoresNetworkShareStatus.Idle;

        static PacketWriter ShareWriter = new PacketWriter();
        static PacketReader ShareReader = new PacketReader();

        public static void Update(float elapsed)
        {
            if (Guide.IsTrialMode || SignedInGamer.SignedInGamers.Count <= 0)
            {
                if (Status != BestScoresNetworkShareStatus.Idle)
                    ReturnToIdleState();
                return;    // We need at least one signed in to work!
            }
            // Every signed-in gamer, not just one, must be on LIVE with online sessions allowed.
            for (int i = 0; i < SignedInGamer.SignedInGamers.Count; i++)
            {
                SignedInGamer g = SignedInGamer.SignedInGamers[i];
                if (!g.IsSignedInToLive || !g.Privileges.AllowOnlineSessions)
                {
                    if (Status != BestScoresNetworkShareStatus.Idle)
                        ReturnToIdleState();
                    return;
                }
            }

            // The 120 second budget is set before ShareScores, which searches only while the
            // countdown is positive.
            if (Status == BestScoresNetworkShareStatus.Idle && CurrentDelay <= 0)
            {
                if (LastAction == BestScoresNetworkShareStatus.Idle || LastAction == BestScoresNetworkShareStatus.Receiving)
                {
                    CurrentDelay = C_SHARE_DELAY;
                    ShareScores();
                }
                else if (LastAction == BestScoresNetworkShareStatus.Sharing)
                    ReceiveScores();
            }
            else if (CurrentDelay > 0)
                CurrentDelay -= elapsed;

            if (Status == BestScoresNetworkShareStatus.Receiving)
            {
                if (CurrentDelay <= 0)
                    ReturnToIdleState();
                else if (CurrentSession != null)
                {
                    if (CurrentSession.SessionState == NetworkSessionState.Ended)
                        ReturnToIdleState();
                    else
                    {
                        CurrentSession.Update();
                        // Only the first local gamer receives, and only one packet is read per
                        // frame.
                        if (CurrentSession.LocalGamers[0].IsDataAvailable)
                        {
                            CurrentSession.LocalGamers[0].ReceiveData(ShareReader, out LastShare);
                            if (ShareReader.ReadByte() == C_SHAREMESSAGE_ID)
                                BestScoresManager.ReadNetworkShare(ShareReader);
                        }
                    }
                }
            }
        }

        static void ReceiveScores()
        {
            Status = BestScoresNetworkShareStatus.Receiving;
            CurrentDelay = C_RECEIVE_DELAY;
            // Hosts a player match for up to 4 local and 31 total gamers; Update reads from the
            // session only after EndCreateShareServer has stored it.
            NetworkSession.BeginCreate(NetworkSessionType.PlayerMatch, 4, 31, EndCreateShareServer, null);
            Console.WriteLine("Creating share server");
        }
        public static void EndCreateShareServer(IAsyncResult result)
        {
            try
            {
                NetworkSession session = NetworkSession.EndCreate(result);

                // The share may have gone idle while the server was being created.
                if (Status == BestScoresNetworkShareStatus.Receiving)
                    CurrentSession = session;
                else
                    session.Dispose();
                Console.WriteLine("Finished creating share server");
            }
            catch
            {
                ReturnToIdleState();
            }
        }
        static void ReturnToIdleState()
        {
            if (CurrentSession != null)
            {
                CurrentSession.Dispose();
                CurrentSession = null;
            }
            // Recording the status being left makes the next phase the opposite one: leaving
            // Receiving leads to a share, and leaving Sharing leads to hosting.
            LastAction = Status;
            Status = BestScoresNetworkShareStatus.Idle;
            CurrentDelay = C_IDLE_DELAY;
        }
        static void ShareScores()
        {
            Status = BestScoresNetworkShareStatus.Sharing;
            // Also runs after an empty search or a failed join, so searching repeats until the
            // share budget runs out.
            if (CurrentDelay > 0)
                NetworkSession.BeginFind(NetworkSessionType.PlayerMatch, 4, null, EndFindShareServer, null);
            else
                ReturnToIdleState();
        }
        public static void EndFindShareServer(IAsyncResult result)
        {
            try
            {
                AvailableNetworkSessionCollection sessions = NetworkSession.EndFind(result);
                if (sessions.Count == 0)
                    ShareScores();
                else
                {
                    // Picks one of the found sessions with DreamRandom.Integer and starts joining
                    // it.
                    int id = PrireBex.DreamRandom.Integer(0, sessions.Count);
                    NetworkSession.BeginJoin(sessions[id], EndJoinShareServer, null);
                }
                // The collection is disposed only after BeginJoin has been given the chosen
                // session.
                sessions.Dispose();
            }
            catch
            {
                ReturnToIdleState();
            }
        }
        public static void EndJoinShareServer(IAsyncResult result)
        {
            try
            {
                CurrentSession = NetworkSession.EndJoin(result);
                if (CurrentSession != null && CurrentSession.SessionState != NetworkSessionState.Ended)
                {
                    // The ID byte goes first because the host checks it before it reads any
                    // scores.
                    ShareWriter.Write(C_SHAREMESSAGE_ID);
                    BestScoresManager.WriteNetworkShare(ShareWriter);
                    CurrentSession.LocalGamers[0].SendData(ShareWriter, SendDataOptions.ReliableInOrder, CurrentSession.Host);
                }
                // Updating the session lets it send the queued packet before the session is
                // disposed.
                CurrentSession.Update();
                CurrentSession.Dispose();
                CurrentSession = null;

                // A finished share, whether or not data was sent, goes idle with Sharing as the
                // last action, so the next phase hosts.
                ReturnToIdleState();
            }
            catch
            {
                // A failed join disposes any partial session and searches again while the share
                // budget lasts.
                if (CurrentSession != null)
                {
                    CurrentSession.Dispose();
                    CurrentSession = null;
                }
                ShareScores();
            }
        }
    }
}
