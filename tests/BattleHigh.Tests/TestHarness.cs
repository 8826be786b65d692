using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

// Every test that makes a Game shares the one window and the game's statics, so none run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BattleHigh.Tests
{
    /// <summary>
    /// Presses pad buttons through the GamePad stand-in's test hook.
    /// </summary>
    public static class Pad
    {
        public static GamePadState State(params Buttons[] buttons)
        {
            Buttons held = 0;
            foreach (Buttons b in buttons)
            {
                held |= b;
            }
            return new GamePadState(new GamePadThumbSticks(), new GamePadTriggers(), new GamePadButtons(held),
                new GamePadDPad(Down(held, Buttons.DPadUp), Down(held, Buttons.DPadDown), Down(held, Buttons.DPadLeft), Down(held, Buttons.DPadRight)));
        }

        // The game's GamePad stand-in shares its full name with MonoGame's, so it is reached by
        // reflection on the game's assembly.
        private static readonly System.Reflection.MethodInfo setTestState = typeof(BattleHighSB.BHRoot).Assembly
            .GetType("Microsoft.Xna.Framework.Input.GamePad").GetMethod("SetTestState");

        public static void Hold(PlayerIndex index, params Buttons[] buttons)
        {
            setTestState.Invoke(null, new object[] { index, (GamePadState?)State(buttons) });
        }

        public static void Release(PlayerIndex index)
        {
            Hold(index);
        }

        private static ButtonState Down(Buttons held, Buttons button)
        {
            return (held & button) != 0 ? ButtonState.Pressed : ButtonState.Released;
        }
    }
}
