/*
 * Defines a fighter with four special moves on top of the shared fighter base: a charging belly
 * bump, a leap aimed at the opponent, a card projectile and a two-stage scream super. The
 * constructor checks the parameters, builds the super input sequence, creates the card and scream
 * projectiles and lists three sound effects. BuildFSM then registers every state with enter, exit
 * and update handlers named by string. StandingSpecialCheck, called from both the standing and
 * crouching checks, picks a special and changes state, and that state's handlers then drive the
 * move through small progress counters. The AI overrides choose counters from the opponent's state
 * and, for the opposing AI, classify this fighter's state and mark its live projectiles as danger
 * points.
 */
#region Using Statements
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using BattleHighLibrary.Animation;
using BattleHighLibrary.Characters;

using BattleHighLibraryTwo;

using BattleHighSB.Menu;
#endregion

namespace BattleHighSB.Characters.Individual
{
    /// <summary>
    /// Merge of Arvid and Arion 
    /// Main features:
    ///     - Belly Bump: Charging belly bump.
    ///     - Grand Leap: Leap towards opponent.
    ///     - Card Throw: Card-based projectile.
    ///     - Super: Big Scream
    /// </summary>
    public class BHArvid : BHFighterBase
    {
        //FSM
        private const int STATE_BELLY_BUMP_LIGHT = 7000;
        /// <summary>
        /// Special-move state IDs sit in the 7000 range, apart from the numeric states used in
        /// BuildFSM; AIOpponentCheck switches on these same constants to classify this fighter for
        /// the opposing AI.
        /// </summary>
        private const int STATE_BELLY_BUMP_HEAVY = 7001;
        private const int STATE_LEAP_LIGHT = 7010;
        private const int STATE_LEAP_HEAVY = 7011;
        private const int STATE_CARD_THROW = 7020;
        private const int STATE_CARD_LIGHT = 7021;
        private const int STATE_CARD_HEAVY = 7022;
        /// <summary>
        /// The intro state passes STATE_SUPER_SCREAM as its next state in BuildFSM, so the scream
        /// follows the intro; the super input check in StandingSpecialCheck only ever enters the
        /// intro.
        /// </summary>
        private const int STATE_SUPER_INTRO = 7030;
        private const int STATE_SUPER_SCREAM = 7040;

        // Super move input
        private int[] SUPER_MOVE_INPUT;

        //Leap inputs
        private int[] LEAP_INPUT = { 2 };
        /// <summary>
        /// Leap progress is leapCurrent divided by this value, so with the light leap's step of
        /// 1/60 the arc takes 60 updates and with the heavy leap's 1/50 it takes 50.
        /// </summary>
        private const float leapMax = 1f;

        //Card projectile input
        private int[] CARD_INPUT = { 16 };

        //Projectile
        BHArvProjectile proj;

        //Super Projectile
        BHArvSuperProj projSuper;

        protected String jump_down_anim = "rom_jump_down";

        //Leap variables
        Vector2 leapStart = Vector2.Zero;
        /// <summary>
        /// Target of the leap: X is the opponent's X, taken once when the leap starts, and Y is the
        /// value the arc reaches at its midpoint, given per state in BuildFSM (75 or 145).
        /// </summary>
        Vector2 leapGoal = Vector2.Zero;
        /// <summary>
        /// Running sum of the per-update step passed to UpdateLeap since EnterLeap set it to zero.
        /// </summary>
        float leapCurrent;
        /// <summary>
        /// Fraction of the leap done, leapCurrent / leapMax capped at 1; the cap is what lets
        /// UpdateLeap test for exactly 1f at the end.
        /// </summary>
        float leapPercent;
        /// <summary>
        /// Distance from this fighter to the opponent, recomputed while the position is still
        /// interpolated; past the midpoint a value under 200 switches the leap into its attack
        /// loop.
        /// </summary>
        float leapDistance;
        /// <summary>
        /// Leap phase: 0 while approaching, 1 for the close-range attack loop, 2 for the free fall
        /// after the attack connects; EnterLeap resets it to 0.
        /// </summary>
        byte progressLeap;

        //Var for throw
        int progressThrow;

        //Card Counter Variable
        int progressCard;

        //Belly Bump Var
        byte progressBB;

        //Super Var
        byte progressSuper;

        /// <summary>
        /// The base constructor runs before this body, so SUPER_MOVE_INPUT, the projectiles and
        /// sfxList are still unset while it runs; only the fields with initializers already hold
        /// values then.
        /// </summary>
        public BHArvid(Game game, BHFighterParameters parameters, BHFighterExtras extras, BHSpriteSheet spritesheet, Texture2D palTexture, int palIndex, int fighterIndex, BHMatchInput input)
            : base(game, parameters, extras, spritesheet, palTexture, palIndex, fighterIndex, input)
        {

            // The comparison is exact and case-sensitive, so any other name, including a different
            // casing of "Arvid", throws before any of this character's setup runs.
            if (parameters.Name != "Arvid")
            {
                throw new Exception("rom's parameters must be used for his character");
            }

            //Initialize the array with the super input
            this.SUPER_MOVE_INPUT = new int[BHMatchInput.QCF.Length + BHMatchInput.QCF.Length - 1];
            // The array holds 2 × QCF.Length − 1 entries, so copying QCF at index 2 fits only when
            // QCF has at least three entries, or CopyTo throws. The second copy at index 0
            // overwrites the overlap: for a three-entry QCF of a, b, c the result is a, b, c, b,
            // c.
            BHMatchInput.QCF.CopyTo(this.SUPER_MOVE_INPUT, 2);
            BHMatchInput.QCF.CopyTo(this.SUPER_MOVE_INPUT, 0);

            //Initialize projectile
            this.proj = new BHArvProjectile(this);
            this.projSuper = new BHArvSuperProj(this);
            // Both projectiles go into Projectiles, so the card check in StandingSpecialCheck
            // refuses a new card while either is active, and AIOpponentCheck counts both when
            // setting danger points.
            this.Projectiles = new BHProjectile[] { this.proj, this.projSuper };

            // The order is read by index: entry 0 plays when a card is thrown, 1 on entering the
            // super intro and 2 on entering the scream.
            this.sfxList = new string[]{"CardThrow",
                                        "Inhale",
                                        "Scream"};

            this.AddSFX(game, "Arvid");
        }

        /// <summary>
        /// Each state is an ID with enter, exit and update handler names plus argument arrays; the
        /// name strings must keep matching methods here or in the base class. For EnterAttack-style
        /// handlers the third enter argument is the next state, 100 for standing moves and 109 for
        /// crouching ones. After adding every state it enters 99 and fills attackBoxes with ten 1×1
        /// rectangles at int.MinValue, far outside any play area, so none can overlap anything
        /// until replaced.
        /// </summary>
        protected override void BuildFSM()
        {
            //First each character must build all their states to transition.
            this.fsm.AddState(100, "EnterIdle", new object[] { "rom_stance", 1f },
                                   "ExitIdle", null,
                                   "UpdateIdle", null);

            // State 99 shares the idle enter handler but runs UpdateIdleFreeze with no exit
            // handler; BuildFSM enters it at the end, so the fighter starts here rather than in
            // the normal idle state 100.
            this.fsm.AddState(99, "EnterIdle", new object[] { "rom_stance", 1f },
                                  "", null,
                                  "UpdateIdleFreeze", null);

            this.fsm.AddState(101, "EnterAdvance", new object[] { "rom_walk_forward", 1f },
                                   "ExitWalk", null,
                                   "UpdateWalk", null);

            this.fsm.AddState(102, "EnterRetreat", new object[] { "rom_walk_backward", 1f },
                                   "ExitWalk", null,
                                   "UpdateWalk", null);


            // The three jump states share UpdateJump, each giving it the jump-down animation name
            // as its only argument.
            this.fsm.AddState(105, "EnterVerticalJump", new object[] { "rom_jump_up", 1.5f },
                                   "", null,
                                   "UpdateJump", new object[] { "rom_jump_down" });

            this.fsm.AddState(106, "EnterAdvanceJump", new object[] { "rom_jump_forward", 1.5f },
                                   "", null,
                                   "UpdateJump", new object[] { "rom_jump_down" });

            this.fsm.AddState(107, "EnterRetreatJump", new object[] { "rom_jump_backward", 1.5f },
                                   "", null,
                                   "UpdateJump", new object[] { "rom_jump_down" });

            this.fsm.AddState(103, "EnterAdvanceDash", new object[] { "rom_dash_forward", 2f },
                                   "", null,
                                   "UpdateDash", null);

            this.fsm.AddState(104, "EnterRetreatDash", new object[] { "rom_dash_backward", 2f },
                                   "", null,
                                   "UpdateDash", null);

            // The negative IDs -103 and -104 reuse the dash animations but, unlike the plain
            // dashes 103 and 104, have their own Int handlers and an exit handler.
            this.fsm.AddState(-103, "EnterIntAdvanceDash", new object[] { "rom_dash_forward", 2f },
                                    "ExitIntDash", null,
                                    "UpdateIntDash", new object[] { "rom_jump_down" });

            this.fsm.AddState(-104, "EnterIntRetreatDash", new object[] { "rom_dash_backward", 2f },
                                    "ExitIntDash", null,
                                    "UpdateIntDash", new object[] { "rom_jump_down" });

            this.fsm.AddState(109, "EnterCrouch", new object[] { "rom_crouch", 1f },
                                   "", null,
                                   "UpdateCrouch", null);

            this.fsm.AddState(108, "EnterCrouchDown", new object[] { "rom_crouch_down", 2f },
                                   "ExitCrouchTransition", null,
                                   "UpdateCrouch", null);


            // State 110 runs StandingAttackCheck as its update handler, so specials and normals
            // can start during the rise out of a crouch.
            this.fsm.AddState(110, "EnterCrouchUp", new object[] { "rom_crouch_up", 2f },
                                   "ExitCrouchTransition", null,
                                   "StandingAttackCheck", null);

            //ATTACK STATES
            this.fsm.AddState(124, "EnterAttack", new object[] { "rom_stand_LP", 3f, 100 },
                                   "ExitAttack", null,
                                   "UpdateAttack", new object[] { this.Parameters.GetAttackIndex(124) });

            this.fsm.AddState(125, "EnterAttack", new object[] { "rom_stand_HP", 1.5f, 100 },
                                   "ExitAttack", null,
                                   "UpdateAttack", new object[] { this.Parameters.GetAttackIndex(125) });

            this.fsm.AddState(126, "EnterAttack", new object[] { "rom_stand_LK", 3.2f, 100 },
                                   "ExitAttack", null,
                                   "UpdateAttack", new object[] { this.Parameters.GetAttackIndex(126) });

            this.fsm.AddState(127, "EnterAttack", new object[] { "rom_stand_HK", 2f, 100 },
                                   "ExitAttack", null,
                                   "UpdateAttack", new object[] { this.Parameters.GetAttackIndex(127) });


            this.fsm.AddState(132, "EnterAttack", new object[] { "rom_crouch_LP", 3f, 109 },
                                   "ExitAttack", null,
                                   "UpdateAttack", new object[] { this.Parameters.GetAttackIndex(132) });

            this.fsm.AddState(134, "EnterAttack", new object[] { "rom_crouch_LK", 4f, 109 },
                                   "ExitAttack", null,
                                   "UpdateAttack", new object[] { this.Parameters.GetAttackIndex(134) });

            this.fsm.AddState(133, "EnterAttack", new object[] { "rom_crouch_HP", 1.6f, 109 },
                                   "ExitAttack", null,
                                   "UpdateAttack", new object[] { this.Parameters.GetAttackIndex(133) });

            // State 135 enters through EnterCrouchHK instead of EnterAttack, which adds dust and a
            // forward slide before the usual attack setup.
            this.fsm.AddState(135, "EnterCrouchHK", new object[] { "rom_crouch_HK", 3f, 109 },
                                   "ExitAttack", null,
                                   "UpdateAttack", new object[] { this.Parameters.GetAttackIndex(135) });

            this.fsm.AddState(131, "EnterAttack", new object[] { "rom_jump_HK", 3f, -2 },
                                   "ExitAttack", null,
                                   "UpdateJumpAttack", new object[] { this.Parameters.GetAttackIndex(131) });

            this.fsm.AddState(130, "EnterAttack", new object[] { "rom_jump_LK", 2f, -2 },
                                   "ExitAttack", null,
                                   "UpdateJumpAttack", new object[] { this.Parameters.GetAttackIndex(130) });

            this.fsm.AddState(128, "EnterAttack", new object[] { "rom_jump_LP", 2f, -2 },
                                   "ExitAttack", null,
                                   "UpdateJumpAttack", new object[] { this.Parameters.GetAttackIndex(128) });

            this.fsm.AddState(129, "EnterAttack", new object[] { "rom_jump_HP", 2f, -2 },
                                   "ExitAttack", null,
                                   "UpdateJumpAttack", new object[] { this.Parameters.GetAttackIndex(129) });

            // Both belly bump states play the same animation; they differ only in the speed and
            // friction UpdateBellyBump applies, 2 with 0.1 for light and 2.5 with 0.05 for heavy.
            this.fsm.AddState(STATE_BELLY_BUMP_LIGHT, "EnterAttack", new object[] { "rom_belly_bump", 2f, 100 },
                                                      "ExitAttack", null,
                                                      "UpdateBellyBump", new object[] { this.Parameters.GetAttackIndex(STATE_BELLY_BUMP_LIGHT), 2f, .1f });

            this.fsm.AddState(STATE_BELLY_BUMP_HEAVY, "EnterAttack", new object[] { "rom_belly_bump", 2f, 100 },
                                                      "ExitAttack", null,
                                                      "UpdateBellyBump", new object[] { this.Parameters.GetAttackIndex(STATE_BELLY_BUMP_HEAVY), 2.5f, .05f });

            // The two leaps differ in the arc's midpoint Y passed to EnterLeap (75 or 145) and in
            // the per-update step passed to UpdateLeap (1/60 or 1/50).
            this.fsm.AddState(STATE_LEAP_LIGHT, "EnterLeap", new object[] { "rom_jump_jack", 2f, -2, 75f },
                                                      "ExitAttack", null,
                                                      "UpdateLeap", new object[] { this.Parameters.GetAttackIndex(STATE_LEAP_LIGHT), 1f / 60f });

            this.fsm.AddState(STATE_LEAP_HEAVY, "EnterLeap", new object[] { "rom_jump_jack", 2f, -2, 145f },
                                                      "ExitAttack", null,
                                                      "UpdateLeap", new object[] { this.Parameters.GetAttackIndex(STATE_LEAP_HEAVY), 1f / 50f });

            // UpdateCard receives the state ID and a light flag; the flag alone picks the card's
            // speed, sound argument and the state handed to the projectile.
            this.fsm.AddState(STATE_CARD_LIGHT, "EnterAttack", new object[] { "rom_projectile_card", 2f, 100 },
                                                      "ExitAttack", null,
                                                      "UpdateCard", new object[] { STATE_CARD_LIGHT, true });
            this.fsm.AddState(STATE_CARD_HEAVY, "EnterAttack", new object[] { "rom_projectile_card", 2f, 100 },
                                                      "ExitAttack", null,
                                                      "UpdateCard", new object[] { STATE_CARD_HEAVY, false });

            // The intro has no update handler, and its exit handler calls the base ExitAttack
            // directly, so the progress counters are not cleared between intro and scream.
            this.fsm.AddState(STATE_SUPER_INTRO, "EnterSuperScreamIntro", new object[] { "rom_super_screamer1", 1.75f, STATE_SUPER_SCREAM},
                                                      "ExitSuperIntroAttack", null,
                                                      "" , null);
            this.fsm.AddState(STATE_SUPER_SCREAM, "EnterSuperScreamAttack", new object[] { "rom_super_screamer2", 2f, -1 },
                                                      "ExitSuper", null,
                                                      "UpdateSuperScream", null);

            //SPECIALTY STATES
            //Blocking
            this.fsm.AddState(112, "EnterBlock", new object[] { "rom_stand_guard_hit", 100 },
                                                 "ExitBlock", null,
                                                 "UpdateBlock", new object[] { "rom_stand_guard_hit", "rom_crouch_guard_hit" });

            // Standing (112) and crouching (113) block states give UpdateBlock both guard
            // animations and differ only in their entry animation and the state number 100 or 109.
            this.fsm.AddState(113, "EnterBlock", new object[] { "rom_crouch_guard_hit", 109 },
                                                 "ExitBlock", null,
                                                 "UpdateBlock", new object[] { "rom_stand_guard_hit", "rom_crouch_guard_hit" });

            //Hit States
            this.fsm.AddState(121, "EnterHitAir", new object[] { "rom_hit_jump_down" },
                                                  "", null,
                                                  "", null);
            // Crouching hits (119) pass the crouch hit animation twice and return to 109, while
            // standing hits (115) pass separate high and low animations and return to 100.
            this.fsm.AddState(119, "EnterHitGround", new object[] { "rom_hit_crouch", "rom_hit_crouch", 109 },
                                                     "ExitHit", null,
                                                     "", null);

            this.fsm.AddState(115, "EnterHitGround", new object[] { "rom_hit_high", "rom_hit_low", 100 },
                                                     "ExitHit", null,
                                                     "", null);
            //States after getting hit:
            //Recovering states
            this.fsm.AddState(143, "EnterRecover", new object[] { 100 },
                                                     "", null,
                                                     "", null);

            // Recovery goes back to standing (143) or crouching (144) through the state number
            // passed to EnterRecover.
            this.fsm.AddState(144, "EnterRecover", new object[] { 109 },
                                                   "", null,
                                                   "", null);

            this.fsm.AddState(145, "EnterAirRecover", new object[] { "rom_jump_down" },
                                                  "", null,
                                                  "UpdateJump", new object[] { "rom_jump_down" });

            //Tripped based states
            this.fsm.AddState(118, "EnterTrip", new object[] { "rom_fall_sweep", 3f },
                                                "", null,
                                                "", null);

            this.fsm.AddState(146, "EnterFallLand", new object[] { "rom_slam", 2.5f },
                                                    "", null,
                                                    "", null);
            this.fsm.AddState(147, "EnterFall", new object[] { "rom_fall_jump", 2f },
                                                "", null,
                                                "UpdateFall", null);

            this.fsm.AddState(140, "EnterGetUp", new object[] { "rom_getup", 2f },
                                                 "ExitGetUp", null,
                                                 "UpdateGetUp", null);

            this.fsm.AddState(122, "EnterLaunch", new object[] { "rom_hit_launch", 2.5f },
                                                  "", null,
                                                  "UpdateFall", null);
            //END HIT STATES

            //ATTACK RELATED STATES
            //Throw Based States
            this.fsm.AddState(136, "EnterAttack", new object[] { "rom_throw_whiff", 2.25f, 100 },
                                                  "ExitAttack", null,
                                                  "UpdateAttack", new object[] { this.Parameters.GetAttackIndex(148) });

            // Front and back throws both exit with 50 and 123, the fall-back state built below, as
            // damage and goal state; the UpdateThrow override also checks the current state
            // against STATE_THROW_BACK to flip the opponent.
            this.fsm.AddState(160, "EnterThrow", new object[] { "rom_throw_front", "rom_throw_front_fall", 123, 2f },
                                                 "ExitThrow", new object[] { 50f, 123 },
                                                 "UpdateThrow", new object[] { 160 });

            this.fsm.AddState(161, "EnterThrow", new object[] { "rom_throw_back", "rom_throw_back_fall", 123, 2f },
                                                 "ExitThrow", new object[] { 50f, 123 },
                                                 "UpdateThrow", new object[] { 161 });

            this.fsm.AddState(170, "EnterBeingThrown", null,
                                                       "ExitBeingThrown", null,
                                                       "", null);
            //END THROW STUFF


            this.fsm.AddState(142, "EnterLieDown", new object[] { "rom_knock_out" },
                                                   "ExitLieDown", null,
                                                   "UpdateLieDown", null);


            this.fsm.AddState(123, "EnterFallBack", new object[] { "rom_fall_stand", 1f },
                                                    "", null,
                                                    "UpdateFallBack", null);

            //END HIT RELATED STATES

            //WIN STATES
            this.fsm.AddState(139, "EnterWin", new object[] { "rom_win_pose", 1f, "rom_jump_down" },
                                                "", null,
                                                "UpdateWin", new object[] { "rom_win_pose" });
            // The overhead reads attack index 150 and, like the crouching attacks, returns to
            // state 109.
            this.fsm.AddState(151, "EnterOverhead", new object[] { "rom_overhead", 2f, 109 },
                                                    "ExitAttack", null,
                                                    "UpdateOverhead", new object[] { this.Parameters.GetAttackIndex(150) });
            // Initial enter state
            this.fsm.ChangeState(99);

            // minimum 1 attack for throws
            this.attackBoxes = new Rectangle[10] {
                new Rectangle(int.MinValue, int.MinValue,1,1),
                new Rectangle(int.MinValue, int.MinValue,1,1),
                new Rectangle(int.MinValue, int.MinValue,1,1),
                new Rectangle(int.MinValue, int.MinValue,1,1),
                new Rectangle(int.MinValue, int.MinValue,1,1),
                new Rectangle(int.MinValue, int.MinValue,1,1),
                new Rectangle(int.MinValue, int.MinValue,1,1),
                new Rectangle(int.MinValue, int.MinValue,1,1),
                new Rectangle(int.MinValue, int.MinValue,1,1),
                new Rectangle(int.MinValue, int.MinValue,1,1)
            };
        }

        /// <summary>
        /// Exit handler for the super intro: it clears the shadow and calls the base ExitAttack
        /// directly, skipping this class's override, so progressSuper is left as it was when the
        /// scream state is entered.
        /// </summary>
        public void ExitSuperIntroAttack()
        {
            this.ShadowLength = 0;
            base.ExitAttack();
        }

        /// <summary>
        /// Clearing the belly bump, card and super counters lets each of those moves fire its
        /// one-time step again on the next use; progressLeap and progressThrow are reset elsewhere,
        /// in EnterLeap and ExitThrow.
        /// </summary>
        public override void ExitAttack()
        {
            this.progressBB = 0;
            this.progressCard = 0;
            this.progressSuper = 0;
            base.ExitAttack();
        }

        
        //Leap state
        public void EnterLeap(string animation, float rate, int nextState, float yGoal)
        {
            // Records the arc's origin; UpdateLeap interpolates from this point on every update of
            // phases 0 and 1.
            this.leapStart.X = this.Position.X;
            this.leapStart.Y = this.Position.Y;
            
            this.grounded = 0;

            // The target X is fixed here, so if the opponent moves during the leap the arc still
            // ends where they stood when it began.
            this.leapGoal.X = this.opponent.Position.X;
            this.leapGoal.Y = yGoal;   
            
            // Restarting the counters makes a repeated leap begin at progress 0 in phase 0.
            this.leapCurrent = 0f;
            this.leapPercent = 0f;
            this.progressLeap = 0;

            // Speed, gravity and friction are zeroed so they add nothing while UpdateLeap sets
            // Position directly; the bounce in phase 2 sets speed and gravity again.
            this.speed.X = 0f;
            this.speed.Y = 0f;
            this.gravity = 0f;
            this.friction = 0f;
            // Finishes with the shared attack setup, passing on the nextState from BuildFSM, which
            // is -2 for both leaps.
            base.EnterAttack(animation, rate, nextState);
        }

        /// <summary>
        /// Runs the base throw update first, then on the back throw flips the opponent's facing and
        /// horizontal speed on the first update that finds them in STATE_HIT_FALL; progressThrow
        /// keeps the flip from repeating on later updates until ExitThrow clears it.
        /// </summary>
        public override void UpdateThrow(int index)
        {
            //On the back throw, flip the opponent's side and horizontal speed once.
            base.UpdateThrow(index);
            if (this.opponent.fsm.State == STATE_HIT_FALL && this.fsm.State == STATE_THROW_BACK && this.progressThrow == 0)
            {
                this.opponent.Side *= -1;
                this.opponent.speed.X *= -1f;
                this.progressThrow = 1;
            }
        }
        /// <summary>
        /// Clears the opponent's grounded flag and this fighter's throw counter before the base
        /// exit runs with the damage and goal state, so the next back throw can flip again.
        /// </summary>
        public override void ExitThrow(float damage, int goalState)
        {
            this.opponent.grounded = 0;
            this.progressThrow = 0;
            base.ExitThrow(damage, goalState);
        }

        /// <summary>
        /// Throws one card on the first update whose animation frame is 6 or later, then sets
        /// progressCard so no second card leaves until ExitAttack clears it. The light flag chooses
        /// speed 1.85 or 4.5, signed by Side, and -0.75 or 0 as the fourth sound argument.
        /// </summary>
        public void UpdateCard(int atkIndex, bool light)
        {
            if (this.progressCard == 0 && this.animCurrentFrame >= 6)
            {
                // The card starts 137 units from topLeft along Side and +35 in Y; with Side -1 the
                // X offset becomes -137, mirroring the spawn point.
                this.proj.Activate(this.topLeft + new Vector2(137 * this.Side, 35), light ? 1.85f * Side : 4.5f * Side, light ? STATE_CARD_LIGHT : STATE_CARD_HEAVY, this.Side);
                this.progressCard = 1;
                // Volume is the saved SFXVol divided by 100, so a setting of 80 plays at 0.8;
                // panning comes from this fighter's position.
                BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.Attacks[this.sfxList[0]], BHSaveLoad.GameData.SFXVol / 100f, light ? -.75f : 0f, Match.DeterminePanning(ref this.Position));
            }
        }

        /// <summary>
        /// Drives the leap in three phases held in progressLeap. In phases 0 and 1 X moves linearly
        /// from leapStart to leapGoal while Y reaches leapGoal.Y at the halfway point and returns
        /// to leapStart.Y at the end. Phase 0 loops its opening frames and, past halfway, either
        /// enters phase 1 near the opponent or lands. Phase 1 bounces into phase 2 on a hit or
        /// lands when progress reaches 1. Phase 2 falls with air control. Every landing or bounce
        /// returns before progress advances.
        /// </summary>
        public void UpdateLeap(BHAttackParameters atk, float incRate)
        {
            // The shared attack update runs in every phase, including the phase 2 fall, before the
            // leap logic.
            this.UpdateAttack(atk);

            // Only phases 0 and 1 are position-driven; in phase 2 Position is no longer set here,
            // and the speed and gravity from the bounce take over.
            if (this.progressLeap <= 1)
            {
                this.Position.X = MathHelper.Lerp(leapStart.X, leapGoal.X, leapPercent);

                // The blend factor -4(0.5 - p)^2 + 1 is 0 at p = 0, 1 at p = 0.5 and 0 again at p
                // = 1; for example p = 0.25 gives -4 × 0.0625 + 1 = 0.75, three quarters of the
                // way from leapStart.Y to leapGoal.Y.
                this.Position.Y = MathHelper.Lerp(leapStart.Y, leapGoal.Y, -4 * ((0.5f -leapPercent) * (0.5f - leapPercent)) + 1f);


                //Distance to the opponent.
                Vector2.Distance(ref this.Position, ref this.opponent.Position, out leapDistance);
            }
            if (this.progressLeap == 0)
            {
                // Resetting at frame 4 keeps the approach on its opening frames for as long as
                // phase 0 lasts.
                if (this.animCurrentFrame >= 4)
                {
                    this.animCurrentFrame = 0; // loop the first 4 frames of the leap.
                }

                //Past the apex: switch to the landing loop when close, or land on the ground.
                if (this.leapPercent >= 0.5f)
                {
                    // Both tests run in the same update: a close opponent moves to phase 1 at
                    // frame 5, but if Position.Y has also reached LANDING_Y the landing below
                    // still ends the leap.
                    if (this.leapDistance < 200f)
                    {
                        this.progressLeap = 1;
                        this.animCurrentFrame = 5;
                    }
                    // Landing in phase 0 clamps Y to LANDING_Y, stops all motion and returns to
                    // idle with dust, skipping the progress step.
                    if (this.Position.Y >= LANDING_Y)
                    {
                        this.gravity = 0f;
                        this.speed.X = 0f;
                        this.speed.Y = 0f;
                        this.Position.Y = LANDING_Y;
                        fsm.ChangeState(STATE_IDLE);
                        Match.ParticleSystem.AddAction(CreateDustParticles);
                        return;
                    }

                }
            }
            else if (this.progressLeap == 1)
            {
                // Phase 1 loops frames 5 and 6 by sending the animation back to 5 once it reaches
                // 7.
                if (this.animCurrentFrame >= 7)
                {
                    this.animCurrentFrame = 5;
                }

                // If the attack connects, bounce back into an air recovery.
                if (this.attackState == 3)
                {
                    // Landing is tested as Y >= LANDING_Y, so the negative Y speed of -6 moves
                    // away from the floor, with gravity 0.3 pulling back; X drifts 1 unit against
                    // Side, so Side 1 gives -1.
                    this.speed.Y = -6f;
                    this.gravity = 0.3f;
                    this.speed.X = -1f * this.Side;

                    this.progressLeap = 2;
                    this.animCurrentFrame = 0;
                    return;
                }

                //OTHERWISE if we land on the ground we will get a normal idle again.
                else if (this.leapPercent == 1f)
                {
                    // Progress of exactly 1 means the arc has already brought Y back to
                    // leapStart.Y; Y is then set to LANDING_Y and the fighter goes idle, without
                    // the dust the other landings add.
                    this.grounded = 0;
                    this.Position.Y = LANDING_Y;
                    fsm.ChangeState(STATE_IDLE);
                    return;
                }
            }
            else
            {
                //Falling state during air recovery, with air control.
                if (this.input.isLeftDown())
                {
                    // Air control adds 0.5 per update while a direction is held, capped at 4
                    // either way; holding left from 2 gives 1.5, then 1, and so on down to -4.
                    this.speed.X = Math.Max(this.speed.X - 0.5f, -4f);
                }
                if (this.input.isRightDown())
                {
                    this.speed.X = Math.Min(this.speed.X + 0.5f, 4f);
                }

                //copy frame 0 to 4 and loop till we land.
                if (this.animCurrentFrame >= 4)
                {
                    this.animCurrentFrame = 0;
                }

                //Landing condition.
                if (this.Position.Y >= LANDING_Y)
                {
                    this.gravity = 0f;
                    this.speed.X = 0f;
                    this.speed.Y = 0f;
                    this.Position.Y = LANDING_Y;
                    fsm.ChangeState(STATE_IDLE);
                    Match.ParticleSystem.AddAction(CreateDustParticles);
                    return;
                }
            }


            this.leapCurrent += incRate;
            // Math.Min caps progress at 1, which makes the equality test in phase 1 reachable;
            // with the light step of 1/60 progress reaches 0.5 after about 30 updates.
            this.leapPercent = Math.Min(1, this.leapCurrent / leapMax);
        }

        /// <summary>
        /// Runs the shared attack update and, on the first update at animation frame 7 or later,
        /// gives the fighter speedX signed by Side together with the state's friction; progressBB
        /// limits this to one push until ExitAttack clears it.
        /// </summary>
        public void UpdateBellyBump(BHAttackParameters atk, float speedX, float fric)
        {
            this.UpdateAttack(atk);

            if (this.progressBB == 0 && animCurrentFrame >= 7)
            {
                this.progressBB = 1;
                this.speed.X = speedX * this.Side;
                this.friction = fric;
            }
        }

        /// <summary>
        /// Spawns the scream projectile on the first update, then counts ticks on updates where the
        /// animation is on frame 2 or 4 with animTime 0. Each tick re-arms the projectile's
        /// checkAttack and makes a launched or falling opponent hittable again. progressSuper is 1
        /// after the spawn and the super ends when a tick takes it past 21, so after 21 ticks the
        /// fighter goes idle and the projectile is destroyed.
        /// </summary>
        public void UpdateSuperScream()
        {
            //First update: activate the scream projectile.
            if (this.progressSuper == 0)
            {
                // Any non-negative frame meets this test, so the spawn happens on the first update
                // of the state.
                if (this.animCurrentFrame >= 0)
                {
                    // The projectile starts 100 units from topLeft along Side and -14 in Y.
                    this.projSuper.Activate(topLeft + new Vector2(100f*Side, -14f), STATE_SUPER_SCREAM, this.Side);
                    this.progressSuper = 1;

                    if(this.opponent.fsm.State == STATE_HIT_LAUNCHED || this.opponent.fsm.State == STATE_FALLING)
                        this.opponent.canBeHit = true;
                }
                return;

            }//Otherwise, may loop back
            else if (this.animCurrentFrame == 4 || this.animCurrentFrame == 2)
            {
                if (this.animTime == 0)
                {
                    if (this.opponent.fsm.State == STATE_HIT_LAUNCHED || this.opponent.fsm.State == STATE_FALLING)
                        this.opponent.canBeHit = true;

                    this.projSuper.checkAttack = true;
                    this.progressSuper = (byte)(this.progressSuper + 1);

                    if (this.progressSuper > 21)
                    {
                        fsm.ChangeState(STATE_IDLE);
                        this.projSuper.Destroy();
                    }
                }
            }
        }

        /// <summary>
        /// Exit handler for the scream: removes the scream projectile, clears the shadow set on
        /// entry and runs this class's ExitAttack, so the super and other counters are reset for
        /// the next use.
        /// </summary>
        public void ExitSuper()
        {
            this.projSuper.Destroy();
            this.ShadowLength = 0;
            ExitAttack();
        }
        /// <summary>
        /// Starts the super intro with the inhale sound. Against an opponent who is falling or
        /// launched it makes them hittable and replaces the rate from BuildFSM, 1.75, with 3 before
        /// the shared attack setup, which receives STATE_SUPER_SCREAM as the next state.
        /// </summary>
        public void EnterSuperScreamIntro(string anim, float rate, int nextState)
        {
            if (this.opponent.fsm.State == STATE_FALLING || this.opponent.fsm.State == STATE_HIT_LAUNCHED)
            {
                this.opponent.canBeHit = true;
                rate = 3;
            }
            BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.Attacks[this.sfxList[1]], BHSaveLoad.GameData.SFXVol / 100f, 0f, Match.DeterminePanning(ref this.Position));
            base.EnterAttack(anim, rate, nextState);
        }

        /// <summary>
        /// Sets up the scream without calling base.EnterAttack: it plays the scream sound and
        /// itself sets shadow, block, sound and attack state, draw depth, animation rate and next
        /// state, and clears the button queue. Changes to the shared EnterAttack therefore do not
        /// reach this state. nextState comes from BuildFSM as -1.
        /// </summary>
        public virtual void EnterSuperScreamAttack(string animation, float rate, int nextState)
        {
            BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.Attacks[this.sfxList[2]], BHSaveLoad.GameData.SFXVol / 100f, -0.211f, Match.DeterminePanning(ref this.Position));
            // ShadowLength drops here to 30 from the 10000 set when the super was triggered in
            // StandingSpecialCheck; the exit handlers set it back to 0.
            this.ShadowLength = 30L;
            this.blockState = 0;
            this.SFXState = 0;
            this.depth = 0.6f;
            this.attackState = 0;
            this.input.cleanBtnQueue();
            this.animRate = rate;
            this.PlayAnimation(animation);
            this.nextState = nextState;
        }


        /// <summary>
        /// Enters the crouching attack in state 135 with a dust effect and a forward slide of 5
        /// signed by Side, slowed by 0.1 friction, then runs the shared attack setup.
        /// </summary>
        public void EnterCrouchHK(string anim, float rate, int nextState)
        {
            Match.ParticleSystem.AddAction(CreateDustParticles);

            this.speed.X = 5f * Side;
            this.friction = 0.1f;

            base.EnterAttack(anim, rate, nextState);
        }

        /// <summary>
        /// Tests specials in a fixed order, super, belly bump, leap, then card, and takes the first
        /// match. Each match changes state, clears both input queues so the same presses can't
        /// start another move, and returns true; false lets the caller fall through to normal
        /// attacks. Buttons 32 and 128 select light and heavy belly bump and card and either one
        /// triggers the super, while 64 and 256 select the leaps.
        /// </summary>
        protected override bool StandingSpecialCheck()
        {
            // The super needs the SuperToken as well as the SUPER_MOVE_INPUT sequence built in the
            // constructor.
            if (this.SuperToken && input.testDirQueueAlt(SUPER_MOVE_INPUT, 10))
            {
                if (input.testBtnQueue(32, 0) || input.testBtnQueue(128, 0))
                {
                    // Records on the match which fighter started the super, as FighterIndex cast
                    // to a byte.
                    Match.activateSuper = (byte)FighterIndex;
                    this.fsm.ChangeState(STATE_SUPER_INTRO);
                    input.cleanBtnQueue();
                    input.cleanDirQueue();
                    this.ShadowLength = 10000;
                    // Clearing SuperToken blocks this branch until the token is true again.
                    this.SuperToken = false;
                    return true;
                }
            }
            
            // Only the first entry of BHMatchInput.Z_BACK is tested as the belly bump's direction
            // input.
            if (input.testDirQueueAlt(BHMatchInput.Z_BACK[0], 5))
            {
                if (input.testBtnQueue(32, 0))
                {
                    this.fsm.ChangeState(STATE_BELLY_BUMP_LIGHT);
                    input.cleanBtnQueue();
                    input.cleanDirQueue();
                    return true;
                }
                else if (input.testBtnQueue(128, 0))
                {
                    this.fsm.ChangeState(STATE_BELLY_BUMP_HEAVY);
                    input.cleanBtnQueue();
                    input.cleanDirQueue();
                    return true;
                }
            }

            // The leap needs Down held, tested with 1.0, together with LEAP_INPUT in the direction
            // queue.
            if (input.testButtonHold(BHInputButtons.Down, 1.0f) && input.testDirQueueAlt(LEAP_INPUT, 1))
            {
                if(input.testBtnQueue(64, 0))
                {
                    this.fsm.ChangeState(STATE_LEAP_LIGHT);
                    input.cleanBtnQueue();
                    input.cleanDirQueue();
                    return true;
                }
                else if(input.testBtnQueue(256, 0))
                {
                    this.fsm.ChangeState(STATE_LEAP_HEAVY);
                    input.cleanBtnQueue();
                    input.cleanDirQueue();
                    return true;
                }
            }
            
            // The card requires holding the direction opposite to Side, Left when Side is 1 and
            // Right when Side is -1, plus CARD_INPUT.
            if ((input.testButtonHold(BHInputButtons.Left, 1.0f) && this.Side == 1) || (input.testButtonHold(BHInputButtons.Right, 1.0f) && this.Side == -1))
            {
                if (input.testDirQueueAlt(CARD_INPUT, 1))
                {
                    // Any active projectile, card or scream, blocks a new card; returning false
                    // here also sends the caller on to the normal attack checks.
                    foreach (BHProjectile proj in this.Projectiles)
                    {
                        if (proj.Active)
                            return false;
                    }

                    if (input.testBtnQueue(32, 0))
                    {
                        this.fsm.ChangeState(STATE_CARD_LIGHT);
                        input.cleanBtnQueue();
                        input.cleanDirQueue();
                        return true;
                    }
                    else if (input.testBtnQueue(128, 0))
                    {
                        this.fsm.ChangeState(STATE_CARD_HEAVY);
                        input.cleanBtnQueue();
                        input.cleanDirQueue();
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Specials take priority over normal standing attacks; CrouchingAttackCheck below calls
        /// the same StandingSpecialCheck first, so every special can also start from a crouch.
        /// </summary>
        public override bool StandingAttackCheck()
        {
            //Arion Basic special checks
            if (StandingSpecialCheck())
                return true;

            //If not special, do a normal base standing attack check.
            return base.StandingAttackCheck();
        }

        //Crouch Attack Check
        protected override bool CrouchingAttackCheck()
        {
            //Arion Basic special checks
            if (StandingSpecialCheck())
                return true;

            //If not special, do a normal base crouching attack check.
            return base.CrouchingAttackCheck();
        }

        public override void AIDefenseUpdate(BHArtificialIntelligence ai, BHFakeInput fakeInput, GameTime gameTime)
        {
            base.AIDefenseUpdate(ai,fakeInput,gameTime);
        }

        /// <summary>
        /// Picks a counter only when AICheckCanChooseNewAttack allows it and no attack is chosen
        /// yet. Passive opponent states hand control to AIOffenseUpdate; active ones offer a fixed
        /// set of offseniveAttacks indices, each passed through AICheckToAddAttackToChoiceList. An
        /// empty list falls back to offense, otherwise AIChooseAttackID picks from it.
        /// AISelectAnAttack then runs whether the attack was chosen now or earlier.
        /// </summary>
        protected override void AICounterUpdate(BHArtificialIntelligence ai, BHFakeInput fakeInput, GameTime gameTime)
        {
            if (!AICheckCanChooseNewAttack(ai, fakeInput))
                return;

            if (ai.attackChosen < 0)
            {
                switch (ai.opponentState)
                {
                    case BHAIOpponentState.BlockHigh:
                    case BHAIOpponentState.BlockLow:
                    case BHAIOpponentState.Advancing:
                    case BHAIOpponentState.Crouch:
                    case BHAIOpponentState.Falling:
                    case BHAIOpponentState.Hit:
                    case BHAIOpponentState.Idle:
                    case BHAIOpponentState.Null:
                    case BHAIOpponentState.Retreating:
                        {
                            this.AIOffenseUpdate(ai, fakeInput, gameTime);
                            return;
                        }
                    case BHAIOpponentState.AttackAA://Anti-Air, Jump Hp[2], Tsume HP[14], Tsume LP[15], JScream[13].
                        {
                            this.AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[2]);
                            this.AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[14]); 
                            this.AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[15]);
                            this.AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[13]);
                            break;
                        }
                    case BHAIOpponentState.AttackHigh://all except LK(3), ,HK(6), jump LK[9]
						{
                            this.AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[5]); 
                            this.AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[2]);
                            this.AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[4]);
                            this.AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[8]);
                            this.AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[10]);
                            this.AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[14]);
                            this.AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[15]);
                            this.AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[16]);
                            this.AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[17]);
                            this.AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[13]);
                    
                            break;
                        }
                    // Against low attacks the list offers indices 3, 6 and 9, none of which the
                    // high-attack case offers.
                    case BHAIOpponentState.AttackLow:
                    {
                       this.AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[3]); 
                       this.AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[6]);
                       this.AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[16]);
                       this.AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[17]);
                       this.AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[14]);
                       this.AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[15]);
                       this.AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[9]);
                       this.AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[13]);
                    
                         break;
                     }
                    case BHAIOpponentState.AttackO: //JLPxx[14], JScream[13], JHP[11],JHK[12].
                    case BHAIOpponentState.Jumping:
                        {
                            this.AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[14]);
                            this.AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[13]);
                            this.AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[11]);
                            this.AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[12]);
                            break;
                        }
                    case BHAIOpponentState.Counter:
                        {
                            this.AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[5]); 
                            break;
                        }
                    case BHAIOpponentState.CreatingProjectile: //cards
                        {
                            this.AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[16]);
                            this.AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[17]); 
                            this.AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[9]);
                            this.AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[6]);
                            this.AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[7]);
                            break;
                        }
                    // Throws share the projectile case's candidates 16, 17, 9, 6 and 7 and add 4
                    // and 2.
                    case BHAIOpponentState.Throw:
                        {
                            this.AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[16]);
                            this.AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[17]); 
                            this.AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[9]);
                            this.AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[6]);
                            this.AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[7]);
                            this.AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[4]);
                            this.AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[2]);
                            break;
                        }
                }
                // An empty choice list, as for an opponent state not named in the switch or
                // candidates all refused by the check, hands the update to offense instead of
                // choosing.
                if (ai.attackListToChooseFrom.Count == 0)
                {
                    this.AIOffenseUpdate(ai, fakeInput, gameTime);
                    return;
                }
                AIChooseAttackID(ai);
            }

            this.AISelectAnAttack(ai);
        }

        /// <summary>
        /// Marks this fighter's active projectiles as danger points and
        /// classifies this fighter's current state for the opposing AI.
        /// </summary>
        /// <param name="ai"></param>
        public override void AIOpponentCheck(BHArtificialIntelligence ai, BHFakeInput fakeInput, GameTime gameTime)
        {
            //Will do the basic checks first:
            base.AIOpponentCheck(ai, fakeInput, gameTime);

            //New stuff suited for this character
            //Projectiles sets a new danger state if detected:
            foreach (BHProjectile p in this.Projectiles)
            {
                // Danger points take the smaller X and the smaller Y separately across active
                // projectiles, so projectiles at (300, 200) and (500, 150) give at most (300,
                // 150), a corner neither occupies.
                if (p.Active)
                {
                    ai.dangerPoints.X = Math.Min(ai.dangerPoints.X, p.Location.X);
                    ai.dangerPoints.Y = Math.Min(ai.dangerPoints.Y, p.Location.Y);
                }
            }

            // An active scream projectile replaces that minimum with its own location, even though
            // the loop above already included it.
            if (this.projSuper.Active)
                ai.dangerPoints = this.projSuper.Location;

            //If opponent is in one of these opponent states:
            if (ai.opponentState == BHAIOpponentState.Null)
            {
                // Classification runs only if the base check left opponentState at Null; states
                // not listed here leave it Null.
                switch (this.fsm.State)
                {
                    case (124):
                    case (125):
                    case (126):
                    case (132):
                    case (133):
                    case (STATE_BELLY_BUMP_LIGHT):
                    case (STATE_BELLY_BUMP_HEAVY):
                    case (STATE_SUPER_INTRO):
                    case (STATE_SUPER_SCREAM):
                        {
                            ai.opponentState = BHAIOpponentState.AttackHigh;
                            break;
                        }
                    // State 127 is reported as AttackO, unlike the other standing normals, which
                    // count as AttackHigh.
                    case (127):
                        {
                            ai.opponentState = BHAIOpponentState.AttackO;
                            break;
                        }
                    case (134):
                    case (135):
                    {
                        ai.opponentState = BHAIOpponentState.AttackLow;
                        break;
                    }

                    case (STATE_CARD_THROW):
                    case (STATE_CARD_LIGHT):
                    case (STATE_CARD_HEAVY):
                        {
                            ai.opponentState = BHAIOpponentState.CreatingProjectile;
                            break;
                        }

                    // Both leaps are reported as Jumping, the state AICounterUpdate in this class
                    // groups with AttackO.
                    case (STATE_LEAP_LIGHT):
                    case (STATE_LEAP_HEAVY):
                        {
                            ai.opponentState = BHAIOpponentState.Jumping;
                            break;
                        }
                }
            }
        }

        
    }
}
