/*
 * Turns one fighter's gamepad state into fixed-length histories that special-move checks read.
 * Each Update polls the wrapped BHInput and sums the held directions into a code relative to
 * facing: up 2, down 4, back 8, forward 16 when Side is 1 or -1. It also tracks a hold and a
 * release-grace timer for each control, and pushes entries into three 16-slot queues: direction
 * changes, newly pressed buttons, and the sum of everything newly pressed that frame. The test
 * methods match motion tables such as QCF against the newest entries, which sit at the end of each
 * list, and a held Down can stand in for a leading down. Update must run once per frame before the
 * tests, because the queues and their 0.2 second gap timers advance only there.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace BattleHighSB.Characters
{
    public class BHMatchInput : GameComponent
    {
        #region VARIABLES

        #region CONSTS
        /// <summary>
        /// Seconds a queue waits without a new entry before it records a 0 gap; every bufferCheck
        /// timer is reset to this value.
        /// </summary>
        protected const float defaultBuffer = 0.2f;
        /// <summary>
        /// Direction codes are sums, so down plus forward is 20 and down plus back is 12; QCF reads
        /// down, down-forward, forward, oldest first, and QCB mirrors it through back.
        /// </summary>
        public static readonly int[] QCF = new int[] { 4, 20, 16 };
        public static readonly int[] QCB = new int[] { 4, 12, 8 };
        /// <summary>
        /// Variants of forward, down, down-forward, some with an extra down-forward before down or
        /// a trailing forward; testZForward accepts any of them when it ends at the newest entry.
        /// </summary>
        public static readonly int[][] Z_FORWARD = new int[][] { 
            new int[]{16, 4, 20},
            new int[]{16, 4, 20, 16},
            new int[]{16, 20, 4, 20},
            new int[]{16, 20, 4, 20, 16},
        };

        public static readonly int[][] Z_BACK = new int[][] { 
            new int[]{8, 4, 12},
            new int[]{8, 4, 12, 8},
            new int[]{8, 12, 4, 12},
            new int[]{8, 12, 4, 12, 8}
        };

        /// <summary>
        /// Back or forward rolling into down: back, down-back, down and forward, down-forward,
        /// down.
        /// </summary>
        public static readonly int[] B2D = new int[]{ 8, 12, 4 };
        public static readonly int[] F2D = new int[]{ 16, 20, 4 };

        /// <summary>
        /// Half circles from back through down to forward, and the reverse.
        /// </summary>
        public static readonly int[] HCF = new int[]{8, 12, 4, 20, 16};
        public static readonly int[] HCB = new int[]{16, 20, 4, 12, 8 };

        #endregion

        protected BHInput input;
        /// <summary>
        /// Selects which button mapping in BHInput.InputDictionaries Update reads.
        /// </summary>
        protected int fighterIndex;
        /// <summary>
        /// Facing sign in the left and right codes: with 1, left encodes as 8 and right as 16; with
        /// -1 the two swap, so 8 means back and 16 forward for either value.
        /// </summary>
        public int Side;

        /// <summary>
        /// Direction sum from the previous Update; a new queDir entry is pushed only when curDirInt
        /// differs from it, so holding one direction records it once.
        /// </summary>
        protected int preDirInt = 0;
        protected int curDirInt = 0;

        protected int preBtnInt = 0;
        protected int curBtnInt = 0;

        /// <summary>
        /// Sum of the directions and buttons that went from up to down this frame, rebuilt from 0
        /// each Update and pushed into queFin.
        /// </summary>
        protected int totalSequence = 0;

        /// <summary>
        /// Countdown timers for the button, direction and final queues, in that order.
        /// </summary>
        protected float[] bufferCheck = new float[3];

        public BHInput Super 
        { 
            get { return input; } 
        }

        /// <summary>
        /// Each queue starts as 16 zeros and keeps that length, because Update removes index 0
        /// before every Add; the last element is the newest, and reverseIndex 0 in the test methods
        /// means that element.
        /// </summary>
        protected List<int> queDir = new List<int>(new int[16]);
        protected List<int> queBtn = new List<int>(new int[16]);
        protected List<int> queFin = new List<int>(new int[16]);
        /// <summary>
        /// Per control, [0] is seconds held so far and [1] is a grace timer set to 1 while held and
        /// counted down after release. [0] is cleared only when [1] runs out, so a hold survives a
        /// release shorter than one second. Any control Update maps a button to must be a key here,
        /// or the indexer throws KeyNotFoundException.
        /// </summary>
        protected Dictionary<BHInputButtons, float[]> buttonHolds = new Dictionary<BHInputButtons, float[]> 
        {
            {BHInputButtons.Down, new float[2]},
            {BHInputButtons.Up, new float[2]},
            {BHInputButtons.Left, new float[2]},
            {BHInputButtons.Right, new float[2]},
            {BHInputButtons.LPunch,new float[2]},
            {BHInputButtons.LKick,new float[2]},
            {BHInputButtons.HPunch,new float[2]},
            {BHInputButtons.HKick,new float[2]},
            {BHInputButtons.JAttack,new float[2]},
            {BHInputButtons.Throw,new float[2]},
        };

        public bool zMotionForward = false;
        public bool zMotionBackward = false;

        #endregion

        public BHMatchInput(Game game, BHInput input, int side, int fighterIndex)
            : base(game) 
        {
            this.fighterIndex = fighterIndex;
        
            this.input = input;
        }

        /// <summary>
        /// True only on the frame Start goes from up to down.
        /// </summary>
        public bool pauseCheck()
        {
            return input.CheckGamePadPress(Buttons.Start);
        }

        /// <summary>
        /// Seconds in the hold slot, which still counts for up to one second after release; throws
        /// KeyNotFoundException for a control outside buttonHolds.
        /// </summary>
        public float getChargeTime(BHInputButtons cButton)
        {
            return buttonHolds[cButton][0];
        }

        /// <summary>
        /// reverseIndex counts back from the newest entry; a value of 16 or more, or a negative
        /// one, throws ArgumentOutOfRangeException.
        /// </summary>
        public bool testDirQueue(int value, int reverseIndex)
        {
            if (queDir[queDir.Count - 1 - reverseIndex] == value) return true;
            else return false;
        }

        public bool testQCF()
        {
            // A held Down can satisfy the oldest step, because holding down pushes 0 gaps every
            // 0.2 s. With a queue tail of 4, 0, 0, 20, 16 the third-newest entry is 0, yet the
            // check passes while Down's hold time is above 0.
            if (testDirQueue(QCF[0], 2) || testButtonHold(BHInputButtons.Down, 0f))
            {
                if (testDirQueue(QCF[1], 1) && testDirQueue(QCF[2], 0)) return true;
            }
            return false;
        }

        public bool testQCB()
        {
            if (testDirQueue(QCB[0], 2) || testButtonHold(BHInputButtons.Down, 0f))
            {
                if (testDirQueue(QCB[1], 1) && testDirQueue(QCB[2], 0)) return true;
            }

            return false;
        }

        /// <summary>
        /// Looser than testDirQueue: scans from startIndex toward the newest entry in time order,
        /// advances through values on each match, skips non-matching directions and restarts on a 0
        /// gap. With QCF, startIndex 3 and a tail of 4, 12, 20, 16: 4 matches, 12 is skipped, then
        /// 20 and 16 match, giving true.
        /// </summary>
        public bool testDirQueueAlt(int[] values, int startIndex)
        {
            int tempCounter = 0;
            for (int i = startIndex; i >= 0; i--)
            {                
                // A leading down counts as met while Down is held; this is checked again after a 0
                // gap resets the count.
                if (values[0] == 4 && tempCounter == 0 && testButtonHold(BHInputButtons.Down, 0f))
                    tempCounter = 1;

                if (queDir[queDir.Count - 1 - i] == 0)
                {
                    tempCounter = 0;
                }
                else if (testDirQueue(values[tempCounter], i))
                {
                    tempCounter++;
                    if (tempCounter >= values.Length)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public bool testZForward()
        {
            return testDirQueue(Z_FORWARD);
        }

        public bool testZBackward()
        {
            return testDirQueue(Z_BACK);
        }

        /// <summary>
        /// Strict match: values[0] is compared at reverseIndex and each later value one entry
        /// newer, so the pattern must lie on consecutive entries. reverseIndex must be at least
        /// values.Length - 1, or the last lookups pass the newest entry and throw.
        /// </summary>
        public bool testDirQueue(int[] values, int reverseIndex)
        {
            for (int i = 0; i < values.Length; i++)
            {
                if (!testDirQueue(values[i], reverseIndex))
                {
                    // Only a first value of 4 can be excused by a held Down; the empty branch lets
                    // matching continue.
                    if (i == 0 && values[i] == 4 && testButtonHold(BHInputButtons.Down, 0.0f)) { }
                    else return false;
                }
               
                reverseIndex--;
            }
            return true;
        }

        /// <summary>
        /// Aligns each variant so its last value is the newest entry and stops at the first match.
        /// </summary>
        public bool testDirQueue(int[][] values)
        {
            foreach (int[] v in values)
            {
                if (testDirQueue(v, v.Length - 1))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Zeroing both slots ends the hold at once, without the release grace.
        /// </summary>
        public void cleanHold(BHInputButtons button)
        {
            buttonHolds[button][0] = 0;
            buttonHolds[button][1] = 0;
        }

        public void cleanAllBtnHold()
        {
            foreach (BHInputButtons key in buttonHolds.Keys)
            {
                cleanHold(key);
            }
        }

        /// <summary>
        /// Overwrites the entries in place, so the queues keep the 16-slot length the index math
        /// relies on.
        /// </summary>
        public void cleanBtnQueue()
        {
            for (int i = 0; i < queBtn.Count; i++)
            {
                queBtn[i] =  0;
            }
        }

        public void cleanDirQueue()
        {
            for (int i = 0; i < queBtn.Count; i++)
            {
                queDir[i] = 0;
            }
        }

        public void cleanFinQueue()
        {
            for (int i = 0; i < queFin.Count; i++)
            {
                queFin[i] = 0;
            }
        }

        /// <summary>
        /// Same newest-relative indexing as testDirQueue; the three queues all have 16 slots.
        /// </summary>
        public bool testBtnQueue(int value, int reverseIndex)
        {
            if (queBtn[queDir.Count- 1 - reverseIndex] == value) return true;
            else return false;
        }

        public bool testFinQueue(int value, int reverseIndex)
        {
            if (queFin[queDir.Count- 1 - reverseIndex] == value) return true;
            else return false;
        }   

        /// <summary>
        /// D-pad or left stick past half deflection, read from the device directly and independent
        /// of the queues and hold timers.
        /// </summary>
        public virtual bool isLeftDown()
        {
            if (input.IsGamePadButtonDown(Buttons.DPadLeft) || input.CurState.ThumbSticks.Left.X <= -0.5f)  return true;
            return false;
        }

        public bool testButtonHold(BHInputButtons button, float amount)
        {
            return buttonHolds[button][0] > amount;
        }

        public virtual bool isDownDown()
        {
            if (input.IsGamePadButtonDown(Buttons.DPadDown) || input.CurState.ThumbSticks.Left.Y <= -0.5f) return true;
            return false;
        }

        public virtual bool isUpDown()
        {
            if (input.IsGamePadButtonDown(Buttons.DPadUp) || input.CurState.ThumbSticks.Left.Y >= 0.5f)   return true;
            return false;
        }

        /// <summary>
        /// Back is right when Side is -1 and left otherwise.
        /// </summary>
        public virtual bool isBackDown()
        {
            if (Side == -1)
            {
                return isRightDown();
            }
            else
            {
                return isLeftDown();
            } 
        }

        /// <summary>
        /// Forward is right only when Side is 1; any other Side reads left.
        /// </summary>
        public virtual bool isForwardDown()
        {
            if (Side == 1)
            {
                return isRightDown();
            }
            else
            {
                return isLeftDown();
            }
        }

        public virtual bool isRightDown()
        {
            if (input.IsGamePadButtonDown(Buttons.DPadRight) || input.CurState.ThumbSticks.Left.X >= 0.5f)  return true;
            return false;
        }

        public override void Update(GameTime gameTime)
        {
            // Refreshes the current and previous device states first; the checks below and the
            // press edges compare them.
            input.Update(gameTime);

            float elapsedSeconds = (float)gameTime.ElapsedGameTime.TotalSeconds;

            // The sum is rebuilt each frame from what is held now; the previous sum is kept for
            // change detection.
            preDirInt = curDirInt;
            curDirInt = 0;
            totalSequence = 0;

            // On release, counts the grace timer down and clears the hold once it runs out. While
            // held, adds 2, grows the hold time and refills the grace, adding to totalSequence
            // only on the frame Up went from up to down.
            if (!input.IsGamePadButtonDown(Buttons.DPadUp) && input.CurState.ThumbSticks.Left.Y < 0.5f)
            {
                if (buttonHolds[BHInputButtons.Up][1] > 0)
                {
                    buttonHolds[BHInputButtons.Up][1] -= elapsedSeconds;

                    if (buttonHolds[BHInputButtons.Up][1] <= 0)
                    {
                        buttonHolds[BHInputButtons.Up][0] = 0;
                        buttonHolds[BHInputButtons.Up][1] = 0;
                    }
                }
            }
            else
            {
                curDirInt += 2;
                buttonHolds[BHInputButtons.Up][0] += elapsedSeconds;
                buttonHolds[BHInputButtons.Up][1] = 1;

                if (input.PreState.IsButtonUp(Buttons.DPadUp) && input.PreState.ThumbSticks.Left.Y < 0.5f)
                {
                    totalSequence += 2;
                }
            }

            if (!input.IsGamePadButtonDown(Buttons.DPadDown) && input.CurState.ThumbSticks.Left.Y > -0.5f)
            {
                if (buttonHolds[BHInputButtons.Down][1] > 0)
                {
                    buttonHolds[BHInputButtons.Down][1] -= elapsedSeconds;

                    if (buttonHolds[BHInputButtons.Down][1] <= 0)
                    {
                        buttonHolds[BHInputButtons.Down][0] = 0;
                        buttonHolds[BHInputButtons.Down][1] = 0;
                    }
                }
            }
            else
            {
                curDirInt += 4;
                buttonHolds[BHInputButtons.Down][0] += elapsedSeconds;
                buttonHolds[BHInputButtons.Down][1] = 1;

                if (input.PreState.IsButtonUp(Buttons.DPadDown) && input.PreState.ThumbSticks.Left.Y > -0.5f)
                {
                    totalSequence += 4;
                }
            }

            if (!input.IsGamePadButtonDown(Buttons.DPadLeft) && input.CurState.ThumbSticks.Left.X > -0.5f)
            {
                if (buttonHolds[BHInputButtons.Left][1] > 0)
                {
                    buttonHolds[BHInputButtons.Left][1] -= elapsedSeconds;

                    if (buttonHolds[BHInputButtons.Left][1] <= 0)
                    {
                        buttonHolds[BHInputButtons.Left][0] = 0;
                        buttonHolds[BHInputButtons.Left][1] = 0;
                    }
                }
            }
            else
            {
                // Left encodes as 8 when Side is 1 and 16 when Side is -1; with Side 1, down and
                // left held together give 4 + 8 = 12, the down-back code.
                curDirInt += ((-4 * Side) + 12);
                buttonHolds[BHInputButtons.Left][0] += elapsedSeconds;
                buttonHolds[BHInputButtons.Left][1] = 1;

                if (input.PreState.IsButtonUp(Buttons.DPadLeft) && input.PreState.ThumbSticks.Left.X > -0.5f)
                {
                    totalSequence += ((-4 * Side) + 12);
                }
            }

            if (!input.IsGamePadButtonDown(Buttons.DPadRight) && input.CurState.ThumbSticks.Left.X < 0.5f)
            {
                if (buttonHolds[BHInputButtons.Right][1] > 0)
                {
                    buttonHolds[BHInputButtons.Right][1] -= elapsedSeconds;

                    if (buttonHolds[BHInputButtons.Right][1] <= 0)
                    {
                        buttonHolds[BHInputButtons.Right][0] = 0;
                        buttonHolds[BHInputButtons.Right][1] = 0;
                    }
                }
            }
            else
            {
                // Mirror of left: 16 when Side is 1, 8 when Side is -1.
                curDirInt += ((4 * Side) + 12);
                buttonHolds[BHInputButtons.Right][0] += elapsedSeconds;
                buttonHolds[BHInputButtons.Right][1] = 1;

                if (input.PreState.IsButtonUp(Buttons.DPadRight) && input.PreState.ThumbSticks.Left.X < 0.5f)
                {
                    totalSequence += ((4 * Side) + 12);
                }
            }

            preBtnInt = curBtnInt;
            curBtnInt = 0;

            // Buttons mapped for this fighter follow the same hold and grace rules as directions.
            foreach (Buttons b in BHInput.InputDictionaries[fighterIndex].Keys)
            {
                if (input.IsGamePadButtonDown(b))
                {
                    if (input.PreState.IsButtonUp(b))
                    {
                        // Only the first newly pressed button, in the mapping's enumeration order,
                        // goes into queBtn, while totalSequence adds every one; two buttons
                        // pressed on one frame show as a combined value only in queFin.
                        if (curBtnInt == 0) curBtnInt += (int)BHInput.InputDictionaries[fighterIndex][b];
                        totalSequence += (int)BHInput.InputDictionaries[fighterIndex][b];
                    }
                    buttonHolds[BHInput.InputDictionaries[fighterIndex][b]][0] += elapsedSeconds;
                    buttonHolds[BHInput.InputDictionaries[fighterIndex][b]][1] = 1;
                }
                else
                {
                    if (buttonHolds[BHInput.InputDictionaries[fighterIndex][b]][1] > 0)
                    {
                        buttonHolds[BHInput.InputDictionaries[fighterIndex][b]][1] -= elapsedSeconds;

                        if (buttonHolds[BHInput.InputDictionaries[fighterIndex][b]][1] <= 0)
                        {
                            buttonHolds[BHInput.InputDictionaries[fighterIndex][b]][0] = 0;
                            buttonHolds[BHInput.InputDictionaries[fighterIndex][b]][1] = 0;
                        }
                    }
                }
            }

            // A new press pushes its value and restarts the 0.2 s timer. Without one, a single 0
            // is pushed when the timer runs out, and none after, because the timer is left at or
            // below 0.
            if (curBtnInt > 0)
            {
                queBtn.RemoveAt(0);
                queBtn.Add(curBtnInt);
                bufferCheck[0] = defaultBuffer;
            }
            else
            {
                if (bufferCheck[0] > 0)
                {
                    bufferCheck[0] -= elapsedSeconds;
                    if (bufferCheck[0] <= 0)
                    {
                        queBtn.RemoveAt(0);
                        queBtn.Add(0);
                    }
                }
            }

            // A direction is pushed only when the held sum changes, for example 4, then 20, then
            // 16 for a quarter circle. The timer is refilled after each expiry, so once a
            // direction has been pushed, releasing or holding steady adds a 0 every 0.2 s.
            if (curDirInt > 0 && curDirInt != preDirInt)
            {
                queDir.RemoveAt(0);
                queDir.Add(curDirInt);
                bufferCheck[1] = defaultBuffer;
            }
            else
            {
                if (bufferCheck[1] > 0)
                {
                    bufferCheck[1] -= elapsedSeconds;
                    if (bufferCheck[1] <= 0)
                    {
                        queDir.RemoveAt(0);
                        queDir.Add(0);
                        bufferCheck[1] = defaultBuffer;
                    }
                }
            }

            // queFin gets the frame's sum of new presses. After 0.2 s with none, one 0 is pushed
            // and the timer is set to 0, so no more gaps follow.
            if (totalSequence > 0)
            {
                queFin.RemoveAt(0);
                queFin.Add(totalSequence);
                bufferCheck[2] = defaultBuffer;
            }
            else
            {
                if (bufferCheck[2] > 0)
                {
                    bufferCheck[2] -= elapsedSeconds;
                    if (bufferCheck[2] <= 0)
                    {
                        queFin.RemoveAt(0);
                        queFin.Add(totalSequence);
                        bufferCheck[2] = 0;
                    }
                }
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// Debug overlay listing the three queues and each control's hold and grace values rounded
        /// up with Math.Ceiling. The caller's SpriteBatch must already be between Begin and End.
        /// </summary>
        public void DrawInfo(ref SpriteBatch sb)
        {
            string dirString = "";
            dirString = "Direction Queue:  ";
            foreach (int dir in queDir)
            {
                dirString += dir.ToString() + ", ";
            }

            dirString += "\nButton Queue:  ";
            foreach (int btn in queBtn)
            {
                dirString += btn.ToString() + ", ";
            }

            dirString += "\nFinal Queue:   ";
            foreach (int fin in queFin)
            {
                dirString += fin.ToString()+ ", ";
            }

            dirString += "\n";

            foreach (BHInputButtons b in buttonHolds.Keys)
            {
                dirString += b.ToString() + " {" + Math.Ceiling(buttonHolds[b][0]) + " , " + Math.Ceiling(buttonHolds[b][1]) + "}\n";
            }

            // Drawn in black one pixel down and right first, then in white on top, for a drop
            // shadow.
            sb.DrawString(BHRoot.fontDebug, dirString, new Vector2(BHRoot.RECT_TITLE_SAFE.X + 45, BHRoot.RECT_TITLE_SAFE.Y + 130) + Vector2.One, Color.Black);
            sb.DrawString(BHRoot.fontDebug, dirString, new Vector2(BHRoot.RECT_TITLE_SAFE.X + 45, BHRoot.RECT_TITLE_SAFE.Y + 130), Color.White);
        }
    }
}
