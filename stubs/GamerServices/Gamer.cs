/*
 * Stands in for XNA 3.1's Microsoft.Xna.Framework.GamerServices gamers (Xbox profiles and LIVE):
 * one local profile, signed in on PlayerIndex.One by GamerServicesComponent, not signed in to
 * LIVE, without online or purchase privileges.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.GamerServices
{
    public enum ControllerSensitivity
    {
        Low,
        Medium,
        High,
    }

    /// <summary>
    /// Rich presence shown to friends on LIVE; the code never names a value.
    /// </summary>
    public enum GamerPresenceMode
    {
        None,
    }

    /// <summary>
    /// A gamer's public profile (picture, motto, ...); the code only keeps it.
    /// </summary>
    public sealed class GamerProfile
    {
    }

    public sealed class GamerPresence
    {
        public GamerPresenceMode PresenceMode { get; set; }
        public int PresenceValue { get; set; }
    }

    /// <summary>
    /// A local profile offline: no online play, no purchases.
    /// </summary>
    public sealed class GamerPrivileges
    {
        public bool AllowOnlineSessions { get { return false; } }
        public bool AllowPurchaseContent { get { return false; } }
    }

    /// <summary>
    /// The profile's game settings; the dashboard default sensitivity is Medium.
    /// </summary>
    public sealed class GameDefaults
    {
        public ControllerSensitivity ControllerSensitivity { get { return ControllerSensitivity.Medium; } }
    }

    public abstract class Gamer
    {
        /// <summary>
        /// The profiles signed in on this machine.
        /// </summary>
        public static SignedInGamerCollection SignedInGamers { get; } = new SignedInGamerCollection(new List<SignedInGamer>());

        public string Gamertag { get; internal set; }
        public bool IsDisposed { get; internal set; }

        public IAsyncResult BeginGetProfile(AsyncCallback callback, object asyncState)
        {
            return CompletedAsyncResult.Complete(new GamerProfile(), callback, asyncState);
        }

        public GamerProfile EndGetProfile(IAsyncResult result)
        {
            return (GamerProfile)CompletedAsyncResult.ResultOf(result);
        }
    }

    public sealed class SignedInGamer : Gamer
    {
        public static event EventHandler<SignedInEventArgs> SignedIn;

        /// <summary>
        /// The local profile never signs out, so this is never raised.
        /// </summary>
        public static event EventHandler<SignedOutEventArgs> SignedOut
        {
            add { }
            remove { }
        }

        internal SignedInGamer(PlayerIndex playerIndex, string gamertag)
        {
            this.PlayerIndex = playerIndex;
            this.Gamertag = gamertag;
        }

        public PlayerIndex PlayerIndex { get; private set; }
        public bool IsGuest { get { return false; } }
        public bool IsSignedInToLive { get { return false; } }
        public GamerPrivileges Privileges { get; } = new GamerPrivileges();
        public GamerPresence Presence { get; } = new GamerPresence();
        public GameDefaults GameDefaults { get; } = new GameDefaults();

        internal void RaiseSignedIn()
        {
            if (SignedIn != null)
                SignedIn(null, new SignedInEventArgs(this));
        }
    }

    public sealed class SignedInGamerCollection : ReadOnlyCollection<SignedInGamer>
    {
        internal SignedInGamerCollection(IList<SignedInGamer> list)
            : base(list)
        {
        }

        /// <summary>
        /// The gamer signed in on that controller, or null.
        /// </summary>
        public SignedInGamer this[PlayerIndex index]
        {
            get
            {
                foreach (var gamer in this)
                    if (gamer.PlayerIndex == index)
                        return gamer;
                return null;
            }
        }

        internal void Add(SignedInGamer gamer)
        {
            this.Items.Add(gamer);
        }
    }

    public class SignedInEventArgs : EventArgs
    {
        public SignedInEventArgs(SignedInGamer gamer)
        {
            this.Gamer = gamer;
        }

        public SignedInGamer Gamer { get; private set; }
    }

    public class SignedOutEventArgs : EventArgs
    {
        public SignedOutEventArgs(SignedInGamer gamer)
        {
            this.Gamer = gamer;
        }

        public SignedInGamer Gamer { get; private set; }
    }
}
