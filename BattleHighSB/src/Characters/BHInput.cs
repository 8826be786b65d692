/*
 * Wraps one player's gamepad as a game component that keeps the previous and current GamePadState,
 * so callers can ask for held buttons or for press and release edges between two polls. Update is
 * the only place the two states advance: it shifts current into previous, polls the pad, and
 * raises a reconnect message box when the pad is gone. Edge checks hold for exactly one Update
 * cycle, so they must be read after that Update and before the next. Static tables map pad buttons
 * to the game's logical buttons, and the virtual queries let a subclass answer from another
 * source.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;

namespace BattleHighSB.Characters
{
    public class BHInput : GameComponent
    {
        protected GamePadState preState;
        protected GamePadState curState;
        /// <summary>
        /// Pad-to-logical mapping; shoulders and triggers are both mapped, so LeftShoulder and
        /// LeftTrigger each give Throw and both right-hand ones give JAttack. Pad buttons missing
        /// from it, such as the d-pad, have no logical button.
        /// </summary>
        public static readonly Dictionary<Buttons, BHInputButtons> DefaultInputDict;
        public static Dictionary<Buttons, BHInputButtons>[] InputDictionaries;

        static BHInput()
        {
            DefaultInputDict = new Dictionary<Buttons, BHInputButtons>() {
                {Buttons.X, BHInputButtons.LPunch},
                {Buttons.A, BHInputButtons.LKick},
                {Buttons.Y, BHInputButtons.HPunch},
                {Buttons.B, BHInputButtons.HKick},
                {Buttons.LeftShoulder, BHInputButtons.Throw},
                {Buttons.RightShoulder, BHInputButtons.JAttack},
                {Buttons.LeftTrigger, BHInputButtons.Throw},
                {Buttons.RightTrigger, BHInputButtons.JAttack},
            };

            // Two separate dictionaries with the same entries as the default, so one can be edited
            // without changing the other or DefaultInputDict.
            InputDictionaries = new Dictionary<Buttons, BHInputButtons>[2] {
                new Dictionary<Buttons, BHInputButtons>() {
                {Buttons.X, BHInputButtons.LPunch},
                {Buttons.A, BHInputButtons.LKick},
                {Buttons.Y, BHInputButtons.HPunch},
                {Buttons.B, BHInputButtons.HKick},
                {Buttons.LeftShoulder, BHInputButtons.Throw},
                {Buttons.RightShoulder, BHInputButtons.JAttack},
                {Buttons.LeftTrigger, BHInputButtons.Throw},
                {Buttons.RightTrigger, BHInputButtons.JAttack},
            },
                new Dictionary<Buttons, BHInputButtons>() {
                {Buttons.X, BHInputButtons.LPunch},
                {Buttons.A, BHInputButtons.LKick},
                {Buttons.Y, BHInputButtons.HPunch},
                {Buttons.B, BHInputButtons.HKick},
                {Buttons.LeftShoulder, BHInputButtons.Throw},
                {Buttons.RightShoulder, BHInputButtons.JAttack},
                {Buttons.LeftTrigger, BHInputButtons.Throw},
                {Buttons.RightTrigger, BHInputButtons.JAttack},
            } };
        }

        /// <summary>
        /// The base class reads a real pad, so it reports false; the code-fed subclass reports
        /// true.
        /// </summary>
        public virtual bool IsAI() { return false; }

        public GamePadState PreState
        {
            get { return preState; }
        }

        public GamePadState CurState
        {
            get { return curState; }
        }

        private PlayerIndex playerIndex;

        public PlayerIndex PlayerIndex
        {
            get { return playerIndex; }
        }

        public BHInput(Game game, PlayerIndex playerIndex) : base(game)
        {
            this.playerIndex = playerIndex;
        
            // Put the gamepads into some default values.
            curState = GamePad.GetState(this.playerIndex);
            // Starting both states from the same real poll means the first Update compares against
            // the pad as it was at construction, not against an empty state that would turn a
            // button already held into a new press.
            preState = GamePad.GetState(this.playerIndex);
        }

        public override void Update(GameTime gameTime)
        {

            // Set the input. Should only happen in update, no where else!.
            preState = curState;
            curState = GamePad.GetState(playerIndex);

            base.Update(gameTime);

            // Checking Guide.IsVisible keeps the box from being reopened every frame while it is
            // showing; if the pad is still disconnected after it closes, the next Update shows it
            // again. The number shown is one-based, so PlayerIndex.One reads as Controller 1.
            if (!curState.IsConnected && !Guide.IsVisible)
            {
                Guide.BeginShowMessageBox("Controller Disconnected", string.Format("Please Reconnect Controller {0}.", (int)playerIndex + 1), new string[] { "OK" }, 0, MessageBoxIcon.Alert, null, null);
            }
        }

        public virtual bool CheckGamePadPress(Buttons button)
        {
            bool isNewPress = false;

            // True only in the single Update cycle where the button went from up to down; holding
            // it makes the next check false.
            if (preState.IsButtonUp(button) &&
                curState.IsButtonDown(button))
            {
                isNewPress = true;
            }

            return isNewPress;
        }

        public virtual bool CheckGamePadRelease(Buttons button)
        {
            bool newRelease = false;

            // Mirror of the press check: true only in the cycle where the button went from down to
            // up.
            if (preState.IsButtonDown(button) &&
                curState.IsButtonUp(button))
            {
                newRelease = true;
            }

            return newRelease;
        }

        public virtual bool IsGamePadButtonDown(Buttons button)
        {
            bool down = false;

            // Reads only the current poll, so it stays true for as long as the button is held.
            if (curState.IsButtonDown(button))
            {
                down = true;
            }

            return down;
        }

        public virtual bool IsGamePadButtonUp(Buttons button)
        {
            bool up = false;

            if (curState.IsButtonUp(button))
            {
                up = true;
            }

            return up;
        }

        public virtual bool CheckThumbStickPress(bool LeftThumbstick, bool vertical, bool negative, float amount)
        {
            bool pad = false;
            Vector2 curThumbStickVec, preThumbStickVec;

            GetThumbStick(LeftThumbstick, out curThumbStickVec, out preThumbStickVec);

            // Detects the axis crossing amount between the two polls; negative only selects the
            // downward crossing, and amount is used with its own sign. With amount -0.5, previous
            // Y -0.2 and current Y -0.6 give true; on the next cycle previous -0.6 is not above
            // -0.5, so it gives false.
            if (vertical)
            {
                if (negative)
                {
                    if (curThumbStickVec.Y <= amount && preThumbStickVec.Y > amount)
                        return true;
                }
                else
                {
                    if (curThumbStickVec.Y >= amount && preThumbStickVec.Y < amount)
                        return true;
                }
            }
            else
            {
                if (negative)
                {
                    if (curThumbStickVec.X <= amount && preThumbStickVec.X > amount)
                        return true;
                }
                else
                {
                    if (curThumbStickVec.X >= amount && preThumbStickVec.X < amount)
                        return true;
                }
            }

            return pad;
        }

        /// <summary>
        /// Protected and virtual so a subclass can supply stick values; it takes the same stick
        /// from both states so the pair can be compared.
        /// </summary>
        protected virtual void GetThumbStick(bool LeftThumbstick, out Vector2 curThumbStickVec, out Vector2 preThumbStickVec)
        {
            if (LeftThumbstick)
            {
                curThumbStickVec = curState.ThumbSticks.Left;
                preThumbStickVec = preState.ThumbSticks.Left;
            }
            else
            {
                curThumbStickVec = curState.ThumbSticks.Right;
                preThumbStickVec = preState.ThumbSticks.Right;
            }
        }
    }
}
