/*
 * Runs a car-smashing bonus round in which attacks that overlap a car split into four quadrants
 * drain each quadrant's health, swap its sprite frame by damage and score combo points, while
 * BHComboCounter queues combo counts and slides each onto the screen as digit sprites.
 * TestAttackInStage finds the struck quadrant and hands it to CarHit, which updates health, frame,
 * score and energy. Once all four quadrants are at zero or below, CarHit starts the KO and a timed
 * wreck animation that NormalUpdate advances. KeepInBounds keeps fighters beside the car or on its
 * roof, and DetermineWinner turns the car state or the two scores into a result and feeds bonuses
 * to the score tallier. BHComboCounter needs addTextures before any combo is shown; AddCombo
 * enqueues and Update dequeues once each slide ends.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using BattleHighLibrary.Characters;
using BattleHighSB.Characters;
using BattleHighSB.Menu;

namespace BattleHighSB
{
    public class BHMatchCar : BHMatch
    {
        public const float CAR_TIMER = 45.0f;
        private const float CAR_ANIM_TIME = 0.1f;

        /// <summary>
        /// Health per quadrant, in carBounds order; a quadrant counts as wrecked once its value is
        /// zero or below, and hits on it then only play the weaker effect.
        /// </summary>
        private float[] carHealth = new float[] { 750.0f, 750.0f, 750.0f, 750.0f };
        private Texture2D[] _carSprites = new Texture2D[21];
        private Rectangle[] carBounds;
        private Rectangle[] carBoundsAlt;
        private Rectangle[] carDrawRects;
        /// <summary>
        /// Per quadrant, a position in that quadrant's row of _carTextureIndexOrder rather than a
        /// sprite index; 0 is the undamaged frame.
        /// </summary>
        private int[] carTextureIndexes;
        /// <summary>
        /// Rows follow carBounds order, so the two left quadrants share one frame sequence and the
        /// two right ones another; each row has 11 entries, so positions run 0 to 10.
        /// </summary>
        private readonly int[][] _carTextureIndexOrder = new int[][]
            { 
                new int[] { 0, 1, 3, 5, 7, 15, 16, 17, 18, 19, 20 }, 
                new int[] { 0, 1, 3, 5, 7, 15, 16, 17, 18, 19, 20 }, 
                new int[] { 0, 10, 11, 13, 14, 15, 16, 17, 18, 19, 20 }, 
                new int[] { 0, 10, 11, 13, 14, 15, 16, 17, 18, 19, 20 }
            }; 
        /// <summary>
        /// float.MinValue means no wreck animation is running; a positive value is the time left
        /// before the next frame step.
        /// </summary>
        private float carDestroyAnimTime = float.MinValue;
        /// <summary>
        /// Per-player countdown in seconds; NormalUpdate resets that player's combo counter when a
        /// positive value runs out, and values at or below zero are ignored.
        /// </summary>
        public float[] comboTime = new float[] { -1.0f, -1.0f };
        /// <summary>
        /// Labels in the order of the tallier's amounts: time, combo and completion bonus, then the
        /// total.
        /// </summary>
        private readonly string[] ScorePrefixes = { "TIME BONUS:  ", "COMBO BONUS:  ", "COMPLETION BONUS:  ", "TOTAL BONUS:  " };
        /// <summary>
        /// 1 means only fighter 0 plays against the car; 2 means both fighters play and compete on
        /// Score.
        /// </summary>
        public static int playerNumber = 1;

        // effects
        private Vector2 hitParticlePosition;
        /// <summary>
        /// Hits on a quadrant with health left use this colour; hits on a wrecked quadrant use the
        /// dimmer hitFakeParticleColor.
        /// </summary>
        private Color hitParticleColor = new Color(32, 4, 4);
        private Color hitFakeParticleColor = new Color(16, 8, 0);

        // sound
        private SoundEffect sfxCarHit;
        private SoundEffect sfxCarDestroy;


        public BHMatchCar(Game game, BHModeType mT, BHFighterBase playerOne, BHFighterBase playerTwo, BHStage stage)
            : base(game, mT, playerOne, playerTwo, stage)
        {
            _carSprites = new Texture2D[21];
            // Loads the 21 frames that indexes 0 to 20 in _carTextureIndexOrder refer to; for i =
            // 1 the name is "Stages\\CarSprites\\_0000_CarFrame0001.png", so each file carries its
            // zero-based and one-based number.
            for (int i = 1; i <= 21; ++i)
            {
                string name = "Stages\\CarSprites\\_" + 
                              (i - 1).ToString().PadLeft(4, '0') +
                              "_CarFrame" +
                              i.ToString().PadLeft(4, '0') +
                              ".png";
                _carSprites[i - 1] = ((BHRoot)game).contentImage.Load<Texture2D>(name);
            }
            sfxCarHit = ((BHRoot)game).contentAudio.Load<SoundEffect>(@"SFX\Mini\CarHit");
            sfxCarDestroy = ((BHRoot)game).contentAudio.Load<SoundEffect>(@"SFX\Mini\CarDestroy2");

            stageMiddle = stage.parameters.Bounds.Width * 0.5f;
            // Each quadrant is 93 by 82 with the car centred on stageMiddle; with stageMiddle 640
            // the car spans X 547 to 733 and Y 170 to 334. Indexes 0 and 1 are top and bottom on
            // the left, 2 and 3 top and bottom on the right.
            carBounds = new Rectangle[] { // pos5, pos7, pos6, pos8
            new Rectangle((int)stageMiddle-93, 170, 93, 82),
            new Rectangle((int)stageMiddle-93, 252, 93, 82),
            new Rectangle((int)stageMiddle, 170, 93, 82),
            new Rectangle((int)stageMiddle, 252, 93, 82)};
            // The same four rectangles with the right half first, so TestAttackInStage tests the
            // nearer half first for a fighter on the right.
            carBoundsAlt = new Rectangle[4];
            carBoundsAlt[0] = carBounds[2];
            carBoundsAlt[1] = carBounds[3];
            carBoundsAlt[2] = carBounds[0];
            carBoundsAlt[3] = carBounds[1];
            // Source rectangles in carBounds order, so each quadrant shows its own part of
            // whichever frame its damage selects.
            carDrawRects = new Rectangle[] {new Rectangle(0, 0, 93, 82),
                                            new Rectangle(0, 82, 93, 82),
                                            new Rectangle(93, 0, 93, 82),
                                            new Rectangle(93, 82, 93, 82)};
            carTextureIndexes = new int[4];

            modeType = BHModeType.ExCar;
            // Slot 0 holds fighter 0's shadow, placed on every draw by DrawFighterShadows; slot 2
            // holds the fixed shadow under the car.
            groundShadowPosition = new Vector2[3];
            groundShadowPosition[2] = new Vector2(stageMiddle, 324);
        }
        /// <summary>
        /// In one-player mode fighter 0 wins only if every quadrant's health is zero or below, and
        /// the tallier always runs; otherwise the higher Score decides.
        /// </summary>
        protected override void DetermineWinner()
        {
            winner = null;
            timer = 1.0f;
            curBHTimer.tag = 0;
            // Restore the Timestep to normal
            Game.TargetElapsedTime = timeSpanDefault;
            if (playerNumber == 1)
            {
                winner = fighters[0];
                foreach (float f in carHealth)
                {
                    if (f > 0)
                    {
                        winner = null;
                        fighters[0].LoseRound();
                        break;
                    }
                }
                if (winner != null)
                {
                    winner.WinRound();
                }
                Game.Components.Add(_scoreTallier);
                _scoreTallier.finishAction = ScoreTallyDone;
                // The completion bonus is paid only when every quadrant is wrecked.
                long carHealthBonus = 10000000000;
                foreach (float f in carHealth)
                {
                    if (f > 0) { carHealthBonus = 0; break; }
                }
                // Time bonus is 100,000,000 times _finalTime over CAR_TIMER, rounded up, so 22.5
                // gives 50,000,000; the combo bonus is 10,000,000 per point of MaxCombo.
                _scoreTallier.Start((long)Math.Ceiling((100000000.0f * _finalTime / (BHMatchCar.CAR_TIMER))), 10000000 * fighters[0].MaxCombo, carHealthBonus, fighters[0].Input.Super, ScorePrefixes);
            }
            else
            {
                // In two-player mode a tie makes both lose, and the tallier starts only when there
                // is a winner.
                winner = null;
                if (fighters[0].Score > fighters[1].Score)
                {
                    winner = fighters[0];
                    fighters[0].WinRound();
                    fighters[1].LoseRound();
                }
                else if (fighters[1].Score > fighters[0].Score)
                {
                    winner = fighters[1];
                    fighters[1].WinRound();
                    fighters[0].LoseRound();
                }
                else
                {
                    fighters[0].LoseRound();
                    fighters[1].LoseRound();
                }
                if (winner != null)
                {
                    Game.Components.Add(_scoreTallier);
                    _scoreTallier.finishAction = ScoreTallyDone;
                    // Here the time bonus is measured against 60 seconds, and the completion bonus
                    // is paid regardless of car health.
                    _scoreTallier.Start((long)Math.Ceiling((100000000.0f * _finalTime / (60.0f))), 10000000 * winner.MaxCombo, 10000000000, winner.Input.Super, ScorePrefixes);
                }
            }

        }
        protected override void DrawBackground(ref GameTime gameTime, ref SpriteBatch sb)
        {
            base.DrawBackground(ref gameTime, ref sb);

            // A separate batch drawn after the base background, so the car and its shadow sit over
            // the stage and use the camera matrix.
            sb.Begin(SpriteSortMode.FrontToBack, BlendState.NonPremultiplied, null, null, null, null, camMatrix);

            sb.Draw(textureGroundShadow, groundShadowPosition[2], null, Color.Black, 0.0f, groundShadowOrigin, 7.0f, SpriteEffects.None, 0);
            for (int i = 0; i < 4; ++i)
            {
                // Each quadrant looks up its frame through its own row: position 4 shows sprite 7
                // on the left and sprite 14 on the right.
                sb.Draw(_carSprites[_carTextureIndexOrder[i][carTextureIndexes[i]]], carBounds[i], carDrawRects[i], Color.White);
            }

            sb.End();
        }
        protected override void DrawAllFighters(GameTime gameTime, ref SpriteBatch sb)
        {
            // One-player mode draws only fighter 0, since fighter 1 is parked by KeepInBounds.
            if (playerNumber == 2)
            {
                base.DrawAllFighters(gameTime, ref sb);
                return;
            }

            DrawFighterShadows(ref sb);
            DrawFighter(ref sb, gameTime, fighters[0]);

            // The final effects are drawn only while activateSuper equals BYTE_NORMAL.
            if (activateSuper == BYTE_NORMAL)
            {
                DrawFinalEffects(ref sb);
            }
        }
        protected override void DrawFighterShadows(ref SpriteBatch sb)
        {
            if (playerNumber == 2)
            {
                base.DrawFighterShadows(ref sb);
                return;
            }

            sb.Begin(SpriteSortMode.FrontToBack, BlendState.NonPremultiplied, null, null, null, null, camMatrix);

            // The shadow follows the fighter's X but stays at its landing height, so on the car
            // roof it sits at 250.
            groundShadowPosition[0].X = fighters[0].Position.X;
            groundShadowPosition[0].Y = fighters[0].LANDING_Y;
            sb.Draw(
                textureGroundShadow,
                groundShadowPosition[0],
                null,
                Color.Black,
                0.0f,
                groundShadowOrigin,
                1.0f,
                SpriteEffects.None,
                0);

            sb.End();
        }

        protected override void NormalUpdate(GameTime gameTime, float elapsedSeconds)
        {
            base.NormalUpdate(gameTime, elapsedSeconds);

            for (int i = 0; i < 2; i++)
            {
                if (comboTime[i] > 0)
                {
                    // A combo ends when its countdown reaches zero or below, resetting that
                    // fighter's counter.
                    comboTime[i] -= elapsedSeconds;
                    if (comboTime[i] <= 0) { fighters[i].ResetComboCounter(false); }
                }
            }

            // On each 0.1-second step all four quadrants move to the position one past quadrant
            // 0's current one, so they end in step even if their damage differed; once the next
            // position would reach 10 the animation stops without changing frames.
            if (carDestroyAnimTime > 0.0f)
            {
                carDestroyAnimTime -= elapsedSeconds;

                if (carDestroyAnimTime < 0.0f)
                {
                    int t = carTextureIndexes[0] + 1;
                    if (t >= 10)
                    {
                        carDestroyAnimTime = float.MinValue;
                        return;
                    }
                    carTextureIndexes[0] = t;
                    carTextureIndexes[1] = t;
                    carTextureIndexes[2] = t;
                    carTextureIndexes[3] = t;
                    carDestroyAnimTime = CAR_ANIM_TIME;
                }
            }
        }

        public override void enterRoundEnd()
        {
            // Goes straight to match end; this mode has no further round.
            fsm.ChangeState(STATE_MATCH_END);
        }
        public override void Reset()
        {
            // Health and frames are restored before the base reset so the car starts whole.
            carDestroyAnimTime = float.MinValue;
            carTextureIndexes[0] = 0;
            carTextureIndexes[1] = 0;
            carTextureIndexes[2] = 0;
            carTextureIndexes[3] = 0;
            carHealth[0] = 750.0f;
            carHealth[1] = 750.0f;
            carHealth[2] = 750.0f;
            carHealth[3] = 750.0f;
            base.Reset();
        }

        public override void updateGameplay()
        {
            base.updateGameplay();
        }
        /// <summary>
        /// Keeps fighters within 270 of the centre, out of the car body, and lets them stand on its
        /// roof before the base bounds run.
        /// </summary>
        public override void KeepInBounds(BHFighterBase fighter)
        {
            // Reset to the floor on every call; the roof branch below raises it to 250 only while
            // the fighter is over the car.
            fighter.LANDING_Y = BHFighterBase.MAIN_LANGING_Y;
            if (fighter.FighterIndex == 0 || playerNumber == 2)
            {
                if (fighter.Position.X < stageMiddle - 270)
                {
                    fighter.Position.X = stageMiddle - 270;
                    fighter.cornered = true;
                }
                else if (fighter.Position.X > stageMiddle + 270)
                {
                    fighter.Position.X = stageMiddle + 270;
                    fighter.cornered = true;
                }
                // Below Y 250 a fighter is beside the car body and is pushed to the outer edge of
                // the half it is in; with stageMiddle 640, X 600 goes to 547 and X 700 to 733.
                if (fighter.Position.Y > 250)
                {
                    if (fighter.Position.X > carBounds[0].X && fighter.Position.X < carBounds[2].X)
                    {
                        fighter.Position.X = carBounds[0].X;
                        fighter.cornered = true;
                    }
                    if (fighter.Position.X < carBounds[2].Right && fighter.Position.X > carBounds[0].Right)
                    {
                        fighter.Position.X = carBounds[2].Right;
                        fighter.cornered = true;
                    }
                }
                else if (fighter.Position.X > carBounds[0].X && fighter.Position.X < carBounds[2].Right)
                {
                    // Above Y 250 and over the car, the fighter lands on the roof.
                    fighter.LANDING_Y = 250;
                }
                else if (fighter.gravity == 0.0f)
                {
                    // Away from the roof a fighter with zero gravity gets gravity 1, so one whose
                    // gravity was zeroed falls again.
                    fighter.gravity = 1;
                }
            }
            else
            {
                // In one-player mode fighter 1 takes no part.
                ParkUnderFloor(fighter);
            }
            base.KeepInBounds(fighter);
        }
        /// <summary>
        /// Returns true when the hitbox overlaps a quadrant, so the attack is used up on the car;
        /// unblockable attacks never touch it.
        /// </summary>
        public override bool TestAttackInStage(int index, BHAttackParameters atk, ref Rectangle hitBox)
        {
            if (atk.Target == BHAttackTargets.Unblockable)
            {
                return false;
            }

            // stageIndex tracks which carBounds entry the current rectangle is: left gives 0,1,2,3
            // and right 2,3,0,1, matching carBoundsAlt. Only the first overlapping quadrant is
            // struck.
            int stageIndex = fighters[index].Position.X <= stageMiddle ? 0 : 2;
            Rectangle[] tempBounds = stageIndex == 0 ? carBounds : carBoundsAlt;

            foreach (Rectangle rect in tempBounds)
            {
                if (rect.Intersects(hitBox))
                {
                    // A wrecked quadrant still stops the attack but gets success false, so it
                    // takes no damage and scores nothing.
                    CarHit(ref atk, index, stageIndex, carHealth[stageIndex] > 0);

                    // Except for PushBack, the attacker freezes a thousandth of a second per
                    // damage point (250 damage gives 0.25 s) and, if grounded, slides away from
                    // the car at half the pushback with doubled friction; Side from CheckMySide
                    // makes a fighter on the left slide left.
                    if (atk.Strength != BHAttackStrength.PushBack)
                    {
                        fighters[index].attackState = 3;
                        fighters[index].freeze = atk.DamItems.Damage * 0.001f;
                        if (fighters[index].grounded > 0)
                        {
                            fighters[index].speed.X = -fighters[index].Side * atk.DamItems.PshBck * 0.5f;
                            fighters[index].friction = atk.DamItems.PFrict * 2;
                        }
                    }

                    return true;
                }
                stageIndex = (stageIndex + 1) % 4;
            }
            
            return false;
        }

        #region Message Changing code
        /// <summary>
        /// Cycles empty, "Ready?", "SMASH!", empty, each step rescheduling itself through a
        /// one-second timer; clearing "SMASH!" starts gameplay only while still in the round intro.
        /// </summary>
        public override void changeMessage()
        {
            if (curMessage == string.Empty)
            {
                curMessage = "Ready?";
                curBHTimer.Reinitialize(1.0f, new BHTimer.BHTimerEndFunction(changeMessage), true);
            }
            else if (curMessage == "SMASH!")
            {
                curMessage = string.Empty;
                // Ready, Set, GO! has ended
                if (fsm.State == STATE_ROUND_INTRO)
                {
                    this.fsm.ChangeState(STATE_GAMEPLAY);
                }
            }
            else
            {
                curMessage = "SMASH!";
                curBHTimer.Reinitialize(1.0f, new BHTimer.BHTimerEndFunction(changeMessage), true);
            }
        }
        #endregion

        protected override void UpdateCamera()
        {
            // The camera stays on the car horizontally, whatever the fighters do.
            camCenter.X = stageMiddle;
        }

        public override void CheckMySide(int index)
        {
            if (fighters[index].Position.X < stageMiddle)
            {
                // Side 1 faces right, toward the car, for a fighter left of centre.
                fighters[index].Side = 1;
            }
            else
            {
                fighters[index].Side = -1;
            }
        }

        private void CarHit(ref BHAttackParameters atk, int index, int rectIndex, bool success)
        {               
            hitParticlePosition.X = carBounds[rectIndex].Center.X;
            hitParticlePosition.Y = carBounds[rectIndex].Center.Y;

            // The particles are queued as an action for the particle system to run later.
            ParticleSystem.AddAction(success ? (Action)CreateCarHit : CreateFakeCarHit);
            
            // Real hits lower the pitch by a random amount up to 0.25; hits on a wrecked quadrant
            // play at pitch 1.0; both are panned by the quadrant's position.
            BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, sfxCarHit, BHSaveLoad.GameData.SFXVol / 100.0f, success ? BHRoot.random.RandFloat(-0.25f, 0) : 1.0f, DeterminePanning(ref hitParticlePosition));
            
            if (success) // success
            {
                carHealth[rectIndex] -= atk.DamItems.Damage;
                // The position grows by one per 150 health lost below 600: 750 and 600 give 0, 599
                // gives 1, 449 gives 2, 0 gives 4 and -1 gives 5.
                carTextureIndexes[rectIndex] = Math.Max(0, (-1 * (int)Math.Floor(carHealth[rectIndex] / 150.0f)) + 4);

                fighters[index].ComboCounter += 1;
                // Score grows with the combo: at a combo of 3 storedScore gains 900 and Score
                // 3000.
                fighters[index].storedScore += 100L * fighters[index].ComboCounter * fighters[index].ComboCounter;
                fighters[index].Score += 1000 * fighters[index].ComboCounter;
                fighters[index].Energy += 10.0f;

                bool CarsDestroyed = true;
                for (int i = 0; i < 4; ++i)
                {
                    if (carHealth[i] > 0) { CarsDestroyed = false; break; }
                }
                if (CarsDestroyed)
                {
                    InitKO();
                    // Starts the wreck animation that NormalUpdate steps.
                    carDestroyAnimTime = CAR_ANIM_TIME;

                    BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, sfxCarDestroy, BHSaveLoad.GameData.SFXVol / 100.0f, 0, 0);
                }
            }
        }
        /// <summary>
        /// Adds 500 sparks at the struck quadrant's centre, each given a random direction vector of
        /// length 1 to 2; CreateFakeCarHit adds 250 with length 0.5 to 1.5 in the dimmer colour.
        /// </summary>
        private void CreateCarHit()
        {
            for (int i = 0; i < 500; ++i)
            {
                float f = BHEffectSystem.random.RandFloat(1.0f, 2.0f);
                float v = BHEffectSystem.random.RandFloat(0, MathHelper.TwoPi);
                Vector2 sourceRand = new Vector2(
                    f * (float)Math.Cos(v),
                    f * (float)Math.Sin(v));

                ParticleSystem.AddParticles(
                    1,
                    BHRoot.hitSparkTempTexture,
                    BHEffectSystem.random.RandFloat(0.1f, 0.3f),
                    hitParticlePosition,
                    sourceRand,
                    Vector2.Zero,
                    hitParticleColor,
                    new Vector2(0.5f),
                    BHEffectSystem.random.RandFloat(0, MathHelper.TwoPi));
            }
        }
        private void CreateFakeCarHit()
        {
            for (int i = 0; i < 250; ++i)
            {
                float f = BHEffectSystem.random.RandFloat(0.5f, 1.5f);
                float v = BHEffectSystem.random.RandFloat(0, MathHelper.TwoPi);
                Vector2 sourceRand = new Vector2(
                    f * (float)Math.Cos(v),
                    f * (float)Math.Sin(v));

                ParticleSystem.AddParticles(
                    1,
                    BHRoot.hitSparkTempTexture,
                    BHEffectSystem.random.RandFloat(0.1f, 0.3f),
                    hitParticlePosition,
                    sourceRand,
                    Vector2.Zero,
                    hitFakeParticleColor,
                    new Vector2(0.5f),
                    BHEffectSystem.random.RandFloat(0, MathHelper.TwoPi));
            }
        }
    }
    /// <summary>
    /// Shows each player's combos of 2 or more one at a time, queued per player, as digit textures
    /// sliding in from that player's side.
    /// </summary>
    public class BHComboCounter
    {
        public static List<int> ChallengeComboList = new List<int>();

        private class BHComboElement
        {
            public int playerIndex;
            private float timer = 0.0f;
            public bool active = false;
            private Vector2 origin = Vector2.Zero;

            private Vector2 startPosition = new Vector2(0, 330);
            private Vector2 goalPosition = new Vector2(0, 330);
            private Vector2 curPosition = Vector2.Zero;

            /// <summary>
            /// Slots are the tens digit (-1 when absent), the ones digit, and texture 10, always
            /// drawn after them; texVecs holds each slot's offset from the sliding position.
            /// </summary>
            public int[] texIndexes = new int[] { -1, -1, 10 };
            public Vector2[] texVecs = new Vector2[] { Vector2.Zero, Vector2.Zero, Vector2.Zero };

            public BHComboElement(int player)
            {
                playerIndex = player;

                // Player 0 slides in from off the left to X 80, player 1 from the right to X 1200,
                // both at Y 330.
                startPosition.X = player == 0 ? -500 : 1780;
                goalPosition.X = player == 0 ? 80 : 1200;

                Vector2.SmoothStep(ref startPosition, ref goalPosition, 0.0f, out curPosition);
            }

            public void Update(float elapsedSeconds)
            {
                if (!active)
                {
                    return;
                }

                timer += elapsedSeconds;

                // timer * 1.1 reaches 1 after about 0.91 s, so the number eases in and rests; at
                // 1.5 s it snaps back to the start and deactivates, which the owner's Update
                // watches for.
                Vector2.SmoothStep(ref startPosition, ref goalPosition,
                    Math.Min(1.0f, timer * 1.1f), out curPosition);

                if (timer > 1.5f)
                {
                    Vector2.SmoothStep(ref startPosition, ref goalPosition, 0.0f, out curPosition);
                    timer = 0.0f;
                    active = false;
                }
            }

            /// <summary>
            /// Ignored while a number is showing. Combo 23 gives digits 2 and 3; combo 7 gives -1
            /// and 7, so no tens digit is drawn.
            /// </summary>
            public void Activate(int combo, ref Texture2D[] texs)
            {
                if (!active)
                {
                    texIndexes[0] = combo >= 10 ? (int)Math.Floor(combo * 0.1f) : -1;
                    texIndexes[1] = combo - (Math.Max(0, texIndexes[0]) * 10);
                    // Player 0 lays the slots out rightward from its position; player 1
                    // right-aligns them, so texture 10 ends at its position and offsets grow
                    // leftward.
                    if (playerIndex == 0)
                    {
                        texVecs[0] = Vector2.Zero;
                        texVecs[1].X = texIndexes[0] > -1 ? texs[texIndexes[0]].Width : 0;
                        texVecs[2].X = texVecs[1].X + texs[texIndexes[1]].Width;
                    }
                    else
                    {
                        texVecs[2].X = -texs[texIndexes[2]].Width;
                        texVecs[1].X = texVecs[2].X - texs[texIndexes[1]].Width;
                        texVecs[0].X = texIndexes[0] > -1 ? texVecs[1].X - texs[texIndexes[0]].Width : 0;
                    }

                    active = true;
                }
            }

            public void Draw(ref SpriteBatch sb, ref Texture2D[] texs)
            {
                if (!active) return;
                for (int i = 0; i < texIndexes.Length; ++i)
                {
                    if (texIndexes[i] != -1)
                    {
                        sb.Draw(texs[texIndexes[i]], curPosition + texVecs[i], null, Color.White);
                    }
                }
            }
        }

        private BHComboElement[] ComboElements = new BHComboElement[2];
        /// <summary>
        /// Per-player queue whose head is the combo its element is showing.
        /// </summary>
        private List<int>[] ComboList = new List<int>[2] { new List<int>(), new List<int>() };
        private Texture2D[] textures = new Texture2D[11];
        private Rectangle[] RectangleShapes = new Rectangle[11];

        public BHComboCounter()
        {
            ComboList[0].RemoveRange(0, ComboList[0].Count);
            ComboList[1].RemoveRange(0, ComboList[1].Count);
            ComboElements[0] = new BHComboElement(0);
            ComboElements[1] = new BHComboElement(1);
        }

        /// <summary>
        /// Keeps the caller's array itself; textures 0 to 9 are indexed by digit value and 10 is
        /// drawn after the digits, matching the 11 slots of RectangleShapes.
        /// </summary>
        public void addTextures(ref Texture2D[] tex)
        {
            textures = tex;
            for (int i = 0; i < tex.Length; ++i)
            {
                RectangleShapes[i] = new Rectangle(0, 0, tex[i].Width, tex[i].Height);
            }
        }

        public void AddCombo(int player, int combo)
        {
            // Combos below 2 are not shown.
            if (combo < 2)
            {
                return;
            }
            ComboList[player].Add(combo);

            // Only a combo that lands in an empty queue is activated here; later ones wait for
            // Update.
            if (ComboList[player].Count == 1)
            {
                ComboElements[player].Activate(ComboList[player][0], ref textures);
            }
        }

        public void Update(GameTime gameTime)
        {
            float elapsedSeconds = (float)gameTime.ElapsedGameTime.TotalSeconds;

            foreach (BHComboElement element in ComboElements)
            {
                if (element.active)
                {
                    element.Update(elapsedSeconds);
                    // The slide just ended, so the shown combo leaves the queue head and the next
                    // one, if any, starts at once.
                    if (!element.active)
                    {
                        ComboList[element.playerIndex].RemoveAt(0);
                        if (ComboList[element.playerIndex].Count > 0)
                        {
                            element.Activate(ComboList[element.playerIndex][0], ref textures);
                        }
                    }
                }
            }
        }

        public void Draw(ref SpriteBatch sb)
        {
            foreach (BHComboElement element in ComboElements)
            {
                element.Draw(ref sb, ref textures);
            }
        }
    }
}
