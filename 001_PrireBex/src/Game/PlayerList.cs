/*
 * Holds the game's players in a list that locks on itself while adding, iterating, searching or
 * clearing, so game-loop and network code can share one instance. Players are found by
 * NetworkGamer reference, by that gamer's byte Id, by local PlayerIndex or by the IsHost flag, and
 * each lookup returns the first match or null. The batch methods forward update, network send and
 * reset calls to every player. The presence methods act on the signed-in gamer profiles rather
 * than on the list's contents.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework;
using PrireBex.Networking.Messaging.Messages;

namespace PrireBex.Game
{
    /// <summary>
    /// Container for players. Shouldn't be manipulated directly by users.
    /// </summary>
    public class PlayerList : List<Player>
    {
        /// <summary>
        /// Adds a player to the container. Duplicate players are ignored.
        /// </summary>
        /// <param name="p"></param>
        public new void Add(Player p)
        {
            // Locks on the list object itself, the same object every other locking method here
            // uses. This method hides List<Player>.Add, so the duplicate check runs only when it
            // is called through a PlayerList reference. Duplicates are judged by List.Contains on
            // Player.
            lock (this)
            {
                if (this.Contains(p))
                    return;

                base.Add(p);
            }
        }

        /// <summary>
        /// Sorts the players by network gamer.
        /// </summary>
        public void SortPlayersByNetworkGamer()
        {
            lock (this)
            {
                Sort(NetworkGamerSortMethod);
            }
        }

        private int NetworkGamerSortMethod(Player p1, Player p2)
        {
            // A player without a NetGamer compares equal to every other player, so such players
            // have no defined position. Otherwise the lower Id sorts first: Ids 3 and 1 give a
            // positive result and the Id 1 player moves ahead.
            if (p1.NetGamer == null || p2.NetGamer == null)
                return 0;

            return p1.NetGamer.Id.CompareTo(p2.NetGamer.Id);
        }

        /// <summary>
        /// Update all local players.
        /// </summary>
        /// <param name="elapsed"></param>
        public void UpdatePlayers(float elapsed)
        {
            lock (this)
            {
                for (int i = 0; i < Count; i++)
                {
                    // Only players with IsLocal set receive UpdateLocal, and elapsed is passed
                    // through unchanged.
                    if (this[i].IsLocal)
                        this[i].UpdateLocal(elapsed);
                }
            }
        }

        /// <summary>
        /// Send network information on all players locally.
        /// </summary>
        public void SendNetworkInformation()
        {
            lock (this)
            {
                for (int i = 0; i < Count; i++)
                {
                    // Every player is called, local or not, and the per-player method decides what
                    // to send.
                    this[i].SendNetworkInformation();
                }
            }
        }

        /// <summary>
        /// Resets all player states to round reset state.
        /// </summary>
        public void ResetRoundStates()
        {
            lock (this)
            {
                for (int i = 0; i < Count; i++)
                {
                    this[i].ResetRoundStates();
                }
            }
        }

        /// <summary>
        /// Resets all player states to game reset state.
        /// </summary>
        public void ResetAllStates()
        {
            lock (this)
            {
                for (int i = 0; i < Count; i++)
                {
                    this[i].ResetAllStates();
                }
            }
        }

        /// <summary>
        /// Returns a player by network gamer.
        /// </summary>
        public Player GetPlayer(NetworkGamer gamer)
        {
            lock (this)
            {
                for (int i = 0; i < Count; i++)
                {
                    // Compares with ==, so it matches on the NetworkGamer reference. Returning
                    // from inside the lock still releases it.
                    if (this[i].NetGamer == gamer)
                        return this[i];
                }
            }
            return null;
        }

        public void SetPresenceMode(GamerPresenceMode mode)
        {
            // Walks PlayerIndex One through Four by incrementing the enum. SignedInGamers yields
            // null for an index with nobody signed in, and that index is skipped. Every signed-in
            // profile gets the mode whether or not it has a Player in this list.
            for (PlayerIndex i = PlayerIndex.One; i <= PlayerIndex.Four; i++)
            {
                SignedInGamer g = Gamer.SignedInGamers[i];
                if (g != null)
                {
                    g.Presence.PresenceMode = mode;
                }
            }
        }

        public void SetPresenceMode(GamerPresenceMode mode, int value)
        {
            for (PlayerIndex i = PlayerIndex.One; i <= PlayerIndex.Four; i++)
            {
                SignedInGamer g = Gamer.SignedInGamers[i];
                if (g != null)
                {
                    g.Presence.PresenceMode = mode;
                    g.Presence.PresenceValue = value;
                }
            }
        }

        /// <summary>
        /// Gets a player with the specified network id.
        /// </summary>
        public Player GetPlayer(byte gamerid)
        {
            lock (this)
            {
                for (int i = 0; i < Count; i++)
                {
                    // Players with no NetGamer are skipped, so a byte Id never matches them.
                    if ((this[i].NetGamer != null) && (this[i].NetGamer.Id == gamerid))
                        return this[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Gets a player with the specified player index.
        /// </summary>
        public Player GetPlayer(PlayerIndex index)
        {
            lock (this)
            {
                for (int i = 0; i < Count; i++)
                {
                    // Both IsLocal and the index must match, so remote players are never returned.
                    if (this[i].IsLocal && this[i].LocalPlayerIndex == index)
                        return this[i];
                }
            }
            return null;
        }


        /// <summary>
        /// Gets the host.
        /// </summary>
        public Player GetHost()
        {
            lock (this)
            {
                foreach (Player p in this)
                {
                    // The first player flagged IsHost is returned.
                    if (p.IsHost)
                        return p;
                }
            }
            return null;
        }

        /// <summary>
        /// Removes all players.
        /// </summary>
        public void RemoveAll()
        {
            lock (this)
            {
                Clear();
            }
        }

        /// <summary>
        /// Removes a player corresponding with this gamer.
        /// </summary>
        /// <param name="gamer"></param>
        public void Remove(NetworkGamer gamer)
        {
            lock (this)
            {
                for (int i = 0; i < Count; i++)
                {
                    if (this[i].NetGamer == gamer)
                        RemoveAt(i--);
                }
            }
        }

    }
}
