using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using BattleHighSB.Characters;

namespace BattleHighSB
{
    /// <summary>
    /// The end-of-round bonus tally. Start shows three bonuses counting up one after another, then
    /// their total; A or Start on the skip input finishes the count at once. When it is done it
    /// sets finished, calls finishAction and removes itself from Game.Components, so the same
    /// instance can be added again next round.
    /// </summary>
    public class BHScoreTallier : GameComponent
    {
        public static SpriteFont TallyFont;

        private static readonly string[] DefaultPrefixes = { "TIME BONUS:  ", "HEALTH BONUS:  ", "COMBO BONUS:  ", "TOTAL BONUS:  " };
        private const float COUNT_TIME = 0.75f;
        private const float HOLD_TIME = 1.5f;

        public Action finishAction;
        // True until a tally starts, so a round with no tally does not wait on it.
        public bool finished = true;

        private long[] bonuses = new long[3];
        private long[] shown = new long[4];
        private string[] prefixes = DefaultPrefixes;
        private BHInput skipInput;
        private int line;
        private float timer;

        public BHScoreTallier(Game game) : base(game)
        {
        }

        public long TotalScore
        {
            get { return bonuses[0] + bonuses[1] + bonuses[2]; }
        }

        public void Start(long bonus1, long bonus2, long bonus3, BHInput skipInput, string[] prefixes)
        {
            bonuses[0] = bonus1;
            bonuses[1] = bonus2;
            bonuses[2] = bonus3;
            this.prefixes = prefixes ?? DefaultPrefixes;
            this.skipInput = skipInput;
            Array.Clear(shown, 0, shown.Length);
            line = 0;
            timer = 0;
            finished = false;
        }

        public override void Update(GameTime gameTime)
        {
            if (finished)
            {
                return;
            }
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;

            // The match does not read the pads while the round ends, so the tally reads its own.
            skipInput.Update(gameTime);
            if (line < 4 && (skipInput.CheckGamePadPress(Buttons.A) || skipInput.CheckGamePadPress(Buttons.Start)))
            {
                Array.Copy(bonuses, shown, 3);
                shown[3] = TotalScore;
                line = 4;
                timer = HOLD_TIME;
            }

            timer += elapsed;
            if (line < 4)
            {
                // Lines 0-2 count their bonus up; line 3 counts the total.
                long goal = line < 3 ? bonuses[line] : TotalScore;
                shown[line] = (long)(goal * Math.Min(1.0, timer / COUNT_TIME));
                if (timer >= COUNT_TIME)
                {
                    line++;
                    timer = 0;
                }
            }
            else if (timer >= HOLD_TIME)
            {
                finished = true;
                Game.Components.Remove(this);
                if (finishAction != null)
                {
                    finishAction();
                }
            }
        }

        /// <summary>
        /// Drawn inside the match's screen-space batch, one line per bonus reached so far.
        /// </summary>
        public void DrawTally(ref SpriteBatch sb)
        {
            if (finished)
            {
                return;
            }
            for (int i = 0; i <= Math.Min(line, 3); i++)
            {
                string text = prefixes[i] + shown[i].ToString("D12");
                Vector2 size = TallyFont.MeasureString(text);
                sb.DrawString(TallyFont, text, new Vector2(BHRoot.RECT_GAME_WINDOW.Center.X, 240 + i * (size.Y + 10)),
                    Color.White, 0, size * 0.5f, 1, SpriteEffects.None, 0);
            }
        }
    }
}
