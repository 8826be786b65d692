using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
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

namespace BattleHigh.Tests
{
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using BattleHighSB;
    using Microsoft.Xna.Framework.GamerServices;

    /// <summary>
    /// Starts the real game, steps it frame by frame and presses pad buttons. Saves go to a
    /// fresh folder. On Dispose the game is closed and the statics it left behind (textures of
    /// its content managers, the pause menu, flags) are cleared, so the next test starts anew.
    /// </summary>
    public sealed class GameRun : IDisposable
    {
        public readonly BHRoot Root;
        public readonly string SaveRoot;

        public GameRun(bool trial = true)
        {
            SaveRoot = Path.Combine(Path.GetTempPath(), "bh-tests-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("BATTLEHIGH_SAVE_ROOT", SaveRoot);
            Guide.SimulateTrialMode = trial;
            Pad.Release(PlayerIndex.One);
            Pad.Release(PlayerIndex.Two);
            Root = new BHRoot();
            Root.InactiveSleepTime = TimeSpan.Zero;
            Step(2);
        }

        // RunOneFrame does not run the graphics work that other threads queue (the match
        // loader's textures), which the platform's own loop would, so Step runs it after each
        // frame.
        private static readonly MethodInfo runQueuedWork = typeof(Game).Assembly
            .GetType("Microsoft.Xna.Framework.Threading").GetMethod("Run", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
        private static readonly FieldInfo gameTimer = typeof(Game).GetField("_gameTimer", BindingFlags.Instance | BindingFlags.NonPublic);
        private static readonly FieldInfo previousTicks = typeof(Game).GetField("_previousTicks", BindingFlags.Instance | BindingFlags.NonPublic);
        private static readonly FieldInfo accumulated = typeof(Game).GetField("_accumulatedElapsedTime", BindingFlags.Instance | BindingFlags.NonPublic);

        /// <summary>
        /// Runs the given number of updates, each one target frame of game time, without waiting
        /// for the wall clock.
        /// </summary>
        public void Step(int frames)
        {
            for (int i = 0; i < frames; i++)
            {
                System.Diagnostics.Stopwatch timer = (System.Diagnostics.Stopwatch)gameTimer.GetValue(Root);
                if (timer != null)
                {
                    previousTicks.SetValue(Root, timer.Elapsed.Ticks);
                    accumulated.SetValue(Root, Root.TargetElapsedTime);
                }
                Root.RunOneFrame();
                runQueuedWork.Invoke(null, null);
            }
        }

        /// <summary>
        /// Holds the buttons for two frames, then lets go for two.
        /// </summary>
        public void Press(PlayerIndex pad, params Buttons[] buttons)
        {
            Pad.Hold(pad, buttons);
            Step(2);
            Pad.Release(pad);
            Step(2);
        }

        public void Press(params Buttons[] buttons)
        {
            Press(PlayerIndex.One, buttons);
        }

        /// <summary>
        /// Presses one button of pad One the given number of times.
        /// </summary>
        public void Repeat(Buttons button, int times)
        {
            for (int i = 0; i < times; i++)
            {
                Press(PlayerIndex.One, button);
            }
        }

        public T Find<T>() where T : class
        {
            return Root.Components.OfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// Steps until the condition holds, failing after the given number of frames.
        /// </summary>
        public void StepUntil(Func<bool> condition, int maxFrames = 600)
        {
            for (int i = 0; i < maxFrames && !condition(); i++)
            {
                Step(1);
            }
            Assert.True(condition(), "the game did not reach the expected state");
        }

        /// <summary>
        /// Reads a non-public field of a game object.
        /// </summary>
        public static object Field(object owner, string name)
        {
            return owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(owner);
        }

        public static void SetField(object owner, string name, object value)
        {
            owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(owner, value);
        }

        public void Dispose()
        {
            Pad.Release(PlayerIndex.One);
            Pad.Release(PlayerIndex.Two);
            Root.Dispose();
            Guide.SimulateTrialMode = true;
            foreach (Type type in typeof(BHRoot).Assembly.GetTypes())
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (field.IsLiteral || field.IsInitOnly)
                    {
                        continue;
                    }
                    Type t = field.FieldType.IsArray ? field.FieldType.GetElementType() : field.FieldType;
                    if (typeof(GraphicsResource).IsAssignableFrom(t) || typeof(SpriteFont).IsAssignableFrom(t) ||
                        typeof(IGameComponent).IsAssignableFrom(t) || t.Namespace == "Microsoft.Xna.Framework.Media" ||
                        typeof(Microsoft.Xna.Framework.Audio.SoundEffect).IsAssignableFrom(t) || t == typeof(BattleHighSB.Menu.BHSaveLoad))
                    {
                        field.SetValue(null, null);
                    }
                    else if (t == typeof(bool) && (type.Namespace.StartsWith("BattleHighSB") || type.Namespace == "Microsoft.Xna.Framework.Media"))
                    {
                        field.SetValue(null, false);
                    }
                }
            }
            // Loaded once with the fonts cleared above, so cleared with them.
            typeof(BattleHighSB.Menu.BHCredits).GetField("CreditsList", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).SetValue(null, null);
            if (Directory.Exists(SaveRoot))
            {
                Directory.Delete(SaveRoot, true);
            }
        }
    }
}
