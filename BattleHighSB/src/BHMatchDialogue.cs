/*
 * Plays a list of lines as a typewriter effect before a match, then switches the state machine to
 * the match intro. The constructor loads the first string from the shared array. Update reveals
 * that string one letter at a time, holds the finished line, then loads the next one and swaps
 * which of the two boxes the text is drawn in. Draw paints both boxes, the match's two portraits
 * when they exist, and the part of the line revealed so far. Destroy ends the dialogue after the
 * last line, or at once when Start is pressed.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BattleHighSB.Characters;
using Microsoft.Xna.Framework.Input;
using BattleHighSB.Menu;

namespace BattleHighSB
{
    public class BHMatchDialogue : DrawableGameComponent
    {
        public BHMatchDialogue(Game game, ref String[] strings, ref BHFiniteStateMachine fsm) : base (game)
        {
            sb = game.Services.GetService(typeof(SpriteBatch)) as SpriteBatch;
            // Only the controlling player's pad can speed up or skip the dialogue.
            input = new BHInput(game, BHRoot.ControllingPlayer);
            
            stringReference = strings;

            // curString grows toward goalString, and the char array lets Update index the next
            // letter to add.
            curString = "";
            goalString = stringReference[strIndex];
            goalChars = goalString.ToCharArray();

            this.fsm = fsm;
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        private String[] stringReference;
        private int strIndex = 0;

        private String curString;
        private String goalString;
        private char[] goalChars;
        private float letterTime = 0;
        private float sentenceTime = 0;
        private BHInput input;
        private SpriteBatch sb;
        private BHFiniteStateMachine fsm;
        private bool left = true;
        /// <summary>
        /// letterTime resets to zero after each letter, so at most one letter appears per update.
        /// The reveal rate is therefore also capped by the frame rate.
        /// </summary>
        private float letterTimeGoal = 0.075f;
        private float sentenceTimeGoal = 1.5f;

        public override void Update(GameTime gameTime)
        {
            input.Update(gameTime);
            // Holding A runs both timers five times faster: one letter every 0.015 s instead of
            // 0.075 s, and a 0.3 s hold instead of 1.5 s.
            float elapsed = (float)(gameTime.ElapsedGameTime.TotalSeconds);
            if(input.IsGamePadButtonDown(Buttons.A))
            {
                elapsed *= 5;
            }

            // Start skips every remaining line and starts the match. The return stops the
            // component it just disposed from running the rest of the update.
            if(input.CheckGamePadPress(Buttons.Start))
            {
                this.Destroy(true);
                return;
            }

            if (curString.Length < goalString.Length)
            {
                letterTime += elapsed;
                if (letterTime > letterTimeGoal)
                {
                    // The next letter is the one at index curString.Length, so curString is always
                    // a prefix of goalString.
                    curString += goalChars[curString.Length];
                    letterTime = 0;
                }
            }
            else
            {
                sentenceTime += elapsed;
                // An empty line has nothing to reveal, so it advances on the same update instead
                // of waiting out the hold.
                if (sentenceTime > sentenceTimeGoal || goalChars.Length == 0)
                {
                    sentenceTime = 0;
                    ++strIndex;
                    left = !left;
                    // With three lines, strIndex reaches 3 after the third hold, and the dialogue
                    // ends.
                    if (strIndex >= stringReference.Length)
                    {
                        this.Destroy(true);
                        base.Update(gameTime);
                        return;
                    }
                    else
                    {
                        curString = "";
                        goalString = stringReference[strIndex];
                        goalChars = goalString.ToCharArray();
                    }
                }
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// This releases this component's own input and, when startMatch is set, moves the state
        /// machine to the match intro.
        /// </summary>
        public void Destroy(bool startMatch)
        {
            // The input is released and the component detached before any state change. Passing
            // false tears the dialogue down without starting the match.
            input.Dispose();
            Game.Components.Remove(this);
            base.Dispose(true);
            if (startMatch)
                fsm.ChangeState(BHMatch.STATE_MATCH_INTRO);
        }

        public override void Draw(GameTime gameTime)
        {
            sb.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            
            //bars
            sb.Draw(BHWinScreen.winBoxTex, new Vector2(68, 47), null, Color.White);
            sb.Draw(BHWinScreen.winBoxTex, new Vector2(335, 457), null, Color.White);

            //Portraits
            if (BHFighterBase.Match != null && BHFighterBase.Match.CharPortraits[0] != null)
            {
                sb.Draw(BHFighterBase.Match.CharPortraits[0], new Rectangle(100, 74, 144, 165), Color.White);
                // The second portrait is mirrored horizontally so it faces the first.
                sb.Draw(BHFighterBase.Match.CharPortraits[1], new Rectangle(1033, 487, 144, 165), null, Color.White,
                    0.0f, Vector2.Zero, SpriteEffects.FlipHorizontally, 0.0f);
            }

            //Text
            sb.DrawString(BHRoot.fontMedium, curString, (left ? new Vector2(262, 81) : new Vector2(359, 486)), Color.White);

            sb.End();
            base.Draw(gameTime);
        }
    }
}
