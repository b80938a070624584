/*
 * Shows pop-up messages from a fixed pool of 25 instances. Each one fades in, reads A or B for its
 * answer, passes the answer to its responder, then fades out and returns to the pool. Initialize
 * must run first: it loads the fonts, builds the pool and stores the owning module, and Customize
 * can then restyle everything. Show takes a free instance, Update drives the fading and input
 * every frame, and Draw renders each shown instance with the shared button text for its layout.
 * IsVisible is true while any instance is out of the free queue.
 */
using System;
using Microsoft.Xna.Framework;
using PrireBex.Game;
using PrireBex.Drawing;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace PrireBex
{
    public static class MessageBox
    {
        #region Constants
        /// <summary>
        /// Each fade takes 0.2 seconds: alpha changes by elapsed / 0.2 per update, so at about
        /// 0.0167 seconds per update a fade spans roughly 12 updates.
        /// </summary>
        private const float C_FADE_DELAY = 0.2f;        // This is in seconds
        #endregion Constants

        #region Static Variables
        /// <summary>
        /// Fixed capacity of 25. Show throws once all of them are taken, and comparing the
        /// free-queue count with this length decides visibility.
        /// </summary>
        private static MessageBoxInstance[] Instances = new MessageBoxInstance[25];
        private static Queue<MessageBoxInstance> FreeInstances = new Queue<MessageBoxInstance>();
        /// <summary>
        /// Set by Initialize; HandleResponseForInstance uses it to look up players by index.
        /// </summary>
        private static GameModule ParentModule;
        private static TextObject ContinueText;

        /// <summary>
        /// The button hint texts are shared by every instance; only their colour changes for each
        /// draw.
        /// </summary>
        private static TextObject YesNoText;
        private static TextObject OkCancelText;
        private static bool m_is_visible;

        /// <summary>
        /// Stretched over MessageBoxRectangle and tinted by BackgroundColor, using each instance's
        /// alpha.
        /// </summary>
        private static Texture2D MessageBoxBackgroundTexture;
        private static Rectangle MessageBoxRectangle;

        /// <summary>
        /// Reused colour vectors: Draw overwrites their W with each instance's alpha before
        /// building a Color.
        /// </summary>
        private static Vector4 BackgroundColor = new Vector4(1.0f, 1.0f, 1.0f, 1.0f);
        private static Vector4 ForeColor = new Vector4(0.0f, 0.0f, 0.0f, 1.0f);
        #endregion Static Variables

        #region Public Properties
        public static bool IsVisible
        {
            get { return m_is_visible; }
            private set { m_is_visible = value; }
        }
        #endregion Public Properties

        #region Static Functions
        /// <summary>
        /// Must run before Show, Update or Draw, all of which use the instances and ParentModule;
        /// every text object gets the System font plus the button glyph font.
        /// </summary>
        public static void Initialize(GameModule parent)
        {
            // First ok our text elements
            ContinueText = new TextObject();
            ContinueText.Initialize(parent.Content.Load<SpriteFont>(ResourcePool.Shared, "Fonts\\System"), parent.Content.Load<SpriteFont>(ResourcePool.Shared, "Fonts\\default_button_font"));
            ContinueText.Text = "[A] Continue";

            YesNoText = new TextObject();
            YesNoText.Initialize(parent.Content.Load<SpriteFont>(ResourcePool.Shared, "Fonts\\System"), parent.Content.Load<SpriteFont>(ResourcePool.Shared, "Fonts\\default_button_font"));
            YesNoText.Text = "[A] Yes [B] No";

            OkCancelText = new TextObject();
            OkCancelText.Initialize(parent.Content.Load<SpriteFont>(ResourcePool.Shared, "Fonts\\System"), parent.Content.Load<SpriteFont>(ResourcePool.Shared, "Fonts\\default_button_font"));
            OkCancelText.Text = "[A] OK [B] Cancel";

            // Instantiate anything we have to here. A later module's call replaces the instances,
            // so the old ones leave the free queue (else it never counts back to "none shown").
            FreeInstances.Clear();
            IsVisible = false;
            // Every instance starts inactive with alpha 0 and a message area at (35,35) clipped to
            // 480 by 200 inside the 500 by 200 box at (25,25).
            for (int i = 0; i < Instances.Length; i++)
            {
                Instances[i] = new MessageBoxInstance();
                Instances[i].Message = new TextObject();
                Instances[i].Message.Position = new Vector2(35.0f, 35.0f);
                Instances[i].Message.ClipSize = new Vector2(480.0f, 180.0f);
                Instances[i].Message.Initialize(parent.Content.Load<SpriteFont>(ResourcePool.Shared, "Fonts\\System"), parent.Content.Load<SpriteFont>(ResourcePool.Shared, "Fonts\\default_button_font"));
                FreeInstances.Enqueue(Instances[i]);
            }
            ParentModule = parent;

            // Now for the background objects.
            MessageBoxBackgroundTexture = parent.Content.Load<Texture2D>(ResourcePool.Shared, "Textures\\Interface\\white_1px");
            MessageBoxRectangle = new Rectangle(25, 25, 500, 200);
        }
        #region Customization Methods
        /// <summary>
        /// Takes its sizes from the background texture: the box matches the texture, and the text
        /// area is 20 pixels smaller in each dimension, centred, with no offset. A 300 by 150
        /// texture gives a 280 by 130 text area.
        /// </summary>
        public static void Customize(Vector2 screenCenter, Texture2D background, SpriteFont messageFont, Color foregroundColor, Color backgroundColor, SpriteFont glyphFont, float buttonScale, Vector2 buttonTextOffset)
        {
            Customize(
                screenCenter,
                new Vector2(background.Width, background.Height),
                new Vector2(background.Width - 20, background.Height - 20),
                Vector2.Zero,
                background,
                messageFont,
                foregroundColor,
                backgroundColor,
                glyphFont,
                buttonScale,
                buttonTextOffset
                );
        }
        public static void Customize(Vector2 screenCenter, Vector2 messageBoxSize, Vector2 textAreaSize, Vector2 textAreaOffset, Texture2D background, SpriteFont messageFont, Color foregroundColor, Color backgroundColor, SpriteFont glyphFont, float buttonScale, Vector2 buttonTextOffset)
        {
            MessageBoxBackgroundTexture = background;
            BackgroundColor = backgroundColor.ToVector4();
            ForeColor = foregroundColor.ToVector4();

            // The box and the text area are both centred on screenCenter, and only the text area
            // takes the offset. With centre (640,360), a 500 by 200 box and a 480 by 180 text
            // area, the box lands at (390,260) and the text at (400,270).
            Vector2 position = new Vector2(screenCenter.X - textAreaSize.X / 2.0f + textAreaOffset.X, screenCenter.Y - textAreaSize.Y / 2.0f + textAreaOffset.Y);
            MessageBoxRectangle = new Rectangle((int)(screenCenter.X - messageBoxSize.X / 2.0f), (int)(screenCenter.Y - messageBoxSize.Y / 2.0f), (int)messageBoxSize.X, (int)messageBoxSize.Y);

            // The button hints sit at the box's top-left corner plus buttonTextOffset; all three
            // share that spot because only one is drawn per instance.
            Vector2 buttonPosition = new Vector2(MessageBoxRectangle.X + buttonTextOffset.X, MessageBoxRectangle.Y + buttonTextOffset.Y);

            ContinueText.Initialize(messageFont, glyphFont);
            ContinueText.Position = buttonPosition;
            ContinueText.ButtonScale = buttonScale;

            OkCancelText.Initialize(messageFont, glyphFont);
            OkCancelText.Position = buttonPosition;
            OkCancelText.ButtonScale = buttonScale;

            YesNoText.Initialize(messageFont, glyphFont);
            YesNoText.Position = buttonPosition;
            YesNoText.ButtonScale = buttonScale;

            // Restyles all instances, including any currently on screen.
            for (int i = 0; i < Instances.Length; i++)
            {
                Instances[i].Message.Initialize(messageFont, glyphFont);
                Instances[i].Message.ButtonScale = buttonScale;
                Instances[i].Message.Position = position;
                Instances[i].Message.ClipSize = textAreaSize;
            }
        }
        #endregion Customization Methods
        #region Showing Methods
        public static void Show(Player p, string message)
        {
            Show(p, message, MessageBoxButtonLayout.OK, null);
        }
        /// <summary>
        /// A null player lets any local controller answer; otherwise only that player's index can.
        /// The instance starts at alpha 0, so Update fades it in before it accepts input.
        /// </summary>
        public static void Show(Player p, string message, MessageBoxButtonLayout layout, MessageBoxResponseDelegate responder)
        {
            // With all 25 in use, this throws instead of queueing the message.
            if (FreeInstances.Count == 0)
                throw new Exception("TODO: Replace with a handler. Guess we can't show pop-up if we are out.");

            // Reuses whichever instance is next in the queue; its earlier text, layout and
            // responder are all overwritten here.
            MessageBoxInstance m = FreeInstances.Dequeue();
            m.Message.Text = message;
            m.ButtonLayout = layout;
            m.Delegate = responder;
            m.IsActive = true;
            
            // This is if the message box can recieve input from any inputs.
            if (p == null)
                m.Index = null;
            else m.Index = p.LocalPlayerIndex;

            m.Alpha = 0.0f;

            // Any dequeued instance makes this true: with 24 of 25 free, the box counts as
            // visible.
            IsVisible = (FreeInstances.Count != Instances.Length);  //True if something is being shown.
        }

        /// <summary>
        /// Returns an instance to the free queue once its fade-out ends; the free count then
        /// decides whether anything is still visible.
        /// </summary>
        private static void Remove(MessageBoxInstance instance)
        {
            instance.IsActive = false;
            instance.IsFadingOut = false;
            FreeInstances.Enqueue(instance);
            IsVisible = (FreeInstances.Count != Instances.Length);
        }
        /// <summary>
        /// Reads one answer for the instance. A means Ok for the OK and OKCancel layouts and Yes
        /// for YesNo; B means Cancel or No. Any answer starts the fade-out. For players that have a
        /// Player object, the pressed button's last press is voided so the same press does not also
        /// reach other code.
        /// </summary>
        private static void HandleResponseForInstance(MessageBoxInstance instance)
        {
            Player p;
            if (instance.Index != null)
            {
                p = ParentModule.Players.GetPlayer(instance.Index.Value);
                // If the bound player is gone, the box falls back to accepting any controller from
                // the next update on.
                if (p == null)
                    instance.Index = null;
                else
                {
                    // A is checked before B, so pressing both in one frame answers with the A
                    // choice.
                    if (p.Input.ButtonA.IsNewlyPressed)
                    {
                        if (instance.ButtonLayout == MessageBoxButtonLayout.OK || instance.ButtonLayout == MessageBoxButtonLayout.OKCancel)
                        {
                            if (instance.Delegate != null)
                                instance.Delegate(MessageBoxResponse.Ok);
                        } else if (instance.ButtonLayout == MessageBoxButtonLayout.YesNo)
                        {
                            if (instance.Delegate != null)
                                instance.Delegate(MessageBoxResponse.Yes);
                        }
                        p.Input.ButtonA.VoidLastPress();
                        instance.IsFadingOut = true;
                    }
                    else if (p.Input.ButtonB.IsNewlyPressed)
                    {
                        // In the OK layout, B is neither consumed nor answered, and the box stays
                        // open.
                        if (instance.ButtonLayout == MessageBoxButtonLayout.OKCancel)
                        {
                            p.Input.ButtonB.VoidLastPress();
                            if (instance.Delegate != null)
                                instance.Delegate(MessageBoxResponse.Cancel);
                            instance.IsFadingOut = true;
                        }
                        else if (instance.ButtonLayout == MessageBoxButtonLayout.YesNo)
                        {
                            p.Input.ButtonB.VoidLastPress();
                            if (instance.Delegate != null)
                                instance.Delegate(MessageBoxResponse.No);
                            instance.IsFadingOut = true;
                        }
                    }
                }
            }
            else
            {
                // An unbound box polls controllers One to Four in order and stops at the first one
                // that answers. Slots without a Player read the raw pad state, so a button held
                // down counts as well as a new press.
                for (PlayerIndex i = PlayerIndex.One; i <= PlayerIndex.Four; i++)
                {
                    p = ParentModule.Players.GetPlayer(i);
                    if (p == null)
                    {
                        GamePadState state = GamePad.GetState(i);
                        if (!state.IsConnected)
                            continue;
                        else
                        {
                            if (state.Buttons.A == ButtonState.Pressed)
                            {
                                instance.IsFadingOut = true;
                                if (instance.ButtonLayout == MessageBoxButtonLayout.OK || instance.ButtonLayout == MessageBoxButtonLayout.OKCancel)
                                {
                                    if (instance.Delegate != null)
                                        instance.Delegate(MessageBoxResponse.Ok);
                                }
                                else if (instance.ButtonLayout == MessageBoxButtonLayout.YesNo)
                                {
                                    if (instance.Delegate != null)
                                        instance.Delegate(MessageBoxResponse.Yes);
                                }
                                // Breaking ends the polling, so one box takes only one answer per
                                // update.
                                break;
                            } else if (state.Buttons.B == ButtonState.Pressed) {
                                if (instance.ButtonLayout == MessageBoxButtonLayout.OKCancel)
                                {
                                    if (instance.Delegate != null)
                                        instance.Delegate(MessageBoxResponse.Cancel);
                                    instance.IsFadingOut = true;
                                    break;
                                } else if (instance.ButtonLayout == MessageBoxButtonLayout.YesNo)
                                {
                                    if (instance.Delegate != null)
                                        instance.Delegate(MessageBoxResponse.No);
                                    instance.IsFadingOut = true;
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        if (p.Input.ButtonA.IsNewlyPressed)
                        {
                            p.Input.ButtonA.VoidLastPress();
                            instance.IsFadingOut = true;
                            if (instance.ButtonLayout == MessageBoxButtonLayout.OK || instance.ButtonLayout == MessageBoxButtonLayout.OKCancel)
                            {
                                if (instance.Delegate != null)
                                    instance.Delegate(MessageBoxResponse.Ok);
                            }
                            else if (instance.ButtonLayout == MessageBoxButtonLayout.YesNo)
                            {
                                if (instance.Delegate != null)
                                    instance.Delegate(MessageBoxResponse.Yes);
                            }
                            break;
                        }
                        else if (p.Input.ButtonB.IsNewlyPressed)
                        {
                            if (instance.ButtonLayout == MessageBoxButtonLayout.OKCancel)
                            {
                                p.Input.ButtonB.VoidLastPress();
                                if (instance.Delegate != null)
                                    instance.Delegate(MessageBoxResponse.Cancel);
                                instance.IsFadingOut = true;
                                break;
                            }
                            else if (instance.ButtonLayout == MessageBoxButtonLayout.YesNo)
                            {
                                p.Input.ButtonB.VoidLastPress();
                                if (instance.Delegate != null)
                                    instance.Delegate(MessageBoxResponse.No);
                                instance.IsFadingOut = true;
                                break;
                            }
                        }
                    }
                }
            }
        }
        #endregion Showing Methods
        #region Update print and draw
        /// <summary>
        /// Runs once per frame. Inactive instances are skipped; fading-out ones lose alpha and are
        /// freed at 0; fading-in ones gain alpha up to 1. Only fully opaque instances read input,
        /// so a box becomes answerable on the update after it reaches alpha 1.
        /// </summary>
        public static void Update(float elapsed)
        {
            if (FreeInstances.Count == Instances.Length)    // All are free.. no need to do anything here.
                return;

            for (int i = 0; i < Instances.Length; i++)
            {
                if (!Instances[i].IsActive)                     // This thing isn't in use. Let's not show it!
                    continue;

                if (Instances[i].IsFadingOut)
                {
                    // Alpha can go below 0 on the last step, and Remove runs then; a box that is
                    // fading out never reads input again.
                    Instances[i].Alpha -= elapsed / C_FADE_DELAY;
                    if (Instances[i].Alpha <= 0.0f)
                        Remove(Instances[i]);
                    continue;
                }
                else
                {
                    if (Instances[i].Alpha < 1.0f)                  // still working on it.
                        Instances[i].Alpha = Math.Min(1.0f, Instances[i].Alpha + elapsed / C_FADE_DELAY);
                    else HandleResponseForInstance(Instances[i]);
                }
            }
        }
        /// <summary>
        /// Draws every active or fading instance in array order, layered over one another, with the
        /// caller's SpriteBatch, which must already have been begun.
        /// </summary>
        public static void Draw(SpriteBatch sb)
        {
            // Don't draw if we don't need to.
            if (!IsVisible)
                return;

            foreach (MessageBoxInstance instance in Instances)
            {
                if (!(instance.IsActive || instance.IsFadingOut))           // This thing isn't in use. Let's not show it!
                    continue;

                // The same alpha fades the background, the message and the button text together.
                BackgroundColor.W = instance.Alpha;
                ForeColor.W = instance.Alpha;

                sb.Draw(MessageBoxBackgroundTexture, MessageBoxRectangle, new Color(BackgroundColor));
                Color fore = new Color(ForeColor);
                instance.Message.Draw(sb, fore);
                // Any layout other than these three draws no button hint.
                switch (instance.ButtonLayout)
                {
                    case MessageBoxButtonLayout.OK:
                        ContinueText.Draw(sb, fore);
                        break;
                    case MessageBoxButtonLayout.OKCancel:
                        OkCancelText.Draw(sb, fore);
                        break;
                    case MessageBoxButtonLayout.YesNo:
                        YesNoText.Draw(sb, fore);
                        break;
                }
            }
            IsVisible = true;       // If we got here... there was something to be drawn.
        }
        #endregion Update print and draw
        #endregion Static Functions
    }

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
        public TextObject Message;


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
