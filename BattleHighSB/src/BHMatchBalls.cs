/*
 * Runs a one-player match against scheduled balls instead of an opponent. The constructor loads
 * the level's ball list and one texture per name, and resets every ball. Each frame updateGameplay
 * advances a shared clock, moves the live balls, bounces them on the floor and lets them strike
 * the player through the second fighter, while TestAttackInStage is where the player's attacks
 * meet them. A ball goes from inactive to active, then to harmless once struck either way, and to
 * off once past the stage bounds. The round ends when all balls are off with the player standing,
 * and DetermineWinner passes health, balls hit and best combo to the score tally.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BattleHighLibrary.Characters;
using BattleHighLibrary.Stages;
using BattleHighSB.Characters;
using BattleHighSB.Menu;

namespace BattleHighSB
{
    /// <summary>
    /// The Bash Ball extracurricular: one player on one of eight levels. Each level is a list of
    /// balls that enter the stage at their entry time, fly under gravity and bounce on the floor.
    /// An attack that meets a ball knocks it away for points; a ball that reaches the player hurts.
    /// The match ends once every ball has left the stage, or on a knockout.
    /// </summary>
    public class BHMatchBalls : BHMatch
    {
        // The chosen level; -1 means none has been picked yet.
        public static int level = -1;

        public static string[] BALL_LEVEL_NAMES = { "LEVEL 1", "LEVEL 2", "LEVEL 3", "LEVEL 4", "LEVEL 5", "LEVEL 6", "LEVEL 7", "LEVEL 8" };

        /// <summary>
        /// Floor line in stage coordinates: a ball bounces once the bottom of its box reaches it.
        /// </summary>
        private const float GROUND_Y = 324;
        private readonly string[] ScorePrefixes = { "HEALTH BONUS:  ", "BALL BONUS:  ", "COMBO BONUS:  ", "TOTAL BONUS:  " };

        /// <summary>
        /// Ball state changes in place during the match; ballTextures loads a texture once, however
        /// many balls name it.
        /// </summary>
        private BHBallParameters[] balls;
        private Dictionary<string, Texture2D> ballTextures = new Dictionary<string, Texture2D>();
        // Seconds of gameplay so far; balls enter when it passes their entry time.
        private float clock;
        private int ballsHit;
        // The attack a ball lands on the player, dealt through the parked second fighter.
        private BHAttackParameters ballAttack;

        public BHMatchBalls(Game game, BHModeType modeType, BHFighterBase playerOne, BHFighterBase playerTwo, BHStage stage)
            : base(game, modeType, playerOne, playerTwo, stage)
        {
            balls = ((BHRoot)game).contentImage.Load<BHBallParameters[]>("Stages\\Balls\\BallLevel" + (level + 1));
            foreach (BHBallParameters ball in balls)
            {
                if (!ballTextures.ContainsKey(ball.textureName))
                {
                    ballTextures.Add(ball.textureName, ((BHRoot)game).contentImage.Load<Texture2D>(ball.textureName));
                }
                // Every ball starts the match inactive and unhit, whatever the loaded objects held
                // before.
                ball.activityState = BHBallParameters.STATE_INACTIVE;
                ball.hitTime = -1;
            }

            // Built once and reused for every ball that reaches the player; the blocked values
            // differ from the clean ones only in a smaller push-back (2 against 4).
            ballAttack = new BHAttackParameters();
            ballAttack.ID = 9998;
            ballAttack.Strength = BHAttackStrength.Heavy;
            ballAttack.Target = BHAttackTargets.Middle;
            ballAttack.DamItems = new BHDamageParameters();
            ballAttack.DamItems.Damage = 100;
            ballAttack.DamItems.DelayT = 1;
            ballAttack.DamItems.PshBck = 4;
            ballAttack.BlkItems = new BHDamageParameters();
            ballAttack.BlkItems.Damage = 100;
            ballAttack.BlkItems.DelayT = 1;
            ballAttack.BlkItems.PshBck = 2;

            this.modeType = BHModeType.ExBall;
        }

        public override void updateGameplay()
        {
            float elapsed = deltaTime;
            clock += elapsed;
            // Stays true only if every ball is off. An inactive ball also clears it, so balls that
            // have yet to enter keep the round going.
            bool allOff = true;

            foreach (BHBallParameters ball in balls)
            {
                if (ball.activityState == BHBallParameters.STATE_INACTIVE && clock >= ball.entryTime)
                {
                    ball.activityState = BHBallParameters.STATE_ACTIVE;
                }
                if (ball.activityState == BHBallParameters.STATE_INACTIVE || ball.activityState == BHBallParameters.STATE_OFF)
                {
                    allOff &= ball.activityState == BHBallParameters.STATE_OFF;
                    continue;
                }
                allOff = false;

                // Speed takes gravity first, then position moves with the new speed.
                ball.speed += ball.gravity * elapsed;
                ball.position += ball.speed * elapsed;
                // A ball bounces only while falling (speed.Y > 0), so one that has just bounced
                // but is still on the line is not flipped back down. Example: a bounceStrength of
                // 0.5 turns a fall at 400 into a rise at 200.
                if (ball.position.Y + ball.boundingBox.Bottom >= GROUND_Y && ball.speed.Y > 0)
                {
                    ball.position.Y = GROUND_Y - ball.boundingBox.Bottom;
                    // The angle comes from the incoming velocity, before the flip, and is only
                    // used to rotate the drawn texture.
                    ball.angle = (float)Math.Atan2(ball.speed.Y, ball.speed.X);
                    ball.speed.Y *= -ball.bounceStrength;
                }
                // A ball is off once it is a box width past either side or more than one stage
                // height above the top. Nothing checks the bottom edge, since the bounce keeps
                // balls above the floor.
                if (ball.position.X < -ball.boundingBox.Width || ball.position.X > STAGE_RECT.Width + ball.boundingBox.Width
                    || ball.position.Y < -STAGE_RECT.Height)
                {
                    ball.activityState = BHBallParameters.STATE_OFF;
                    continue;
                }

                // A live ball that reaches the player is thrown by the parked fighter, so block and
                // damage follow the usual rules; it then bounces off harmlessly.
                if (ball.activityState == BHBallParameters.STATE_ACTIVE && fighters[0].canBeHit &&
                    BallBox(ball).Intersects(fighters[0].BoundingBox))
                {
                    fighters[1].testHit(ballAttack);
                    ball.hitTime = clock;
                    ball.activityState = BHBallParameters.STATE_HARMLESS;
                    // Example: a ball moving at (-300, 150) leaves at (150, -350), so it flies
                    // back and up. Being harmless, it can no longer hurt the player or score.
                    ball.speed.X = -ball.speed.X * 0.5f;
                    ball.speed.Y = -Math.Abs(ball.speed.Y) - 200;
                }
            }

            // A level with no balls ends the round on its first update, because allOff stays true.
            if (allOff && fighters[0].Health > 0)
            {
                _finalTime = 0;
                fsm.ChangeState(STATE_ROUND_OUTRO);
            }
            base.updateGameplay();
        }

        /// <summary>
        /// An attack that meets a live ball knocks it away from the attacker, scores and builds the
        /// combo.
        /// </summary>
        public override bool TestAttackInStage(int index, BHAttackParameters atk, ref Rectangle hitBox)
        {
            foreach (BHBallParameters ball in balls)
            {
                // Only the first live ball the box meets is struck per call, because the method
                // returns at once.
                if (ball.activityState == BHBallParameters.STATE_ACTIVE && hitBox.Intersects(BallBox(ball)))
                {
                    ball.activityState = BHBallParameters.STATE_HARMLESS;
                    // Side sets the direction. Example: damage 50 with Side 1 sends the ball off
                    // at (350, -350), so heavier attacks throw it faster and higher.
                    ball.speed = new Vector2(fighters[index].Side * (300 + atk.DamItems.Damage), -300 - atk.DamItems.Damage);

                    ballsHit++;
                    fighters[index].ComboCounter += 1;
                    // The score grows with the combo: the third hit of a combo scores 3000.
                    fighters[index].Score += 1000 * fighters[index].ComboCounter;
                    fighters[index].Energy += 10;
                    fighters[index].attackState = 3;
                    return true;
                }
            }
            return false;
        }

        private static Rectangle BallBox(BHBallParameters ball)
        {
            return new Rectangle((int)ball.position.X + ball.boundingBox.X, (int)ball.position.Y + ball.boundingBox.Y,
                ball.boundingBox.Width, ball.boundingBox.Height);
        }

        protected override void DetermineWinner()
        {
            // Nobody wins when the player is knocked out, but the score tally starts either way.
            winner = null;
            timer = 1.0f;
            curBHTimer.tag = 0;
            Game.TargetElapsedTime = timeSpanDefault;

            if (fighters[0].Health > 0)
            {
                winner = fighters[0];
                winner.WinRound();
            }
            else
            {
                fighters[0].LoseRound();
            }
            Game.Components.Add(_scoreTallier);
            _scoreTallier.finishAction = ScoreTallyDone;
            // Example: a HealthPercent of 0.5 gives 50,000,000, and 4 balls hit give 40,000,000.
            // Ceiling keeps any health left from rounding down to a smaller bonus.
            _scoreTallier.Start((long)Math.Ceiling(100000000f * fighters[0].HealthPercent), 10000000L * ballsHit,
                10000000L * fighters[0].MaxCombo, fighters[0].Input.Super, ScorePrefixes);
        }

        /// <summary>
        /// There is only one round: the round end goes straight to the match end.
        /// </summary>
        public override void enterRoundEnd()
        {
            fsm.ChangeState(STATE_MATCH_END);
        }

        protected override void UpdateCamera()
        {
            // The camera stays at the stage's middle and never follows the player.
            camCenter.X = stageMiddle;
        }

        public override void KeepInBounds(BHFighterBase fighter)
        {
            // The second fighter only throws the balls.
            if (fighter.FighterIndex == 1)
            {
                ParkUnderFloor(fighter);
            }
            base.KeepInBounds(fighter);
        }

        protected override void DrawBackground(ref GameTime gameTime, ref SpriteBatch sb)
        {
            base.DrawBackground(ref gameTime, ref sb);

            // Balls are drawn in camera space with non-premultiplied blending and rotated about
            // the texture's centre. position is therefore the drawn centre, and BallBox offsets
            // the collision box from it by boundingBox.
            sb.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, null, camMatrix);
            foreach (BHBallParameters ball in balls)
            {
                if (ball.activityState == BHBallParameters.STATE_ACTIVE || ball.activityState == BHBallParameters.STATE_HARMLESS)
                {
                    Texture2D texture = ballTextures[ball.textureName];
                    sb.Draw(texture, ball.position, null, Color.White, ball.angle,
                        new Vector2(texture.Width, texture.Height) * 0.5f, 1, SpriteEffects.None, 0);
                }
            }
            sb.End();
        }

        /// <summary>
        /// Only the player is drawn, so the parked second fighter never appears.
        /// </summary>
        protected override void DrawAllFighters(GameTime gameTime, ref SpriteBatch sb)
        {
            DrawFighterShadows(ref sb);
            DrawFighter(ref sb, gameTime, fighters[0]);
            if (activateSuper == BYTE_NORMAL)
            {
                DrawFinalEffects(ref sb);
            }
        }
    }
}
