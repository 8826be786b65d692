/*
 * Runs one fighter on a shared fighter base, adding its own moves, a timed armor mode and AI
 * hooks. BuildFSM registers each state by the names of its enter, exit and update methods, and
 * CharUpdate drains energy every tick while armor is on. StandingSpecialCheck reads specials from
 * the input queues, and both the standing and crouching checks call it before the base normals.
 * The armor mode links HitByAttack, the Health and Energy overrides, UpdateArmorForm and
 * UpdateSuperArmor through the shared superArmorOn flag and palette row. The AI overrides gate
 * attacks by energy or armor, pick counters by opponent category, and report this fighter's own
 * states to an opposing AI.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BattleHighLibrary;
using BattleHighLibrary.Characters;
using BattleHighLibrary.Animation;
using BattleHighLibraryTwo;
using BattleHighSB.Menu;

namespace BattleHighSB.Characters.Individual
{
    public class BHMai : BHFighterBase
    {
        #region states
        /// <summary>
        /// These IDs must differ from every base STATE_ constant. AIOpponentCheck switches over
        /// both sets in one statement, so a repeated value would not compile, and the same fsm
        /// stores both.
        /// </summary>
        private const int STATE_ANTI_AIR_LIGHT = 8000;
        private const int STATE_ANTI_AIR_HEAVY = 8001;
        private const int STATE_EXTEND_LIGHT = 8010;
        private const int STATE_EXTEND_HEAVY = 8011;
        private const int STATE_PROJ = 8020;
        private const int STATE_PROJ_LIGHT = 8021;
        private const int STATE_PROJ_HEAVY = 8022;
        private const int STATE_SUPER_ARMOR = 8030;
        private const int STATE_SUPER_SPIKES = 8040;
        #endregion

        #region inputs
        /// <summary>
        /// Built in the constructor by laying QCB over HCF. StandingSpecialCheck reads it with a
        /// window of 8 to start the armor super, and only while armor is off.
        /// </summary>
        private int[] SUPER_MOVE_INPUT; //qcb + hcf
        /// <summary>
        /// Holds paletteRow as it stands after base construction. Armor mode shifts paletteRow 8
        /// rows past it, and both armor expiry and Reset restore it.
        /// </summary>
        private int originalPaletteRow;
        /// <summary>
        /// Read with a window of 4, and only while armor is on, to start the spike super.
        /// </summary>
        private int[] SUPER_DOWN_INPUT = { 4, 4, 4 }; //down down down
        #endregion
        /// <summary>
        /// Set during frames 4 to 14 of the armor animation. It is cleared only when energy drains
        /// to zero or when Reset runs. While it is true, damage is scaled, energy gains are
        /// dropped, and a different super input is read.
        /// </summary>
        public bool superArmorOn;
        /// <summary>
        /// Counts launches in the current attack so that UpdateProj fires once. ExitAttack sets it
        /// back to 0.
        /// </summary>
        byte progProj;
        /// <summary>
        /// The only projectile and the only element of Projectiles, so a new throw waits until
        /// proj.Active is false.
        /// </summary>
        BHMaiProjectile proj;
        #region class specific methods
        /// <summary>
        /// The getter defers to the base, but the setter writes _superToken directly, so any logic
        /// in the base setter is skipped. StandingSpecialCheck clears the token when the armor
        /// super starts.
        /// </summary>
        public override bool SuperToken
        {
            get
            {
                return base.SuperToken;
            }
            set
            {
                _superToken = value;
            }

        }

        /// <summary>
        /// Without armor, and for hits whose scaled damage would be lethal, the base handling runs
        /// unchanged. Otherwise this branch does its own spark, combo and energy bookkeeping and
        /// then lowers health through the scaling setter.
        /// </summary>
        protected override void HitByAttack(BHAttackParameters atk)
        {
            if (!superArmorOn)
                base.HitByAttack(atk);
            else
            {
                // The test uses the same 35% factor as the Health setter. With Health 5 and Damage
                // 20, 5 - 7 = -2, so the base path runs; with Health 50 the hit stays armored.
                if (Health - (atk.DamItems.Damage * 0.35f) < 0f)
                    base.HitByAttack(atk);
                else
                {
                    // pos keeps float.MinValue for any target not listed below. A Target of None
                    // skips the spark entirely.
                    Vector2 pos = new Vector2(float.MinValue);
                    Color c = new Color(5,5,90,255);

                    switch (atk.Target)
                    {
                        case (BHAttackTargets.Ground):
                        case (BHAttackTargets.GroundProjectile):
                            pos = new Vector2(BoundingBox.Center.X, BoundingBox.Top);
                            break;
                        case (BHAttackTargets.Self):
                            pos = Position;
                            break;
                        case (BHAttackTargets.Air):
                        case (BHAttackTargets.AirProjectile):
                            pos = new Vector2(BoundingBox.Center.X, BoundingBox.Center.Y);
                            break;
                    }
                    // Light hits, the other normal strengths and the special strengths each map to
                    // their own colour. Any strength not listed gets BHRoot.TRANS_BLACK.
                    switch (atk.Strength)
                    {
                        case (BHAttackStrength.Light):
                            c = new Color(50,40,5);
                            break;
                        case (BHAttackStrength.Medium):
                        case (BHAttackStrength.Heavy):
                        case (BHAttackStrength.Super):
                            c = new Color(60, 30, 5);
                            break;
                        case (BHAttackStrength.SpecialLight):
                            c = new Color(5,25,65);
                            break;
                        case (BHAttackStrength.Special):
                        case (BHAttackStrength.SpecialHeavy):
                            c = new Color(5,25,65);
                            break;
                        default:
                            c = BHRoot.TRANS_BLACK;
                            break;

                    }
                    if (atk.Target != BHAttackTargets.None)
                    {
                        // CreateHitSpark is handed over as an action with no arguments, so the
                        // position and colour it uses come from these two fields. They must be set
                        // before it is queued.
                        hitParticlePosition = pos;
                        hitParticleColor = c;
                        Match.ParticleSystem.AddAction(CreateHitSpark);
                    }
                    // The attacker still gains a combo count and 20 energy. The +10 to this
                    // fighter goes through the Energy setter, which drops any increase while armor
                    // is on.
                    opponent.ComboCounter++;
                    opponent.Energy += 20f;
                    Energy += 10f;
                    // The full damage is subtracted here, and the Health setter scales the drop to
                    // 35%. With Health 100 and damage 20, 80 is requested, the 20 difference
                    // becomes 7, and 93 is stored.
                    this.Health -= atk.DamItems.Damage;

                }
            }
        }
        /// <summary>
        /// While armor is on, any reduction made through this property is cut to 35% of the
        /// requested drop. Increases, and all changes without armor, pass through unchanged.
        /// </summary>
        public override float Health
        {
            get
            {
                return base.Health;
            }
            set
            {
                if (superArmorOn && value < base.Health)
                {
                    float diff = base.Health - value;
                    diff *= .35f;
                    value = base.Health - diff;
                    base.Health = value;
                }
                else
                    base.Health = value;
            }
        }
        /// <summary>
        /// While armor is on, only values at or below the energy field are stored. The drain in
        /// UpdateSuperArmor and the reset to 0 in StandingSpecialCheck still apply, but gains are
        /// discarded.
        /// </summary>
        public override float Energy
        {
            get
            {
                return base.Energy;
            }
            set
            {
                if (!superArmorOn)
                    base.Energy = value;
                else
                {
                    
                    if (value <= energy)
                        base.Energy = value;
                    
                }
            }
        }
        #endregion

        /// <summary>
        /// Runs after the base constructor, so paletteRow and the base fields already hold their
        /// starting values when they are read here.
        /// </summary>
        public BHMai
            (
            Game game,
            BHFighterParameters parameters,
            BHFighterExtras extras,
            BHSpriteSheet spritesheet,
            Texture2D palTexture,
            int palIndex,
            int fighterIndex,
            BHMatchInput input
            )
            : base(game, parameters, extras, spritesheet, palTexture, palIndex, fighterIndex, input)
        {
            // Rejects any parameters whose Name is not exactly this string, so another fighter's
            // data can't drive these states.
            if (parameters.Name != "Mai")
                throw new Exception("mai's parameters must be used for his character");
            // HCF is copied in from index 2, then QCB from index 0 overwrites whatever part of HCF
            // it overlaps, so QCB's last entry doubles as HCF's first. With a 3-entry QCB and a
            // 5-entry HCF the array has 7 entries. QCB needs at least 3 entries, or the copy at
            // index 2 runs past the end and throws.
            SUPER_MOVE_INPUT = new int[BHMatchInput.QCB.Length + BHMatchInput.HCF.Length - 1];
            BHMatchInput.HCF.CopyTo(SUPER_MOVE_INPUT, 2);
            BHMatchInput.QCB.CopyTo(SUPER_MOVE_INPUT, 0);

            // Projectiles holds only this instance, so the danger scan in AIOpponentCheck sees
            // just this one.
            proj = new BHMaiProjectile(this);
            Projectiles = new BHProjectile[] { proj };

            originalPaletteRow = paletteRow;

            // sfxList is set before AddSFX is called. Entry 1 is played by both the armor
            // transformation and the projectile throws.
            sfxList = new string[] { "Crystal", "Transformation" };
            AddSFX(game, "Mai");
        }
        #region abstract class override methods
        /// <summary>
        /// The armor drain runs after the base update on each tick, so it sees that tick's energy
        /// changes.
        /// </summary>
        protected override void CharUpdate(GameTime gameTime)
        {
            base.CharUpdate(gameTime);
            UpdateSuperArmor();
        }

        /// <summary>
        /// Drains 0.5 energy per call while armored, so 100 energy lasts 200 calls. Once energy is
        /// at or below zero, armor ends and the palette returns to its original row.
        /// </summary>
        private void UpdateSuperArmor()
        {
            if (superArmorOn)
            {
                Energy -= .5f;
                if (Energy <= 0)
                {
                    superArmorOn = false;
                    paletteRow = originalPaletteRow;
                }

            }
        }
        /// <summary>
        /// Registers every state by method name. The names must match public methods of this class
        /// or the base, and each argument array must line up by position with its method's
        /// parameters. For example, UpdateProj(int, bool) receives {STATE_PROJ_LIGHT, true}, and
        /// EnterSuperSpikes(string, float, int) receives {"crys_wake_up", 2f, STATE_IDLE}.
        /// </summary>
        protected override void BuildFSM()
        {
            #region idle, movement
            // Each AddState call takes the state ID, then the enter name and its arguments, then
            // the exit name and its arguments, then the update name and its arguments.
            fsm.AddState(STATE_IDLE, "EnterIdle", new object[] { "crys_stance", 1f }, "ExitIdle", null, "UpdateIdle", null);
            fsm.AddState(STATE_IDLE_FREEZE, "EnterIdle", new object[] { "crys_stance", 1f }, "", null, "UpdateIdleFreeze", null);

            fsm.AddState(STATE_ADVANCE, "EnterAdvance", new object[] { "crys_walk_forward", 1f }, "ExitWalk", null, "UpdateWalk", null);
            fsm.AddState(STATE_RETREAT, "EnterRetreat", new object[] { "crys_walk_backward", 1f }, "ExitWalk", null, "UpdateWalk", null);

            //jump
            fsm.AddState(STATE_JMP, "EnterVerticalJump", new object[] { "crys_jump_up", 1.5f }, "", null, "UpdateJump", new object[] { "cry_jump_down" });
            fsm.AddState(STATE_JMP_ADVANCE, "EnterAdvanceJump", new object[] { "crys_jump_forward", 1.5f }, "", null, "UpdateJump", new object[] { "cry_jump_down" });
            fsm.AddState(STATE_JMP_RETREAT, "EnterRetreatJump", new object[] { "crys_jump_backward", 1.5f }, "", null, "UpdateJump", new object[] { "cry_jump_down" });

            fsm.AddState(STATE_DASH_ADVANCE, "EnterAdvanceDash", new object[] { "crys_dash_forward", 2f }, "", null, "UpdateDash", null);
            fsm.AddState(STATE_DASH_RETREAT, "EnterRetreatDash", new object[] { "crys_dash_backward", 2f }, "", null, "UpdateDash", null);

            fsm.AddState(STATE_INT_DASH_ADVANCE, "EnterIntAdvanceDash", new object[] { "crys_dash_forward", 2f }, "ExitIntDash", null, "UpdateIntDash", new object[] { "crys_jump_down" });
            fsm.AddState(STATE_INT_DASH_RETREAT, "EnterIntRetreatDash", new object[] { "crys_dash_backward", 2f }, "ExitIntDash", null, "UpdateIntDash", new object[] { "crys_jump_down" });

            fsm.AddState(STATE_CROUCH, "EnterCrouch", new object[] { "crys_crouch", 1f }, "", null, "UpdateCrouch", null);
            fsm.AddState(STATE_CROUCH_ENTER, "EnterCrouchDown", new object[] { "crys_crouch_down", 2f }, "ExitCrouchTransition", null, "UpdateCrouch", null);
            fsm.AddState(STATE_CROUCH_EXIT, "EnterCrouchUp", new object[] { "crys_crouch_up", 2f }, "ExitCrouchTransition", null, "StandingAttackCheck", null);
            #endregion


            // ATTACKS

            // STANDING aTTACKS

            fsm.AddState(STATE_ATK_STAND_LP, "EnterAttack", new object[] { "crys_stand_LP", 3f, STATE_IDLE }, "ExitAttack", null, "UpdateAttack", new object[] { Parameters.GetAttackIndex(STATE_ATK_STAND_LP) });
            fsm.AddState(STATE_ATK_STAND_HP, "EnterAttack", new object[] { "crys_stand_HP", 2f, STATE_IDLE }, "ExitAttack", null, "UpdateAttack", new object[] { Parameters.GetAttackIndex(STATE_ATK_STAND_HP) });
            fsm.AddState(STATE_ATK_STAND_LK, "EnterAttack", new object[] { "crys_stand_LK", 5f, STATE_IDLE }, "ExitAttack", null, "UpdateAttack", new object[] { Parameters.GetAttackIndex(STATE_ATK_STAND_LK) });
            fsm.AddState(STATE_ATK_STAND_HK, "EnterAttack", new object[] { "crys_stand_HK", 1.5f, STATE_IDLE }, "ExitAttack", null, "UpdateAttack", new object[] { Parameters.GetAttackIndex(STATE_ATK_STAND_HK) });




            // CROUCHING AND DASH ATTACKS

            fsm.AddState(STATE_ATK_CROUCH_LP, "EnterAttack", new object[] { "crys_crouch_LP", 3f, STATE_CROUCH }, "ExitAttack", null, "UpdateAttack", new object[] { Parameters.GetAttackIndex(STATE_ATK_CROUCH_LP) });

            fsm.AddState(STATE_ATK_CROUCH_LK, "EnterAttack", new object[] { "crys_crouch_LK", 3f, STATE_CROUCH }, "ExitAttack", null, "UpdateAttack", new object[] { Parameters.GetAttackIndex(STATE_ATK_CROUCH_LK) });
            fsm.AddState(STATE_ATK_CROUCH_HP, "EnterAttack", new object[] { "crys_crouch_HP", 1.6f, STATE_CROUCH }, "ExitAttack", null, "UpdateAttack", new object[] { Parameters.GetAttackIndex(STATE_ATK_CROUCH_HP) });
            fsm.AddState(STATE_ATK_CROUCH_HK, "EnterAttack", new object[] { "crys_crouch_HK", 3f, STATE_CROUCH }, "ExitAttack", null, "UpdateAttack", new object[] { Parameters.GetAttackIndex(STATE_ATK_CROUCH_HK) });


            fsm.AddState(STATE_ATK_JUMP_HK, "EnterAttack", new object[] { "crys_jump_HK", 3f, -2 }, "ExitAttack", null, "UpdateJumpAttack", new object[] { Parameters.GetAttackIndex(STATE_ATK_JUMP_HK) });
            fsm.AddState(STATE_ATK_JUMP_LK, "EnterAttack", new object[] { "crys_jump_LK", 2f, -2 }, "ExitAttack", null, "UpdateJumpAttack", new object[] { Parameters.GetAttackIndex(STATE_ATK_JUMP_LK) });
            fsm.AddState(STATE_ATK_JUMP_LP, "EnterAttack", new object[] { "crys_jump_LP", 2f, -2 }, "ExitAttack", null, "UpdateJumpAttack", new object[] { Parameters.GetAttackIndex(STATE_ATK_JUMP_LP) });

            fsm.AddState(STATE_ATK_JUMP_HP, "EnterAttack", new object[] { "crys_jump_HP", 2f, -2 }, "ExitAttack", null, "UpdateJumpAttack", new object[] { Parameters.GetAttackIndex(STATE_ATK_JUMP_HP) });

            // Both anti-air strengths share one animation and one rate. They differ only in the
            // attack data looked up by their own state IDs.
            fsm.AddState(STATE_ANTI_AIR_LIGHT, "EnterAttack", new object[] { "crys_anti_air", 2f, STATE_IDLE }, "ExitAttack", null, "UpdateAntiAir", new object[] { Parameters.GetAttackIndex(STATE_ANTI_AIR_LIGHT) });
            fsm.AddState(STATE_ANTI_AIR_HEAVY, "EnterAttack", new object[] { "crys_anti_air", 2f, STATE_IDLE }, "ExitAttack", null, "UpdateAntiAir", new object[] { Parameters.GetAttackIndex(STATE_ANTI_AIR_HEAVY) });

            // The two extend strengths share an animation and differ only in their looked-up
            // attack data.
            fsm.AddState(STATE_EXTEND_LIGHT, "EnterAttack", new object[] { "crys_extend_punch", 2f, STATE_IDLE }, "ExitAttack", null, "UpdateAttack", new object[] { Parameters.GetAttackIndex(STATE_EXTEND_LIGHT) });
            fsm.AddState(STATE_EXTEND_HEAVY, "EnterAttack", new object[] { "crys_extend_punch", 2f, STATE_IDLE }, "ExitAttack", null, "UpdateAttack", new object[] { Parameters.GetAttackIndex(STATE_EXTEND_HEAVY) });

            // These states pass UpdateProj a state ID and a light flag instead of attack data. The
            // flag chooses the projectile's speed and the sound's fourth argument.
            fsm.AddState(STATE_PROJ_LIGHT, "EnterAttack", new object[] { "crys_projectile", 2f, STATE_IDLE }, "ExitAttack", null, "UpdateProj", new object[] { STATE_PROJ_LIGHT, true });
            fsm.AddState(STATE_PROJ_HEAVY, "EnterAttack", new object[] { "crys_projectile", 2f, STATE_IDLE }, "ExitAttack", null, "UpdateProj", new object[] { STATE_PROJ_HEAVY, false });

            // The armor state carries no attack data. UpdateArmorForm turns armor on partway
            // through the animation, and ExitArmorForm restores hittability.
            fsm.AddState(STATE_SUPER_ARMOR, "EnterAttack", new object[] { "crys_super_armor", 2f, STATE_IDLE }, "ExitArmorForm", null, "UpdateArmorForm", null);
            // Uses its own enter method so that a falling or launched opponent becomes hittable
            // before the base attack entry runs.
            fsm.AddState(STATE_SUPER_SPIKES, "EnterSuperSpikes", new object[] { "crys_wake_up", 2f, STATE_IDLE },  "ExitAttack", null, "UpdateSuperSpikes", new object[] { Parameters.GetAttackIndex(STATE_SUPER_SPIKES) });

            // BLOCKING

            fsm.AddState(STATE_BLOCK_MID, "EnterBlock", new object[] { "crys_stand_guard_hit", STATE_IDLE }, "ExitBlock", null, "UpdateBlock", new object[] { "crys_stand_guard_hit", "crys_crouch_guard_hit" });
            fsm.AddState(STATE_BLOCK_LOW, "EnterBlock", new object[] { "crys_crouch_guard_hit", STATE_CROUCH }, "ExitBlock", null, "UpdateBlock", new object[] { "crys_stand_guard_hit", "crys_crouch_guard_hit" });

            fsm.AddState(STATE_HIT_AIR_RECOVER, "EnterHitAir", new object[] { "crys_hit_jump_down" }, "", null, "", null);
            fsm.AddState(STATE_HIT_CROUCH, "EnterHitGround", new object[] { "crys_hit_crouch", "crys_hit_crouch", STATE_CROUCH }, "ExitHit", null, "", null);
            fsm.AddState(STATE_HIT_STAND, "EnterHitGround", new object[] { "crys_hit_high", "crys_hit_low", STATE_IDLE }, "ExitHit", null, "", null);

            fsm.AddState(STATE_RECOVER_STAND, "EnterRecover", new object[] { STATE_IDLE }, "", null, "", null);
            fsm.AddState(STATE_RECOVER_CROUCH, "EnterRecover", new object[] { STATE_CROUCH }, "", null, "", null);

            fsm.AddState(STATE_RECOVER_AIR, "EnterAirRecover", new object[] { "crys_jump_down" }, "", null, "UpdateJump", new object[] { "cry_jump_down" });

            //trip and knockout
            fsm.AddState(STATE_TRIPPED, "EnterTrip", new object[] { "crys_fall_sweep",3f }, "",null,"",null);
            fsm.AddState(STATE_FALL_LAND, "EnterFallLand", new object[] { "crys_slam", 2.5f }, "", null, "", null);
            fsm.AddState(STATE_FALLING, "EnterFall", new object[] { "crys_fall_jump", 2f}, "", null, "UpdateFall", null);
            fsm.AddState(STATE_GETUP, "EnterGetUp", new object[] { "crys_getup", 2f }, "ExitGetUp", null, "UpdateGetUp", null);
            fsm.AddState(STATE_HIT_LAUNCHED, "EnterLaunch", new object[] { "crys_hit_launch", 2.5f}, "", null, "UpdateFall", null);
            //throws

            fsm.AddState(STATE_ATK_THROW_ATTEMPT, "EnterAttack", new object[] { "crys_throw_whiff", 2.25f, STATE_IDLE }, "ExitAttack", null, "UpdateAttack", new object[] { Parameters.GetAttackIndex(148) });

            fsm.AddState(STATE_THROW_FORWARD, "EnterThrow", new object[] { "crys_throw_front", "jiro_throw_front_fall", STATE_FALL_LAND, 2f }, "ExitThrow", new object[] { 50f, STATE_FALL_LAND }, "UpdateThrow", new object[] { STATE_THROW_FORWARD });
            fsm.AddState(STATE_THROW_BACK, "EnterThrow", new object[] { "crys_throw_back", "jiro_throw_back_fall", STATE_FALL_LAND, 2f }, "ExitThrow", new object[] { 50f, STATE_FALL_LAND }, "UpdateThrow", new object[] { STATE_THROW_BACK });
            fsm.AddState(STATE_BEING_THROWN, "EnterBeingThrown", null, "ExitBeingThrown", null, "", null);


            //end states

            fsm.AddState(STATE_LIE_DOWN, "EnterLieDown", new object[] { "crys_knock_out" }, "ExitLieDown", null, "UpdateLieDown", null);
            fsm.AddState(STATE_HIT_FALL, "EnterFallBack", new object[] { "crys_fall_stand", 1.0f }, "", null, "UpdateFallBack", null);
            fsm.AddState(STATE_WIN, "EnterWin", new object[] { "crys_win_pose", 1f, "cry_jump_down" }, "", null, "UpdateWin", new object[] { "crys_win_pose" });

            fsm.AddState(STATE_OVERHEAD, "EnterOverhead", new object[] { "crys_overhead", 2f, STATE_CROUCH }, "ExitAttack", null, "UpdateOverhead", new object[] { Parameters.GetAttackIndex(150) });

            // The fighter starts in frozen idle.
            fsm.ChangeState(STATE_IDLE_FREEZE);
            // Ten 1×1 boxes parked at int.MinValue, far from any real coordinate, so they overlap
            // nothing until they are moved.
            attackBoxes = new Rectangle[]{
                new Rectangle(int.MinValue,int.MinValue,1,1),
                new Rectangle(int.MinValue,int.MinValue,1,1),    
                new Rectangle(int.MinValue,int.MinValue,1,1),        
                new Rectangle(int.MinValue,int.MinValue,1,1),        
                new Rectangle(int.MinValue,int.MinValue,1,1),        
                new Rectangle(int.MinValue,int.MinValue,1,1),        
                new Rectangle(int.MinValue,int.MinValue,1,1),     
                new Rectangle(int.MinValue,int.MinValue,1,1),
                new Rectangle(int.MinValue,int.MinValue,1,1),
                new Rectangle(int.MinValue,int.MinValue,1,1)              
            };
        }
        #endregion

        #region char-specific states
        /// <summary>
        /// Restores hittability and turns shadow drawing off when the armor state ends, but leaves
        /// superArmorOn set, so the armor lasts beyond its animation.
        /// </summary>
        public void ExitArmorForm()
        {
            shadowDraw = false;
            canBeHit = true;
        }

        public void UpdateArmorForm()
        {
            // Frames 4 to 14 form the active window. Before frame 4 the fighter can still be hit
            // and has no armor.
            if (animCurrentFrame >= 4 && animCurrentFrame < 15)
            {
                // The sound plays only while SFXState is 0, and setting SFXState to 1 stops it
                // repeating on the following frames of the window.
                if (SFXState == 0)
                {
                    SFXState = 1;
                    BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList,BHRoot.GlobalSFXList.Attacks[sfxList[1]],BHSaveLoad.GameData.SFXVol/100f,0f,Match.DeterminePanning(ref Position));
                }
                canBeHit = false;
                superArmorOn = true;
                // The 8-row palette offset shows the armor. UpdateSuperArmor and Reset put the row
                // back.
                paletteRow = originalPaletteRow + 8;
            }
        }

        /// <summary>
        /// Checks run in priority order: supers first, then anti-air, then the QCB moves, and the
        /// first match wins. Every accepted move clears both input queues, so the same presses
        /// can't trigger another special on a later check.
        /// </summary>
        protected override bool StandingSpecialCheck()
        {
            if (superArmorOn)
            {
                // With armor on, three downs within a window of 4 plus button flag 32 or 128 start
                // the spike super. Energy is set to 0, so armor ends on the next UpdateSuperArmor
                // call, where 0 - 0.5 is at or below zero.
                if (input.testDirQueueAlt(SUPER_DOWN_INPUT,4) && (input.testBtnQueue(32, 0) || input.testBtnQueue(128, 0)))
                {
                    // Match.activateSuper records which fighter started the super.
                    Match.activateSuper = (byte)FighterIndex;
                    fsm.ChangeState(STATE_SUPER_SPIKES);
                    input.cleanBtnQueue();
                    input.cleanDirQueue();
                    Energy = 0f;
                    return true;
                }
            }
            else if (SuperToken)
            {
                // Without armor, a held token and the combined motion within a window of 8, plus
                // button flag 64 or 256, start the armor and spend the token. While armor is on
                // this branch is skipped even if a token is held.
                if (input.testDirQueueAlt(SUPER_MOVE_INPUT,8))
                {
                    if (input.testBtnQueue(64, 0) || input.testBtnQueue(256, 0))
                    {
                        Match.activateSuper = (byte)FighterIndex;
                        fsm.ChangeState(STATE_SUPER_ARMOR);
                        input.cleanBtnQueue();
                        input.cleanDirQueue();
                        SuperToken = false;
                        return true;
                    }
                }        
            }
            // Reached whenever no super fired, armored or not. Anti-air can't restart from inside
            // itself, and the light version wins when both buttons are queued.
            if (fsm.State != STATE_ANTI_AIR_LIGHT && fsm.State != STATE_ANTI_AIR_HEAVY && input.testDirQueueAlt(BHMatchInput.Z_FORWARD[0],5))
            {
                if (input.testBtnQueue(32, 0))
                {
                    fsm.ChangeState(STATE_ANTI_AIR_LIGHT);
                    input.cleanBtnQueue();
                    input.cleanDirQueue();
                    return true;
                }
                else if (input.testBtnQueue(128, 0))
                {
                    fsm.ChangeState(STATE_ANTI_AIR_HEAVY);
                    input.cleanBtnQueue();
                    input.cleanDirQueue();
                    return true;
                }
            }
            // One motion serves both moves. Flags 32 and 128 throw the projectile only while proj
            // is inactive and the fighter is not in anti-air. When those fail, flags 64 and 256
            // are still tested for the extend punch, which can't restart from either extend state.
            if (input.testDirQueueAlt(BHMatchInput.QCB, 2))
            {
                if (input.testBtnQueue(32, 0) && !proj.Active
                    && fsm.State != STATE_ANTI_AIR_LIGHT && fsm.State != STATE_ANTI_AIR_HEAVY)
                {
                    fsm.ChangeState(STATE_PROJ_LIGHT);
                    input.cleanBtnQueue();
                    input.cleanDirQueue();
                    return true;
                }
                else if (input.testBtnQueue(128, 0) && !proj.Active
                    && fsm.State != STATE_ANTI_AIR_LIGHT && fsm.State != STATE_ANTI_AIR_HEAVY)
                {
                    fsm.ChangeState(STATE_PROJ_HEAVY);
                    input.cleanBtnQueue();
                    input.cleanDirQueue();
                    return true;
                }
                else if (input.testBtnQueue(64, 0) 
                    && fsm.State != STATE_EXTEND_LIGHT && fsm.State != STATE_EXTEND_HEAVY)
                {
                    fsm.ChangeState(STATE_EXTEND_LIGHT);
                    input.cleanBtnQueue();
                    input.cleanDirQueue();
                    return true;
                }
                else if (input.testBtnQueue(256, 0) 
                    && fsm.State != STATE_EXTEND_LIGHT && fsm.State != STATE_EXTEND_HEAVY)  
                {
                    fsm.ChangeState(STATE_EXTEND_HEAVY);
                    input.cleanBtnQueue();
                    input.cleanDirQueue();
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Clears armor and restores the palette before the base reset, so nothing carries over
        /// into a new round.
        /// </summary>
        public override void Reset()
        {
            superArmorOn = false;
            paletteRow = originalPaletteRow;
            base.Reset();
        }



        /// <summary>
        /// Fires once per attack: the first update at or after frame 6 launches the projectile, and
        /// progProj blocks any more until ExitAttack resets it.
        /// </summary>
        public void UpdateProj(int stateID, bool light)
        {
            if (animCurrentFrame >= 6 && progProj == 0)
            {
                // Spawns at topLeft offset by (22 × Side, 15). Speed is 4 × Side for light and 6 ×
                // Side for heavy, so both the offset and the direction follow Side.
                proj.Activate(
                    topLeft + new Vector2(22 * Side, 15f),
                        light ? 4 * Side : 6 * Side,
                        light ? STATE_PROJ_LIGHT : STATE_PROJ_HEAVY,
                        Side);
                
                progProj++;
                // Light throws pass 1.0 as the sound's fourth argument and heavy throws pass 0.75.
                BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.Attacks[sfxList[1]], BHSaveLoad.GameData.SFXVol / 100f, light ? 1.0f : .75f,Match.DeterminePanning(ref Position));
            }
        }
        /// <summary>
        /// An opponent that is falling or launched is made hittable again so the super can connect.
        /// The base EnterAttack then starts the animation and sets the next state.
        /// </summary>
        public void EnterSuperSpikes(string animation, float rate, int nextState)
        {
            if (opponent.fsm.State == STATE_FALLING || opponent.fsm.State == STATE_HIT_LAUNCHED)
            {
                opponent.canBeHit = true;
            }
            base.EnterAttack(animation, rate, nextState);
        }
        /// <summary>
        /// Runs the normal attack update. Each time attackState reaches 3, both fighters are frozen
        /// for 0.152, attackState goes back to 0, and a falling or launched opponent is made
        /// hittable again.
        /// </summary>
        public void UpdateSuperSpikes(BHAttackParameters atk)
        {
            
            UpdateAttack(atk);
            if (attackState == 3)
            {
                freeze = .152f;
                opponent.freeze = .152f;
                attackState = 0;
                if (opponent.fsm.State == STATE_FALLING || opponent.fsm.State == STATE_HIT_LAUNCHED)
                {
                    opponent.canBeHit = true;
                }
            }
        }
        /// <summary>
        /// Delegates to the base UpdateAttack. The separate name gives the anti-air states their
        /// own hook in BuildFSM.
        /// </summary>
        public void UpdateAntiAir(BHAttackParameters atk)
        {
            base.UpdateAttack(atk);
        }

        /// <summary>
        /// Resets the launch counter before the base exit, so the next projectile attack can fire
        /// again.
        /// </summary>
        public override void ExitAttack()
        {
            progProj = 0;
            base.ExitAttack();
        }
        #endregion

        #region input checking override methods
        /// <summary>
        /// Specials are tested before the base normals, so a special input takes priority over a
        /// plain attack on the same buttons.
        /// </summary>
        public override bool StandingAttackCheck()
        {
            if (StandingSpecialCheck())
                return true;
            else
                return base.StandingAttackCheck();
        }
        /// <summary>
        /// Crouching also uses StandingSpecialCheck, so every special, including both supers, can
        /// start from a crouch.
        /// </summary>
        protected override bool CrouchingAttackCheck()
        {
            if (StandingSpecialCheck())
                return true;
            else
                return base.CrouchingAttackCheck();
        }
        #endregion
        #region AI methods

        /// <summary>
        /// An attack is offered when its MinEnergy is within current energy. Otherwise MinEnergy
        /// equal to Max_Health means it needs a super token, and 3000 means it needs armor on.
        /// Returns true only when the attack was added.
        /// </summary>
        protected override bool AIOffEnergyCheck(BHArtificialIntelligence ai, BHAIAttack attack)
        {
            if (attack.MinEnergy <= Energy)
                ai.attackListToChooseFrom.Add(attack.ID);
            else if (attack.MinEnergy == Max_Health)
            {
                if (!SuperToken) return false;
                ai.attackListToChooseFrom.Add(attack.ID);
            }
            else if (attack.MinEnergy == 3000f)
            {
                if (!superArmorOn) return false;
                ai.attackListToChooseFrom.Add(attack.ID);
            }
            else
                return false;
            return true;
        }

        public override void AIDefenseUpdate(BHArtificialIntelligence ai, BHFakeInput fakeInput, GameTime gameTime)
        {
            base.AIDefenseUpdate(ai, fakeInput, gameTime);
        }

        /// <summary>
        /// Does nothing unless AICheckCanChooseNewAttack allows it. When no attack has been chosen
        /// yet, a list of offensive attack indices is built from the opponent's category.
        /// </summary>
        protected override void AICounterUpdate(BHArtificialIntelligence ai, BHFakeInput fakeInput, GameTime gameTime)
        {
            if (!AICheckCanChooseNewAttack(ai, fakeInput))
                return;
            if (ai.attackChosen < 0)
            {
                // Most categories hand straight over to the offense logic. Only anti-air, low,
                // overhead or jumping, projectile and counter build a counter list here.
                switch (ai.opponentState)
                {
                    case (BHAIOpponentState.Null):
                    case (BHAIOpponentState.Advancing):
                    case (BHAIOpponentState.Retreating):
                    case (BHAIOpponentState.AttackHigh):
                    case (BHAIOpponentState.Falling):
                    case (BHAIOpponentState.Hit):
                    case (BHAIOpponentState.BlockHigh):
                    case (BHAIOpponentState.BlockLow):                 
                    case (BHAIOpponentState.Idle):
                    case (BHAIOpponentState.Crouch):
                    case (BHAIOpponentState.Throw):
                        AIOffenseUpdate(ai,fakeInput,gameTime);
                        return;

                    case (BHAIOpponentState.AttackAA):
                        
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[0]);
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[1]);
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[5]);
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[4]);
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[11]);
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[12]);
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[13]);
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[14]);
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[15]);
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[16]);
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[17]);
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[18]);
                        break;
                    case (BHAIOpponentState.AttackLow):

                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[2]);
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[3]);
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[6]);
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[7]);
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[8]);
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[9]);
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[10]);
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[13]);
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[14]);
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[15]);
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[16]);
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[17]);
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[18]);
                        break;
                    case (BHAIOpponentState.AttackO):
                    case (BHAIOpponentState.Jumping):
                        // Indices 11 and 12 are added with an extra argument of 3 here, and
                        // indices 13 and 14 with 2 in the projectile case below.
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[11], 3);
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[12], 3);
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[13]);
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[14]);
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[15]);
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[16]);
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[17]);
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[18]);
                        break;
                    case (BHAIOpponentState.CreatingProjectile):
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[17]);
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[18]);
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[13],2);
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[14],2);
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[9]);
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[8]);
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[6]);
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[3]);
                        break;
                    case (BHAIOpponentState.Counter):

                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[0]);
                        AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[17]);
                        break;
                }
                // If nothing qualified, for example because every listed attack failed its checks,
                // the AI falls back to the offense logic instead of choosing from an empty list.
                if (ai.attackListToChooseFrom.Count == 0)
                {
                    AIOffenseUpdate(ai, fakeInput, gameTime);
                    return;
                }
                AIChooseAttackID(ai);
            }
            // Runs whether the attack was picked just now or on an earlier call.
            AISelectAnAttack(ai);

        }

        /// <summary>
        /// The base check runs first. Then each active projectile can lower the AI's danger point,
        /// taking X and Y minimums separately, so the danger point only moves toward smaller
        /// coordinates here.
        /// </summary>
        public override void AIOpponentCheck(BHArtificialIntelligence ai, BHFakeInput fakeInput, GameTime gameTime)
        {
            base.AIOpponentCheck(ai, fakeInput, gameTime);
            foreach (BHProjectile p in Projectiles)
            {
                if (p.Active)
                {
                    ai.dangerPoints.X = Math.Min(ai.dangerPoints.X, p.Location.X);
                    ai.dangerPoints.Y = Math.Min(ai.dangerPoints.Y, p.Location.Y);
                }
            }
            // Fills in a category only when the base left it Null, mapping this fighter's own
            // state. States not listed, such as the jump attacks, leave it Null. The armor super
            // is reported as CreatingProjectile.
            if (ai.opponentState == BHAIOpponentState.Null)
            {
                switch (fsm.State)
                {
                    case (STATE_ATK_STAND_LP):
                    case (STATE_ATK_STAND_HP):
                    case (STATE_ATK_STAND_HK):

                    case (STATE_ATK_CROUCH_LP):
                    case (STATE_ATK_CROUCH_HP):

                    case (STATE_EXTEND_LIGHT):
                    case (STATE_EXTEND_HEAVY):
                    case (STATE_SUPER_SPIKES):

                        ai.opponentState = BHAIOpponentState.AttackHigh;
                        break;
                    case (STATE_ATK_STAND_LK):
                    case (STATE_ATK_CROUCH_HK):
                    case (STATE_ATK_CROUCH_LK):
                        ai.opponentState = BHAIOpponentState.AttackLow;
                        break;
                    case (STATE_ANTI_AIR_LIGHT):
                    case (STATE_ANTI_AIR_HEAVY):
                        ai.opponentState = BHAIOpponentState.AttackAA;
                        break;
                    case (STATE_PROJ):
                    case (STATE_PROJ_LIGHT):
                    case (STATE_PROJ_HEAVY):
                        ai.opponentState = BHAIOpponentState.CreatingProjectile;
                        break;
                    case (STATE_SUPER_ARMOR):
                        ai.opponentState = BHAIOpponentState.CreatingProjectile;
                        break;



                }
            }
        }
        #endregion



    }
}
