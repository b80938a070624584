/*
 * Stands in for XNA 3.1's Guide (the Xbox system overlay: message boxes, storage device selector,
 * sign-in, marketplace). Nothing is ever drawn over the game: message boxes and the device
 * selector complete at once, and the game stays a trial unless test code sets SimulateTrialMode
 * to false.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Storage;

namespace Microsoft.Xna.Framework.GamerServices
{
    public enum MessageBoxIcon
    {
        Error,
        Warning,
    }

    public static class Guide
    {
        /// <summary>
        /// The game is unpaid: true unless test code sets it to false.
        /// </summary>
        public static bool SimulateTrialMode { get; set; } = true;

        public static bool IsTrialMode { get { return SimulateTrialMode; } }

        /// <summary>
        /// The overlay is never up.
        /// </summary>
        public static bool IsVisible { get { return false; } }

        /// <summary>
        /// Writes the message to the console and completes at once, answered with the focus button.
        /// </summary>
        public static IAsyncResult BeginShowMessageBox(PlayerIndex player, string title, string text, IEnumerable<string> buttons, int focusButton, MessageBoxIcon icon, AsyncCallback callback, object state)
        {
            Console.WriteLine("[Guide] {0}: {1}", title, text);
            return CompletedAsyncResult.Complete((int?)focusButton, callback, state);
        }

        public static int? EndShowMessageBox(IAsyncResult result)
        {
            return (int?)CompletedAsyncResult.ResultOf(result);
        }

        public static IAsyncResult BeginShowStorageDeviceSelector(PlayerIndex player, AsyncCallback callback, object state)
        {
            return CompletedAsyncResult.Complete(new StorageDevice(), callback, state);
        }

        public static IAsyncResult BeginShowStorageDeviceSelector(AsyncCallback callback, object state)
        {
            return CompletedAsyncResult.Complete(new StorageDevice(), callback, state);
        }

        public static StorageDevice EndShowStorageDeviceSelector(IAsyncResult result)
        {
            return (StorageDevice)CompletedAsyncResult.ResultOf(result);
        }

        /// <summary>
        /// No marketplace here: nothing changes.
        /// </summary>
        public static void ShowMarketplace(PlayerIndex player)
        {
        }

        /// <summary>
        /// The local profile is already signed in: nothing changes.
        /// </summary>
        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
        }
    }
}
