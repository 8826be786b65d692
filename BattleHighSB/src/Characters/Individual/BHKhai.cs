/*
 * Defines the fighter Khai on top of BHFighterBase. The constructor checks the parameters, creates
 * one whirlwind projectile and sets up the sound list. BuildFSM registers every state by number,
 * each with enter, exit and update handler names plus the argument arrays passed to them. Input
 * checks (StandingSpecialCheck, JumpingSpecialCheck) switch the state machine into the special
 * states, whose handlers in this class drive speed, gravity, hit boxes and the projectile. The
 * super runs as an intro dash; if it connects, both fighters enter a scripted seven-hit combo
 * stepped by superAtkState. The AI overrides pick counter-attacks and report Khai's current state
 * to the opposing AI.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

using BattleHighLibrary.Animation;
using BattleHighLibrary.Characters;
using BattleHighLibraryTwo;
using BattleHighSB.Menu;

namespace BattleHighSB.Characters.Individual
{
    /// <summary>
    /// Khai's character class file.
    /// </summary>
    public class BHKhai : BHFighterBase
    {
        // AERIAL MOVES
        private const int STATE_JUMP_KNEE_ONE_LIGHT = 2000;
        /// <summary>
        /// Heavy version of the rising knee: lower jump but more forward speed than the light one
        /// (see EnterKneeAttack).
        /// </summary>
        private const int STATE_JUMP_KNEE_ONE_HEAVY = 2001;
        /// <summary>
        /// Follow-up knee, reached only from UpdateKneeAttack by pressing a kick after frame 8 of
        /// the first knee.
        /// </summary>
        private const int STATE_JUMP_KNEE_TWO = 2002;

        // GROUNDED MOVES
        private const int STATE_UPPERCUT_LIGHT = 2010;
        /// <summary>
        /// Both uppercut strengths launch the same whirlwind projectile; UpdateUppercut receives
        /// the state number itself as the attack parameter index.
        /// </summary>
        private const int STATE_UPPERCUT_HEAVY = 2011;

        // AERIAL MOVES
        private const int STATE_DROP_ELBOW_LIGHT = 2020;
        /// <summary>
        /// The drop elbow states differ only in how far Khai is moved forward on frame 12 (50
        /// versus 100 units).
        /// </summary>
        private const int STATE_DROP_ELBOW_HEAVY = 2021;

        // SUPER MOVE
        private const int STATE_SUPER_INTRO = 2030;
        /// <summary>
        /// Entered from UpdateSuperIntro only when the intro's hit connects unblocked; it runs the
        /// seven-hit combo in UpdateSuperAttack.
        /// </summary>
        private const int STATE_SUPER_COMBO = 2031;
        /// <summary>
        /// Motion sequence for the super, filled in the constructor and matched with
        /// testDirQueueAlt using a window of 8.
        /// </summary>
        private int[] SUPER_MOVE_INPUT;

        /// <summary>
        /// A byte value for Khai's static Super Attack
        /// </summary>
        private byte superAtkState;

        /// <summary>
        /// The reference of Khai's whirlwind projectile, launched by the uppercuts.
        /// </summary>
        private BHKhaiProjectile whirlwindProjectile;

        /// <summary>
        /// Passed only to the win state; the jump and recover states pass the same animation name
        /// as a literal string instead.
        /// </summary>
        protected string jump_down_anim = "khai_jump_down";

        /// <summary>
        /// Builds Khai through the base constructor, then wires up his projectile and sound list.
        /// </summary>
        public BHKhai(
            Game game,
            BHFighterParameters parameters,
            BHFighterExtras extras,
            BHSpriteSheet spritesheet,
            Texture2D palTexture, int palIndex,
            int fighterIndex,
            BHMatchInput input)
            : base(game, parameters, extras, spritesheet, palTexture, palIndex, fighterIndex, input)
        {
            // The string comparison is exact and case-sensitive, so any other fighter's parameters
            // stop construction with an exception.
            if (parameters.Name != "Khai")
                throw new System.Exception("Khai's parameters must be used for his character");

            // Four direction codes from the input system; StandingSpecialCheck tests them in this
            // order before accepting a kick for the super.
            SUPER_MOVE_INPUT = new int[4] { 4, 8, 4, 16 };

            // The single whirlwind instance is reused for every uppercut; it is fired again only
            // after it stops being active.
            whirlwindProjectile = new BHKhaiProjectile(this, STATE_UPPERCUT_LIGHT, 2);
            // Replaces the projectile array with this one entry, so Projectiles[0] in
            // StandingSpecialCheck and the loop in AIOpponentCheck both refer to the whirlwind.
            Projectiles = new BHProjectile[] { whirlwindProjectile };

            // Index 0 of this list is the sound UpdateUppercut plays when the whirlwind is
            // launched; the list is assigned before AddSFX is called.
            sfxList = new string[1] { "Tornado" };

            AddSFX(game, "Khai");
        }

        /// <summary>
        /// Registers all of Khai's states. Each AddState call takes a state number, an enter
        /// handler name with its arguments, an exit handler name with its arguments and an update
        /// handler name with its arguments; an empty name means no handler for that step. The
        /// argument arrays match the parameters of the named methods, e.g. EnterAttack takes an
        /// animation name, a rate and a next state.
        /// </summary>
        protected override void BuildFSM()
        {
            #region IDLE_WALK_JUMP_DASH

            // State 100 is the idle state other states return to; state 99 uses the same animation
            // but a freeze update and no exit handler.
            fsm.AddState(100, "EnterIdle", new object[2] { "khai_stance", 1.0f }, "ExitIdle", null, "UpdateIdle", null);
            fsm.AddState(99, "EnterIdle", new object[2] { "khai_stance", 1.0f }, "", null, "UpdateIdleFreeze", null);
            fsm.AddState(101, "EnterAdvance", new object[2] { "khai_walk_forward", 1.0f }, "ExitWalk", null, "UpdateWalk", null);
            fsm.AddState(102, "EnterRetreat", new object[2] { "khai_walk_backward", 1.0f }, "ExitWalk", null, "UpdateWalk", null);

            // Jump states pass the falling animation to UpdateJump so it can switch to it on the
            // way down.
            fsm.AddState(105, "EnterVerticalJump", new object[2] { "khai_jump_up", 1.5f }, "", null, "UpdateJump", new object[1] { "khai_jump_down" });
            fsm.AddState(106, "EnterAdvanceJump", new object[2] { "khai_jump_forward", 1.5f }, "", null, "UpdateJump", new object[1] { "khai_jump_down" });
            fsm.AddState(107, "EnterRetreatJump", new object[2] { "khai_jump_backward", 1.5f }, "", null, "UpdateJump", new object[1] { "khai_jump_down" });

            fsm.AddState(103, "EnterAdvanceDash", new object[2] { "khai_dash_forward", 2.0f }, "", null, "UpdateDash", null);
            fsm.AddState(104, "EnterRetreatDash", new object[2] { "khai_dash_backward", 2.0f }, "", null, "UpdateDash", null);

            // Negative numbers mark the dash variants that use the ExitIntDash and UpdateIntDash
            // handlers; UpdateUppercut enters them through CheckForIntDash.
            fsm.AddState(-103, "EnterIntAdvanceDash", new object[2] { "khai_dash_forward", 2.0f }, "ExitIntDash", null, "UpdateIntDash", new object[1] { "khai_jump_down" });
            fsm.AddState(-104, "EnterIntRetreatDash", new object[2] { "khai_dash_backward", 2.0f }, "ExitIntDash", null, "UpdateIntDash", new object[1] { "khai_jump_down" });
            #endregion

            #region CROUCH
            // 108 is the transition into the crouch and 110 the transition back out, which updates
            // as idle; 109 is the held crouch other states return to.
            fsm.AddState(109, "EnterCrouch", new object[2] { "khai_crouch", 1.0f }, "", null, "UpdateCrouch", null);
            fsm.AddState(108, "EnterCrouchDown", new object[2] { "khai_crouch_down", 2.0f }, "ExitCrouchTransition", null, "UpdateCrouch", null);
            fsm.AddState(110, "EnterCrouchUp", new object[2] { "khai_crouch_up", 2.0f }, "ExitCrouchTransition", null, "UpdateIdle", null);
            #endregion

            #region ATTACK

            // NORMALS
            #region Ground Normals
            fsm.AddState(124, "EnterAttack", new object[3] { "khai_stand_LP1", 5.0f, 100 },
                "ExitAttack", null, "UpdateAttack", new object[1] { Parameters.GetAttackIndex(124) });
            // Ground normals end in state 100 and crouch normals in 109; the third enter argument
            // is the next state, and each update gets the attack entry looked up from that state's
            // number.
            fsm.AddState(125, "EnterAttack", new object[3] { "khai_stand_HP1", 2.25f, 100 },
                "ExitAttack", null, "UpdateAttack", new object[1] { Parameters.GetAttackIndex(125) });
            fsm.AddState(126, "EnterAttack", new object[3] { "khai_stand_LK1", 3.25f, 100 },
                "ExitAttack", null, "UpdateAttack", new object[1] { Parameters.GetAttackIndex(126) });
            fsm.AddState(127, "EnterAttack", new object[3] { "khai_stand_HK1", 3.6f, 100 },
                "ExitAttack", null, "UpdateAttack", new object[1] { Parameters.GetAttackIndex(127) });

            // Crouch attacks return to the crouch state 109 rather than idle.
            fsm.AddState(132, "EnterAttack", new object[3] { "khai_crouch_LP", 3.0f, 109 },
                "ExitAttack", null, "UpdateAttack", new object[1] { Parameters.GetAttackIndex(132) });
            fsm.AddState(134, "EnterAttack", new object[3] { "khai_crouch_LK", 3.0f, 109 },
                "ExitAttack", null, "UpdateAttack", new object[1] { Parameters.GetAttackIndex(134) });
            fsm.AddState(133, "EnterAttack", new object[3] { "khai_crouch_HP", 3.0f, 109 },
                "ExitAttack", null, "UpdateAttack", new object[1] { Parameters.GetAttackIndex(133) });
            fsm.AddState(135, "EnterAttack", new object[3] { "khai_crouch_HK", 2.5f, 109 },
                "ExitAttack", null, "UpdateAttack", new object[1] { Parameters.GetAttackIndex(135) });
            #endregion
            #region Air Normals
            // Air normals use UpdateJumpAttack and the next state -2 instead of a grounded state.
            fsm.AddState(131, "EnterAttack", new object[3] { "khai_jump_LK", 2.5f, -2 },
                "ExitAttack", null, "UpdateJumpAttack", new object[1] { Parameters.GetAttackIndex(131) });
            fsm.AddState(130, "EnterAttack", new object[3] { "khai_jump_HK", 5.25f, -2 },
                "ExitAttack", null, "UpdateJumpAttack", new object[1] { Parameters.GetAttackIndex(130) });
            fsm.AddState(128, "EnterAttack", new object[3] { "khai_jump_HP", 2.0f, -2 },
                "ExitAttack", null, "UpdateJumpAttack", new object[1] { Parameters.GetAttackIndex(128) });
            fsm.AddState(129, "EnterAttack", new object[3] { "khai_jump_LP", 2.0f, -2 },
                "ExitAttack", null, "UpdateJumpAttack", new object[1] { Parameters.GetAttackIndex(129) });
            #endregion
            #region Blocking
            // Both block states pass the standing and crouching guard animations so UpdateBlock
            // can choose between them.
            fsm.AddState(112, "EnterBlock", new object[2] { "khai_stand_guard_hit", 100 },
                "ExitBlock", null, "UpdateBlock", new object[2] { "khai_stand_guard_hit", "khai_crouch_guard_hit" });
            fsm.AddState(113, "EnterBlock", new object[2] { "khai_crouch_guard_hit", 109 },
                "ExitBlock", null, "UpdateBlock", new object[2] { "khai_stand_guard_hit", "khai_crouch_guard_hit" });
            #endregion

            #endregion
            #region RECEIVE_HIT
            // RECEIVING HIT
            fsm.AddState(121, "EnterHitAir", new object[1] { "khai_hit_jump_down" } , "", null, "", null);
            // The crouching hit uses one animation for both high and low hits and returns to the
            // crouch state 109.
            fsm.AddState(119, "EnterHitGround", new object[3] { "khai_hit_crouch", "khai_hit_crouch", 109 }, 
               "ExitHit", null, "", null);
            // The standing hit has separate high and low animations and returns to idle.
            fsm.AddState(115, "EnterHitGround", new object[3] { "khai_hit_high", "khai_hit_low", 100 }, 
                "ExitHit", null, "", null);

            // RECOVER
            fsm.AddState(143, "EnterRecover", new object[1] { 100 } , "", null, "", null);
            // Recovery states carry only the state to return to: 109 for crouching, 100 above for
            // standing.
            fsm.AddState(144, "EnterRecover", new object[1] { 109 } , "", null, "", null);
            // Air recovery keeps the jump update so Khai falls and lands like a normal jump.
            fsm.AddState(145, "EnterAirRecover", new object[1] { "khai_jump_down" }, "", null, "UpdateJump",
                new object[1] { "khai_jump_down" });

            // DOWN STATES
            fsm.AddState(118, "EnterTrip", new object[2] { "khai_fall_sweep", 3.0f }, "", null, "", null);
            // 146 is the landing after a fall; the throws below also hand it to ExitThrow.
            fsm.AddState(146, "EnterFallLand", new object[2] { "khai_slam", 2.5f }, "", null, "", null);
            // Falling and launch states share UpdateFall; the launch state 122 only changes the
            // animation and rate.
            fsm.AddState(147, "EnterFall", new object[2] { "khai_fall_jump", 2.0f }, "", null, "UpdateFall", null);
            // The get-up state's update is the empty override below, so only its enter and exit
            // handlers act.
            fsm.AddState(140, "EnterGetUp", new object[2] { "khai_getup", 2.0f }, "ExitGetUp", null, "UpdateGetUp", null);
            // Launch state entered when Khai is knocked upward.
            fsm.AddState(122, "EnterLaunch", new object[2] { "khai_hit_launch", 2.5f }, "", null, "UpdateFall", null);
            #endregion

            #region WIN_STATES

            // The whiffed throw is an ordinary attack whose parameters come from entry 148, not
            // from its own state number.
            fsm.AddState(136, "EnterAttack", new object[3] { "khai_throw_whiff", 2.25f, 100 },
                "ExitAttack", null, "UpdateAttack", new object[1] { Parameters.GetAttackIndex(148) });
            // Both throw directions share the same animations and the fall-back state 123; each
            // passes its own state number to UpdateThrow so the victim's motion can follow the
            // matching table.
            fsm.AddState(160, "EnterThrow", new object[4] { "khai_throw_front", "khai_throw_front_fall", 123, 2.0f },
                "ExitThrow", new object[2] { 50f, 146 }, "UpdateThrow", new object[1] { 160 });
            // Second throw state with the same setup as 160; only the index passed to UpdateThrow
            // differs.
            fsm.AddState(161, "EnterThrow", new object[4] { "khai_throw_front", "khai_throw_front_fall", 123, 2.0f },
                "ExitThrow", new object[2] { 50f, 146 }, "UpdateThrow", new object[1] { 161 });
            // State used by the victim of a throw or of the super combo; it has enter and exit
            // handlers but no update.
            fsm.AddState(170, "EnterBeingThrown", null, "ExitBeingThrown", null, "", null);

            // DOWN STATE
            fsm.AddState(142, "EnterLieDown", new object[1] { "khai_knock_out" },
                "ExitLieDown", null, "UpdateLieDown", null);
            // Fall-back state that the throws above hand to the thrown fighter.
            fsm.AddState(123, "EnterFallBack", new object[2] { "khai_fall_stand", 1.0f }, "", null, "UpdateFallBack", null);

            // WIN
            fsm.AddState(139, "EnterWin", new object[3] { "khai_win_pose", 1.0f, jump_down_anim }, "", null, 
                "UpdateWin", new object[1] { "khai_win_pose" });
            #endregion

            // The overhead takes its attack parameters from entry 150 and uses its own update,
            // UpdateOverhead.
            fsm.AddState(151, "EnterOverhead", new object[3] { "khai_overhead", 2.0f, -2 },
                "ExitAttack", null, "UpdateOverhead", new object[1] { Parameters.GetAttackIndex(150) });

            // Puts Khai in the frozen idle state 99 as soon as it is registered; the special
            // states are added after this call.
            fsm.ChangeState(99);

            #region SPECIAL

            // JUMP SPECIAL
            fsm.AddState(STATE_JUMP_KNEE_ONE_LIGHT, "EnterKneeAttack", new object[3] { "khai_anti_air1", 5.5f, -2 },
                "ExitAttack", null, "UpdateKneeAttack", new object[1] { Parameters.GetAttackIndex(STATE_JUMP_KNEE_ONE_LIGHT) });
            // Both first knees share EnterKneeAttack, which picks launch speeds by checking which
            // of the two states is current.
            fsm.AddState(STATE_JUMP_KNEE_ONE_HEAVY, "EnterKneeAttack", new object[3] { "khai_anti_air1", 5.5f, -2 },
                "ExitAttack", null, "UpdateKneeAttack", new object[1] { Parameters.GetAttackIndex(STATE_JUMP_KNEE_ONE_HEAVY) });
            fsm.AddState(STATE_JUMP_KNEE_TWO, "EnterKneeTwo", new object[3] { "khai_anti_air2", 3.0f, -2 },
                "ExitAttack", null, "UpdateKneeTwo", new object[1] { Parameters.GetAttackIndex(STATE_JUMP_KNEE_TWO) });


            // GROUNDED SPECIAL
            fsm.AddState(STATE_UPPERCUT_LIGHT, "EnterAttack", new object[3] { "khai_whirl_wind", 6.00f, 100 },
                "ExitAttack", null, "UpdateUppercut", new object[1] { STATE_UPPERCUT_LIGHT });
            // The heavy uppercut plays the same animation slower (rate 5 versus 6); both return to
            // idle.
            fsm.AddState(STATE_UPPERCUT_HEAVY, "EnterAttack", new object[3] { "khai_whirl_wind", 5.00f, 100 },
                "ExitAttack", null, "UpdateUppercut", new object[1] { STATE_UPPERCUT_HEAVY });

            // AERIAL SPECIAL
            fsm.AddState(STATE_DROP_ELBOW_LIGHT, "EnterDropElbow", new object[3] { "khai_elbow_drop", 3.00f, -2 } , 
                "ExitAttack", null, "UpdateElbowDrop", new object[1] { Parameters.GetAttackIndex(STATE_DROP_ELBOW_LIGHT) });
            // The elbow drop floats Khai first: EnterDropElbow zeroes speed and gravity, and
            // UpdateElbowDrop restores gravity on frame 12.
            fsm.AddState(STATE_DROP_ELBOW_HEAVY, "EnterDropElbow", new object[3] { "khai_elbow_drop", 3.00f, -2 },
                "ExitAttack", null, "UpdateElbowDrop", new object[1] { Parameters.GetAttackIndex(STATE_DROP_ELBOW_HEAVY) });

            // SUPER CUSTOM COMBO ATTACK

            #region THE STATIC CUSTOM COMBO
            fsm.AddState(STATE_SUPER_INTRO, "EnterSuperAttack", new object[3] { "khai_super_cyclone_check", 3.0f, 100 }, 
                "ExitSuperAttack", null, "UpdateSuperIntro",
                new object[1] { Parameters.GetAttackIndex(STATE_SUPER_INTRO) });

            // The combo state has no update arguments; UpdateSuperAttack tracks its progress in
            // superAtkState.
            fsm.AddState(STATE_SUPER_COMBO, "EnterSuperAttackSuccess", new object[3] { "khai_super_cyclone_masher", 1.50f, 100 },
                "ExitSuperAttackCombo", null, "UpdateSuperAttack", null);

            #endregion

            #endregion

            #region ATTACK_BOUNDING_BOXES

            // All ten attack boxes start one unit wide at int.MinValue, far from any stage
            // coordinate.
            attackBoxes = new Rectangle[10]
            {
                new Rectangle(int.MinValue, int.MinValue, 1, 1), 
                new Rectangle(int.MinValue, int.MinValue, 1, 1), 
                new Rectangle(int.MinValue, int.MinValue, 1, 1),
                new Rectangle(int.MinValue, int.MinValue, 1, 1), 
                new Rectangle(int.MinValue, int.MinValue, 1, 1),
                new Rectangle(int.MinValue, int.MinValue, 1, 1),
                new Rectangle(int.MinValue, int.MinValue, 1, 1),
                new Rectangle(int.MinValue, int.MinValue, 1, 1),
                new Rectangle(int.MinValue, int.MinValue, 1, 1),
                new Rectangle(int.MinValue, int.MinValue, 1, 1), 
            };

            #endregion

        }

        /// <summary>
        /// Overridden with an empty body, so the get-up state runs no per-frame logic beyond its
        /// enter and exit handlers.
        /// </summary>
        public override void UpdateGetUp()
        {
        }

        /// <summary>
        /// Enters the aerial elbow drop and holds Khai still in the air until frame 12 of the
        /// animation.
        /// </summary>
        public void EnterDropElbow(string anim, float rate, int nextState)
        {
            // The movement values are set after EnterAttack so they are the ones in force during
            // the wind-up.
            EnterAttack(anim, rate, nextState);
            speed.X = 0;
            speed.Y = 0;
            gravity = 0;
            friction = 0;
        }

        /// <summary>
        /// Per-frame logic of the drop elbow: selects the hit box for the active frames, then on
        /// frame 12 moves Khai forward, rechecks facing and lets him fall.
        /// </summary>
        public void UpdateElbowDrop(BHAttackParameters atk)
        {
            // Frames 5 to 12 inclusive use box 2; all other frames use box 1.
            if (animCurrentFrame >= 5 && animCurrentFrame <= 12)
                boundingIndex = 2;
            else
                boundingIndex = 1;

            // Frame 12 is the drop itself. This block must run only once on that frame, because
            // it moves Khai forward once; gravity is still zero from the wind-up until it runs.
            if (animCurrentFrame == 12 && gravity == 0)
            {
                // Keeps Y at 200 or less, so a lower position is pulled up to 200 before the fall
                // starts.
                Position.Y = Math.Min(200, Position.Y);

                // Side gives the facing sign; e.g. a heavy drop with Side -1 moves X by -100, a
                // light one with Side 1 by +50.
                if (fsm.State == STATE_DROP_ELBOW_LIGHT)
                    Position.X += (50 * Side);
                else
                    Position.X += (100 * Side);

                // Khai may end up past the opponent after the jump forward, so facing is rechecked
                // straight away.
                SideCheck();
                // Positive Y speed moves downward, so the fall starts slowly and then gravity
                // takes over.
                speed.Y = 0.2f;
                gravity = DEF_GRAVITY;
            }
            

            // Runs the common air-attack update on every frame, including the frames before and
            // after the drop.
            UpdateJumpAttack(atk);

            
        }

        /// <summary>
        /// Uppercut update: fires the whirlwind once on frame 5 or later, then on later updates
        /// allows the move to be cancelled into an int dash or another standing attack.
        /// </summary>
        public void UpdateUppercut(int atkParameterIndex)
        {
            // attackState 0 means the whirlwind has not been fired in this uppercut yet; setting
            // it to 1 stops a second launch.
            if (animCurrentFrame >= 5 && attackState == 0)
            {
                attackState = 1;
                // Spawns the projectile 25 units in front of Khai (Side sets the direction) and
                // passes this state's number as its attack parameter index.
                whirlwindProjectile.Activate(Position + new Vector2(25 * Side, 0), 3.00f, atkParameterIndex);
                // Plays the first sound in sfxList with the saved effects volume scaled from 0–100
                // to 0–1 and panned by Khai's position.
                BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, 
                    BHRoot.GlobalSFXList.Attacks[sfxList[0]], BHSaveLoad.GameData.SFXVol / 100.0f, -0.000f, Match.DeterminePanning(ref Position));
            }
            else
            {
                // Cancel checks start on the update after the launch, never on the launch update
                // itself.
                if (attackState == 1)
                {
                    CheckForIntDash();
                    // A new uppercut is not possible from here while the whirlwind is still
                    // active, because StandingSpecialCheck requires Projectiles[0] to be inactive.
                    StandingAttackCheck();
                }
            }
        }

        /// <summary>
        /// Enter handler for the super intro: lets a launched or falling opponent be hit again,
        /// enters the attack and stops Khai's horizontal motion before the dash on frame 5.
        /// </summary>
        public void EnterSuperAttack(string anim, float rate, int nextState)
        {
            // Without this a juggled opponent would stay unhittable and the intro could not
            // connect during the juggle.
            if (opponent.fsm.State == STATE_HIT_LAUNCHED || opponent.fsm.State == STATE_FALLING)
                opponent.canBeHit = true;

            EnterAttack(anim, rate, nextState);

            // speed.X must be 0 here because UpdateSuperIntro only starts the dash while speed.X
            // is 0.
            speed.X = 0;
            friction = 0;
            attackState = 0;
            // Turns on the shadow trail for the super; both exit handlers set it back to 0.
            ShadowLength = 10;
        }

        /// <summary>
        /// Exit handler of the intro state: clears the shadow trail before the common attack exit.
        /// </summary>
        public void ExitSuperAttack()
        {
            ShadowLength = 0;
            ExitAttack();
        }

        /// <summary>
        /// Exit of the combo: moves Khai 52 units forward and turns him around, so he ends on the
        /// far side of where he started.
        /// </summary>
        public void ExitSuperAttackCombo()
        {
            // Flip after super attack
            Position.X += (52 * Side);
            // Example: X 300 with Side 1 becomes 352 and Side becomes -1.
            Side *= -1;

            ShadowLength = 0;
            ExitAttack();
        }

        /// <summary>
        /// Starts the Super Combo after a successful Super Attack hit
        /// </summary>
        public void EnterSuperAttackSuccess(string anim, float rate, int nextState)
        {
            // Keeps the shadow trail on, since leaving the intro cleared it.
            ShadowLength = 10;

            // Restarts the combo script in UpdateSuperAttack from its first hit.
            superAtkState = 0;
            EnterAttack(anim, rate, nextState);
           
            // Grounded battle stuff...
            grounded = 3;
            // Both fighters get grounded value 3 for the combo; UpdateSuperAttack sets Khai back
            // to 1 at frame 27.
            opponent.grounded = 3;
            // As a throw hands its victim a next state, the opponent holds the last frame of the
            // hit animation, so they stay in state 170 until case 7 launches them.
            opponent.nextState = STATE_FREEZE;

            // Puts the opponent at Khai's height so the combo plays on one level.
            opponent.Position.Y = Position.Y;
            // Keeps the opponent at least 150 units from each stage edge, so Khai, who is placed
            // just behind them, stays on the stage; e.g. on a stage 1000 wide, X 900 becomes 850.
            if (opponent.Position.X > BHMatch.STAGE_RECT.Width - 150)
            {
                opponent.Position.X = BHMatch.STAGE_RECT.Width - 150;
            }
            else if (opponent.Position.X < 150)
            {
                opponent.Position.X = 150;
            }

            // Places Khai 16 units behind the opponent on his own side; with Side -1 and the
            // opponent at 400, Khai goes to 416.
            Position.X = opponent.Position.X - (16 * Side);

            // Freeze
            speed.X = 0;
            // Both fighters are stopped so the combo hits land in place.
            speed.Y = 0;
            friction = 0;
            opponent.speed = Vector2.Zero;

            attackState = 0;
        }

        /// <summary>
        ///  Combo time
        /// </summary>
        public void UpdateSuperAttack()
        {
            // STATIC VARIABLES FOR TIME FREEZE
            opponent.freeze = 0;
            // Both freeze values are cleared on every call, so only a hit made during this call
            // leaves a nonzero freeze.
            freeze = 0;

            // Spark colour shared by all seven hits of the combo.
            Color sparkColor = new Color(60, 30, 5);

            // One step per call: cases 0 to 6 are hits tied to animation frames, case 7 launches
            // the opponent, case 8 ends the grounded lock. At most one hit lands per call, so if
            // frames are skipped, later hits follow on later calls.
            switch (superAtkState)
            {
                // First hit, on frame 0 or later; unlike the six after it, it plays no sound.
                case 0:
                    if (animCurrentFrame >= 0)
                    {
                        // Sparks appear 45 units above the opponent's position.
                        hitParticlePosition = Vector2.Subtract(opponent.Position, new Vector2(0, 45));
                        hitParticleColor = sparkColor;
                        Match.ParticleSystem.AddAction(CreateHitSpark);
                        superAtkState++;

                        // Each of the seven hits adds one to the combo count and takes 48 health,
                        // 336 in total.
                        ComboCounter++;
                        opponent.Health -= 48;

                        // The hit freeze shrinks with each hit, from this value down to the one
                        // set on the sixth step, and the last hit uses DEF_FREEZE.
                        freeze = 0.083333336f;
                        opponent.freeze = freeze;
                    }
                    break;

                // The hits land every three frames: 3, 6, 9, 12, 15 and 18.
                case 1:
                    if (animCurrentFrame >= 3)
                    {
                        hitParticlePosition = Vector2.Subtract(opponent.Position, new Vector2(0, 45));
                        hitParticleColor = sparkColor;
                        Match.ParticleSystem.AddAction(CreateHitSpark);
                        superAtkState++;

                        ComboCounter++;
                        opponent.Health -= 48;

                        freeze = 0.075f;
                        opponent.freeze = freeze;
                        BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList,
                            BHRoot.GlobalSFXList.Attacks["ATK3"], BHSaveLoad.GameData.SFXVol / 100.0f, 0f, Match.DeterminePanning(ref Position));
                    }
                    break;

                case 2:
                    if (animCurrentFrame >= 6)
                    {
                        hitParticlePosition = Vector2.Subtract(opponent.Position, new Vector2(0, 45));
                        hitParticleColor = sparkColor;
                        Match.ParticleSystem.AddAction(CreateHitSpark);
                        superAtkState++;

                        ComboCounter++;
                        opponent.Health -= 48;

                        freeze = 0.06666667f;
                        opponent.freeze = freeze;
                        BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList,
                            BHRoot.GlobalSFXList.Attacks["ATK3"], BHSaveLoad.GameData.SFXVol / 100.0f, 0f, Match.DeterminePanning(ref Position));
                    }
                    break;

                case 3:
                    if (animCurrentFrame >= 9)
                    {
                        hitParticlePosition = Vector2.Subtract(opponent.Position, new Vector2(0, 45));
                        hitParticleColor = sparkColor;
                        Match.ParticleSystem.AddAction(CreateHitSpark);
                        superAtkState++;

                        ComboCounter++;
                        opponent.Health -= 48;

                        freeze = 0.058333334f;
                        opponent.freeze = freeze;
                        BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList,
                            BHRoot.GlobalSFXList.Attacks["ATK3"], BHSaveLoad.GameData.SFXVol / 100.0f, 0f, Match.DeterminePanning(ref Position));
                    }
                    break;

                case 4:
                    if (animCurrentFrame >= 12)
                    {
                        hitParticlePosition = Vector2.Subtract(opponent.Position, new Vector2(0, 45));
                        hitParticleColor = sparkColor;
                        Match.ParticleSystem.AddAction(CreateHitSpark);
                        superAtkState++;

                        ComboCounter++;
                        opponent.Health -= 48;

                        freeze = 0.05f;
                        opponent.freeze = freeze;
                        BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList,
                            BHRoot.GlobalSFXList.Attacks["ATK3"], BHSaveLoad.GameData.SFXVol / 100.0f, 0f, Match.DeterminePanning(ref Position));
                    }
                    break;

                case 5:
                    if (animCurrentFrame >= 15)
                    {
                        hitParticlePosition = Vector2.Subtract(opponent.Position, new Vector2(0, 45));
                        hitParticleColor = sparkColor;
                        Match.ParticleSystem.AddAction(CreateHitSpark);
                        superAtkState++;

                        ComboCounter++;
                        opponent.Health -= 48;

                        freeze = 0.041666668f;
                        opponent.freeze = freeze;
                        BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList,
                            BHRoot.GlobalSFXList.Attacks["ATK3"], BHSaveLoad.GameData.SFXVol / 100.0f, 0f, Match.DeterminePanning(ref Position));
                    }
                    break;

                    // Last hit
                case 6:
                    // Last hit, on frame 18 or later; the launch follows on the next call.
                    if (animCurrentFrame >= 18)
                    {
                        hitParticlePosition = Vector2.Subtract(opponent.Position, new Vector2(0, 45));
                        hitParticleColor = sparkColor;
                        Match.ParticleSystem.AddAction(CreateHitSpark);
                        superAtkState++;

                        ComboCounter++;
                        opponent.Health -= 48;

                        freeze = DEF_FREEZE;
                        opponent.freeze = freeze;
                        BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList,
                            BHRoot.GlobalSFXList.Attacks["ATK3"], BHSaveLoad.GameData.SFXVol / 100.0f, 0f, Match.DeterminePanning(ref Position));
                    }
                    break;

                // Runs on the call after the last hit with no frame check: sends the opponent
                // flying along their own Side at 6.5 and upward at 8, with normal gravity.
                case 7:
                    opponent.fsm.ChangeState(STATE_HIT_FALL);
                    opponent.grounded = 3;
                    opponent.speed.X = (opponent.Side * 6.5f);
                    opponent.speed.Y = -8;
                    opponent.gravity = DEF_GRAVITY;
                    superAtkState++;

                    break;

                // Once the animation reaches frame 27, Khai's hit box and grounded value go back
                // to normal; superAtkState then reaches 9, which no case handles, so later calls
                // only clear the freeze values.
                case 8:
                     if (animCurrentFrame >= 27)
                     {
                         boundingIndex = 0;
                         grounded = 1;
                         superAtkState++;
                     }
                    break;
            }
        }

        #region THROW

        /// <summary>
        /// While the opponent is in the being-thrown state, moves them along the throw's path
        /// through their UpdateBeingThrown, and on frame 12 drops them into the hit-fall state.
        /// </summary>
        public override void UpdateThrow(int index)
        {
            if (opponent.fsm.State == STATE_BEING_THROWN)
            {
                opponent.UpdateBeingThrown(index);
                if (animCurrentFrame == 12) opponent.fsm.ChangeState(STATE_HIT_FALL);
            }
        }

        /// <summary>
        /// Throw update with a landing step. In step 0 it holds the animation at frame 4 until Khai
        /// falls to LANDING_Y, then stops him and jumps to frame 5; step 1 takes 30 health once,
        /// and step 2 takes 40 more on frame 18.
        /// </summary>
        public void UpdateSuperThrow(int index)
        {
            UpdateThrow(index);

            switch (attackState)
            {
                case 0:
                    // Landing needs both the ground height and a downward speed, so rising past
                    // LANDING_Y does not count.
                    if (Position.Y >= LANDING_Y && speed.Y > 0)
                    {
                        speed.X = 0;
                        speed.Y = 0;
                        gravity = 0;
                        attackState = 1;
                        animTime = 0;
                        this.animCurrentFrame = 5;
                        animRate = 2.0f;
                    }
                    else if (animCurrentFrame > 3)
                    {
                        // Rewinds to frame 4 each time the animation passes frame 3, holding the
                        // pose until landing.
                        animCurrentFrame = 4;
                        animTime = 0;
                    }
                    break;

                case 1:
                    // Runs on the call after landing, so the 30 damage is applied once.
                    opponent.Health -= 30;
                    attackState = 2;
                    break;

                case 2:
                    if (animCurrentFrame == 18)
                    {
                        opponent.Health -= 40;
                        attackState = 3;
                    }
                    break;
            }

           
        }

        #endregion

        #region AERIAL_SPECIAL

        /// <summary>
        /// Enter handler for the first knee: launches Khai up and forward, faster upward for the
        /// light version.
        /// </summary>
        public void EnterKneeAttack(string anim, float rate, int nextState)
        {
            // grounded and boundingIndex are set before EnterAttack is called.
            grounded = 0;
            boundingIndex = 1;
            EnterAttack(anim, rate, nextState);

            // The current state is already the knee state when this handler runs, so it picks the
            // speeds: light is -10 up and 2 forward, heavy -8 up and 4 forward, with Side giving
            // the direction.
            if (fsm.State == STATE_JUMP_KNEE_ONE_LIGHT)
            {
                speed.Y = -10.0f;
                speed.X = 2.0f * Side;
            }
            else
            {
                speed.Y = -8.0f;
                speed.X = 4.0f * Side;
            }

            // No friction and normal gravity, so the rise slows and turns into a fall on its own.
            friction = 0;
            gravity = DEF_GRAVITY;
        }

        /// <summary>
        /// Enter handler for the second knee: stops the rise and lets a launched or falling
        /// opponent be hit again so the follow-up can connect.
        /// </summary>
        public void EnterKneeTwo(string anim, float rate, int nextState)
        {
            if (opponent.fsm.State == STATE_FALLING || opponent.fsm.State == STATE_HIT_LAUNCHED)
                opponent.canBeHit = true;

            friction = 0;
            grounded = 0;
            boundingIndex = 1;
            // Vertical speed is cleared so the second knee starts from the height the first one
            // reached.
            speed.Y = 0;
            EnterAttack(anim, rate, nextState);
            gravity = DEF_GRAVITY;
        }

        /// <summary>
        /// Update of the first knee: after frame 8 a light or heavy kick in the button queue chains
        /// into the second knee.
        /// </summary>
        public void UpdateKneeAttack(BHAttackParameters atk)
        {
            if (animCurrentFrame > 8)
            {
                if (input.testBtnQueue((int)BHInputButtons.LKick, 0) || input.testBtnQueue((int)BHInputButtons.HKick, 0))
                {
                    fsm.ChangeState(STATE_JUMP_KNEE_TWO);
                    // Returning here skips UpdateJumpAttack for this update, since the knee state
                    // has just been left.
                    return;
                }
            }

            UpdateJumpAttack(atk);
        }

        /// <summary>
        /// The second knee has no special logic and uses the plain air-attack update.
        /// </summary>
        public void UpdateKneeTwo(BHAttackParameters atk)
        {
            UpdateJumpAttack(atk);
        }

        /// <summary>
        /// Resets the hit box, stops sideways motion and puts Khai back at landing height before
        /// the common attack exit.
        /// </summary>
        public void ExitSuperIntro()
        {
            boundingIndex = 0;
            speed.X = 0;
            Position.Y = LANDING_Y;
            ExitAttack();
        }

        /// <summary>
        /// Update of the super intro: runs the normal attack update, starts the dash on frame 5,
        /// and switches both fighters into the combo when the hit connects.
        /// </summary>
        public void UpdateSuperIntro(BHAttackParameters atk)
        {
            UpdateAttack(atk);
            // speed.X is 0 only until this block runs, so the dash of 7 units per update with
            // light friction starts once; the animation also slows to 0.75.
            if (speed.X == 0 && animCurrentFrame == 5)
            {
                animRate = 0.75f;
                speed.X = 7.0f * Side;
                friction = 0.0125f;
            }

            // The combo starts only when attackState is 3, the opponent's current hit is this
            // attack and the opponent is not blocking.
            if (attackState == 3 && opponent.currentHitAttack == atk && opponent.blockState == 0)
            {
                // A BHMai opponent with superArmorOn stops the combo from starting.
                if (opponent is BHMai && ((BHMai)opponent).superArmorOn)
                    return;

                // The opponent is put into the being-thrown state before Khai changes state, so
                // both are in place when EnterSuperAttackSuccess sets them up.
                opponent.fsm.ChangeState(STATE_BEING_THROWN);
                fsm.ChangeState(STATE_SUPER_COMBO);
            }
        }
        #endregion

        #region ATTACK_UPDATE_STATES

        /// <summary>
        /// Tests Khai's ground specials in priority order: super, then uppercut, then first knee,
        /// then the base class checks. Each success clears both input queues so the same input
        /// cannot trigger a second move.
        /// </summary>
        protected override bool StandingSpecialCheck()
        {
            // The super needs an unspent SuperToken and the super motion within a window of 8,
            // then either kick.
            if (SuperToken && Input.testDirQueueAlt(SUPER_MOVE_INPUT, 8))
            {
                if (Input.testBtnQueue((int)BHInputButtons.HKick, 0) || Input.testBtnQueue((int)BHInputButtons.LKick, 0))
                {
                    // Records which fighter started the super in the match and uses up the token.
                    Match.activateSuper = (byte)FighterIndex;
                    fsm.ChangeState(STATE_SUPER_INTRO);
                    Input.cleanBtnQueue();
                    Input.cleanDirQueue();
                    SuperToken = false;
                    return true;
                }
            }


            // Either forward-Z motion pattern within a window of 5 leads to the uppercut or the
            // knee.
            if (Input.testDirQueueAlt(BHMatchInput.Z_FORWARD[0], 5) || Input.testDirQueueAlt(BHMatchInput.Z_FORWARD[1], 5))
            {
                // The uppercut is refused while the whirlwind is still active; e.g. with it on
                // screen, a Z motion with light punch falls through to the kick checks and then
                // the base checks.
                if (!this.Projectiles[0].Active)
                {
                    // Light punch is checked before heavy punch, so pressing both gives the light
                    // uppercut.
                    if (Input.testBtnQueue((int)BHInputButtons.LPunch, 0))
                    {
                        fsm.ChangeState(STATE_UPPERCUT_LIGHT);
                        Input.cleanBtnQueue();
                        Input.cleanDirQueue();
                        return true;
                    }
                    else if (Input.testBtnQueue((int)BHInputButtons.HPunch, 0))
                    {
                        fsm.ChangeState(STATE_UPPERCUT_HEAVY);
                        Input.cleanBtnQueue();
                        Input.cleanDirQueue();
                        return true;
                    }
                }

                // The knee checks do not depend on the projectile, so a kick can follow the Z
                // motion even while the whirlwind is active.
                if (Input.testBtnQueue((int)BHInputButtons.LKick, 0))
                {
                    fsm.ChangeState(STATE_JUMP_KNEE_ONE_LIGHT);
                    Input.cleanBtnQueue();
                    Input.cleanDirQueue();
                    return true;
                }
                else if (input.testBtnQueue((int)BHInputButtons.HKick, 0))
                {
                    fsm.ChangeState(STATE_JUMP_KNEE_ONE_HEAVY);
                    Input.cleanBtnQueue();
                    Input.cleanDirQueue();
                    return true;
                }
            }

            return base.StandingSpecialCheck();
        }

        private void KhaiSpecialCheck()
        {
        }

        /// <summary>
        /// Air specials: a quarter-circle-back motion within a window of 2 plus a punch starts the
        /// drop elbow; anything else goes to the base checks.
        /// </summary>
        protected override bool JumpingSpecialCheck()
        {
            if (input.testDirQueue(BHMatchInput.QCB, 2))
            {
                if (input.testBtnQueue((int)BHInputButtons.LPunch, 0))
                {
                    fsm.ChangeState(STATE_DROP_ELBOW_LIGHT);
                    input.cleanBtnQueue();
                    input.cleanDirQueue();
                    return true;
                }
                else if (input.testBtnQueue((int)BHInputButtons.HPunch, 0))
                {
                    fsm.ChangeState(STATE_DROP_ELBOW_HEAVY);
                    input.cleanBtnQueue();
                    input.cleanDirQueue();
                    return true;
                }
            }

            return base.JumpingSpecialCheck();
        }

        #endregion

        #region ARTIFICIAL_INTELLIGENCE

        /// <summary>
        /// Counter logic for the AI: when no attack is chosen yet, builds a list of counters from
        /// the opponent's state, falls back to offense when none fits, then selects an attack.
        /// </summary>
        protected override void AICounterUpdate(BHArtificialIntelligence ai, BHFakeInput fakeInput, GameTime gameTime)
        {
            // Stops here when the helper reports that no new attack can be chosen on this update.
            if (!AICheckCanChooseNewAttack(ai, fakeInput))
                return;

            // A negative attackChosen means nothing is chosen yet; an already chosen attack skips
            // the list and goes straight to AISelectAnAttack.
            if (ai.attackChosen < 0)
            {
                // Each case adds entries of ai.offseniveAttacks by index;
                // AICheckToAddAttackToChoiceList decides whether each one goes into the list.
                switch (ai.opponentState)
                {
                    case BHAIOpponentState.Null:
                    case BHAIOpponentState.Advancing:
                    case BHAIOpponentState.Retreating:
                    case BHAIOpponentState.Falling:
                    case BHAIOpponentState.Hit:
                    case BHAIOpponentState.BlockHigh:
                    case BHAIOpponentState.BlockLow:
                    case BHAIOpponentState.Idle:
                    case BHAIOpponentState.Crouch:

                        // Reset from other counter options to offense
                        AIOffenseUpdate(ai, fakeInput, gameTime);
                        // For opponent states that call for no counter, the AI switches back to
                        // offense and skips the attack selection below.
                        return;

                    // Against an anti-air threat only eight fixed entries are offered.
                    case BHAIOpponentState.AttackAA:
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[0]);
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[2]);
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[4]);
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[7]);
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[8]);


                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[15]);
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[16]);
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[23]);
                        break;

                    // High attacks and throws share the widest list of candidates.
                    case BHAIOpponentState.AttackHigh:
                    case BHAIOpponentState.Throw:
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[0]);
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[1]);
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[2]);
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[3]);
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[4]);
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[5]);
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[10]);

                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[7]);
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[8]);

                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[11]);
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[12]);
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[13]);
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[14]);

                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[15]);
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[16]);

                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[17]);
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[18]);
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[19]);
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[20]);
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[21]);
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[22]);

                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[23]);
                        break;

                    case BHAIOpponentState.AttackLow:
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[1]);
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[4]);
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[6]);
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[7]);
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[8]);
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[9]);
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[10]);

                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[15]);
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[16]);
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[17]);
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[18]);
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[19]);
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[20]);
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[21]);
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[22]);

                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[23]);

                        break;

                    // Against overheads and jumps, entries 12, 13, 15 and 16 are added with an
                    // extra value of 2.
                    case BHAIOpponentState.AttackO:
                    case BHAIOpponentState.Jumping:
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[3]);
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[10]);
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[11]);
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[12], 2);
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[13], 2);
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[15], 2);
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[16], 2);
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[23]);
                        break;

                    // Against a counter only entry 0 is offered.
                    case BHAIOpponentState.Counter:
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[0]);
                        break;

                    case BHAIOpponentState.CreatingProjectile:
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[6]);
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[9]);

                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[15]);
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[16]);
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[17]);
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[18]);
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[19]);
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[20]);
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[21]);
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[22]);
                        break;
                };

                // If no candidate passed the checks, offense takes over for this update.
                if (ai.attackListToChooseFrom.Count == 0)
                {
                    AIOffenseUpdate(ai, fakeInput, gameTime);
                    return;
                }

                // Picks an attack from the list just built before AISelectAnAttack acts on it.
                BHFighterBase.AIChooseAttackID(ai);
            }

            AISelectAnAttack(ai);
        }

        /// <summary>
        /// Air specials are checked before the base air normals, so a valid special input wins over
        /// a normal.
        /// </summary>
        protected override bool JumpingAttackCheck()
        {
            if (JumpingSpecialCheck())
                return true;

            return base.JumpingAttackCheck();
        }

        /// <summary>
        /// Standing specials are tested before the base standing attacks.
        /// </summary>
        public override bool StandingAttackCheck()
        {
            if (StandingSpecialCheck())
                return true;

            return base.StandingAttackCheck();
        }

        /// <summary>
        /// Crouching also uses the standing special checks, so the super, uppercut and knee can
        /// start from a crouch.
        /// </summary>
        protected override bool CrouchingAttackCheck()
        {
            if (StandingSpecialCheck())
                return true;

            return base.CrouchingAttackCheck();
        }

        public override void AIDefenseUpdate(BHArtificialIntelligence ai, BHFakeInput fakeInput, GameTime gameTime)
        {
            base.AIDefenseUpdate(ai, fakeInput, gameTime);
        }

        /// <summary>
        /// Reports Khai to the opposing AI: after the base check, it pulls the danger point toward
        /// each active projectile, and if the base left the opponent state Null it classifies
        /// Khai's current state.
        /// </summary>
        public override void AIOpponentCheck(BHArtificialIntelligence ai, BHFakeInput fakeInput, GameTime gameTime)
        {
            base.AIOpponentCheck(ai, fakeInput, gameTime);

            foreach (BHProjectile proj in Projectiles)
            {
                if (proj.Active)
                {
                    // Takes the smaller X and smaller Y separately; e.g. a danger point of (400,
                    // 300) and a projectile at (350, 320) give (350, 300).
                    ai.dangerPoints = new Vector2(
                        Math.Min(ai.dangerPoints.X, proj.Location.X),
                        Math.Min(ai.dangerPoints.Y, proj.Location.Y));
                }
            }

            // Only a Null result is refined, so a state the base check already found is kept.
            if (ai.opponentState == BHAIOpponentState.Null)
            {
                // States not listed here leave the result at Null.
                switch (fsm.State)
                {
                    // AttackHigh
                    case 124:
                    case 125:
                    case 127:
                    // The heavy first knee counts as a high attack, while the light one is
                    // reported as an anti-air threat below.
                    case STATE_JUMP_KNEE_ONE_HEAVY:
                    case STATE_JUMP_KNEE_TWO:
                    case 132:
                    case 133:
                    case STATE_SUPER_INTRO:
                    case STATE_SUPER_COMBO:
                        ai.opponentState = BHAIOpponentState.AttackHigh;
                        break;
                    // AttackLow
                    case 126:
                    case 134:
                    case 135:
                        ai.opponentState = BHAIOpponentState.AttackLow;
                        break;
                    // AttackJump
                    case STATE_DROP_ELBOW_LIGHT:
                    // Drop elbows are reported as jumping, not as an attack.
                    case STATE_DROP_ELBOW_HEAVY:
                        ai.opponentState = BHAIOpponentState.Jumping;
                        break;
                    case STATE_UPPERCUT_LIGHT:
                    case STATE_UPPERCUT_HEAVY:
                    case STATE_JUMP_KNEE_ONE_LIGHT:
                        // Uppercuts and the light knee are reported as anti-air attacks.
                        ai.opponentState = BHAIOpponentState.AttackAA;
                        break;

                }
            }
        }

        #endregion
    }
}
