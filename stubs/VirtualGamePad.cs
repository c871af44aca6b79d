// Stand-in for an Xbox controller on a machine that has none: it attaches a virtual game
// controller through SDL (the copy MonoGame loaded), which MonoGame then reports as the pad of
// PlayerIndex.One, and sets its buttons, sticks and triggers each frame from keys the game itself
// does not read. Key map (README): left stick I J K L, right stick T F G H, left trigger U,
// right trigger O, A = N, B = M, X = V, Y = Y, Start = P, Back = Tab.
using System;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace RAD_Infinitum
{
    /// <summary>
    /// A virtual game controller driven by the keyboard, or by a test through its properties.
    /// </summary>
    public class VirtualGamePad : GameComponent
    {
        [StructLayout(LayoutKind.Sequential)]
        private struct VirtualJoystickDesc
        {
            public ushort Version, Type, Axes, ButtonCount, Hats, VendorId, ProductId, Padding;
            public uint ButtonMask, AxisMask;
            public IntPtr Name, UserData, Update, SetPlayerIndex, Rumble, RumbleTriggers, SetLED, SendEffect;
        }

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int AttachVirtualEx(ref VirtualJoystickDesc desc);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate IntPtr JoystickOpen(int index);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int SetVirtualButton(IntPtr joystick, int button, byte value);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int SetVirtualAxis(IntPtr joystick, int axis, short value);

        // SDL's order of game controller buttons, and the key that holds each one.
        private static readonly Buttons[] _buttons = { Buttons.A, Buttons.B, Buttons.X, Buttons.Y, Buttons.Back, Buttons.BigButton, Buttons.Start,
            Buttons.LeftStick, Buttons.RightStick, Buttons.LeftShoulder, Buttons.RightShoulder, Buttons.DPadUp, Buttons.DPadDown, Buttons.DPadLeft, Buttons.DPadRight };
        private static readonly Keys[] _buttonKeys = { Keys.N, Keys.M, Keys.V, Keys.Y, Keys.Tab, Keys.None, Keys.P,
            Keys.None, Keys.None, Keys.None, Keys.None, Keys.None, Keys.None, Keys.None, Keys.None };

        private readonly IntPtr _joystick;
        private readonly SetVirtualButton _setButton;
        private readonly SetVirtualAxis _setAxis;

        /// <summary>Buttons a test holds down, on top of the keyboard's.</summary>
        public Buttons Buttons { get; set; }
        /// <summary>Stick positions a test holds (-1 to 1, Y up), used while no key moves that stick.</summary>
        public Vector2 LeftStick { get; set; }
        public Vector2 RightStick { get; set; }
        /// <summary>Trigger positions a test holds (0 to 1).</summary>
        public float LeftTrigger { get; set; }
        public float RightTrigger { get; set; }

        /// <summary>
        /// Attaches the controller; the Game constructor must have run, as it initialises SDL.
        /// </summary>
        public VirtualGamePad(Game game)
            : base(game)
        {
            IntPtr sdl = (IntPtr)typeof(Game).Assembly.GetType("Sdl").GetField("NativeLibrary").GetValue(null);
            var attach = Marshal.GetDelegateForFunctionPointer<AttachVirtualEx>(NativeLibrary.GetExport(sdl, "SDL_JoystickAttachVirtualEx"));
            var open = Marshal.GetDelegateForFunctionPointer<JoystickOpen>(NativeLibrary.GetExport(sdl, "SDL_JoystickOpen"));
            _setButton = Marshal.GetDelegateForFunctionPointer<SetVirtualButton>(NativeLibrary.GetExport(sdl, "SDL_JoystickSetVirtualButton"));
            _setAxis = Marshal.GetDelegateForFunctionPointer<SetVirtualAxis>(NativeLibrary.GetExport(sdl, "SDL_JoystickSetVirtualAxis"));

            VirtualJoystickDesc desc = new VirtualJoystickDesc();
            desc.Version = 1;
            desc.Type = 1;
            desc.Axes = 6;
            desc.ButtonCount = 15;
            desc.ButtonMask = 0x7FFF;
            desc.AxisMask = 0x3F;
            desc.Name = Marshal.StringToHGlobalAnsi("Virtual Game Pad");
            int index = attach(ref desc);
            if (index < 0)
                throw new InvalidOperationException("SDL could not attach the virtual game pad.");
            _joystick = open(index);
            UpdateOrder = -1;
        }

        /// <summary>
        /// Sets the controller from the keys held and the test's values.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            KeyboardState keys = Keyboard.GetState();
            for (int i = 0; i < _buttons.Length; i++)
            {
                bool down = (Buttons & _buttons[i]) != 0 || (_buttonKeys[i] != Keys.None && keys.IsKeyDown(_buttonKeys[i]));
                _setButton(_joystick, i, (byte)(down ? 1 : 0));
            }
            Vector2 left = Stick(keys, Keys.I, Keys.K, Keys.J, Keys.L, LeftStick);
            Vector2 right = Stick(keys, Keys.T, Keys.G, Keys.F, Keys.H, RightStick);
            // SDL's Y axes point down, and its triggers rest at the bottom of their range.
            _setAxis(_joystick, 0, Axis(left.X));
            _setAxis(_joystick, 1, Axis(-left.Y));
            _setAxis(_joystick, 2, Axis(right.X));
            _setAxis(_joystick, 3, Axis(-right.Y));
            _setAxis(_joystick, 4, Axis(keys.IsKeyDown(Keys.U) ? 1 : LeftTrigger * 2 - 1));
            _setAxis(_joystick, 5, Axis(keys.IsKeyDown(Keys.O) ? 1 : RightTrigger * 2 - 1));
            base.Update(gameTime);
        }

        private static Vector2 Stick(KeyboardState keys, Keys up, Keys down, Keys left, Keys right, Vector2 held)
        {
            Vector2 stick = new Vector2((keys.IsKeyDown(right) ? 1 : 0) - (keys.IsKeyDown(left) ? 1 : 0),
                                        (keys.IsKeyDown(up) ? 1 : 0) - (keys.IsKeyDown(down) ? 1 : 0));
            return stick == Vector2.Zero ? held : stick;
        }

        private static short Axis(float value)
        {
            return (short)MathHelper.Clamp(value * 32767, -32768, 32767);
        }
    }
}
