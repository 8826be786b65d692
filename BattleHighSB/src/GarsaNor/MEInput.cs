/*
 * Wraps one input device, chosen at construction as keyboard, gamepad or mouse, and keeps its
 * current and previous state. Update polls only that device and first moves the current state into
 * the previous slot. Press and release checks therefore compare two consecutive polls, and Update
 * must run once per frame before they are read. Key, button and mouse queries return false when
 * the wrapper is another device type, while the thumbstick checks read the stored gamepad states
 * without checking the type.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace GarsaNor
{
    public class MEInput : GameComponent
    {

        /// <summary>
        /// The four player indices in order, so a 0-based slot number maps to PlayerIndex.One
        /// through Four.
        /// </summary>
        public static PlayerIndex[] PlayerIndexList = new PlayerIndex[]
        {
            PlayerIndex.One, PlayerIndex.Two, PlayerIndex.Three, PlayerIndex.Four
        };

        /// <summary>
        /// Fixed at construction; it selects what Update polls and which queries can return true.
        /// </summary>
        MEInputType type;

        public MEInputType Type { get { return type; } }
        public PlayerIndex playerNum;

        /// <summary>
        /// Previous and current polls for each device. The states of the two devices that are not
        /// selected stay at their defaults, which report every key and button up.
        /// </summary>
        public KeyboardState preKeyboardState;
        public KeyboardState curKeyboardState;
        public GamePadState preGamePadState;
        public GamePadState curGamePadState;
        public MouseState preMouseState;
        public MouseState curMouseState;

        public MEInput(Game game, MEInputType type)
            : base(game)
        {
            // Defaults to player one.
            this.playerNum = PlayerIndex.One;
            this.type = type;
        }

        public MEInput(Game game, MEInputType type, PlayerIndex playerNum)
            : base(game)
        {
            this.playerNum = playerNum;
            this.type = type;
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            switch (type)
            {
                case MEInputType.Keyboard:
                    UpdateKeyboard(gameTime);
                    break;

                case MEInputType.GamePad:
                    UpdateGamePad(gameTime);
                    break;

                case MEInputType.Mouse:
                    UpdateMouse(gameTime);
                    break;
            }
            base.Update(gameTime);
        }

        public bool IsKeyDown(Keys key)
        {
            bool _returnValue = false;

            if (type == MEInputType.Keyboard && curKeyboardState.IsKeyDown(key))
            {
                _returnValue = true;
            }
            return _returnValue;
        }

        /// <summary>
        /// Returns false, not true, for a wrapper that is not a keyboard, so IsKeyDown and IsKeyUp
        /// can both be false.
        /// </summary>
        public bool IsKeyUp(Keys key)
        {
            bool _returnValue = false;

            if (type == MEInputType.Keyboard && curKeyboardState.IsKeyUp(key))
            {
                _returnValue = true;
            }
            return _returnValue;
        }

        /// <summary>
        /// negative switches the test from &gt;= to &lt;= but does not negate amount, so callers
        /// pass a negative threshold for left or down. For example, horizontal, negative, -0.5 is
        /// true when X is -0.7 and false at -0.3.
        /// </summary>
        public bool CheckThumbStickDown(bool LeftThumbstick, bool vertical, bool negative, float amount)
        {
            bool _returnValue = false;
            Vector2 curThumbStickVec, preThumbStickVec;
            GetThumbStick(LeftThumbstick, out curThumbStickVec, out preThumbStickVec);

            if (vertical)
            {
                if (negative)
                {
                    if (curThumbStickVec.Y <= amount) return true;
                }
                else
                {
                    if (curThumbStickVec.Y >= amount) return true;
                }
            }
            else
            {
                if (negative)
                {
                    if (curThumbStickVec.X <= amount) return true;
                }
                else
                {
                    if (curThumbStickVec.X >= amount) return true;
                }
            }
            
            return _returnValue;
        }

        /// <summary>
        /// Edge test: the current value has crossed amount this poll while the previous value had
        /// not. For vertical, positive, 0.5: a previous 0.3 and a current 0.6 give true, but a
        /// previous value of exactly 0.5 gives false, since it already counted as past the
        /// threshold.
        /// </summary>
        public bool CheckThumbStickPress(bool LeftThumbstick, bool vertical, bool negative, float amount)
        {
            bool _returnValue = false;
            Vector2 curThumbStickVec;
            Vector2 preThumbStickVec;

            GetThumbStick(LeftThumbstick,out curThumbStickVec, out preThumbStickVec);
        
            if (vertical)
            {
                if (negative)
                {
                    if (curThumbStickVec.Y <= amount && preThumbStickVec.Y > amount) return true;
                }
                else
                {
                    if (curThumbStickVec.Y >= amount && preThumbStickVec.Y < amount) return true;
                }
            }
            else
            {
                if (negative)
                {
                    if (curThumbStickVec.X <= amount && preThumbStickVec.X > amount) return true;
                }
                else
                {
                    if (curThumbStickVec.X >= amount && preThumbStickVec.X < amount) return true;
                }
            }

            return _returnValue;
        }

        /// <summary>
        /// Takes the same stick from both states so the callers compare like with like.
        /// </summary>
        private void GetThumbStick(bool LeftThumbstick, out Vector2 curThumbStickVec, out Vector2 preThumbStickVec)
        {
            if (LeftThumbstick)
            {
                curThumbStickVec = curGamePadState.ThumbSticks.Left;
                preThumbStickVec = preGamePadState.ThumbSticks.Left;
            }
            else
            {
                curThumbStickVec = curGamePadState.ThumbSticks.Right;
                preThumbStickVec = preGamePadState.ThumbSticks.Right;
            }
        }


        /// <summary>
        /// True only on the poll where the key goes from up to down; holding it keeps returning
        /// false.
        /// </summary>
        public bool CheckKeyPress(Keys key)
        {
            bool _returnValue = false;

            if (type == MEInputType.Keyboard && preKeyboardState.IsKeyUp(key) && curKeyboardState.IsKeyDown(key))
            {
                _returnValue = true;
            }

            return _returnValue;
        }

        /// <summary>
        /// True only on the poll where the key goes from down to up.
        /// </summary>
        public bool CheckKeyRelease(Keys key)
        {
            bool _returnValue = false;

            if (type == MEInputType.Keyboard && preKeyboardState.IsKeyDown(key) && curKeyboardState.IsKeyUp(key))
            {
                _returnValue = true;
            }

            return _returnValue;
        }

        /// <summary>
        /// Gamepad edge and level checks, gated on the type like the keyboard ones.
        /// </summary>
        public bool CheckGamePadPress(Buttons button)
        {
            bool _returnValue = false;

            if (type == MEInputType.GamePad && preGamePadState.IsButtonUp(button) && curGamePadState.IsButtonDown(button))
            {
                _returnValue = true;
            }

            return _returnValue;
        }

        public bool CheckGamePadRelease(Buttons button)
        {
            bool _returnValue = false;

            if (type == MEInputType.GamePad && preGamePadState.IsButtonDown(button) && curGamePadState.IsButtonUp(button))
            {
                _returnValue = true;
            }

            return _returnValue;
        }

        public bool IsGamePadButtonDown(Buttons button)
        {
            bool _returnValue = false;

            if (type == MEInputType.GamePad && curGamePadState.IsButtonDown(button))
            {
                _returnValue = true;
            }

            return _returnValue;
        }

        public bool IsGamePadButtonUp(Buttons button)
        {
            bool _returnValue = false;

            if (type == MEInputType.GamePad && curGamePadState.IsButtonUp(button))
            {
                _returnValue = true;
            }

            return _returnValue;
        }

        /// <summary>
        /// True when the chosen button is pressed now and was released at the previous poll; a
        /// value outside the three enum cases matches no case and gives false.
        /// </summary>
        public bool CheckMousePress(MEInputMouseButton button)
        {
            bool _returnValue = false;

            if (type == MEInputType.Mouse)
            {
                switch (button)
                {
                    case MEInputMouseButton.Left:
                        if (curMouseState.LeftButton == ButtonState.Pressed && preMouseState.LeftButton == ButtonState.Released)
                        {
                            _returnValue = true;
                        }
                        break;

                    case MEInputMouseButton.Middle:
                        if (curMouseState.MiddleButton == ButtonState.Pressed && preMouseState.MiddleButton == ButtonState.Released)
                        {
                            _returnValue = true;
                        }
                        break;

                    case MEInputMouseButton.Right:
                        if (curMouseState.RightButton == ButtonState.Pressed && preMouseState.RightButton == ButtonState.Released)
                        {
                            _returnValue = true;
                        }
                        break;
                }
            }

            return _returnValue;
        }

        /// <summary>
        /// Mirror of CheckMousePress: released now after being pressed at the previous poll.
        /// </summary>
        public bool CheckMouseRelease(MEInputMouseButton button)
        {
            bool _returnValue = false;

            if (type == MEInputType.Mouse)
            {
                switch (button)
                {
                    case MEInputMouseButton.Left:
                        if (curMouseState.LeftButton == ButtonState.Released && preMouseState.LeftButton == ButtonState.Pressed)
                        {
                            _returnValue = true;
                        }
                        break;

                    case MEInputMouseButton.Middle:
                        if (curMouseState.MiddleButton == ButtonState.Released && preMouseState.MiddleButton == ButtonState.Pressed)
                        {
                            _returnValue = true;
                        }
                        break;

                    case MEInputMouseButton.Right:
                        if (curMouseState.RightButton == ButtonState.Released && preMouseState.RightButton == ButtonState.Pressed)
                        {
                            _returnValue = true;
                        }
                        break;
                }
            }

            return _returnValue;
        }

        /// <summary>
        /// Level check on the current poll only.
        /// </summary>
        public bool IsMouseButtonDown(MEInputMouseButton button)
        {
            bool _returnValue = false;

            if (type == MEInputType.Mouse)
            {
                switch (button)
                {
                    case MEInputMouseButton.Left:
                        if (curMouseState.LeftButton == ButtonState.Pressed)
                        {
                            _returnValue = true;
                        }
                        break;

                    case MEInputMouseButton.Middle:
                        if (curMouseState.MiddleButton == ButtonState.Pressed)
                        {
                            _returnValue = true;
                        }
                        break;

                    case MEInputMouseButton.Right:
                        if (curMouseState.RightButton == ButtonState.Pressed)
                        {
                            _returnValue = true;
                        }
                        break;
                }
            }

            return _returnValue;
        }

        public virtual void UpdateKeyboard(GameTime gameTime)
        {
            // Until two polls have run, the previous state is the default, so a key already held
            // at startup reads as a press on the first frame.
            preKeyboardState = curKeyboardState;
            curKeyboardState = Keyboard.GetState(playerNum);
        }

        public virtual void UpdateGamePad(GameTime gameTime)
        {
            preGamePadState = curGamePadState;
            curGamePadState = GamePad.GetState(playerNum);
        }

        public virtual void UpdateMouse(GameTime gameTime)
        {
            preMouseState = curMouseState;
            // Mouse.GetState takes no player index, so playerNum does not affect mouse input.
            curMouseState = Mouse.GetState();
        }

        /// <summary>
        /// The mouse buttons covered by the press, release and down checks.
        /// </summary>
        public enum MEInputMouseButton
        {
            Left,
            Middle,
            Right
        }

    }
}
