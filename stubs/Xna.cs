// Stand-in for XNA's pad input (Microsoft.Xna.Framework.Input), a device: virtual pads on ports
// One to Four, which the host's side (example, tests) connects and presses with GamePad.SetState.
namespace Microsoft.Xna.Framework
{
    public enum PlayerIndex { One, Two, Three, Four }
}

namespace Microsoft.Xna.Framework.Input
{
    [System.Flags]
    public enum Buttons
    {
        A = 1, B = 1 << 1, X = 1 << 2, Y = 1 << 3, Back = 1 << 4, Start = 1 << 5, BigButton = 1 << 6,
        LeftShoulder = 1 << 7, RightShoulder = 1 << 8, LeftTrigger = 1 << 9, RightTrigger = 1 << 10,
        LeftStick = 1 << 11, RightStick = 1 << 12,
        DPadUp = 1 << 13, DPadDown = 1 << 14, DPadLeft = 1 << 15, DPadRight = 1 << 16,
        LeftThumbstickLeft = 1 << 17, LeftThumbstickUp = 1 << 18, LeftThumbstickRight = 1 << 19, LeftThumbstickDown = 1 << 20,
        RightThumbstickLeft = 1 << 21, RightThumbstickUp = 1 << 22, RightThumbstickRight = 1 << 23, RightThumbstickDown = 1 << 24,
    }

    /// <summary>
    /// The default state is a pad that is not connected.
    /// </summary>
    public struct GamePadState
    {
        private readonly bool isConnected;
        private readonly Buttons buttonsDown;

        public GamePadState(bool isConnected, Buttons buttonsDown)
        {
            this.isConnected = isConnected;
            this.buttonsDown = buttonsDown;
        }

        public bool IsConnected
        {
            get { return isConnected; }
        }

        public bool IsButtonDown(Buttons button)
        {
            return (buttonsDown & button) == button;
        }
    }

    public static class GamePad
    {
        private static readonly GamePadState[] states = new GamePadState[4];

        public static GamePadState GetState(PlayerIndex index)
        {
            return states[(int)index];
        }

        /// <summary>Host's side: connects or disconnects the pad on a port, with the buttons held.</summary>
        public static void SetState(PlayerIndex index, GamePadState state)
        {
            states[(int)index] = state;
        }
    }
}
