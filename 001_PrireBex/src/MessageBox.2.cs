using PrireBex;
using PrireBex.Drawing;
using PrireBex.Game;
using PrireBex.Sound;
using Microsoft.Xna.Framework.Graphics;
using System;
using Microsoft.Xna.Framework;
using PrireBex.Drawing.Devices;



namespace PrireBex
{
    // Button layouts that re used to determine button control types in a message box
    public enum MessageBoxButtonLayout
    {
        OK,
        OKCancel,
        YesNo
    }

    // Delegate that has the messagebox activation result
    public delegate void MessageBoxResponseDelegate(MessageBoxResult result);


    /// <summary>
    /// NEW: Stores all information required to display a message box without requiring multiple instances of the message box
    /// on the screen to display them.
    /// </summary>
    class MessageBoxInstance
    {
        /// <summary>
        /// Determins if the message is active currently and being displayed.
        /// </summary>
        public bool IsActive;


        /// <summary>
        /// Determines if the message box is currently fading out and a different instance is active.
        /// </summary>
        public bool IsFadingOut;


        /// <summary>
        /// The current alpha amount, 0 means none at all and 1 is fully alpha.
        /// </summary>
        public float Alpha;


        /// <summary>
        /// The index of the gamer to limit control access to.
        /// </summary>
        public PlayerIndex? Index;


        /// <summary>
        /// The message to send to the user in plain text format.
        /// </summary>
        public TextElement Message;


        /// <summary>
        /// The message type (OK, Yes/No, etc)
        /// </summary>
        public MessageBoxButtonLayout ButtonLayout;


        /// <summary>
        /// The event to execute when a button completes a response.
        /// </summary>
        public MessageBoxResponseDelegate Delegate;
    }
}
