// Stand-in for a gamepad: a virtual game controller made with SDL's own virtual-joystick calls, which
// MonoGame's GamePad then reads like a real pad. Attach only after the Game constructor has run.
using System;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework.Input;

namespace Stubs
{
    public class VirtualGamePad
    {
        private const string Sdl = "libSDL2-2.0.so.0";

        [DllImport(Sdl)]
        private static extern int SDL_JoystickAttachVirtual(int iType, int iAxes, int iButtons, int iHats);
        [DllImport(Sdl)]
        private static extern IntPtr SDL_JoystickOpen(int iDeviceIndex);
        [DllImport(Sdl)]
        private static extern int SDL_JoystickSetVirtualButton(IntPtr pJoystick, int iButton, byte bDown);
        [DllImport(Sdl)]
        private static extern int SDL_JoystickSetVirtualAxis(IntPtr pJoystick, int iAxis, short iValue);

        private readonly IntPtr m_pJoystick;

        /// <summary>
        /// Attaches a game controller with 6 axes and 15 buttons; the n-th attached is PlayerIndex n.
        /// </summary>
        public VirtualGamePad()
        {
            m_pJoystick = SDL_JoystickOpen(SDL_JoystickAttachVirtual(1, 6, 15, 0));
        }

        /// <summary>
        /// Presses or releases Start, A or B.
        /// </summary>
        public void SetButton(Buttons eButton, bool bDown)
        {
            int iButton = eButton == Buttons.A ? 0 : eButton == Buttons.B ? 1 : eButton == Buttons.Start ? 6 : -1;
            SDL_JoystickSetVirtualButton(m_pJoystick, iButton, (byte)(bDown ? 1 : 0));
        }

        /// <summary>
        /// Sets the left stick, each axis from -1 to 1 with up positive.
        /// </summary>
        public void SetLeftStick(float fX, float fY)
        {
            SDL_JoystickSetVirtualAxis(m_pJoystick, 0, (short)(fX * short.MaxValue));
            SDL_JoystickSetVirtualAxis(m_pJoystick, 1, (short)(-fY * short.MaxValue));
        }
    }
}
