/*
 * Defines a fighter that extends BHFighterBase with its own special moves: a rock projectile, an
 * anti-air spike, a forward smash with a follow-up, a counter and a super throw. BuildFSM
 * registers each move as a state, giving the names of its enter, exit and update methods and their
 * argument arrays. StandingSpecialCheck reads the input queues and switches the fsm into those
 * states, and both the standing and crouching attack checks try it first. The smashCount and
 * juggleCount fields limit repeated smashes and juggles, and they are cleared by resets, dashes
 * and idle or crouch outside a combo. The AI overrides pick counter attacks and tell an AI
 * opponent which kind of move this fighter is in.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using BattleHighLibrary;
using BattleHighLibrary.Animation;
using BattleHighLibrary.Characters;
using BattleHighLibraryTwo;
using BattleHighSB.Menu;
#endregion

namespace BattleHighSB.Characters.Individual
{
	/// <summary>
	/// This is a game component that implements IUpdateable.
	/// </summary>
	public class BHJiro : BHFighterBase
	{
		#region Constants
		// Character specific
		private const int STATE_START_PROJECTILE_LIGHT = 1030;
		private const int STATE_START_PROJECTILE_HEAVY = 1031;
		private const int STATE_FORWARD_SMASH_LIGHT = 1032;
		private const int STATE_FORWARD_SMASH_HEAVY = 1033;
		private const int STATE_FORWARD_SMASH_FOLLOW_UP = 1034;
		private const int STATE_ANTI_AIR_SPIKE_LIGHT = 1035;
		private const int STATE_ANTI_AIR_SPIKE_HEAVY = 1036;

		/// <summary>
		/// The super states chain together: BuildFSM passes STATE_SUPER_APPEAR to the intro's
		/// EnterAttack as its next state.
		/// </summary>
		private const int STATE_SUPER_INTRO = 1050;
		private const int STATE_SUPER_APPEAR = 1051;
		private const int STATE_SUPER_SUCCESS = 1052;
		#endregion

		#region Variables
		/// <summary>
		/// These two are the only entries in Projectiles. Their Active flags decide whether
		/// StandingSpecialCheck may start the move that launches each one.
		/// </summary>
		private BHProjectile projectileRock;
		private BHProjectile projectileSpike;

		/// <summary>
		/// A direction sequence that StandingSpecialCheck matches against the direction queue
		/// within a window of 10, together with button 512.
		/// </summary>
		private int[] SUPER_MOVE_INPUT;

		/// <summary>
		/// Counts how many times the follow-up has made a launched or falling opponent hittable
		/// again. It stops adding once it reaches 2.
		/// </summary>
		private int juggleCount;
		/// <summary>
		/// Goes up on each forward smash. StandingSpecialCheck allows a new smash only while it is
		/// below 2, so a third smash in a row is refused until the count is cleared.
		/// </summary>
		private int smashCount;
		#endregion

		#region Constructor
		public BHJiro(Game game, 
			BHFighterParameters parameters, 
			BHFighterExtras extras, 
			BHSpriteSheet spritesheet, 
			Texture2D palTexture, 
			Int32 palIndex, 
			Int32 fighterIndex, 
			BHMatchInput input)
			: base(game, parameters, extras, spritesheet, palTexture, palIndex, fighterIndex, input)
		{
			// Check to make sure this is the right character's parameters.
			if (parameters.Name != "Jiro")
			{
				// Everything below assumes this character's attack indices, animations and sounds,
				// so any other parameter set is rejected at construction.
				throw new Exception("Jiro's parameters must be used for his character");
			}

			SUPER_MOVE_INPUT = new int[] { 4, 8, 4, 16 };

			// Each projectile is built once here and reused. Activate re-arms it whenever it is
			// inactive.
			projectileRock = new BHJiroProjectile(this,
				STATE_START_PROJECTILE_LIGHT,
				1.0f,
				5.0f);

			projectileSpike = new BHJiroAntiAir(this,
				STATE_ANTI_AIR_SPIKE_LIGHT,
				1.0f);

			// The rock comes first, so the launch loop in EnterStartProjectile reaches it before
			// the spike.
			this.Projectiles = new BHProjectile[] { projectileRock, projectileSpike };
			
			AddSFX(game, "Jiro");
		}
		#endregion

		#region New Entering/Exiting State Methods
		public override void ResetComboCounter()
		{
			// Both counters are cleared before the base reset, so a new combo starts with the full
			// smash and juggle allowance.
			smashCount = 0;
			juggleCount = 0;
			base.ResetComboCounter();
		}
		/// <summary>
		/// Overridden emthod for when the player is set in the Idle position
		/// </summary>
		/// <param name="idleAnimation"></param>
		/// <param name="rate"></param>
		public override void EnterIdle(String idleAnimation, Single rate)
		{
			// smashCount is cleared only outside a combo, so dropping to idle mid-combo keeps the
			// two-smash limit in force. juggleCount is left as it is here.
			if (this.ComboCounter == 0)
			{
				smashCount = 0;
			}
			base.EnterIdle(idleAnimation, rate);
		}
		/// <summary>
		/// Overriden method for when the player is in the Crouching position
		/// </summary>
		/// <param name="crouchAnimation"></param>
		/// <param name="rate"></param>
		public override void EnterCrouch(String crouchAnimation, Single rate)
		{
			if (this.ComboCounter == 0)
			{
				smashCount = 0;
			}
			base.EnterCrouch(crouchAnimation, rate);
		}
		public override void EnterIntAdvanceDash(String forwardDashAnimation, Single rate)
		{
			// Dashing in either direction clears both counters, whatever the combo state.
			this.smashCount = 0;
			this.juggleCount = 0;
			base.EnterIntAdvanceDash(forwardDashAnimation, rate);
		}
		public override void EnterIntRetreatDash(String backDashAnim, Single rate)
		{
			this.smashCount = 0;
			this.juggleCount = 0;
			base.EnterIntRetreatDash(backDashAnim, rate);
		}
		#endregion
		#region BuildFSM
		/// <summary>
		/// Each argument array must match the named method's parameters in count and order. For
		/// example, { "jiro_forward_smash", 3.0f, 100, 10f, 0.15f } fills EnterForwardSmash(String,
		/// Single, Int32, Single, Single).
		/// </summary>
		protected override void BuildFSM()
		{
			/////////////////
			// Special Moves:
			/////////////////

			fsm.AddState(
				STATE_START_PROJECTILE_HEAVY,
				"EnterStartProjectile",
				new Object[] { "jiro_projectile", 2.0f, 5.0f },
				"ExitStartProjectile",
				null,
				"UpdateStartProjectile",
				null);

			// The light version plays the animation faster (2.5 against 2.0) but gives the rock a
			// lower speed (3 against 5). EnterStartProjectile multiplies that speed by Side.
			fsm.AddState(
				STATE_START_PROJECTILE_LIGHT,
				"EnterStartProjectile",
				new Object[] { "jiro_projectile", 2.5f, 3.0f },
				"ExitStartProjectile",
				null,
				"UpdateStartProjectile",
				null);

			// Light and heavy smashes differ in animation rate (3.0 against 2.0), forward speed
			// (10 against 15) and friction (0.15 against 0.25). Both go to state 100 next.
			fsm.AddState(
				STATE_FORWARD_SMASH_LIGHT,
				"EnterForwardSmash",
				new Object[] { "jiro_forward_smash", 3.0f, 100, 10f, 0.15f },
				"ExitForwardSmash",
				null,
				"UpdateForwardSmash",
				new Object[] { Parameters.GetAttackIndex(STATE_FORWARD_SMASH_LIGHT) });

			fsm.AddState(
				STATE_FORWARD_SMASH_HEAVY,
				"EnterForwardSmash",
				new Object[] { "jiro_forward_smash", 2.0f, 100, 15f, 0.25f },
				"ExitForwardSmash",
				null,
				"UpdateForwardSmash",
				new Object[] { Parameters.GetAttackIndex(STATE_FORWARD_SMASH_HEAVY) });

			// The follow-up updates with the plain UpdateAttack rather than UpdateForwardSmash, so
			// it cannot chain into another follow-up. It shares the smash exit.
			fsm.AddState(
				STATE_FORWARD_SMASH_FOLLOW_UP,
				"EnterForwardSmashFollowUp",
				new Object[] { "jiro_forward_smash2", 2.0f, 100 },
				"ExitForwardSmash",
				null,
				"UpdateAttack",
				new Object[] { Parameters.GetAttackIndex(STATE_FORWARD_SMASH_FOLLOW_UP) });

			// The update arguments pass a rate of 2.5 and the state's own id to the spike's
			// Activate. Light and heavy differ only in that id.
			fsm.AddState(
				STATE_ANTI_AIR_SPIKE_LIGHT,
				"EnterAntiAirSpike",
				new Object[] { "jiro_anti_air", 2.0f, 100 },
				"ExitAttack",
				null,
				"UpdateAntiAirSpike",
				new Object[] { 2.5f, STATE_ANTI_AIR_SPIKE_LIGHT });

			fsm.AddState(
				STATE_ANTI_AIR_SPIKE_HEAVY,
				"EnterAntiAirSpike",
				new Object[] { "jiro_anti_air", 2.0f, 100 },
				"ExitAttack",
				null,
				"UpdateAntiAirSpike",
				new Object[] { 2.5f, STATE_ANTI_AIR_SPIKE_HEAVY });

			fsm.AddState(
				STATE_SUPER_INTRO,
				"EnterAttack",
				new Object[] { "jiro_super_suplex_ground_punch", 2.0f, STATE_SUPER_APPEAR },
				"ExitSuperIntro",
				null,
				"UpdateSuperIntro",
				null);

			fsm.AddState(
				STATE_SUPER_APPEAR,
				"EnterAttack",
				new Object[] { "jiro_super_suplex_ground_appear", 1.75f, 100 },
				"ExitSuperAppear",
				null,
				"UpdateSuper",
				new Object[] { Parameters.GetAttackIndex(STATE_SUPER_APPEAR) });

			// The enter arguments are the attacker's animation, the opponent's animation, the
			// opponent's next state (142) and the rate. The exit receives 142 as its goal state,
			// and the update gets this state id as the throw index.
			fsm.AddState(
				STATE_SUPER_SUCCESS,
				"EnterSuperThrow",
				new Object[] {
					"jiro_super_suplex_throw",
					"jiro_super_suplex_hit",
					142,
                    1.0f
				},
				"ExitSuperThrow",
				new Object[] { 142 },
				"UpdateSuperThrow",
				new Object[] { STATE_SUPER_SUCCESS }
				);

            // CheckForParry always routes into this state.
            fsm.AddState(
               STATE_COUNTER_ENTER,
               "EnterCounter",
               new Object[] {
					"jiro_counter_charge",
					2.5f },
               "ExitCounter",
               null,
               "UpdateCounter",
               new Object[] {
					2,
					11,
					8
				});

            fsm.AddState(
                STATE_COUNTER_PARRY,
                "EnterParry",
                new Object[] { "jiro_counter_parry", 3.0f },
                "ExitParry",
                null,
                "",
                null);

            // This state exits through ExitCounterAttack so the opponent's freeze is cleared along
            // with the normal attack exit.
            fsm.AddState(
               STATE_COUNTER_ATTACK,
               "EnterAttack",
               new Object[] { "jiro_counter_punch", 2.0f, 100 },
               "ExitCounterAttack",
               null,
               "UpdateAttack",
               new Object[] { Parameters.GetAttackIndex(STATE_COUNTER_ATTACK) });

			// The character's states are added before the base states.
			base.BuildFSM();
		}

		public void ExitCounterAttack()
		{
			// Sets opponent.freeze to 0 before the shared attack exit, so the freeze does not
			// outlast the counter punch.
			opponent.freeze = 0;
			this.ExitAttack();
		}

		public void ExitSuperThrow(Int32 goalState)
		{
			// Undoes what EnterSuperThrow set: it returns the stage counter to 0 and drops the
			// unlimited shadow length, then hands the goal state to the base throw exit.
			attackState = 0;
			ShadowLength = 0;
			base.ExitThrow(0.0f, goalState);
		}

		public void EnterSuperThrow(String anim, String oppAnim, Int32 oppNextState, Single rate)
		{
			// Both fighters get grounded set to 3 before the throw starts. attackState is reset
			// after EnterThrow, because UpdateSuperThrow treats stage 0 as the airborne phase.
			this.grounded = 3;
			opponent.grounded = 3;
			EnterThrow(anim, oppAnim, oppNextState, rate);
			attackState = 0;
			// Launches upward and slightly backward (-2 * Side). Speed Y is negative going up,
			// since stage 0 waits until Position.Y reaches LANDING_Y while speed.Y is positive.
			speed.Y = -9.5f;
			speed.X = -2 * Side;
			gravity = 0.40f;
			ShadowLength = double.MaxValue;
		}

		public void ExitSuperAppear()
		{
			// The volume argument scales the saved 0-100 setting to 0-1, so an SFXVol of 80 gives
			// 0.8. This sound plays as the appear state ends.
			BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList,
				BHRoot.GlobalSFXList.Attacks[sfxList[1]],
				BHSaveLoad.GameData.SFXVol / 100f,
				-1.0f,
				BHFighterBase.Match.DeterminePanning(ref Position));
			ExitAttack();
		}
		public override bool CheckForParry()
		{
			// Always diverts into the counter state and reports that a parry is handled.
			fsm.ChangeState(STATE_COUNTER_ENTER);
			return true;
		}

		public void UpdateSuperThrow(Int32 index)
		{
			// The base throw logic runs first. The switch then steps the super through its stages,
			// using attackState as the stage counter.
			base.UpdateThrow(index);

			switch (attackState)
			{
				default:
					break;
				case (0):
					// Stage 0 lasts while airborne. Once landing while falling, all motion stops
					// and the animation jumps to frame 5 at rate 2. Until then, any frame past 3
					// is pulled back to 4, which holds the pose in the air.
					if (Position.Y >= LANDING_Y && speed.Y > 0)
					{
						speed.X = 0f;
						speed.Y = 0f;
						gravity = 0f;
						attackState = 1;
						animTime = 0.0f;
						animCurrentFrame = 5;
						animRate = 2.0f;
					}
					else
					{
						if (animCurrentFrame > 3)
						{
							animCurrentFrame = 4;
							animTime = 0.0f;
						}
					}
					break;
				case (1):
					// The first slam can never knock out. At 400 health the opponent drops to 250,
					// while at 150 or 120 the result is not above 0, so health is set to 1.
					if (opponent.Health - 150 > 0)
					{
						opponent.Health -= 150;
					}
					else
					{
						opponent.Health = 1;
					}
					BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList,
						BHRoot.GlobalSFXList.Attacks["SLAM"],
						BHSaveLoad.GameData.SFXVol / 100f,
						-0.7f,
						BHFighterBase.Match.DeterminePanning(ref Position));
					attackState = 2;
					break;
				case (2):
					// The second hit lands on frame 18 and takes 180 with no floor, so it can
					// finish the opponent. Stage 3 matches no case, so nothing further happens.
					if (animCurrentFrame == 18)
					{
						opponent.Health -= 180;
						BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList,
							BHRoot.GlobalSFXList.Attacks["SLAM"],
							BHSaveLoad.GameData.SFXVol / 100f,
							-0.8f,
							BHFighterBase.Match.DeterminePanning(ref Position));
						attackState = 3;
					}
					break;
			}
		}

		public void ExitSuperIntro()
		{
			// Puts the fighter back at LANDING_Y after UpdateSuperIntro moved it to Y -900, and
			// stops the horizontal drift set there.
			boundingIndex = 0;
			speed.X = 0;
			Position.Y = LANDING_Y;
			ExitAttack();
		}

		public void UpdateSuperIntro()
		{
			// From frame 8 the fighter becomes unhittable, and the sound plays once, guarded by
			// SFXState. Before frame 8, SFXState goes back to 0 so the sound can play again on the
			// next use.
			if (animCurrentFrame >= 8)
			{
				if (SFXState == 0)
				{
					SFXState = SFXState + 1;
					BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList,
						BHRoot.GlobalSFXList.Attacks[sfxList[1]],
						BHSaveLoad.GameData.SFXVol / 100f,
						-1.0f,
						BHFighterBase.Match.DeterminePanning(ref Position));
				}
				canBeHit = false;
				// From frame 11 the held direction steers the fighter while it is off at Y -900:
				// back gives -12 * Side, forward gives 12 * Side, and neither gives 6 * Side.
				if (animCurrentFrame >= 11)
				{
					if (input.isBackDown())
					{
						speed.X = -12 * Side;
					}
					else if (input.isForwardDown())
					{
						speed.X = 12 * Side;
					}
					else
					{
						speed.X = 6 * Side;
					}
					Position.Y = -900;
					animRate = 1f;
				}
			}
			else
			{
				SFXState = 0;
			}
		}

		public void EnterAntiAirSpike(String animation, Single rate, Int32 nextState)
		{
			// Horizontal speed and friction are zeroed so the fighter stays in place during the
			// anti-air.
			speed.X = 0;
			base.friction = 0f;
			EnterAttack(animation, rate, nextState);
		}

		public void UpdateAntiAirSpike(Single rate, Int32 atkState)
		{
			if (this.attackState == 0)
			{
				// The spike launches once, on frame 4, and only if it is not already out. Setting
				// attackState to 1 stops a relaunch while the frame stays at 4. The X offset is
				// (-0.5 * Side + 0.5) * 90, which is 0 when Side is 1 and 90 when Side is -1. The
				// spike appears 167 above Position.
				if (animCurrentFrame == 4 && !projectileSpike.Active)
				{
					BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList,
					BHRoot.GlobalSFXList.Attacks[sfxList[0]],
					BHSaveLoad.GameData.SFXVol / 100f,
					0.0f,
					BHFighterBase.Match.DeterminePanning(ref Position));
					((BHJiroAntiAir)projectileSpike).Activate(
						Position - new Vector2((-0.5f * Side + 0.5f) * 90,
							167),
						rate,
						atkState);
					this.attackState = 1;
				}
			}
		}

		public void EnterForwardSmash(String animation, Single rate, Int32 nextState, Single speed, Single friction)
		{
			// The count goes up before the attack starts. The parameters named speed and friction
			// hide the fields, so the fields are written through this.
			smashCount++;
			EnterAttack(animation, rate, nextState);
			this.speed.X = speed * Side;
			this.friction = friction;
		}

		public override void Reset()
		{
			smashCount = 0;
			juggleCount = 0;
			base.Reset();
		}

		public void UpdateForwardSmash(BHAttackParameters atk)
		{
			// From frame 8, once attackState is past 1, pressing either smash button (32 or 128)
			// switches into the follow-up. Clearing the queue stops that same press from being
			// read again.
			base.UpdateAttack(atk);

			if( animCurrentFrame >= 8 && attackState > 1)
            {
                if (input.testBtnQueue(32, 0) ||
                    input.testBtnQueue(128, 0))
                {
                    fsm.ChangeState(STATE_FORWARD_SMASH_FOLLOW_UP);
                    input.cleanBtnQueue();
                }
            }
		}

		public void EnterForwardSmashFollowUp(String animation, Single rate, Int32 nextState)
		{
			// The follow-up resets smashCount, so two more smashes may follow it. While
			// juggleCount is below 2, an opponent who is falling or launched is made hittable
			// again. On the third follow-up this no longer happens.
			smashCount = 0;

			if (juggleCount < 2)
			{
				if (opponent.fsm.State == STATE_FALLING || opponent.fsm.State == STATE_HIT_LAUNCHED)
				{
					opponent.canBeHit = true;
					juggleCount++;
				}
			}

			EnterAttack(animation, rate, nextState);
		}

		public void ExitForwardSmash()
		{
			base.ExitAttack();
		}

		/// <summary>
		/// Based on the broken back code for throwing a projectile.
		/// </summary>
		/// <param name="animation">The name of the animation.</param>
		/// <param name="rate">The animation rate.</param>
		public void EnterStartProjectile(String animation, Single rate, Single projSpeed)
		{
			// SideCheck runs first so that Side reflects the current facing before the offset and
			// speed use it.
			SideCheck();
			PlayAnimation(animation);
			animRate = rate;
			nextState = STATE_IDLE;
			attackState = 0;
			#region Begin Shooting the Projectile
			// Loop through the projectiles and have one start if not active
			foreach (BHJiroProjectile proj in Projectiles)
			{
				if (!proj.Active)
				{
					// This projectile object is available, so have it fire.
					proj.Activate(Position -
					new Vector2(-99 * (0.5f * Side - 0.5f), 105),
						projSpeed * Side, animRate, fsm.State);
					break;
				}
			}
			BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList,
					BHRoot.GlobalSFXList.Attacks[sfxList[1]],
					BHSaveLoad.GameData.SFXVol / 100f,
					-1.0f,
					BHFighterBase.Match.DeterminePanning(ref Position));
			#endregion
		}


		public void UpdateStartProjectile()
		{
			// The attack sound plays once, on frame 12. Setting attackState to 1 stops a repeat
			// while the frame stays at 12.
			if(animCurrentFrame == 12 && attackState == 0)
			{
				BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList,
						BHRoot.GlobalSFXList.Attacks["ATK1"],
						BHSaveLoad.GameData.SFXVol / 100f,
						0.0f,
						BHFighterBase.Match.DeterminePanning(ref Position));
				attackState = 1;
			}
		}

		public void ExitStartProjectile()
		{
		}


		#endregion

		#region Check Standing Special Moves
		/// <summary>
		/// Prime method to check to see if the player done a special move.
		/// </summary>
		/// <returns>True if the player is performing a Standing Special Move</returns>
		protected override bool StandingSpecialCheck()
		{
			// Moves are tried in order: super, anti-air, forward smash, projectile. The first
			// match switches state, clears both input queues and returns true. The super also
			// records this fighter's index in Match.activateSuper and uses up SuperToken.
			if (SuperToken)
			{
				if (Input.testDirQueueAlt(SUPER_MOVE_INPUT, 10) && Input.testBtnQueue(512, 0))
				{
					BHFighterBase.Match.activateSuper = (byte)FighterIndex;
					fsm.ChangeState(STATE_SUPER_INTRO);
					Input.cleanBtnQueue();
					Input.cleanDirQueue();
					SuperToken = false;
					return true;
				}
			}

			if (!projectileSpike.Active)
			{
				// The anti-air is allowed only while the spike is not out. Button 64 gives the
				// light version and 256 the heavy one.
				if (input.testDirQueueAlt(BHMatchInput.Z_BACK[0], 6))
				{
					if (Input.testBtnQueue(64, 0))
					{
						fsm.ChangeState(STATE_ANTI_AIR_SPIKE_LIGHT);
						Input.cleanBtnQueue();
						Input.cleanDirQueue();
						return true;
					}
					else if (Input.testBtnQueue(256, 0))
					{
						fsm.ChangeState(STATE_ANTI_AIR_SPIKE_HEAVY);
						Input.cleanBtnQueue();
						Input.cleanDirQueue();
						return true;
					}
				}
			}

			// Forward Smash
			if (fsm.State != STATE_FORWARD_SMASH_HEAVY &&
				fsm.State != STATE_FORWARD_SMASH_LIGHT &&
				fsm.State != STATE_FORWARD_SMASH_FOLLOW_UP &&
				Input.testQCF() && smashCount < 2)
			{
				// A smash needs a QCF, fewer than two smashes so far, and no smash already
				// running, so a QCF press during a smash cannot restart it. Button 32 gives the
				// light smash and 128 the heavy one.
				if (Input.testBtnQueue(32, 0))
				{
					fsm.ChangeState(STATE_FORWARD_SMASH_LIGHT);
					Input.cleanBtnQueue();
					Input.cleanDirQueue();
					return true;
				}
				else if (Input.testBtnQueue(128, 0))
				{
					fsm.ChangeState(STATE_FORWARD_SMASH_HEAVY);
					Input.cleanBtnQueue();
					Input.cleanDirQueue();
					return true;
				}
			}

            // Start Projectile
            if (!projectileRock.Active && Input.testQCB())
			{
				// The projectile needs a QCB and the rock not already out, and uses the same two
				// buttons as the smash. If both motions register, the smash wins because it is
				// checked first.
				if (Input.testBtnQueue(32, 0))
				{
					fsm.ChangeState(STATE_START_PROJECTILE_LIGHT);
					Input.cleanBtnQueue();
					Input.cleanDirQueue();
					return true;
				}
				else if (Input.testBtnQueue(128, 0))
				{
					fsm.ChangeState(STATE_START_PROJECTILE_HEAVY);
					Input.cleanBtnQueue();
					Input.cleanDirQueue();
					return true;
				}
			}


			// Returning false lets the caller fall through to the base attack checks.
			return false;
		}
		#endregion

		#region Check Standing Attack Set
		public override bool StandingAttackCheck()
		{
			// Special moves take priority over normal attacks.
			if (StandingSpecialCheck())
				return true;

			return base.StandingAttackCheck();
		}
		#endregion
		#region Check Crouching Attack Set
		protected override bool CrouchingAttackCheck()
		{
			// Crouching uses the same special check, so every special can also be entered from a
			// crouch.
			if (StandingSpecialCheck())
				return true;

			return base.CrouchingAttackCheck();
		}
		#endregion

		#region Artifical Intelligence Methods
		public override void AIDefenseUpdate(BHArtificialIntelligence ai, BHFakeInput fakeInput, GameTime gameTime)
		{
			base.AIDefenseUpdate(ai, fakeInput, gameTime);
		}
		protected override void AICounterUpdate(BHArtificialIntelligence ai, BHFakeInput fakeInput, GameTime gameTime)
		{
			// The AI returns early when it cannot choose a new attack. It builds a new choice list
			// only when no attack has been chosen yet. Passive opponent states hand off to
			// offensive play, and other states add entries by index from ai.offseniveAttacks.
			if (!AICheckCanChooseNewAttack(ai, fakeInput))
			{
				return;
			}

			if (ai.attackChosen < 0)
			{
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
						AIOffenseUpdate(ai, fakeInput, gameTime);
						return;
					case BHAIOpponentState.AttackAA:
						AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[0]);
						AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[2]);
						AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[4]);
						AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[6]);
						AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[7]);
						AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[9]);
						AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[10]);
						AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[11]);
						AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[12]);
						AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[13]);
						AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[14]);
						AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[19], 2);
						break;
					case BHAIOpponentState.AttackHigh:
						AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[2]);
						AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[3]);
						AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[5]);
						AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[9]);
						AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[11]);
						AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[12]);
						AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[13]);
						AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[14]);
						AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[15]);
						AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[16]);
						AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[17]);
						AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[18]);
						AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[19], 2);
						break;
					case BHAIOpponentState.AttackLow:
						AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[1]);
						AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[4]);
						AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[6]);
						AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[7]);
						AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[9]);
						AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[10]);
						AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[13]);
						AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[14]);
						AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[19], 2);
						break;
					case BHAIOpponentState.AttackO:
					case BHAIOpponentState.Jumping:
						AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[3]);
						AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[12], 3);
						AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[11], 3);
						AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[13]);
						AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[14]);
						AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[17]);
						AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[16]);
						AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[19], 2);
						break;
					case BHAIOpponentState.Counter:
						AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[0]);
						AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[9]);
						break;
					case BHAIOpponentState.CreatingProjectile:
						AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[7]);
						AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[6]);
						AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[10]);
						AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[13]);
						AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[14]);
						AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[9]);
						break;
					case BHAIOpponentState.Throw:
						AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[0]);
						AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[2]);
						AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[4]);
						AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[5]);
						AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[6]);
						AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[7]);
						AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[8]);
						AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[9]);
						AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[1]);
						AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[10]);
						AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[11]);
						AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[12]);
						AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[14]);
						AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[15]);
						AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[16]);
						AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[17]);
						AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[18]);
						break;
				}

				// If nothing qualified for the list, the AI falls back to offensive play instead
				// of choosing from an empty list.
				if (ai.attackListToChooseFrom.Count == 0)
				{
					AIOffenseUpdate(ai, fakeInput, gameTime);
					return;
				}

				AIChooseAttackID(ai);
			}

			// This runs whether the attack was picked just now or on an earlier call.
			AISelectAnAttack(ai);
		}

		public override void AIOpponentCheck(BHArtificialIntelligence ai, BHFakeInput fakeInput, GameTime gameTime)
		{
			base.AIOpponentCheck(ai, fakeInput, gameTime);

			foreach (BHProjectile proj in Projectiles)
			{
				if (proj.Active)
				{
					// dangerPoints is lowered component by component to each active projectile's
					// location. Danger (400, 300) with a projectile at (350, 320) becomes (350,
					// 300).
					ai.dangerPoints = new Vector2(Math.Min(ai.dangerPoints.X, proj.Location.X),
						Math.Min(ai.dangerPoints.Y, proj.Location.Y));
				}
			}

			// This only classifies when base.AIOpponentCheck left opponentState at 0. Any state
			// not listed here leaves it at 0.
			if (ai.opponentState == 0)
			{
				switch (fsm.State)
				{
					// anti-airs
					case STATE_ANTI_AIR_SPIKE_LIGHT:
					case STATE_ANTI_AIR_SPIKE_HEAVY:
						ai.opponentState = BHAIOpponentState.AttackAA;
						break;

					// anti-ground standard
					case 124:
					case 125:
					case 127: // f. HP
					case 132:
					case 133:
					// anti-ground special
					case STATE_FORWARD_SMASH_LIGHT:
					case STATE_FORWARD_SMASH_HEAVY:
					case STATE_FORWARD_SMASH_FOLLOW_UP:
						ai.opponentState = BHAIOpponentState.AttackHigh;
						break;

					// projectile
					case STATE_START_PROJECTILE_LIGHT:
					case STATE_START_PROJECTILE_HEAVY:
						ai.opponentState = BHAIOpponentState.CreatingProjectile;
						break;

					// super
					case STATE_SUPER_INTRO:
					case STATE_SUPER_APPEAR:
					case STATE_SUPER_SUCCESS:
						ai.opponentState = BHAIOpponentState.Throw;
						break;

					// anti-ground low
					case 126: // f. LK
					case 134:
					case 135:
						ai.opponentState = BHAIOpponentState.AttackLow;
						break;
				}
			}
		}
		#endregion
	}
}
