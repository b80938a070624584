/*
 * Swaps best times with other players over LIVE by alternating two phases that Update drives. In
 * the sharing phase it keeps finding player-match sessions, joins a random one, sends one
 * best-times packet to its host and leaves, until a timer runs out. In the receiving phase it
 * hosts a session and passes incoming packets to BestTimesManager until its own timer expires. An
 * idle pause separates the phases, and LastAction decides which phase comes next. Update and the
 * async callbacks share the static session, status and timer.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

using PrireBex;
using PrireBex.Game;
using PrireBex.Settings;

using RabidGophers.Game;

namespace RabidGophers
{
    static class BestTimesNetworkShare
    {
        #region Constant Variables

        private const Byte C_SHAREMESSAGE_ID = 1;

        /// <summary>
        /// Timer lengths, counted down in the same units Update's elapsed uses: the pause after a
        /// phase ends, the sharing phase and the receiving phase.
        /// </summary>
        private const Single C_IDLE_DELAY = 25;
        private const Single C_SHARE_DELAY = 120;
        private const Single C_RECEIVE_DELAY = 300;

        #endregion
        #region Networking Variables

        private static NetworkSession CurrentSession;

        private static PacketWriter ShareWriter = new PacketWriter();
        private static PacketReader ShareReader = new PacketReader();

        #endregion

        private static Single CurrentDelay;
        private static NetworkGamer LastShare;

        #region Properties

        /// <summary>
        /// ReturnToIdleState copies Status here; after an idle or receiving phase Update starts
        /// sharing, and after a sharing phase it starts receiving.
        /// </summary>
        private static BestTimesNetworkShareStatus LastAction = BestTimesNetworkShareStatus.Idle;
        public static BestTimesNetworkShareStatus Status { get; private set; }

        #endregion

        #region Main Logic

        public static void Update(float elapsed)
        {
            if (!Guide.IsTrialMode && PrireBex.Settings.Game.EnableNetworkSharing)
            {
                // Any signed-in gamer who is off LIVE or lacks online-session privileges skips the
                // whole update, timer included.
                foreach (SignedInGamer g in Gamer.SignedInGamers)
                    if (!g.IsSignedInToLive || !g.Privileges.AllowOnlineSessions) return;

                // Trace: sharing ends with Status Idle and CurrentDelay 25; the else branch counts
                // it down, and at zero ReceiveTimes starts a 300-long receiving phase.
                if (Status == BestTimesNetworkShareStatus.Idle && CurrentDelay <= 0f)
                {
                    if (LastAction == BestTimesNetworkShareStatus.Idle || LastAction == BestTimesNetworkShareStatus.Receiving)
                    {
                        // Set before ShareTimes, which only searches while this is positive; it
                        // bounds the whole run of find-join-send loops, and the else branch below
                        // counts it down during that run.
                        CurrentDelay = C_SHARE_DELAY;
                        ShareTimes();
                    }
                    else if (LastAction == BestTimesNetworkShareStatus.Sharing)
                    {
                        ReceiveTimes();
                    }
                }
                else if (CurrentDelay > 0f)
                    CurrentDelay -= elapsed;

                if (Status == BestTimesNetworkShareStatus.Receiving)
                {
                    if (CurrentDelay <= 0f)
                        ReturnToIdleState();
                    else if (CurrentSession != null)
                    {
                        // CurrentSession stays null until EndCreateShareServer stores it, so until
                        // then only the timeout ends the phase; an ended session ends it early.
                        if (CurrentSession.SessionState == NetworkSessionState.Ended)
                            ReturnToIdleState();
                        else
                        {
                            CurrentSession.Update();
                            if (CurrentSession.LocalGamers[0].IsDataAvailable)
                            {
                                CurrentSession.LocalGamers[0].ReceiveData(ShareReader, out LastShare);
                                Byte MessageType = ShareReader.ReadByte();
                                if (MessageType == C_SHAREMESSAGE_ID)
                                {
                                    BestTimesManager.ReadNetworkShare(ShareReader);
                                }
                            }
                        }
                    }
                }
            }
        }

        #endregion
        #region Network Logic

        /// <summary>
        /// Phase and timer are set first, so the phase still times out if creation never finishes;
        /// the request is for a player match with up to 4 local and 31 total gamers.
        /// </summary>
        private static void ReceiveTimes()
        {
            Status = BestTimesNetworkShareStatus.Receiving;
            CurrentDelay = C_RECEIVE_DELAY;
            NetworkSession.BeginCreate(NetworkSessionType.PlayerMatch, 4, 31, EndCreateShareServer, null);
        }

        /// <summary>
        /// A failed create ends the phase at once with LastAction Receiving, so sharing comes next.
        /// </summary>
        public static void EndCreateShareServer(IAsyncResult result)
        {
            try
            {
                CurrentSession = NetworkSession.EndCreate(result);
            }
            catch { ReturnToIdleState(); }
        }

        private static void ReturnToIdleState()
        {
            if (CurrentSession != null)
            {
                CurrentSession.Dispose();
                CurrentSession = null;
            }
            LastAction = Status;
            Status = BestTimesNetworkShareStatus.Idle;
            CurrentDelay = C_IDLE_DELAY;
        }

        /// <summary>
        /// One step of the sharing loop, re-entered by both callbacks; once the timer reaches zero
        /// it ends the phase instead of searching again.
        /// </summary>
        private static void ShareTimes()
        {
            Status = BestTimesNetworkShareStatus.Sharing;
            if (CurrentDelay > 0f)
                NetworkSession.BeginFind(NetworkSessionType.PlayerMatch, 4, null, EndFindShareServer, null);
            else
                ReturnToIdleState();
        }

        public static void EndFindShareServer(IAsyncResult result)
        {
            try
            {
                AvailableNetworkSessionCollection sessions = NetworkSession.EndFind(result);
                // No sessions means an immediate new search; otherwise DreamRandom picks one to
                // join. Any exception ends the phase.
                if (sessions.Count == 0)
                    ShareTimes();
                else
                {
                    Int32 id = DreamRandom.Integer(0, sessions.Count);
                    NetworkSession.BeginJoin(sessions[id], EndJoinShareServer, null);
                }
                sessions.Dispose();
            }
            catch { ReturnToIdleState(); }
        }

        public static void EndJoinShareServer(IAsyncResult result)
        {
            try
            {
                CurrentSession = NetworkSession.EndJoin(result);
                if (CurrentSession != null)
                {
                    // Packet layout: the message ID byte, then BestTimesManager's data, sent
                    // reliably to the host only.
                    if (CurrentSession.SessionState != NetworkSessionState.Ended)
                    {
                        ShareWriter.Write(C_SHAREMESSAGE_ID);
                        BestTimesManager.WriteNetworkShare(ShareWriter);
                        CurrentSession.LocalGamers[0].SendData(ShareWriter, SendDataOptions.ReliableInOrder, CurrentSession.Host);
                    }
                    CurrentSession.Update();
                    CurrentSession.Dispose();
                    CurrentSession = null;
                }
            }
            catch
            {
                if (CurrentSession != null)
                {
                    CurrentSession.Dispose();
                    CurrentSession = null;
                }
            }
            // Runs after success or failure, so the loop goes on to another search until the timer
            // runs out.
            ShareTimes();
        }

        #endregion
    }
}
