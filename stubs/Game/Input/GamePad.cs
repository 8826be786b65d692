// Stand-in for MonoGame's GamePad (Microsoft.Xna.Framework.Input): there is no pad on these
// machines, so the keyboard stands in for pads One and Two; pads Three and Four are
// disconnected. Pad One: arrows = D-pad and left stick, Z = A, X = B, A = X, S = Y,
// Q = LeftShoulder, W = RightShoulder, 1 = LeftTrigger, 2 = RightTrigger, Enter = Start,
// Escape = Back. Pad Two: I/K/J/L = up/down/left/right, N = A, M = B, H = X, U = Y,
// Y = LeftShoulder, O = RightShoulder, 7 = LeftTrigger, 8 = RightTrigger, P = Start,
// Backspace = Back. SetTestState lets a test hold a pad in a state of its own.
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Microsoft.Xna.Framework.Input
{
    public static class GamePad
    {
        private static readonly KeyValuePair<Keys, Buttons>[][] keyMaps =
        {
            new[]
            {
                Map(Keys.Up, Buttons.DPadUp), Map(Keys.Down, Buttons.DPadDown),
                Map(Keys.Left, Buttons.DPadLeft), Map(Keys.Right, Buttons.DPadRight),
                Map(Keys.Z, Buttons.A), Map(Keys.X, Buttons.B), Map(Keys.A, Buttons.X), Map(Keys.S, Buttons.Y),
                Map(Keys.Q, Buttons.LeftShoulder), Map(Keys.W, Buttons.RightShoulder),
                Map(Keys.D1, Buttons.LeftTrigger), Map(Keys.D2, Buttons.RightTrigger),
                Map(Keys.Enter, Buttons.Start), Map(Keys.Escape, Buttons.Back)
            },
            new[]
            {
                Map(Keys.I, Buttons.DPadUp), Map(Keys.K, Buttons.DPadDown),
                Map(Keys.J, Buttons.DPadLeft), Map(Keys.L, Buttons.DPadRight),
                Map(Keys.N, Buttons.A), Map(Keys.M, Buttons.B), Map(Keys.H, Buttons.X), Map(Keys.U, Buttons.Y),
                Map(Keys.Y, Buttons.LeftShoulder), Map(Keys.O, Buttons.RightShoulder),
                Map(Keys.D7, Buttons.LeftTrigger), Map(Keys.D8, Buttons.RightTrigger),
                Map(Keys.P, Buttons.Start), Map(Keys.Back, Buttons.Back)
            }
        };

        private static readonly GamePadState?[] testStates = new GamePadState?[4];

        public static GamePadState GetState(PlayerIndex playerIndex)
        {
            GamePadState? testState;
            lock (testStates)
            {
                testState = testStates[(int)playerIndex];
            }
            if (testState.HasValue)
                return testState.Value;
            if ((int)playerIndex >= keyMaps.Length)
                return GamePadState.Default;
            return FromKeyboard(Keyboard.GetState(), keyMaps[(int)playerIndex]);
        }

        /// <summary>
        /// Test hook: while a state is set for a pad, GetState returns it instead of reading the
        /// keyboard; null gives the pad back to the keyboard.
        /// </summary>
        public static void SetTestState(PlayerIndex playerIndex, GamePadState? state)
        {
            lock (testStates)
            {
                testStates[(int)playerIndex] = state;
            }
        }

        private static GamePadState FromKeyboard(KeyboardState keyboard, KeyValuePair<Keys, Buttons>[] keyMap)
        {
            List<Buttons> pressed = new List<Buttons>();
            foreach (KeyValuePair<Keys, Buttons> pair in keyMap)
            {
                if (keyboard.IsKeyDown(pair.Key))
                    pressed.Add(pair.Value);
            }

            // The D-pad also tilts the left stick fully in its direction.
            Vector2 leftStick = Vector2.Zero;
            if (pressed.Contains(Buttons.DPadLeft))
                leftStick.X -= 1f;
            if (pressed.Contains(Buttons.DPadRight))
                leftStick.X += 1f;
            if (pressed.Contains(Buttons.DPadUp))
                leftStick.Y += 1f;
            if (pressed.Contains(Buttons.DPadDown))
                leftStick.Y -= 1f;
            if (leftStick != Vector2.Zero)
                leftStick.Normalize();

            float leftTrigger = pressed.Contains(Buttons.LeftTrigger) ? 1f : 0f;
            float rightTrigger = pressed.Contains(Buttons.RightTrigger) ? 1f : 0f;
            return new GamePadState(leftStick, Vector2.Zero, leftTrigger, rightTrigger, pressed.ToArray());
        }

        private static KeyValuePair<Keys, Buttons> Map(Keys key, Buttons button)
        {
            return new KeyValuePair<Keys, Buttons>(key, button);
        }
    }
}
