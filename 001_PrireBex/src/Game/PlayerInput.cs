/*
 * Turns one gamepad's state into per-button edge flags: each Update compares the new GamePadState
 * with the previous one, so IsNewlyPressed and IsNewlyReleased hold for one Update after a change.
 * Stick clicks also track thumbstick threshold crossings, triggers keep their analog value, and
 * the D-pad gets four separate buttons. The IsButton* lookups map a ButtonType onto these objects.
 * The static CheckForNewControllers is separate and looks for connected pads that have no
 * signed-in gamer.
 */
using PrireBex.Game.Objects.Devices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using System;
using System.Linq;

namespace PrireBex.Game
{
    public class PlayerInput
    {
        public static bool CheckForNewControllers(byte? localGamerCount, bool onlineOnly)
        {
            // When the caller's known local gamer count still equals the signed-in count, nothing
            // is scanned; a null count always goes on to scan the pads.
            if (localGamerCount != null && localGamerCount.Value == Gamer.SignedInGamers.Count)
                return false;

            // Stops at the first connected pad with no signed-in gamer and returns true; the
            // sign-in UI is shown only when a count was supplied, and that count is used as its
            // pane count.
            for (PlayerIndex i = PlayerIndex.One; i <= PlayerIndex.Four; i++)
                if (GamePad.GetState(i).IsConnected)
                    if (Gamer.SignedInGamers[i] == null)
                    {
                        if (localGamerCount != null)
                            Guide.ShowSignIn((int)localGamerCount.Value, onlineOnly);
                        return true;
                    }

            return false;
        }

        public bool IsControllerConnected { get; private set; }

        public ButtonStates ButtonA { get; private set; }
        public ButtonStates ButtonB { get; private set; }
        public ButtonStates ButtonX { get; private set; }
        public ButtonStates ButtonY { get; private set; }
        public ButtonStates ButtonL { get; private set; }
        public ButtonStates ButtonR { get; private set; }
        public ButtonStates ButtonBack { get; private set; }
        public ButtonStates ButtonStart { get; private set; }

        public StickStates StickLeft { get; private set; }
        public StickStates StickRight { get; private set; }

        public TriggersStates Triggers { get; private set; }

        public DPadStates DPad { get; private set; }

        public PlayerInput()
        {
            // Reported as connected until the first Update supplies a real GamePadState.
            this.IsControllerConnected = true;

            this.ButtonA = new ButtonStates();
            this.ButtonB = new ButtonStates();
            this.ButtonX = new ButtonStates();
            this.ButtonY = new ButtonStates();
            this.ButtonL = new ButtonStates();
            this.ButtonR = new ButtonStates();
            this.ButtonBack = new ButtonStates();
            this.ButtonStart = new ButtonStates();

            this.StickLeft = new StickStates();
            this.StickRight = new StickStates();

            this.Triggers = new TriggersStates();

            this.DPad = new DPadStates();
        }

        public void Update(GamePadState gps)
        {
            this.IsControllerConnected = gps.IsConnected;

            bool a = gps.Buttons.A == ButtonState.Pressed,
                b = gps.Buttons.B == ButtonState.Pressed,
                x = gps.Buttons.X == ButtonState.Pressed,
                y = gps.Buttons.Y == ButtonState.Pressed,
                lb = gps.Buttons.LeftShoulder == ButtonState.Pressed,
                rb = gps.Buttons.RightShoulder == ButtonState.Pressed,
                back = gps.Buttons.Back == ButtonState.Pressed,
                start = gps.Buttons.Start == ButtonState.Pressed,
                ls = gps.Buttons.LeftStick == ButtonState.Pressed,
                rs = gps.Buttons.RightStick == ButtonState.Pressed;

            this.ButtonA.Update(a);
            this.ButtonB.Update(b);
            this.ButtonX.Update(x);
            this.ButtonY.Update(y);
            this.ButtonL.Update(lb);
            this.ButtonR.Update(rb);
            this.ButtonBack.Update(back);
            this.ButtonStart.Update(start);
            this.StickLeft.Update(ls, gps.ThumbSticks.Left);
            this.StickRight.Update(rs, gps.ThumbSticks.Right);
            this.Triggers.Update(gps.Triggers.Left, gps.Triggers.Right);
            // Meant to run once per frame; a second call with the same state clears every Newly
            // flag, because the previous value then equals the new one.
            this.DPad.Update(gps);
        }

        public bool IsButtonPressed(ButtonType type)
        {
            // Any ButtonType not listed returns false rather than throwing.
            switch (type)
            {
                case ButtonType.A: return this.ButtonA.IsPressed;
                case ButtonType.B: return this.ButtonB.IsPressed;
                case ButtonType.X: return this.ButtonX.IsPressed;
                case ButtonType.Y: return this.ButtonY.IsPressed;
                case ButtonType.Start: return this.ButtonStart.IsPressed;
                case ButtonType.Back: return this.ButtonBack.IsPressed;
                case ButtonType.LB: return this.ButtonL.IsPressed;
                case ButtonType.RB: return this.ButtonR.IsPressed;
                case ButtonType.LS: return this.StickLeft.IsPressed;
                case ButtonType.RS: return this.StickRight.IsPressed;
                case ButtonType.DPUP: return this.DPad.Up.IsPressed;
                case ButtonType.DPDN: return this.DPad.Down.IsPressed;
                case ButtonType.DPLT: return this.DPad.Left.IsPressed;
                case ButtonType.DPRT: return this.DPad.Right.IsPressed;
                default: return false;
            }
        }

        public bool IsButtonNewlyPressed(ButtonType type)
        {
            switch (type)
            {
                case ButtonType.A: return this.ButtonA.IsNewlyPressed;
                case ButtonType.B: return this.ButtonB.IsNewlyPressed;
                case ButtonType.X: return this.ButtonX.IsNewlyPressed;
                case ButtonType.Y: return this.ButtonY.IsNewlyPressed;
                case ButtonType.Start: return this.ButtonStart.IsNewlyPressed;
                case ButtonType.Back: return this.ButtonBack.IsNewlyPressed;
                case ButtonType.LB: return this.ButtonL.IsNewlyPressed;
                case ButtonType.RB: return this.ButtonR.IsNewlyPressed;
                case ButtonType.LS: return this.StickLeft.IsNewlyPressed;
                case ButtonType.RS: return this.StickRight.IsNewlyPressed;
                case ButtonType.DPUP: return this.DPad.Up.IsNewlyPressed;
                case ButtonType.DPDN: return this.DPad.Down.IsNewlyPressed;
                case ButtonType.DPLT: return this.DPad.Left.IsNewlyPressed;
                case ButtonType.DPRT: return this.DPad.Right.IsNewlyPressed;
                default: return false;
            }
        }

        public bool IsButtonNewlyReleased(ButtonType type)
        {
            switch (type)
            {
                case ButtonType.A: return this.ButtonA.IsNewlyReleased;
                case ButtonType.B: return this.ButtonB.IsNewlyReleased;
                case ButtonType.X: return this.ButtonX.IsNewlyReleased;
                case ButtonType.Y: return this.ButtonY.IsNewlyReleased;
                case ButtonType.Start: return this.ButtonStart.IsNewlyReleased;
                case ButtonType.Back: return this.ButtonBack.IsNewlyReleased;
                case ButtonType.LB: return this.ButtonL.IsNewlyReleased;
                case ButtonType.RB: return this.ButtonR.IsNewlyReleased;
                case ButtonType.LS: return this.StickLeft.IsNewlyReleased;
                case ButtonType.RS: return this.StickRight.IsNewlyReleased;
                case ButtonType.DPUP: return this.DPad.Up.IsNewlyReleased;
                case ButtonType.DPDN: return this.DPad.Down.IsNewlyReleased;
                case ButtonType.DPLT: return this.DPad.Left.IsNewlyReleased;
                case ButtonType.DPRT: return this.DPad.Right.IsNewlyReleased;
                default: return false;
            }
        }

        /// <summary>
        /// Edge detector for one digital input. For the pressed sequence false, true, true, false
        /// over four Updates, IsNewlyPressed is set only on the second and IsNewlyReleased only on
        /// the fourth.
        /// </summary>
        public class ButtonStates
        {
            private bool IsVoid = false;

            public bool IsNewlyReleased = false;
            public bool IsNewlyPressed = false;
            public bool IsPressed = false;

            /// <summary>
            /// Consumes a press: the current hold reports nothing, and since IsPressed is cleared,
            /// the later release raises no IsNewlyReleased; only a fresh press after that release
            /// registers.
            /// </summary>
            public void VoidLastPress()
            {
                this.IsVoid = true;
                this.IsNewlyPressed = false;
                this.IsNewlyReleased = false;
                this.IsPressed = false;
            }

            public void Update(bool pressed)
            {
                // Clearing IsVoid before the check lets the release frame fall through to normal
                // tracking with IsPressed already false, so every flag comes out false and the
                // next press counts as new.
                if (IsVoid && !pressed) this.IsVoid = false;

                if (IsVoid)
                {
                    this.IsNewlyPressed = false;
                    this.IsNewlyReleased = false;
                    this.IsPressed = false;
                    return;
                }

                this.IsNewlyReleased = this.IsPressed && !pressed;
                // Same as !IsPressed && pressed, read against the previous IsPressed before it is
                // overwritten below.
                this.IsNewlyPressed = this.IsPressed ? false : pressed;
                this.IsPressed = pressed;
            }
        }

        public class StickStates : ButtonStates
        {
            public const float DeadZone = 0.6f;

            public Vector2 StickOrientation = Vector2.Zero;

            public bool IsNewlyMovedUp = false;
            public bool IsNewlyMovedDown = false;
            public bool IsNewlyMovedLeft = false;
            public bool IsNewlyMovedRight = false;

            public void Update(bool pressed, Vector2 stick)
            {
                // A flag fires when an axis crosses the 0.6 threshold outward from inside it: X
                // going from 0.5 to 0.7 sets IsNewlyMovedRight, but 0.7 to 0.8 does not. The
                // previous orientation must be read here before it is replaced.
                this.IsNewlyMovedRight = this.StickOrientation.X <= DeadZone && stick.X > DeadZone;
                this.IsNewlyMovedLeft = this.StickOrientation.X >= -DeadZone && stick.X < -DeadZone;
                this.IsNewlyMovedDown = this.StickOrientation.Y >= -DeadZone && stick.Y < -DeadZone;
                this.IsNewlyMovedUp = this.StickOrientation.Y <= DeadZone && stick.Y > DeadZone;
                this.StickOrientation = stick;

                // The stick click uses the inherited button logic, so VoidLastPress on a stick
                // voids the click but not the movement flags.
                base.Update(pressed);
            }
        }

        public class DPadStates
        {
            public ButtonStates Up = new ButtonStates();
            public ButtonStates Down = new ButtonStates();
            public ButtonStates Left = new ButtonStates();
            public ButtonStates Right = new ButtonStates();

            /// <summary>
            /// Each direction is its own ButtonStates, so a diagonal reports two directions pressed
            /// at once.
            /// </summary>
            public void Update(GamePadState gps)
            {
                Up.Update(gps.DPad.Up == ButtonState.Pressed);
                Down.Update(gps.DPad.Down == ButtonState.Pressed);
                Left.Update(gps.DPad.Left == ButtonState.Pressed);
                Right.Update(gps.DPad.Right == ButtonState.Pressed);
            }
        }

        public class TriggersStates
        {
            public TriggerState Left = new TriggerState();
            public TriggerState Right = new TriggerState();

            public float TriggerSpanValue;

            public void Update(float leftValue, float rightValue)
            {
                // Any nonzero value counts as pressed, with no threshold, so the lightest pull
                // raises IsNewlyPressed.
                this.Left.Update(leftValue == 0f ? false : true);
                // Value is stored whether or not the press is voided, so a voided trigger still
                // reports its analog reading.
                this.Left.Value = leftValue;
                this.Right.Update(rightValue == 0f ? false : true);
                this.Right.Value = rightValue;

                // Right minus left: left 0.25 with right 1 gives 0.75, and equal pulls give 0.
                TriggerSpanValue = (-leftValue) + rightValue;
            }
        }

        public class TriggerState : ButtonStates
        {
            /// <summary>
            /// Raw reading from the last TriggersStates.Update, kept beside the inherited pressed
            /// flags.
            /// </summary>
            public float Value;
        }
    }
}
