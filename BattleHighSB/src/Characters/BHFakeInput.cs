/*
 * Stands in for a gamepad when code, not a player, drives a fighter. Callers set per-button
 * states, Update advances each one a step, and the inherited pad queries read those states instead
 * of a real GamePadState. A tap is queued as WillPress, then reads as Pressed for one Update
 * cycle, Released for the next, and Up after that. WillDown becomes Down and stays there until set
 * again. Update here does not call the base Update, so the inherited pad states are never polled
 * and no disconnect message is raised.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace BattleHighSB.Characters
{
    public class BHFakeInput : BHInput
    {
        public override bool IsAI()
        {
            return true;
        }

        /// <summary>
        /// Current state of each logical button; all ten start Up, and every lookup assumes the
        /// button is one of these keys.
        /// </summary>
        Dictionary<BHInputButtons, BHFakeInputState> dict;
        BHInputButtons[] _keyCollection;

        public BHFakeInput(Game game)
            : base(game, BHRoot.SubPlayer)
        {
            dict = new Dictionary<BHInputButtons, BHFakeInputState>()
            {
                {BHInputButtons.Left, BHFakeInputState.Up},
                {BHInputButtons.Right, BHFakeInputState.Up},
                {BHInputButtons.Up, BHFakeInputState.Up},
                {BHInputButtons.Down, BHFakeInputState.Up},
                {BHInputButtons.LPunch, BHFakeInputState.Up},
                {BHInputButtons.LKick, BHFakeInputState.Up},
                {BHInputButtons.HPunch, BHFakeInputState.Up},
                {BHInputButtons.HKick, BHFakeInputState.Up},
                {BHInputButtons.Throw, BHFakeInputState.Up},
                {BHInputButtons.JAttack, BHFakeInputState.Up}
            };

            // Snapshot of the keys so loops can overwrite values in dict; writing through the
            // indexer while enumerating dict.Keys itself could invalidate that enumerator.
            _keyCollection = dict.Keys.ToArray();
        }

        public void SetButtonState(BHInputButtons button, BHFakeInputState state)
        {
            // Releasing an idle button is ignored, so SetAllUp produces a Released edge only for
            // buttons that were not already Up.
            if (state == BHFakeInputState.Released
                && dict[button] == BHFakeInputState.Up)
                return;

            dict[button] = state;
        }

        public void SetAllUp()
        {
            // Idle buttons stay Up; every other button reports a release until the next Update
            // turns it Up.
            foreach (BHInputButtons button in _keyCollection)
            {
                SetButtonState(button, BHFakeInputState.Released);
            }
        }

        public BHFakeInputState GetBtnState(BHInputButtons button)
        {
            return dict[button];
        }

        public override void Update(GameTime gameTime)
        {
            foreach(BHInputButtons b in _keyCollection)
            {
                // Trace for LPunch set to WillPress: the first Update gives Pressed, so
                // CheckGamePadPress(Buttons.X) is true; the second gives Released; the third gives
                // Up. Up and Down are left as they are.
                switch(dict[b])
                {
                    case BHFakeInputState.Pressed:
                        dict[b] = BHFakeInputState.Released;
                        break;

                    case BHFakeInputState.WillPress:
                        dict[b] = BHFakeInputState.Pressed;
                        break;

                    case BHFakeInputState.Released:
                        dict[b] = BHFakeInputState.Up;
                        break;

                    case BHFakeInputState.WillDown:
                        dict[b] = BHFakeInputState.Down;
                        break;
                }
            }
        }

        public override bool CheckGamePadPress(Buttons button)
        {
            // Pad buttons absent from DefaultInputDict, such as the d-pad, report false here and
            // in the other queries, so the direction entries are readable only through
            // GetBtnState.
            return DefaultInputDict.ContainsKey(button) &&
                dict[DefaultInputDict[button]] == BHFakeInputState.Pressed;
        }

        public override bool CheckThumbStickPress(bool LeftThumbstick, bool vertical, bool negative, float amount)
        {
            return false;
        }

        public override bool CheckGamePadRelease(Buttons button)
        {
            return DefaultInputDict.ContainsKey(button) &&
                dict[DefaultInputDict[button]] == BHFakeInputState.Released;
        }

        public override bool IsGamePadButtonDown(Buttons button)
        {
            return DefaultInputDict.ContainsKey(button) &&
                dict[DefaultInputDict[button]] == BHFakeInputState.Down;
        }

        public override bool IsGamePadButtonUp(Buttons button)
        {
            return DefaultInputDict.ContainsKey(button) &&
                dict[DefaultInputDict[button]] == BHFakeInputState.Up;
        }
    }
}
