/*
 * Shows the end-of-match winner screen. The winner's portrait slides in from its side, the WINNER
 * label and the name fade and move into place, and then a quote box fades in and the quote is
 * typed out one character at a time. The constructor picks the quote, the side-dependent layout
 * and which player's input may dismiss the screen. Update advances a separate clock for each
 * element and turns the clocks into the colours and positions Draw uses. A press of Start, A or B
 * adds the next screen, chosen from the match observer's mode and continue state, and removes and
 * disposes this one.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using BattleHighLibrary;
using BattleHighSB.Characters;


namespace BattleHighSB.Menu
{  public class BHWinScreen: DrawableGameComponent
    {
        //Strings
        private const string STR_WINNER = "WINNER";

        //Fonts
        private static SpriteFont WinFont;

        //Textures
        public static Texture2D winBoxTex;
        
        //QUOTE
        private String finalQuote;
        private int quoteIndex;
        /// <summary>
        /// End times for the clocks: the quote box finishes at 7/6 s on its own clock, and the
        /// other three elements finish at 17/12 s.
        /// </summary>
        private float endQBTime = 7.0f / 6.0f;
        private float endTime = 17.0f / 12.0f;
        
        //Portrait
        private Texture2D portrait;
        private Vector2 origin;

        //charName
        private string charName = "";

        //has the SFX played?
        private bool playedSFX;
        
        //Continue
        private BHContinue _continue;
        /// <summary>
        /// Write-only; when set in arcade mode, the dismissing press shows this continue screen
        /// instead of starting the next match.
        /// </summary>
        public BHContinue Continue
        {
            set { _continue = value; }
        }

        //Current Quote
        private string currentQuote = "";

        //This quote's text indexer speed
        private float quoteIndexStartTime = 0.1f;
        /// <summary>
        /// Countdown to the next revealed character; it starts at the 0.1 s per-character delay, so
        /// the text grows by about ten characters per second.
        /// </summary>
        private float quoteIndexTime = 0.1f;

        //Quote Box
        private Rectangle quoteBoxRect = new Rectangle(266, 414, 882, 222);
        private Color quoteBoxColor = BHRoot.TRANS_WHITE;
        private Vector2 quotePosition = new Vector2(285.0f, 426.0f);
        /// <summary>
        /// A negative start delays an element: this clock starts 0.75 s behind, so the box becomes
        /// opaque 0.75 + 7/6 ≈ 1.92 s of unpaused updates after the screen appears.
        /// </summary>
        private float quoteTime = -9.0f / 12.0f;

        //"Winner"
        private Vector2 winnerRealPos = new Vector2(924, 198);
        /// <summary>
        /// WINNER drops 10 pixels, from 188 to 198, while fading in.
        /// </summary>
        private Vector2 winnerStartPos = new Vector2(924, 188);
        private Vector2 winnerMidPos = new Vector2(924, 198);
        private Vector2 winnerOrigin;
        private Color winnerColor = BHRoot.TRANS_WHITE;
        private float winnerTime = -1.0f / 3.0f;

        //CharName
        private Vector2 charNameOrigin;
        private Vector2 charNameStartPos = new Vector2(931, 228);
        private Vector2 charNameRealPos = new Vector2(931, 228);
        /// <summary>
        /// The name moves from y 228 to 301 while growing from 0.382 to full scale.
        /// </summary>
        private Vector2 charNameEndPos = new Vector2(931, 301);
        private float charNameScale = .382f;
        private float charNameOrigScale = .382f;
        /// <summary>
        /// Starts half a second behind the portrait clock, which starts at 0.
        /// </summary>
        private float charNameTime = -.5f;
        private Color charNameColor = BHRoot.TRANS_WHITE;

        //Portrait
        private Vector2 portraitStartPos;
        private Vector2 portraitEndPos;
        private Vector2 portraitCurPos;
        private float portraitTime;

        //Input
        private BHInput input;
        private SpriteEffects mirror;

        public BHModeType modeType;

        public BHWinScreen(Game game, BHFighterBase winner, int quote, BHModeType modeType)
            : base(game)
        {
            // The font is static, so only the first win screen loads it.
            if (WinFont == null)
            {
                WinFont = game.Content.Load<SpriteFont>("Fonts\\winFont");
            }

            if (BHMatch.observer != null)
            {
                BHMatch.observer.CheckWin(winner, this);
            }

            // The dismissing input belongs to the winner when a human won, and to the loser when
            // the AI won.
            if (!winner.isAI)
                input = winner.Input.Super;
            else
                input = winner.opponent.Input.Super;

            charName = winner.Parameters.Name;

            charNameOrigin = WinFont.MeasureString(charName) * 0.5f;
            winnerOrigin = WinFont.MeasureString(STR_WINNER) * 0.5f;


            // A negative quote picks at random: on a true roll, the first line written for the
            // opponent's character index; otherwise, a random line from row 10.
            if (quote < 0)
            {
                if (BHRoot.random.RollDie(2))
                {
                    this.finalQuote = winner.ExtraParameters.WinQuote[winner.opponent.ExtraParameters.CharIndex][0];
                }
                else
                {
                    this.finalQuote = winner.ExtraParameters.WinQuote[10][BHRoot.random.RandInt(0, winner.ExtraParameters.WinQuote[10].Length - 1)];
                }
            }
            else
            {
                this.finalQuote = winner.ExtraParameters.WinQuote[quote][0];
            }

            portrait = BHRoot.CharLargePortraits[winner.ExtraParameters.CharIndex];

            // Fighter 0 uses the left-hand layout: the portrait is anchored at its bottom-left and
            // slides from fully off-screen left to x 0 along the window's bottom edge.
            if(winner.FighterIndex == 0)
            {
                this.portraitStartPos = new Vector2(-portrait.Width, BHRoot.RECT_GAME_WINDOW.Height);

                this.portraitEndPos = new Vector2(0, this.portraitStartPos.Y);
                
                this.origin = new Vector2(0, this.portrait.Height);
            }
            else
            {
                // Mirrors each x for the right-hand side: in a window W wide, WINNER sits at W -
                // 924 and the quote box at W - 266 - 882, keeping the same 266-pixel gap from the
                // right edge.
                this.winnerRealPos.X = BHRoot.RECT_GAME_WINDOW.Width - this.winnerRealPos.X;
                this.winnerMidPos.X = this.winnerRealPos.X;
                this.winnerStartPos.X = this.winnerRealPos.X;

                this.charNameStartPos.X = BHRoot.RECT_GAME_WINDOW.Width - this.charNameStartPos.X;
                this.charNameEndPos.X = this.charNameStartPos.X;
                this.charNameRealPos.X = this.charNameEndPos.X;

                this.quoteBoxRect.X = BHRoot.RECT_GAME_WINDOW.Width - this.quoteBoxRect.X - this.quoteBoxRect.Width;

                // Keeps the 19-pixel inset between box and text that the left layout has (285 -
                // 266).
                this.quotePosition.X = this.quoteBoxRect.X + 19;

                this.portraitStartPos = new Vector2(BHRoot.RECT_GAME_WINDOW.Right + portrait.Width, BHRoot.RECT_GAME_WINDOW.Height);

                this.portraitEndPos = new Vector2(BHRoot.RECT_GAME_WINDOW.Right, this.portraitStartPos.Y);

                // Anchored bottom-right, the portrait slides from one width past the right edge to
                // flush with it, and it is flipped horizontally below.
                this.origin = new Vector2(portrait.Width, portrait.Height);
            }

            portraitCurPos = new Vector2(portraitStartPos.X, portraitStartPos.Y);
            mirror = (winner.FighterIndex == 0) ? SpriteEffects.None : SpriteEffects.FlipHorizontally;
        }

        public override void Initialize()
        {
            base.Initialize();
        }
        public override void Update(GameTime gameTime)
        {
            if (Guide.IsVisible)
            {
                base.Update(gameTime);
                return;
            }

            // The win sound waits for the first Update not paused by the guide, and the flag
            // limits it to one play.
            if (!playedSFX)
            {
                BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.Attacks["WIN"], BHSaveLoad.GameData.SFXVol / 100.0f, 0, 0);
                playedSFX = true;
            }

            input.Update(gameTime);

            float e = (float)gameTime.ElapsedGameTime.TotalSeconds;

            // The amounts are taken before the clocks advance, so they lag one frame. For example,
            // one second in, winnerTime is 2/3 and its amount is (2/3) / (17/12) = 8/17 ≈ 0.47.
            float quoteLerp = quoteTime / endQBTime;
            float winnerLerp = winnerTime / endTime;
            float portraitLerp = portraitTime / endTime;
            float charNameLerp = charNameTime / endTime;

            quoteBoxColor = Color.Lerp(BHRoot.TRANS_WHITE, Color.White, quoteLerp);
            winnerColor = Color.Lerp(BHRoot.TRANS_WHITE, Color.White, winnerLerp);
            charNameColor = Color.Lerp(BHRoot.TRANS_WHITE, Color.White, charNameLerp);
            
            Vector2.SmoothStep(ref this.portraitStartPos, ref this.portraitEndPos, portraitLerp, out this.portraitCurPos);
            Vector2.SmoothStep(ref this.winnerStartPos, ref this.winnerMidPos, winnerLerp, out this.winnerRealPos);
            Vector2.SmoothStep(ref this.charNameStartPos, ref this.charNameEndPos, charNameLerp, out this.charNameRealPos);
            this.charNameScale = MathHelper.Lerp(this.charNameOrigScale, 1, charNameLerp);

            // Each clock is clamped at its end, so every amount settles at exactly 1 and stays
            // there.
            quoteTime = Math.Min(quoteTime + e, endQBTime);
            winnerTime = Math.Min(winnerTime + e, endTime);
            portraitTime = Math.Min(portraitTime + e, endTime);
            // The name clock shares endTime with charNameLerp, so the name reaches its end
            // position, full scale and full opacity.
            charNameTime = Math.Min(charNameTime + e, endTime);

            if (input.CheckGamePadPress(Buttons.Start) || 
                input.CheckGamePadPress(Buttons.A) ||
                input.CheckGamePadPress(Buttons.B))
            {
                // Arcade branches: with a continue pending, that screen is shown and the reference
                // cleared. Without one, the next match starts: the controlling character in the
                // observer's colour against the observer's next progress opponent in a random
                // colour.
                if (BHMatch.observer != null && BHMatch.observer.ModeType == BHModeType.Arcade && _continue != null)
                {
                    Game.Components.Add(_continue);
                    _continue = null;
                }
                else if (BHMatch.observer != null && BHMatch.observer.ModeType == BHModeType.Arcade && _continue == null)
                {
                    BHFighterData player = new BHFighterData();
                    BHCharSelect.CreateData(ref player, BHMatch.observer.controllingCharExtras.CharIndex, GameObserver.PlayerColor);

                    BHFighterData opponent = new BHFighterData();
                    BHCharSelect.CreateData(ref opponent, BHMatch.observer.getProgressOpponent(),BHRoot.random.RandInt(0,8));

                    BHPreMatchLoader preMatch = new BHPreMatchLoader(Game, BHMatch.observer.ModeType, player, opponent, false);
                    Game.Components.Add(preMatch);
                }
                else if (BHMatch.observer != null)
                {
                    // Outside arcade, the screen returns to character select in the observer's
                    // mode, or in this screen's modeType when no observer exists.
                    BHCharSelect charSelect = new BHCharSelect(Game, BHMatch.observer.ModeType, false);
                    Game.Components.Add(charSelect);
                }
                else
                {
                    BHCharSelect charSelect = new BHCharSelect(Game, this.modeType, false);
                    Game.Components.Add(charSelect);
                }
                // Each branch adds the next screen before this one is removed and disposed.
                // Dispose also clears the shared SFX instance list, including the win sound.
                Game.Components.Remove(this);
                this.Dispose();
            }

            // Typing starts only once the box is fully opaque, which needs quoteLerp to reach 1,
            // that is, quoteTime clamped at endQBTime.
            if (quoteBoxColor.A == 255)
            {
                PrintOutText(ref this.currentQuote, ref this.finalQuote, ref this.quoteIndex, ref this.quoteIndexTime, this.quoteIndexStartTime, e);
            }

            base.Update(gameTime);
        }

        protected override void Dispose(bool disposing)
        {
            BHSFXList.EmptySFXInstanceList(ref BHRoot.GlobalSFXList.SFXIntList);
            base.Dispose(disposing);
        }

        /// <summary>
        /// Reveals finalString one character per elapsed timerMax, adding at most one character per
        /// call however long the frame was. It returns true once currentString equals finalString.
        /// It returns false while characters remain, and also when the index runs out without the
        /// strings matching.
        /// </summary>
        public static bool PrintOutText(ref string currentString, ref string finalString, ref int quoteI, ref float timer, float timerMax, float timeInSeconds)
        {
            if (currentString != finalString)
            {
                if (quoteI < finalString.Length)
                {
                    timer -= timeInSeconds;

                    if (timer <= 0)
                    {
                        currentString += finalString.Substring(quoteI, 1);
                        // The timer restarts at the full delay instead of carrying over any
                        // overshoot.
                        timer = timerMax;
                        quoteI++;
                    }
                }
                return false;
            }
            else
            {
                return true;
            }
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = Game.Services.GetService(typeof(SpriteBatch)) as SpriteBatch;
            // Deferred sorting ignores the layer depths passed below, so call order sets overlap:
            // background, ink, portrait, name, WINNER, quote box, then the quote text on top.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            spriteBatch.Draw(BHMainMenu.backgroundTexture, BHRoot.RECT_GAME_WINDOW, Color.White);
            spriteBatch.Draw(BHMainMenu.backgroundTextureInk, BHRoot.RECT_GAME_WINDOW, Color.White);

            // The origin and the mirror flag both come from the constructor's choice of side.
            spriteBatch.Draw(portrait, portraitCurPos, null, Color.White, 0, origin, 1, mirror, .9f);

            spriteBatch.DrawString(WinFont, charName, charNameRealPos, charNameColor, 0, charNameOrigin, charNameScale, SpriteEffects.None, .7f);

            spriteBatch.DrawString(WinFont, STR_WINNER, winnerRealPos, winnerColor, 0, winnerOrigin, 1, SpriteEffects.None, .8f);

            spriteBatch.Draw(winBoxTex, quoteBoxRect, null, quoteBoxColor);

            spriteBatch.DrawString(BHRoot.fontLarge, currentQuote, quotePosition, Color.White);

            spriteBatch.End();

            base.Draw(gameTime);
        }

    }
}
