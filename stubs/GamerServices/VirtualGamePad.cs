/*
 * Stands in for the Xbox 360 controller: an SDL virtual game controller in the SDL library that
 * MonoGame DesktopGL loads, whose buttons, sticks and triggers follow the keyboard. MonoGame opens
 * it like any other game controller. SDL gives a virtual game controller the standard mapping:
 * button n is SDL_GameControllerButton n, axis n is SDL_GameControllerAxis n.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework.Input;

namespace Microsoft.Xna.Framework.GamerServices
{
    internal sealed class VirtualGamePad
    {
        private const string SdlLibrary = "libSDL2-2.0.so.0";
        private const int SDL_JOYSTICK_TYPE_GAMECONTROLLER = 1;

        [DllImport(SdlLibrary)]
        private static extern int SDL_JoystickAttachVirtual(int type, int naxes, int nbuttons, int nhats);

        [DllImport(SdlLibrary)]
        private static extern IntPtr SDL_JoystickOpen(int deviceIndex);

        [DllImport(SdlLibrary)]
        private static extern int SDL_JoystickSetVirtualAxis(IntPtr joystick, int axis, short value);

        [DllImport(SdlLibrary)]
        private static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte value);

        /// <summary>
        /// The key of each SDL_GameControllerButton in order: A, B, X, Y, Back, Guide, Start,
        /// LeftStick, RightStick, LeftShoulder, RightShoulder, DPadUp, DPadDown, DPadLeft, DPadRight.
        /// Keys.None: no key.
        /// </summary>
        private static readonly Keys[] ButtonKeys =
        {
            Keys.Enter, Keys.Escape, Keys.X, Keys.Y, Keys.Back, Keys.None, Keys.Tab,
            Keys.None, Keys.None, Keys.Z, Keys.C, Keys.Up, Keys.Down, Keys.Left, Keys.Right,
        };

        private readonly IntPtr Joystick;

        public VirtualGamePad()
        {
            int deviceIndex = SDL_JoystickAttachVirtual(SDL_JOYSTICK_TYPE_GAMECONTROLLER, 6, ButtonKeys.Length, 0);
            Joystick = SDL_JoystickOpen(deviceIndex);
        }

        public void Update(KeyboardState keyboard)
        {
            for (int i = 0; i < ButtonKeys.Length; i++)
                SDL_JoystickSetVirtualButton(Joystick, i, (byte)(ButtonKeys[i] != Keys.None && keyboard.IsKeyDown(ButtonKeys[i]) ? 1 : 0));

            // Axes: LeftX, LeftY, RightX, RightY (SDL's Y grows downwards), TriggerLeft, TriggerRight.
            SetStickAxis(0, keyboard, Keys.Left, Keys.Right);
            SetStickAxis(1, keyboard, Keys.Up, Keys.Down);
            SetStickAxis(2, keyboard, Keys.J, Keys.L);
            SetStickAxis(3, keyboard, Keys.I, Keys.K);
            SetTriggerAxis(4, keyboard, Keys.Q);
            SetTriggerAxis(5, keyboard, Keys.E);
        }

        private void SetStickAxis(int axis, KeyboardState keyboard, Keys negative, Keys positive)
        {
            int value = (keyboard.IsKeyDown(negative) ? short.MinValue : 0) + (keyboard.IsKeyDown(positive) ? short.MaxValue : 0);
            SDL_JoystickSetVirtualAxis(Joystick, axis, (short)value);
        }

        private void SetTriggerAxis(int axis, KeyboardState keyboard, Keys key)
        {
            SDL_JoystickSetVirtualAxis(Joystick, axis, keyboard.IsKeyDown(key) ? short.MaxValue : short.MinValue);
        }
    }
}
