/*
 * Defines the fighter Ryken as a subclass of BHFighterBase. It adds his special moves: anti-air,
 * extending punch, drill rush, projectile absorb, projectile deflect with a follow-up projectile,
 * and a multi-hit super throw. BuildFSM registers every state id by the names of its enter, exit
 * and update handlers, along with argument arrays. Each special keeps a small byte counter that
 * EnterAttack resets and its update handler advances as animation frames pass. Four projectile
 * objects are built once in the constructor and then reused. Input checks turn queued directions
 * and buttons into state changes, and the AI hooks map the opponent's behaviour onto candidate
 * attacks.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BattleHighLibrary;
using BattleHighLibrary.Animation;
using BattleHighLibrary.Characters;
using BattleHighLibraryTwo;
using BattleHighSB.Menu;

namespace BattleHighSB.Characters.Individual
{
    /// <summary>
    /// The specials are staged by animCurrentFrame thresholds. Juggle permission is tracked in
    /// fields that survive from one attack to the next and are cleared only at dashes, idle with no
    /// combo, and combo resets.
    /// </summary>
    public class BHRyken : BHFighterBase
    {
        #region Constants

        /// <summary>
        /// State ids for Ryken's specials, each registered in BuildFSM. Where a move has light and
        /// heavy versions, the two ids differ by one (4000/4001, 4010/4011, 4020/4021).
        /// AIOpponentCheck uses these ids to classify the fighter's own move.
        /// </summary>
        private const int STATE_DEFLECT = 4030;
        private const int STATE_ABSORB = 4040;
        private const int STATE_ANTI_AIR_LIGHT = 4000;
        private const int STATE_ANTI_AIR_HEAVY = 4001;
        private const int STATE_EXTEND_LIGHT = 4010;
        private const int STATE_EXTEND_HEAVY = 4011;
        private const int STATE_RUSH_LIGHT = 4020;
        private const int STATE_RUSH_HEAVY = 4021;
        private const int STATE_PROJECTILE = 4050;
        private const int STATE_SUPER_THROW_ATTEMPT = 4500;
        private const int STATE_SUPER_THROW_SUCCESS = 4501;

        #endregion

        #region Attack Inputs

        /// <summary>
        /// Direction values used in the motion sequences below. The super sequences also contain
        /// the literal 8, which has no named constant here.
        /// </summary>
        private const int DIRS_FORWARD = 16;
        private const int DIRS_DOWN = 4;
        private const int DIRS_UP = 2;
        /// <summary>
        /// Two super motions that differ only in whether up or down comes second.
        /// StandingSpecialCheck tests them with a window of 15, and the second is tried only when
        /// the first does not match.
        /// </summary>
        private int[][] SUPER_MOVE_INPUT = new int[2][]
        {
            new int[] {DIRS_FORWARD, DIRS_UP, 8, DIRS_DOWN, DIRS_FORWARD},
            new int[] {DIRS_FORWARD, DIRS_DOWN, 8, DIRS_UP, DIRS_FORWARD}
        };
        
        #endregion

        #region Private Fields

        /// <summary>
        /// Motion for the anti-air, tested with a window of 5, which is much shorter than the
        /// super's 15.
        /// </summary>
        private int[] ANTI_AIR_INPUT = new int[]{ DIRS_FORWARD, DIRS_DOWN, DIRS_FORWARD };

        /// <summary>
        /// Projectile objects owned by this fighter. Each is created once in the constructor, and
        /// the state handlers below activate and destroy it instead of making new ones.
        /// </summary>
        private BHRykenAntiAir antiAirProjectile;
        private BHRykenAbsorb absorbProjectile;
        private BHRykenDeflect deflectProjectile;
        private BHRykenProjectile mainProjectile;

        /// <summary>
        /// teslaJuggle caps the anti-air juggle at one re-hit: UpdateAntiAir re-enables hits only
        /// while it is below 1. _usedDrill blocks a second light rush. Both fields are cleared by
        /// the Int dash entries, by ResetComboCounter, and by EnterIdle when ComboCounter is zero.
        /// </summary>
        private int teslaJuggle;
        private bool _usedDrill;

        /// <summary>
        /// Per-move stage counters. superThrowState counts zaps from 0 to 8 and is reset in
        /// EnterThrow; the other five are reset together in EnterAttack.
        /// </summary>
        private byte superThrowState;
        private byte antiAirState;
        private byte deflectState;
        private byte absorbState;
        private byte rushState;
        private byte projState;

        #endregion

        /// <summary>
        /// Validates the parameter set, builds the four projectiles, and loads the sound list.
        /// </summary>
        public BHRyken(Game game, BHFighterParameters parameters, BHFighterExtras extras, BHSpriteSheet spritesheet, Texture2D palTexture, int palIndex, int fighterIndex, BHMatchInput input)
            : base(game, parameters, extras, spritesheet, palTexture, palIndex, fighterIndex, input)
        {
            // Rejects any parameter set whose Name is not exactly "Ryken", so the state and attack
            // ids looked up in BuildFSM always come from his own data.
            if (parameters.Name != "Ryken")
            {
                throw new Exception("ryken's parameters must be used for his character");
            }

            // attach projectiles
            antiAirProjectile = new BHRykenAntiAir(this);
            // Each projectile receives this fighter as its owner. The main projectile also takes
            // the literal arguments 4100, 2 and 5, which are passed as they are.
            absorbProjectile = new BHRykenAbsorb(this);
            deflectProjectile = new BHRykenDeflect(this);
            mainProjectile = new BHRykenProjectile(this, 4100, 2, 5);
            // AIOpponentCheck walks this array, so every projectile listed here counts toward the
            // AI's danger point whenever it is active.
            Projectiles = new BHProjectile[] { antiAirProjectile, absorbProjectile, deflectProjectile, mainProjectile };

            // Order matters. Index 2 ("Electric") is read directly as sfxList[2] by the anti-air,
            // absorb and deflect, and UpdateSuperThrow plays indices 2 and 5 through PlaySFX.
            sfxList = (new string[] { "Hyd", "Drill", "Electric", "FireBlast", "PowerUp", "Electrocute" });
            AddSFX(game, "Ryken");

        }

        /// <summary>
        /// Each AddState call supplies a state id, then the enter handler name and its arguments,
        /// the exit name and arguments, and the update name and arguments. Some states give an
        /// empty string where they have no exit or update step.
        /// </summary>
        protected override void BuildFSM()
        {
            // Idle is registered twice. 100 is normal idle with an exit and UpdateIdle; 99 shares
            // the enter handler but runs UpdateIdleFreeze and has no exit. BuildFSM starts the
            // machine in 99.
            fsm.AddState(100, "EnterIdle", new object[] { "ryken_stance", 1f }, "ExitIdle", null, "UpdateIdle", null);
            fsm.AddState(99, "EnterIdle", new object[] { "ryken_stance", 1f }, "" , null, "UpdateIdleFreeze", null);
            fsm.AddState(101, "EnterAdvance", new object[] { "ryken_walk_forward", 1f }, "ExitWalk", null, "UpdateWalk", null);
            fsm.AddState(102, "EnterRetreat", new object[] { "ryken_walk_backward", 1f }, "ExitWalk", null, "UpdateWalk", null);
            fsm.AddState(105, "EnterVerticalJump", new object[] { "ryken_jump_up", 1.5f }, "", null, "UpdateJump", new object[] { "ryken_jump_down" });
            fsm.AddState(106, "EnterAdvanceJump", new object[] { "ryken_jump_forward", 1.5f }, "", null, "UpdateJump", new object[] { "ryken_jump_down" });
            fsm.AddState(107, "EnterRetreatJump", new object[] { "ryken_jump_backward", 1.5f }, "", null, "UpdateJump", new object[] { "ryken_jump_down" });

            // Negative ids are the Int dash variants. Their enter handlers are the overrides
            // below, which also clear teslaJuggle and _usedDrill. The positive dashes 103/104
            // share the exit but use EnterAdvanceDash/EnterRetreatDash and UpdateDash, which are
            // not overridden here.
            fsm.AddState(-103, "EnterIntAdvanceDash", new object[] { "ryken_dash_forward", 2f }, "ExitIntDash", null, "UpdateIntDash", new object[] { "ryken_jump_down" });
            fsm.AddState(-104, "EnterIntRetreatDash", new object[] { "ryken_dash_backward", 2f }, "ExitIntDash", null, "UpdateIntDash", new object[] { "ryken_jump_down" });

            fsm.AddState(103, "EnterAdvanceDash", new object[] { "ryken_dash_forward", 2f }, "ExitIntDash", null, "UpdateDash", null);
            fsm.AddState(104, "EnterRetreatDash", new object[] { "ryken_dash_backward", 2f }, "ExitIntDash", null, "UpdateDash", null);

            // Crouch-up (110) uses StandingAttackCheck as its update, so special inputs are read
            // while standing back up.
            fsm.AddState(109, "EnterCrouch", new object[] { "ryken_crouch", 1f }, "", null, "UpdateCrouch", null);
            fsm.AddState(108, "EnterCrouchDown", new object[] { "ryken_crouch_down", 2f }, "ExitCrouchTransition", null, "UpdateCrouch", null);
            fsm.AddState(110, "EnterCrouchUp", new object[] { "ryken_crouch_up", 2f }, "ExitCrouchTransition", null, "StandingAttackCheck", null);

            // attacks
            fsm.AddState(124, "EnterAttack", new object[] { "ryken_stand_LP", 3f, 100}, "ExitAttack", null, "UpdateAttack", new object[] { Parameters.GetAttackIndex(124)});
            // Normal attacks pass animation, rate and a return state to EnterAttack: standing
            // attacks return to 100 and crouching ones to 109. The update argument comes from
            // Parameters.GetAttackIndex for the same id.
            fsm.AddState(125, "EnterAttack", new object[] { "ryken_stand_HP", 2f, 100 }, "ExitAttack", null, "UpdateAttack", new object[] { Parameters.GetAttackIndex(125) });
            fsm.AddState(126, "EnterAttack", new object[] { "ryken_stand_LK", 3.2f, 100 }, "ExitAttack", null, "UpdateAttack", new object[] { Parameters.GetAttackIndex(126) });
            fsm.AddState(127, "EnterAttack", new object[] { "ryken_stand_HK", 2.5f, 100 }, "ExitAttack", null, "UpdateAttack", new object[] { Parameters.GetAttackIndex(127) });

            fsm.AddState(132, "EnterAttack", new object[] { "ryken_crouch_LP", 3f, 109 }, "ExitAttack", null, "UpdateAttack", new object[] { Parameters.GetAttackIndex(132) });
            fsm.AddState(134, "EnterAttack", new object[] { "ryken_crouch_LK", 3f, 109 }, "ExitAttack", null, "UpdateAttack", new object[] { Parameters.GetAttackIndex(134) });
            fsm.AddState(133, "EnterAttack", new object[] { "ryken_crouch_HP", 2.5f, 109 }, "ExitAttack", null, "UpdateAttack", new object[] { Parameters.GetAttackIndex(133) });
            fsm.AddState(135, "EnterAttack", new object[] { "ryken_crouch_HK", 3f, 109 }, "ExitAttack", null, "UpdateAttack", new object[] { Parameters.GetAttackIndex(135) });

            // Jump attacks pass -2 as the return state and use UpdateJumpAttack rather than
            // UpdateAttack.
            fsm.AddState(131, "EnterAttack", new object[] { "ryken_jump_LK", 1.75f, -2 }, "ExitAttack", null, "UpdateJumpAttack", new object[] { Parameters.GetAttackIndex(131) });
            fsm.AddState(130, "EnterAttack", new object[] { "ryken_jump_HK", 2f, -2 }, "ExitAttack", null, "UpdateJumpAttack", new object[] { Parameters.GetAttackIndex(130) });
            fsm.AddState(128, "EnterAttack", new object[] { "ryken_jump_HP", 4f, -2 }, "ExitAttack", null, "UpdateJumpAttack", new object[] { Parameters.GetAttackIndex(128) });
            // State 129 reuses the ryken_jump_HP animation at rate 1.25 instead of 4, with its own
            // attack parameters.
            fsm.AddState(129, "EnterAttack", new object[] { "ryken_jump_HP", 1.25f, -2 }, "ExitAttack", null, "UpdateJumpAttack", new object[] { Parameters.GetAttackIndex(129) });

            // Light and heavy anti-air share one animation and differ in rate (3 against 2) and
            // attack parameters. ExitAntiAir makes sure the anti-air projectile is removed when
            // either one ends.
            fsm.AddState(STATE_ANTI_AIR_LIGHT, "EnterAttack", new object[] { "ryken_anti_air", 3f, 100 }, "ExitAntiAir", null, "UpdateAntiAir", new object[] { Parameters.GetAttackIndex(STATE_ANTI_AIR_LIGHT) });
            fsm.AddState(STATE_ANTI_AIR_HEAVY, "EnterAttack", new object[] { "ryken_anti_air", 2f, 100 }, "ExitAntiAir", null, "UpdateAntiAir", new object[] { Parameters.GetAttackIndex(STATE_ANTI_AIR_HEAVY) });

            // Both extending punch states use the same animation and rate, so they differ only in
            // the attack parameters looked up for each id.
            fsm.AddState(STATE_EXTEND_LIGHT, "EnterAttack", new object[] { "ryken_extend_punch", 3.2f, 100 }, "ExitAttack", null, "UpdateAttack", new object[] { Parameters.GetAttackIndex(STATE_EXTEND_LIGHT) });
            fsm.AddState(STATE_EXTEND_HEAVY, "EnterAttack", new object[] { "ryken_extend_punch", 3.2f, 100 }, "ExitAttack", null, "UpdateAttack", new object[] { Parameters.GetAttackIndex(STATE_EXTEND_HEAVY) });

            // Only the light rush enters through EnterDrillAttack and sets _usedDrill; the heavy
            // rush uses plain EnterAttack and leaves the flag alone.
            fsm.AddState(STATE_RUSH_LIGHT, "EnterDrillAttack", new object[] { "ryken_forward_HP", 3.5f, 100 }, "ExitAttack", null, "UpdateRushAttack", new object[] { Parameters.GetAttackIndex(STATE_RUSH_LIGHT) });
            fsm.AddState(STATE_RUSH_HEAVY, "EnterAttack", new object[] { "ryken_forward_HP", 3.5f, 100 }, "ExitAttack", null, "UpdateRushAttack", new object[] { Parameters.GetAttackIndex(STATE_RUSH_HEAVY) });

            // Absorb and deflect take no update arguments and share ExitAbsorbDeflect, which
            // destroys both projectiles whichever move was active.
            fsm.AddState(STATE_ABSORB, "EnterAttack", new object[] { "ryken_projectile_absorb", 2f, 100 }, "ExitAbsorbDeflect", null, "UpdateAbsorb", null);
            fsm.AddState(STATE_DEFLECT, "EnterAttack", new object[] { "ryken_projectile_deflect", 2f, 100 }, "ExitAbsorbDeflect", null, "UpdateDeflect", null);

            // The projectile state is the follow-up UpdateDeflect switches to after a successful
            // deflect.
            fsm.AddState(STATE_PROJECTILE, "EnterAttack", new object[] { "ryken_projectile", 2f, 100 }, "ExitAttack", null, "UpdateProjectile", null);
            // The super throw attempt plays the whiff animation through the generic attack update.
            // The successful grab is registered as STATE_SUPER_THROW_SUCCESS below.
            fsm.AddState(STATE_SUPER_THROW_ATTEMPT, "EnterAttack", new object[] { "ryken_super_throw_whiff", 2f, 100 }, "ExitAttack", null, "UpdateAttack", new object[] { Parameters.GetAttackIndex(STATE_SUPER_THROW_ATTEMPT) });

            //guard
            fsm.AddState(112, "EnterBlock", new object[] { "ryken_stand_guard_hit", 100 }, "ExitBlock", null, "UpdateBlock", new object[] { "ryken_stand_guard_hit", "ryken_crouch_guard_hit" });
            // Guard states receive the standing and crouching guard animations in their update
            // arguments, plus the state to return to (100 or 109).
            fsm.AddState(113, "EnterBlock", new object[] { "ryken_crouch_guard_hit", 109 }, "ExitBlock", null, "UpdateBlock", new object[] { "ryken_stand_guard_hit", "ryken_crouch_guard_hit" });

            //hitstun
            fsm.AddState(121, "EnterHitAir", new object[] { "ryken_hit_jump_down" }, "", null, "", null);
            // Crouching hitstun uses the same animation for both slots and returns to 109;
            // standing hitstun uses separate high and low animations and returns to 100.
            fsm.AddState(119, "EnterHitGround", new object[] { "ryken_hit_crouch", "ryken_hit_crouch", 109 }, "ExitHit", null, "", null);
            fsm.AddState(115, "EnterHitGround", new object[] { "ryken_hit_high", "ryken_hit_low", 100 }, "ExitHit", null, "", null);

            //KO
            fsm.AddState(143, "EnterRecover", new object[] { 100 }, "", null, "", null);
            // Recovery states carry only the state to return to.
            fsm.AddState(144, "EnterRecover", new object[] { 109 }, "", null, "", null);
            fsm.AddState(145, "EnterAirRecover", new object[] { "ryken_jump_down" }, "", null, "UpdateJump", new object[] { "ryken_jump_down" });
            fsm.AddState(118, "EnterTrip", new object[] { "ryken_fall_sweep", 3f }, "", null, "", null);
            fsm.AddState(146, "EnterFallLand", new object[] { "ryken_slam", 2.5f }, "", null, "", null);
            fsm.AddState(147, "EnterFall", new object[] { "ryken_fall_jump", 2f }, "", null, "UpdateFall", null);
            fsm.AddState(140, "EnterGetUp", new object[] { "ryken_getup", 2f }, "ExitGetUp", null, "UpdateGetUp", null);
            fsm.AddState(122, "EnterLaunch", new object[] { "ryken_hit_launch", 2.5f }, "", null, "UpdateFall", null);

            // The throw whiff (136) takes its attack parameters from index 148, not from its own
            // id.
            fsm.AddState(136, "EnterAttack", new object[] { "ryken_throw_whiff", 2.25f, 100 }, "ExitAttack", null, "UpdateAttack", new object[] { Parameters.GetAttackIndex(148) });

            // throws
            fsm.AddState(160, "EnterThrow", new object[] { "ryken_throw_front", "ryken_throw_front_fall", 146, 2f }, "ExitThrow", new object[] { 50f, 146 }, "UpdateThrow", new object[] { 160 });
            fsm.AddState(161, "EnterThrow", new object[] { "ryken_throw_back", "ryken_throw_back_fall", 123, 2f }, "ExitThrow", new object[] { 50f, 146 }, "UpdateThrow", new object[] { 161 });
            // Registered with EnterThrow and ExitThrow, passing 0f where the normal throws pass
            // 50f, and with UpdateSuperThrow to deal the zaps. The opponent is sent to 123, which
            // is the fall-back state.
            fsm.AddState(STATE_SUPER_THROW_SUCCESS, "EnterThrow", new object[] { "ryken_super_zap", "ryken_super_zap_fall", 123, 2f }, "ExitThrow", new object[] { 0f, 146 }, "UpdateSuperThrow", new object[] { STATE_SUPER_THROW_SUCCESS });
            // State 170 is used when this fighter is the one being thrown, so it has no animation
            // arguments of its own.
            fsm.AddState(170, "EnterBeingThrown", null, "ExitBeingThrown", null, "", null);

            fsm.AddState(142, "EnterLieDown", new object[] { "ryken_knock_out" }, "ExitLieDown", null, "UpdateLieDown", null);
            fsm.AddState(123, "EnterFallBack", new object[] { "ryken_fall_stand", 1f }, "", null, "UpdateFallBack", null);

            fsm.AddState(139, "EnterWin", new object[] { "ryken_win_pose", 1f, "ryken_jump_down" }, "", null, "UpdateWin", new object[] { "ryken_win_pose" });

            // The overhead (151) returns to crouch 109 and takes its attack parameters from index
            // 150.
            fsm.AddState(151, "EnterOverhead", new object[] { "ryken_overhead", 2f, 109 }, "ExitAttack", null, "UpdateOverhead", new object[] { Parameters.GetAttackIndex(150) });

            // The starting state is 99, the idle variant that runs UpdateIdleFreeze.
            fsm.ChangeState(99);

            // Ten 1x1 attack boxes placed at int.MinValue, far outside any real coordinates, until
            // attacks reposition them.
            attackBoxes = new Rectangle[10]
            {
                new Rectangle(int.MinValue, int.MinValue, 1, 1), new Rectangle(int.MinValue, int.MinValue, 1, 1),
                new Rectangle(int.MinValue, int.MinValue, 1, 1), new Rectangle(int.MinValue, int.MinValue, 1, 1),
                new Rectangle(int.MinValue, int.MinValue, 1, 1), new Rectangle(int.MinValue, int.MinValue, 1, 1),
                new Rectangle(int.MinValue, int.MinValue, 1, 1), new Rectangle(int.MinValue, int.MinValue, 1, 1),
                new Rectangle(int.MinValue, int.MinValue, 1, 1), new Rectangle(int.MinValue, int.MinValue, 1, 1)
            };
        }

        /// <summary>
        /// Runs the base throw update with the back-throw id.
        /// </summary>
        public void UpdateBackThrow()
        {
            base.UpdateThrow(STATE_THROW_BACK);
        }

        /// <summary>
        /// A dash clears the juggle and drill limits before the base dash entry runs.
        /// </summary>
        public override void EnterIntAdvanceDash(string forwardDashAnimation, float rate)
        {
            teslaJuggle = 0;
            _usedDrill = false;
            base.EnterIntAdvanceDash(forwardDashAnimation, rate);
        }

        public override void EnterIntRetreatDash(string backDashAnim, float rate)
        {
            teslaJuggle = 0;
            _usedDrill = false;
            base.EnterIntRetreatDash(backDashAnim, rate);
        }

        /// <summary>
        /// Clears the attackState and ShadowLength that EnterSuperThrow sets, then runs the base
        /// throw exit with 0f.
        /// </summary>
        public void ExitSuperThrow(int goalState)
        {
            attackState = 0;
            ShadowLength = 0;
            base.ExitThrow(0f, goalState);
        }

        /// <summary>
        /// Sets grounded to 3 on both fighters before EnterThrow. It then clears attackState and
        /// launches the fighter upward and backward: speed.X is -2 times Side, so he moves against
        /// his facing. Gravity is 0.4 and the shadow length is unlimited. Because the EnterThrow
        /// override is called, superThrowState also starts at zero.
        /// </summary>
        public void EnterSuperThrow(string anim, string oppAnim, int oppNextState, float rate)
        {
            grounded = 3;
            opponent.grounded = 3;
            EnterThrow(anim, oppAnim, oppNextState, rate);
            attackState = 0;
            speed.Y = -9.5f;
            speed.X = -2f * Side;
            gravity = 0.4f;
            ShadowLength = double.MaxValue;
        }

        /// <summary>
        /// Empty override, so the base get-up update does not run for this fighter.
        /// </summary>
        public override void UpdateGetUp()
        {
        }

        /// <summary>
        /// Clears the juggle and drill limits along with the base combo counter.
        /// </summary>
        public override void ResetComboCounter()
        {
            teslaJuggle = 0;
            _usedDrill = false;
            base.ResetComboCounter();
        }

        /// <summary>
        /// Each throw starts its zap count at zero, since UpdateSuperThrow compares superThrowState
        /// against the current frame.
        /// </summary>
        public override void EnterThrow(string anim, string opponentAnim, int oppNextState, float rate)
        {
            superThrowState = 0;
            base.EnterThrow(anim, opponentAnim, oppNextState, rate);
        }

        /// <summary>
        /// The limits are cleared only when ComboCounter is zero. Returning to idle in the middle
        /// of a combo keeps the one-juggle and one-drill caps in force.
        /// </summary>
        public override void EnterIdle(string idleAnimation, float rate)
        {
            if (ComboCounter == 0)
            {
                _usedDrill = false;
                teslaJuggle = 0;
            }
            base.EnterIdle(idleAnimation, rate);
        }

        /// <summary>
        /// Marks the drill as used before entering the attack, so StandingSpecialCheck refuses a
        /// second light rush until the limits are cleared.
        /// </summary>
        public void EnterDrillAttack(string anim, float rate, int nextState)
        {
            _usedDrill = true;
            EnterAttack(anim, rate, nextState);
        }

        /// <summary>
        /// Adds one zap per call while superThrowState is below 8 and no greater than
        /// animCurrentFrame - 5. For example, the first zap comes at frame 5 with the counter at 0,
        /// the next at frame 6 or later, and so on. At most 8 zaps land, each taking 41.25 health,
        /// for 330 in total. Freeze is (12 - counter) * DEF_FREEZE after the increment, so it runs
        /// from 11 units on the first zap down to 4 on the eighth, and the opponent gets the same
        /// freeze.
        /// </summary>
        public void UpdateSuperThrow(int index)
        {
            UpdateThrow(index);
            if (superThrowState < 8 && superThrowState <= animCurrentFrame - 5)
            {
                PlaySFX(2, 0f);
                PlaySFX(5, BHRoot.random.RandFloat(-1f, 1f));
                superThrowState += 1;
                opponent.Health -= 41.25f;
                ComboCounter++;
                // The spark appears 55 pixels ahead of the fighter's facing and 121 above his
                // position.
                hitParticlePosition = Vector2.Add(Position, new Vector2(55 * Side, -121f));
                hitParticleColor = new Color(2, 45, 50);
                Match.ParticleSystem.AddAction(CreateHitSpark);
                freeze = (12 - superThrowState) * DEF_FREEZE;
                opponent.freeze = freeze;
            }
        }

        /// <summary>
        /// Undoes UpdateSuperIntro: puts Position.Y back from -900 to LANDING_Y and stops
        /// horizontal motion before the normal attack exit.
        /// </summary>
        public void ExitSuperIntro()
        {
            boundingIndex = 0;
            speed.X = 0f;
            Position.Y = LANDING_Y;
            ExitAttack();
        }

        /// <summary>
        /// From frame 8 the fighter can no longer be hit. From frame 11 he moves at 6 times Side,
        /// is placed at Y -900, and the animation rate is set to 1.
        /// </summary>
        public void UpdateSuperIntro()
        {
            if (animCurrentFrame >= 8)
            {
                canBeHit = false;
                if (animCurrentFrame >= 11)
                {
                    speed.X = 6f * Side;
                    Position.Y = -900f;
                    animRate = 1;
                }
            }
        }

        /// <summary>
        /// Resets all five per-move counters so that every special starts at stage 0.
        /// superThrowState is not touched here; EnterThrow resets it.
        /// </summary>
        public override void EnterAttack(string animation, float rate, int nextState)
        {
            antiAirState = 0;
            rushState = 0;
            deflectState = 0;
            absorbState = 0;
            projState = 0;
            base.EnterAttack(animation, rate, nextState);
        }

        /// <summary>
        /// Runs the stages: 0 waits for frame 4, 1 keeps the projectile alive until frame 13, and 2
        /// does nothing. An Int dash cancel at any point moves to stage 2 and removes the
        /// projectile.
        /// </summary>
        public void UpdateAntiAir(BHAttackParameters atk)
        {
            if (CheckForIntDash())
            {
                antiAirState = 2;
                antiAirProjectile.Destroy();
            }
            else
            {
                switch (antiAirState)
                {
                    case 0:
                        if (animCurrentFrame >= 4)
                        {
                            // If the opponent is already falling or launched, it is made hittable
                            // again, but only while teslaJuggle is below 1. This gives one re-hit
                            // per combo until the limits are cleared.
                            if (opponent.fsm.State == STATE_FALLING || opponent.fsm.State == STATE_HIT_LAUNCHED)
                            {
                                if (teslaJuggle < 1)
                                {
                                    opponent.canBeHit = true;
                                    teslaJuggle++;
                                }
                            }
                            BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.Attacks[sfxList[2]], BHSaveLoad.GameData.SFXVol / 100f, -0f, Match.DeterminePanning(ref Position));
                            antiAirState = 1;
                            // The projectile is placed 90 pixels ahead of topLeft in the facing
                            // direction and 25 pixels down, and carries the attack's ID.
                            antiAirProjectile.Activate(Vector2.Add(topLeft, new Vector2(Side * 90, 25f)), atk.ID);
                            return;
                        }
                        break;
                    case 1:
                        if (animCurrentFrame >= 13) { 
                            antiAirState = 2;
                            antiAirProjectile.Destroy();
                            return;
                        }
                        break;
                    case 2:
                        break;
                    default:
                        return;
                }
            }
        }

        /// <summary>
        /// Fires the main projectile once, at frame 6. The X offset is 25*Side + (Side*0.5 -
        /// 0.5)*46: facing right (Side 1) gives 25, and facing left (Side -1) gives -25 - 46 = -71.
        /// The projectile moves at 5 times Side.
        /// </summary>
        public void UpdateProjectile()
        {
            if (projState == 0 && animCurrentFrame >= 6)
            {
                projState = 1;
                mainProjectile.RealActivate(Position + new Vector2(25 * Side + (Side * 0.5f - 0.5f) * 46f, -114f), 5f * Side);
            }
        }

        /// <summary>
        /// Destroying here as well as in UpdateAntiAir means the projectile is gone however the
        /// state is left.
        /// </summary>
        public void ExitAntiAir()
        {
            base.ExitAttack();
            antiAirProjectile.Destroy();
        }

        /// <summary>
        /// Runs the normal attack update first. Then, on every call, it keeps a launched or falling
        /// opponent hittable, with no teslaJuggle cap.
        /// </summary>
        public void UpdateRushAttack(BHAttackParameters atk)
        {
            UpdateAttack(atk);
            if (opponent.fsm.State == STATE_HIT_LAUNCHED || opponent.fsm.State == STATE_FALLING)
            {
                opponent.canBeHit = true;
            } 
            switch (rushState)
            {
                // At frame 6 the rush lunges forward at 4 times Side, with friction 0.09 slowing
                // it.
                case 0:
                    if (animCurrentFrame >= 6)
                    {
                        rushState = 1;
                        speed.X = (4 * Side);
                        friction = 0.09f;
                        return;
                    }
                    break;
                // Stages 1 and 2 each set attackState back to 0 once it reaches 3, at frame 8 or
                // later and then at frame 10 or later. That gives at most two such resets per
                // rush.
                case 1:
                    if (attackState == 3 && animCurrentFrame >= 8)
                    {
                        rushState = 2;
                        attackState = 0;
                        return;
                    }
                    break;
                case 2:
                    if (attackState == 3 && animCurrentFrame >= 10)
                    {
                        rushState = 3;
                        attackState = 0;
                        return;
                    }
                    break;
                default:
                    return;
            }
        }

        /// <summary>
        /// Activates the absorb projectile once, from frame 2, at topLeft with the fighter's
        /// facing.
        /// </summary>
        public void UpdateAbsorb()
        {
            if(absorbState == 0 && animCurrentFrame >= 2)
            {
                BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.Attacks[sfxList[2]], BHSaveLoad.GameData.SFXVol / 100f, -0f, Match.DeterminePanning(ref Position));
                absorbState = 1;
                absorbProjectile.Activate(topLeft, STATE_ABSORB, Side);
            }
        }

        /// <summary>
        /// Stage 0 activates the deflect projectile at frame 4. Stage 1 polls its success flag
        /// every call, and on success switches to STATE_PROJECTILE so UpdateProjectile fires the
        /// follow-up shot.
        /// </summary>
        public void UpdateDeflect()
        {
            switch (deflectState)
            {
                case 0:
                    if (animCurrentFrame >= 4)
                    {
                        BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.Attacks[sfxList[2]], BHSaveLoad.GameData.SFXVol / 100f, -0f, Match.DeterminePanning(ref Position));
                        deflectState = 1;
                        deflectProjectile.Activate(topLeft, STATE_ABSORB, Side);
                        return;
                    }
                    break;
                case 1:
                    if (deflectProjectile.success) { 
                        fsm.ChangeState(STATE_PROJECTILE);
                        deflectState = 2;
                    }
                    break;
                default:
                    return;
            }
        }

        public void ExitAbsorbDeflect()
        {
            absorbProjectile.Destroy();
            deflectProjectile.Destroy();
            base.ExitAttack();
        }

        /// <summary>
        /// Specials are tested before the base standing attacks, so a matching special motion takes
        /// priority over a normal button press.
        /// </summary>
        public override bool StandingAttackCheck()
        {
            if (StandingSpecialCheck()) { 
                return true;
            }
            return base.StandingAttackCheck();
        }

        /// <summary>
        /// Crouching uses the same special check as standing, so every special can also be started
        /// from a crouch.
        /// </summary>
        protected override bool CrouchingAttackCheck()
        {
            if (StandingSpecialCheck())
            {
                return true;
            }
            return base.CrouchingAttackCheck();
        }

        /// <summary>
        /// Priority order is super first (only while SuperToken is held), then anti-air, then the
        /// quarter-circle moves. Every success clears both input queues and returns true. A motion
        /// matched without its button falls through to the next check.
        /// </summary>
        protected override bool StandingSpecialCheck()
        {
            if (SuperToken) { 
            if (input.testDirQueueAlt(SUPER_MOVE_INPUT[0], 15))
            {
                if (input.testBtnQueue(512, 0))
                {
                    // Records which fighter triggered the super on the match and uses up the
                    // token, so another super needs a new token.
                    Match.activateSuper = (byte)FighterIndex;
                    fsm.ChangeState(STATE_SUPER_THROW_ATTEMPT);
                    input.cleanBtnQueue();
                    input.cleanDirQueue();
                    SuperToken = false;
                    return true;
                }
            }
            else if (input.testDirQueueAlt(SUPER_MOVE_INPUT[1], 15))
            {
                if (input.testBtnQueue(512, 0))
                {
                    Match.activateSuper = (byte)FighterIndex;
                    fsm.ChangeState(STATE_SUPER_THROW_ATTEMPT);
                    input.cleanBtnQueue();
                    input.cleanDirQueue();
                    SuperToken = false;
                    return true;
                }
                }
            }

            //anti air
            if (input.testDirQueueAlt(ANTI_AIR_INPUT, 5))
            {
                // Button 32 chooses the light anti-air and 128 the heavy one.
                if (input.testBtnQueue(32, 0))
                {
                    fsm.ChangeState(STATE_ANTI_AIR_LIGHT);
                    input.cleanBtnQueue();
                    input.cleanDirQueue();
                    return true;
                }
                if(input.testBtnQueue(128, 0))
                {
                    fsm.ChangeState(STATE_ANTI_AIR_HEAVY);
                    input.cleanBtnQueue();
                    input.cleanDirQueue();
                    return true;
                }
            }

            // Buttons 32 and 128 also drive absorb and deflect here. When the anti-air motion is
            // also present, the anti-air check above wins.
            if (input.testQCB())
            {
                if (input.testBtnQueue(64, 0) && fsm.State != STATE_EXTEND_LIGHT)
                {
                    fsm.ChangeState(STATE_EXTEND_LIGHT);
                    input.cleanBtnQueue();
                    input.cleanDirQueue();
                    return true;
                }
                // A light rush is refused while already rushing, and after a drill earlier in the
                // same combo.
                if (input.testBtnQueue(256, 0) && fsm.State != STATE_RUSH_LIGHT && !_usedDrill)
                {
                    fsm.ChangeState(STATE_RUSH_LIGHT);
                    input.cleanBtnQueue();
                    input.cleanDirQueue();
                    return true;
                }
                if (input.testBtnQueue(32, 0))
                {
                    fsm.ChangeState(STATE_ABSORB);
                    input.cleanBtnQueue();
                    input.cleanDirQueue();
                    return true;
                }
                if (input.testBtnQueue(128, 0))
                {
                    fsm.ChangeState(STATE_DEFLECT);
                    input.cleanBtnQueue();
                    input.cleanDirQueue();
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns early when no new attack may be chosen. If attackChosen is negative, the
        /// opponent's state is turned into a candidate list from ai.offseniveAttacks, some entries
        /// with an extra number. States too general to read fall back to AIOffenseUpdate, as does
        /// an empty list. An attack chosen earlier goes straight to AISelectAnAttack.
        /// </summary>
        protected override void AICounterUpdate(BHArtificialIntelligence ai, BHFakeInput fakeInput, GameTime gameTime)
        {
            if (!AICheckCanChooseNewAttack(ai, fakeInput))
                return;

            //classify what is being done by the opponent
            if (ai.attackChosen < 0)
            {
                switch (ai.opponentState)
                {
                        case BHAIOpponentState.Null:
                        case BHAIOpponentState.Advancing:
                        case BHAIOpponentState.Retreating:
                        case BHAIOpponentState.AttackHigh:
                        case BHAIOpponentState.Falling:
                        case BHAIOpponentState.Hit:
                        case BHAIOpponentState.BlockHigh:
                        case BHAIOpponentState.BlockLow:
                        case BHAIOpponentState.Idle:
                        case BHAIOpponentState.Crouch:
                        case BHAIOpponentState.Throw:
                        //these are too generatlized, so we just do offense
                        AIOffenseUpdate(ai, fakeInput, gameTime);
                        return;
                        case BHAIOpponentState.AttackAA:
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[1]);
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[3]);
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[11]);
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[12]);
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[13]);
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[14]);
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[15]);
                        break;
                        case BHAIOpponentState.AttackLow:
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[1]);
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[7]);
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[8]);
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[9]);
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[13]);
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[14]);
                        break;
                        case BHAIOpponentState.AttackO:
                        case BHAIOpponentState.Jumping:
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[11], 2);
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[12], 2);
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[13]);
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[14]);
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[6]);
                        break;
                        case BHAIOpponentState.Counter:
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[0]);
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[15], 3);
                        break;
                        case BHAIOpponentState.CreatingProjectile:
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[8]);
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[9]);
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[10]);
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[16], 4);
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[17], 4);
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[15]);
                        break;
                    default:
                        break;
                }

                if (ai.attackListToChooseFrom.Count == 0)
                {
                    AIOffenseUpdate(ai, fakeInput, gameTime);
                    return;
                }
                else
                {
                    AIChooseAttackID(ai);
                }
            }

            AISelectAnAttack(ai); //does the selected attack
        }

        /// <summary>
        /// Adds nothing to the base defence logic.
        /// </summary>
        public override void AIDefenseUpdate(BHArtificialIntelligence ai, BHFakeInput fakeInput, GameTime gameTime)
        {
            base.AIDefenseUpdate(ai, fakeInput, gameTime);
        }

        /// <summary>
        /// After the base check, lowers ai.dangerPoints to the smallest X and Y of any active
        /// projectile, so the values can only shrink here. If the base left the state as Null, this
        /// fighter's own current state is then sorted into an AI category. Ids not listed remain
        /// Null.
        /// </summary>
        public override void AIOpponentCheck(BHArtificialIntelligence ai, BHFakeInput fakeInput, GameTime gameTime)
        {
            base.AIOpponentCheck(ai, fakeInput, gameTime);
            foreach(BHProjectile projectile in Projectiles)
            {
                if (projectile.Active)
                {
                    ai.dangerPoints.X = Math.Min(ai.dangerPoints.X, projectile.Location.X);
                    ai.dangerPoints.Y = Math.Min(ai.dangerPoints.Y, projectile.Location.Y);
                }
            }
            if (ai.opponentState == BHAIOpponentState.Null)
            {
                switch (fsm.State)
                {
                    case 124:
                    case 125:
                    case 127:
                    case 132:
                    case 133:
                    case STATE_EXTEND_LIGHT:
                    case STATE_EXTEND_HEAVY:
                    case STATE_RUSH_LIGHT:
                    case STATE_RUSH_HEAVY:
                        ai.opponentState = BHAIOpponentState.AttackHigh;
                        return;
                    case STATE_ANTI_AIR_LIGHT:
                    case STATE_ANTI_AIR_HEAVY:
                        ai.opponentState = BHAIOpponentState.AttackAA;
                        return;
                    case 126:
                    case 134:
                    case 135:
                        ai.opponentState = BHAIOpponentState.AttackLow;
                        return;
                    case STATE_DEFLECT:
                    case STATE_ABSORB:
                        ai.opponentState = BHAIOpponentState.CreatingProjectile;
                        return;
                    case STATE_SUPER_THROW_ATTEMPT:
                    case STATE_SUPER_THROW_SUCCESS:
                        ai.opponentState = BHAIOpponentState.Throw;
                        return;
                    default:
                        return;
                }
            }
        }
    }
}
