/*
 * Implements one playable fighter by filling in the base fighter's hooks. The constructor checks
 * the parameter set, builds the super-move input sequences and creates the two projectiles.
 * BuildFSM binds every state ID to enter, exit and update handler names with their argument
 * arrays. The attack checks for both standing and crouching run StandingSpecialCheck first, and it
 * switches the state machine when an input sequence and button match. The special update handlers
 * then use animation-frame thresholds and progress counters so each effect fires once per state
 * entry. ExitAttack, EnterIdle and EnterThrow reset those counters, and the AI overrides classify
 * this fighter's states and pick counter-attacks by the opponent's state.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using BattleHighLibrary.Animation;


using BattleHighLibrary.Characters;
using BattleHighLibraryTwo;


namespace BattleHighSB.Characters.Individual
{
	public class BHBryan : BHFighterBase
	{
		// SPECIAL MOVE INPUTS
		private readonly int[] SUPER_MOVE_INPUT;
		
		/// <summary>
		/// Negative and not registered as a state in BuildFSM. It is only the key for the attack
		/// parameters that both anti-air states pass to UpdateAttack, and it is tested in
		/// StandingSpecialCheck and AIOpponentCheck.
		/// </summary>
		const int STATE_ANTI_AIR = -6000;
		const int STATE_ANTI_AIR_LIGHT = 6000;
		const int STATE_ANTI_AIR_HEAVY = 6001;
		const int STATE_PROJ_LIGHT = 6010;
		const int STATE_PROJ_HEAVY = 6011;
		/// <summary>
		/// Only the attempt state is entered from input. STATE_SLAM_THROW is registered with the
		/// throw handlers, and the AI classifies both as a throw.
		/// </summary>
		const int STATE_SLAM_THROW_ATTEMPT = 6020;
		const int STATE_SLAM_THROW = 6021;
		const int STATE_SUPER_COMBO = 6030;
		const int STATE_SUPER_COMBO_MAC = 6031;
		/// <summary>
		/// The three super keys are attack-parameter lookups for the super's stages, used in order
		/// MAC, AXE, SAW by UpdateSuperAttack.
		/// </summary>
		const int STATE_SUPER_COMBO_AXE = 6032;
		const int STATE_SUPER_COMBO_SAW = 6033;

		/// <summary>
		/// Counts anti-air entries since the fighter last entered idle. ExitAttack does not reset
		/// it, only EnterIdle does, so the limit of two in StandingSpecialCheck spans chained
		/// anti-airs: after two in a row without idling, a third is refused.
		/// </summary>
		private int progressAntiAir = 0;
		/// <summary>
		/// Goes from 0 to 1 once the projectile is launched in the current attack, which keeps
		/// UpdateProjectile from launching it again. ExitAttack sets it back to 0.
		/// </summary>
		private int progressProjectile = 0;

		/// <summary>
		/// Activated in EnterAntiAir and destroyed in ExitAntiAir, so it lives only while an
		/// anti-air state is active.
		/// </summary>
		private readonly BHBryAntiAir projAntiAir;
		private readonly BHBryProjectile proj;

		private readonly int[] SUPER_MOVE_ALT;

		/// <summary>
		/// Stays 0 while the opponent's frames are kept in step with the front throw, and becomes 1
		/// once the opponent is sent to fall-land. EnterThrow resets it.
		/// </summary>
		private int progressFrontThrow;
		/// <summary>
		/// Stage of the super combo. Stages 0 to 2 select the attack parameters directly, and
		/// stages 3 to 10 keep using the last set. ExitAttack resets it.
		/// </summary>
		private int progressSuper;

		public BHBryan(Game game, BHFighterParameters parameters, BHFighterExtras extras, BHSpriteSheet spritesheet, Texture2D palTexture, int palIndex, int fighterIndex, BHMatchInput input)
			: base(game, parameters, extras, spritesheet, palTexture, palIndex, fighterIndex, input)
		{
			// Throws before any other setup when the parameter set's Name differs, so a mismatched
			// set never reaches BuildFSM's attack-index lookups.
			if (parameters.Name != "Bryan")
				throw new Exception("bry's parameters must be used for his character");

			SUPER_MOVE_INPUT = new int[7] { 4, 20, 16, 20, 4, 12, 8 };
			SUPER_MOVE_ALT = new int[4] { 4, 16, 4, 8 };

			projAntiAir = new BHBryAntiAir(this, STATE_ANTI_AIR_LIGHT, 2f);
			proj = new BHBryProjectile(this);
			// Both projectiles are exposed through Projectiles, which AIOpponentCheck iterates to
			// update danger points.
			Projectiles = new BHProjectile[] { projAntiAir, proj};

			// Entries are referenced by position: index 1 in EnterAntiAir, and indices 2 and 3 in
			// the super stages. Reordering the list changes which sound each move plays.
			sfxList = new string[4] { "Lift", "Shield", "Metal", "Chainsaw" };
			AddSFX(game, "Bryan");
		}

		protected override void BuildFSM()
		{
			// AddState takes the state ID, the enter handler name and its arguments, the exit
			// handler name and its arguments, then the update handler name and its arguments. Each
			// argument array must match the named method's parameters, e.g. the four-element array
			// for EnterAntiAir matches (string, float, int, BHAttackParameters).
			fsm.AddState(100, "EnterIdle", new object[2] { "bry_stance", 1f }, "ExitIdle", null, "UpdateIdle", null);
			// State 99 uses the same idle animation as 100 but has no exit handler and uses
			// UpdateIdleFreeze. It is the state the machine starts in.
			fsm.AddState(99, "EnterIdle", new object[2] { "bry_stance", 1f }, "", null, "UpdateIdleFreeze", null);
			fsm.AddState(101, "EnterAdvance", new object[2] { "bry_walk_forward", 1f }, "ExitWalk", null, "UpdateWalk", null);
			fsm.AddState(102, "EnterRetreat", new object[2] { "bry_walk_backward", 1f }, "ExitWalk", null, "UpdateWalk", null);
			// The negative IDs register a second pair of dash states next to 103/104, each with
			// its own enter, exit and update handlers and a landing animation argument.
			fsm.AddState(-103, "EnterIntAdvanceDash", new object[2] { "bry_dash_forward", 2f }, "ExitIntDash", null , "UpdateIntDash", new object[1] { "bry_jump_down" });
			fsm.AddState(-104, "EnterIntRetreatDash", new object[2] { "bry_dash_backward", 2f }, "ExitIntDash", null, "UpdateIntDash", new object[1] { "bry_jump_down" });
			fsm.AddState(105, "EnterVerticalJump", new object[2] { "bry_jump_up", 1.5f }, "", null, "UpdateJump", new object[1] { "bry_jump_down" });
			fsm.AddState(106, "EnterAdvanceJump", new object[2] { "bry_jump_forward", 1.5f }, "", null, "UpdateJump", new object[1] { "bry_jump_down" });
			fsm.AddState(107, "EnterRetreatJump", new object[2] { "bry_jump_backward", 1.5f }, "", null, "UpdateJump", new object[1] { "bry_jump_down" });
			fsm.AddState(103, "EnterAdvanceDash", new object[2] { "bry_dash_forward", 2f }, "", null , "UpdateDash", null);
			fsm.AddState(104, "EnterRetreatDash", new object[2] { "bry_dash_backward", 2f }, "", null, "UpdateDash", null);
			fsm.AddState(109, "EnterCrouch", new object[2] { "bry_crouch", 1f }, "", null, "UpdateCrouch", null);
			
			fsm.AddState(108, "EnterCrouchDown", new object[2] { "bry_crouch_down", 2f }, "ExitCrouchTransition", null, "UpdateCrouch", null);
			fsm.AddState(110, "EnterCrouchUp", new object[2] { "bry_crouch_up", 2f }, "ExitCrouchTransition", null, "StandingAttackCheck", null);
			
			// Attack enter arguments are animation, rate and next state: 100 for standing moves,
			// 109 for crouching ones, and -2 for jump attacks. The update argument is this
			// character's attack parameters, looked up by the state's own ID.
			fsm.AddState(124, "EnterAttack", new object[3] { "bry_stand_LP1", 3f, 100 }, "ExitAttack", null, "UpdateAttack", new object[1] { Parameters.GetAttackIndex(124) });
			fsm.AddState(125, "EnterAttack", new object[3] { "bry_stand_HP", 3f, 100 }, "ExitAttack", null, "UpdateAttack", new object[1] { Parameters.GetAttackIndex(125) });
			fsm.AddState(126, "EnterAttack", new object[3] { "bry_stand_LK", 3.2f, 100 }, "ExitAttack", null, "UpdateAttack", new object[1] { Parameters.GetAttackIndex(126) });
			fsm.AddState(127, "EnterAttack", new object[3] { "bry_stand_HK", 3.2f, 100 }, "ExitAttack", null, "UpdateAttack", new object[1] { Parameters.GetAttackIndex(127) });
			fsm.AddState(132, "EnterAttack", new object[3] { "bry_crouch_LP", 3f, 109 }, "ExitAttack", null, "UpdateAttack", new object[1] { Parameters.GetAttackIndex(132) });
			fsm.AddState(134, "EnterAttack", new object[3] { "bry_crouch_LK", 3f, 109 }, "ExitAttack", null, "UpdateAttack", new object[1] { Parameters.GetAttackIndex(134) });
			fsm.AddState(133, "EnterAttack", new object[3] { "bry_crouch_HP", 1.6f, 109 }, "ExitAttack", null, "UpdateAttack", new object[1] { Parameters.GetAttackIndex(133) });
			fsm.AddState(135, "EnterAttack", new object[3] { "bry_crouch_HK", 3f, 109 }, "ExitAttack", null, "UpdateAttack", new object[1] { Parameters.GetAttackIndex(135) });
			fsm.AddState(131, "EnterAttack", new object[3] { "bry_jump_LK", 3f, -2 }, "ExitAttack", null, "UpdateJumpAttack", new object[1] { Parameters.GetAttackIndex(131) });
			fsm.AddState(130, "EnterAttack", new object[3] { "bry_jump_HK", 2f, -2 }, "ExitAttack", null, "UpdateJumpAttack", new object[1] { Parameters.GetAttackIndex(130) });
			fsm.AddState(128, "EnterAttack", new object[3] { "bry_jump_LP", 2f, -2 }, "ExitAttack", null, "UpdateJumpAttack", new object[1] { Parameters.GetAttackIndex(128) });
			fsm.AddState(129, "EnterAttack", new object[3] { "bry_jump_HP", 2f, -2 }, "ExitAttack", null, "UpdateJumpAttack", new object[1] { Parameters.GetAttackIndex(129) });
			// The anti-air enter handler gets the parameters keyed by the light or heavy ID, and
			// their ID selects the projectile and sound variant. Both states share the parameters
			// keyed by STATE_ANTI_AIR for UpdateAttack.
			fsm.AddState(STATE_ANTI_AIR_LIGHT, "EnterAntiAir", new object[4] { "bry_anti_air", 2f, 100, Parameters.GetAttackIndex(STATE_ANTI_AIR_LIGHT) }, "ExitAntiAir", null, "UpdateAttack", new object[1] { Parameters.GetAttackIndex(STATE_ANTI_AIR) });
			fsm.AddState(STATE_ANTI_AIR_HEAVY, "EnterAntiAir", new object[4] { "bry_anti_air", 2f, 100, Parameters.GetAttackIndex(STATE_ANTI_AIR_HEAVY) }, "ExitAntiAir", null, "UpdateAttack", new object[1] { Parameters.GetAttackIndex(STATE_ANTI_AIR) });
			// The super's update gets three parameter sets, which UpdateSuperAttack indexes with
			// progressSuper capped at 2.
			fsm.AddState(STATE_SUPER_COMBO, "EnterAttack", new object[3] { "bry_super_massacre", 2f, 100 }, "ExitAttack", null, "UpdateSuperAttack", new object[1] { new BHAttackParameters[3] { Parameters.GetAttackIndex(STATE_SUPER_COMBO_MAC), Parameters.GetAttackIndex(STATE_SUPER_COMBO_AXE), Parameters.GetAttackIndex(STATE_SUPER_COMBO_SAW) } });
			// Both projectile states play the same animation. Their update gets true for the light
			// trajectory and false for the heavy one.
			fsm.AddState(STATE_PROJ_LIGHT, "EnterAttack", new object[3] { "bry_projectile", 2f, 100 }, "ExitAttack", null, "UpdateProjectile", new object[2] { Parameters.GetAttackIndex(STATE_PROJ_LIGHT), true });
			fsm.AddState(STATE_PROJ_HEAVY, "EnterAttack", new object[3] { "bry_projectile", 2f, 100 }, "ExitAttack", null, "UpdateProjectile", new object[2] { Parameters.GetAttackIndex(STATE_PROJ_HEAVY), false });
		
			fsm.AddState(112, "EnterBlock", new object[2] { "bry_stand_guard_hit", 100 }, "ExitBlock", null, "UpdateBlock", new object[2] { "bry_stand_guard_hit", "bry_crouch_guard_hit" });
			fsm.AddState(113, "EnterBlock", new object[2] { "bry_crouch_guard_hit", 109}, "ExitBlock", null, "UpdateBlock", new object[2] { "bry_stand_guard_hit", "bry_crouch_guard_hit" });
			
			fsm.AddState(121, "EnterHitAir", new object[1] { "bry_hit_jump_down" }, "", null, "", null);

			fsm.AddState(119, "EnterHitGround", new object[3] { "bry_hit_crouch", "bry_hit_crouch", 109 }, "ExitHit", null, "", null);
			fsm.AddState(115, "EnterHitGround", new object[3] { "bry_hit_high", "bry_hit_low", 100 }, "ExitHit", null, "", null);
			
			fsm.AddState(143, "EnterRecover", new object[1] { 100 }, "", null, "", null);
			fsm.AddState(144, "EnterRecover", new object[1] { 109 }, "", null, "", null);
			fsm.AddState(145, "EnterAirRecover", new object[1] { "bry_jump_down" }, "", null, "UpdateJump", new object[1] { "bry_jump_down" });

			fsm.AddState(118, "EnterTrip", new object[2] { "bry_fall_sweep", 3f }, "", null, "", null);
			fsm.AddState(146, "EnterFallLand", new object[2] { "bry_slam", 2.5f }, "", null, "", null);
			fsm.AddState(147, "EnterFall", new object[2] { "bry_fall_jump", 2f }, "", null, "UpdateFall", null);
			fsm.AddState(140, "EnterGetUp", new object[2] { "bry_getup", 2f }, "ExitGetUp", null, "UpdateGetUp", null);
			fsm.AddState(122, "EnterLaunch", new object[2] { "bry_hit_launch", 2.5f }, "", null, "UpdateFall", null);
			
			// State 136 looks up attack parameters keyed 148 rather than its own ID, as state 151
			// uses key 150 further down.
			fsm.AddState(136, "EnterAttack", new object[3] { "bry_throw_whiff", 2.25f, 100 }, "ExitAttack", null, "UpdateAttack", new object[1] { Parameters.GetAttackIndex(148) });
			fsm.AddState(STATE_SLAM_THROW_ATTEMPT, "EnterAttack", new object[3] { "bry_throw_whiff", 1.75f, 100 }, "ExitAttack", null, "UpdateAttack", new object[1] { Parameters.GetAttackIndex(STATE_SLAM_THROW_ATTEMPT) });
			// The slam throw sends the opponent to 146 (fall-land) and passes its own ID to
			// UpdateThrow. The front throws 160/161 pass -1 as the opponent's next state because
			// UpdateFrontThrow moves the opponent to fall-land itself.
			fsm.AddState(STATE_SLAM_THROW, "EnterThrow", new object[4]{ "bry_throw_back", "bry_throw_back_fall", 146, 2f }, "ExitThrow", new object[2]{ 200f, 146 }, "UpdateThrow", new object[1] { STATE_SLAM_THROW });
			
			fsm.AddState(160, "EnterThrow", new object[4]{ "bry_throw_front", "bry_throw_front_fall", -1, 2f }, "ExitThrow", new object[2]{ 50f, 146 }, "UpdateFrontThrow", new object[1] { 160 });
			fsm.AddState(161, "EnterThrow", new object[4]{ "bry_throw_front", "bry_throw_front_fall", -1, 2f }, "ExitThrow", new object[2]{ 50f, 146 }, "UpdateFrontThrow", new object[1] { 161 });
			fsm.AddState(170, "EnterBeingThrown", null, "ExitBeingThrown", null, "", null);
			fsm.AddState(142, "EnterLieDown", new object[1] { "bry_knock_out" }, "ExitLieDown", null, "UpdateLieDown", null);
			
			fsm.AddState(123, "EnterFallBack", new object[2] { "bry_fall_stand", 1f }, "", null, "UpdateFallBack", null);
			fsm.AddState(139, "EnterWin", new object[3] { "bry_win_pose", 1f, "bry_jump_down" }, "", null, "UpdateWin", new object[1] { "bry_win_pose" });
			
			fsm.AddState(151, "EnterOverhead", new object[3]{ "bry_overhead", 2f, 100 }, "ExitAttack", null, "UpdateOverhead", new object[1] { Parameters.GetAttackIndex(150) });

			// The machine starts in state 99 only after every state above has been added.
			fsm.ChangeState(99);

			// Each of the ten attack boxes starts as a 1x1 rectangle at int.MinValue coordinates,
			// far from any on-screen position.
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
				new Rectangle(int.MinValue, int.MinValue, 1, 1)
			};
		}

		/// <summary>
		/// Clearing the super and projectile progress here means the next entry into either state
		/// starts again from stage 0. ExitAntiAir also ends here after destroying its projectile.
		/// </summary>
		public override void ExitAttack()
		{
			ShadowLength = 0d;
			progressSuper = 0;
			progressProjectile = 0;

			base.ExitAttack();
		}

		public void ExitAntiAir()
		{
			projAntiAir.Destroy();
			ExitAttack();
		}

		public void EnterAntiAir(string anim, float rate, int nextState, BHAttackParameters atk)
		{
			progressAntiAir++;

			EnterAttack(anim, rate, nextState);
			// The anti-air projectile starts at the fighter's Position, using the same rate as the
			// animation and the ID of the light or heavy parameters.
			projAntiAir.Activate(Position, rate, atk.ID);

			// The saved SFX volume is divided by 100 to give a 0 to 1 scale. The argument after it
			// is 0 for the light ID and -0.2 for the heavy one, and the panning comes from the
			// fighter's position.
			BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.Attacks[sfxList[1]], BattleHighSB.Menu.BHSaveLoad.GameData.SFXVol / 100f, atk.ID == STATE_ANTI_AIR_LIGHT ? 0 : -0.2f, Match.DeterminePanning(ref Position));
		}

		public override void EnterIdle(string idleAnimation, float rate)
		{
			// Returning to idle is the only point where the anti-air chain limit resets.
			progressAntiAir = 0;
			base.EnterIdle(idleAnimation, rate);
		}

		/// <summary>
		/// Empty override, so state 140 does no per-update work beyond its enter and exit handlers.
		/// </summary>
		public override void UpdateGetUp()
		{
		}

		public override void EnterThrow(string anim, string opponentAnim, int oppNextState, float rate)
		{
			progressFrontThrow = 0;
			base.EnterThrow(anim, opponentAnim, oppNextState, rate);
		}

		public override void UpdateThrow(int index)
		{
			// From slam frame 8 on, the opponent is forced into fall-land. Checking the opponent's
			// current state makes this happen once, after which the else branch runs the base
			// throw logic again. Before frame 8, and for every other throw state, only the base
			// logic runs.
			if (fsm.State == STATE_SLAM_THROW && animCurrentFrame >= 8 && opponent.fsm.State != STATE_FALL_LAND)
				opponent.fsm.ChangeState(STATE_FALL_LAND);
			else
				base.UpdateThrow(index);
		}

		public void UpdateFrontThrow(int i)
		{
			// Front throw IDs 160/161 are not the slam ID, so this call always takes the base
			// throw path before the frame syncing below.
			UpdateThrow(i);

			if (progressFrontThrow == 0)
			{
				if (animCurrentFrame >= 20)
				{
					opponent.fsm.ChangeState(STATE_FALL_LAND);
					progressFrontThrow = 1;
				}
				else
					opponent.animCurrentFrame = animCurrentFrame % 9;
			}
		}

		public void UpdateProjectile(BHAttackParameters atk, bool light)
		{
			UpdateAttack(atk);

			// Launches once, on the first update at or past frame 9.
			if (animCurrentFrame >= 9 && progressProjectile == 0)
			{
				// Spawns 99 units ahead of topLeft, mirrored by Side, and 25 units down. The light
				// version moves at (8, -2) and the heavy at (5, -10), with X also multiplied by
				// Side, and the projectile receives the matching state ID.
				proj.Activate(topLeft + new Vector2(99 * Side, 25), light ? new Vector2(8 * Side, -2) : new Vector2(5 * Side, -10), light ? STATE_PROJ_LIGHT : STATE_PROJ_HEAVY , Side);
				progressProjectile = 1;
			}
		}

		public void UpdateAntiAir(BHAttackParameters atk)
		{
			UpdateAttack(atk);
		}

		public void UpdateSuperAttack(BHAttackParameters[] atks)
		{
			// prevent fall attacks from juggling
			if (opponent.fsm.State == STATE_FALLING || opponent.fsm.State == STATE_HIT_LAUNCHED)
			{
				opponent.canBeHit = true;
			}


			// Runs on every update of the super, replacing the double.MaxValue set when the super
			// was activated.
			ShadowLength = 100;

			// Stage 0 uses the MAC parameters, stage 1 the AXE ones, and stage 2 and every later
			// stage the SAW ones.
			UpdateAttack(atks[Math.Min(2, progressSuper)]);

			if (progressSuper == 0)
			{
				// Until frame 9 of the opening stage the fighter cannot be hit and animates at
				// rate 3. After that it can be hit and animates at rate 2.
				if (animCurrentFrame <= 9)
				{
					canBeHit = false;
					animRate = 3;
				}
				else
				{
					canBeHit = true;
					animRate = 2;
				}

				// Frame 14 starts stage 1 and frame 22 starts stage 2. Each stage change clears
				// attackState, and the final branch depends on that.
				if (animCurrentFrame >= 14)
				{
					BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.Attacks[sfxList[2]], BattleHighSB.Menu.BHSaveLoad.GameData.SFXVol / 100f, 0.2F, Match.DeterminePanning(ref Position));

					progressSuper = 1;
					attackState = 0;
				}
			}
			else if (progressSuper == 1)
			{
				if (animCurrentFrame >= 22)
				{
					BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.Attacks[sfxList[2]], BattleHighSB.Menu.BHSaveLoad.GameData.SFXVol / 100f, -0.1f, Match.DeterminePanning(ref Position));
					progressSuper = 2;
					attackState = 0;

					// prevent fall attacks from juggling
					if (opponent.fsm.State == STATE_HIT_LAUNCHED || opponent.fsm.State == STATE_FALLING)
					{
						opponent.canBeHit = true;
					}
				}
			}
			else if (progressSuper == 2)
			{
				// At frame 25 the combo reaches stage 3 and plays sfxList[3]. From there on, only
				// attackState moves the stage forward.
				if (animCurrentFrame >= 25)
				{
					progressSuper = 3;
					BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.Attacks[sfxList[3]], BattleHighSB.Menu.BHSaveLoad.GameData.SFXVol / 100f, -0.0f, Match.DeterminePanning(ref Position));

					attackState = 0;

					// prevent fall attacks from juggling
					if (opponent.fsm.State == STATE_HIT_LAUNCHED || opponent.fsm.State == STATE_FALLING)
					{
						opponent.canBeHit = true;
					}
				}
			}
			else if (progressSuper < 10 && attackState == 3)
			{
				attackState = 0;
				progressSuper++;

				// prevent fall attacks from juggling
				if (opponent.fsm.State == STATE_HIT_LAUNCHED || opponent.fsm.State == STATE_FALLING)
				{
					opponent.canBeHit = true;
				}
			}
		}

		/// <summary>
		/// Checks specials in a fixed priority: super, anti-air, projectile, slam. The first match
		/// changes state, empties both input queues and returns true.
		/// </summary>
		protected override bool StandingSpecialCheck()
		{
			// SUPER
			if (SuperToken)
			{
				// Either direction sequence within a window of 8 counts. The two accepted buttons
				// below have identical effects.
				if (input.testDirQueueAlt(SUPER_MOVE_INPUT, 8) || input.testDirQueueAlt(SUPER_MOVE_ALT, 8))
				{
					if (input.testBtnQueue(64, 0))
					{
						// Records which fighter activated the super. SuperToken is cleared, so the
						// super cannot be entered again until the token is set once more.
						Match.activateSuper = (byte)FighterIndex;
						fsm.ChangeState(STATE_SUPER_COMBO);
						input.cleanBtnQueue();
						input.cleanDirQueue();

						ShadowLength = double.MaxValue;
						SuperToken = false;

						return true;
					}
					else if (input.testBtnQueue(256, 0))
					{
						Match.activateSuper = (byte)FighterIndex;
						fsm.ChangeState(STATE_SUPER_COMBO);
						input.cleanBtnQueue();
						input.cleanDirQueue();

						ShadowLength = double.MaxValue;
						SuperToken = false;

						return true;
					}
				}
			}

			// ANTI AIR
			if (progressAntiAir < 2 && fsm.State != STATE_ANTI_AIR && fsm.State != STATE_ANTI_AIR_HEAVY && fsm.State != STATE_ANTI_AIR_LIGHT)
			{
				if (input.testDirQueueAlt(BHMatchInput.Z_FORWARD[0], 5))
				{
					if (input.testBtnQueue(64, 0))
					{
						fsm.ChangeState(STATE_ANTI_AIR_LIGHT);

						input.cleanBtnQueue();
						input.cleanDirQueue();

						return true;
					}
					else if (input.testBtnQueue(256, 0))
					{
						fsm.ChangeState(STATE_ANTI_AIR_HEAVY);

						input.cleanBtnQueue();
						input.cleanDirQueue();

						return true;
					}
				}
			}

			// PROJECTILE
			if (input.testDirQueueAlt(BHMatchInput.QCF, 2))
			{
				if (input.testBtnQueue(32, 0))
				{
					fsm.ChangeState(STATE_PROJ_LIGHT);
					
					input.cleanBtnQueue();
					input.cleanDirQueue();

					return true;
				}
				else if (input.testBtnQueue(128, 0))
				{
					fsm.ChangeState(STATE_PROJ_HEAVY);
					
					input.cleanBtnQueue();
					input.cleanDirQueue();

					return true;
				}
			}

			// SLAM
			if (input.testDirQueueAlt(BHMatchInput.HCB, 9))
			{
				if (input.testBtnQueue(512, 0))
				{
					fsm.ChangeState(STATE_SLAM_THROW_ATTEMPT);

					input.cleanBtnQueue();
					input.cleanDirQueue();

					return true;
				}
			}

			return false;
		}

		public override bool StandingAttackCheck()
		{
			// Running the special check before the normal attacks lets a matched special take
			// priority over a normal attack.
			if (StandingSpecialCheck())
				return true;

			return base.StandingAttackCheck();
		}
		protected override bool CrouchingAttackCheck()
		{
			// Crouching uses the same special list, so every special can also be entered from a
			// crouch.
			if (StandingSpecialCheck())
				return true;

			return base.CrouchingAttackCheck();
		}



		protected override void AICounterUpdate(BHArtificialIntelligence ai, BHFakeInput fakeInput, GameTime gameTime)
		{
			// Leaves immediately when the AI may not pick a new attack yet. If an attack is
			// already chosen (attackChosen at 0 or above), the candidate list is skipped and
			// AISelectAnAttack runs.
			if (!AICheckCanChooseNewAttack(ai, fakeInput))
				return;

			if (ai.attackChosen < 0)
			{
				// Passive or neutral opponent states go straight to the offence logic. The other
				// states offer candidates from offseniveAttacks by index, each one subject to
				// AICheckToAddAttackToChoiceList.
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
						{
							AIOffenseUpdate(ai, fakeInput, gameTime);
							return;
						}
					case BHAIOpponentState.AttackAA:
						{
							AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[ 1]); // stand jab
							AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[ 0]); // crouch jab
							AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[15]); // special anti air
							AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[11]); // crouch far kick
							AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[12]); // stand far kick
							AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[ 7]); // back throw
							AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[10]); // crouching short kick
							AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[16]); // stand med kick
							AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[13]); // jump short kick
							AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[14]); // jump med kick
							break;
						}
					case BHAIOpponentState.AttackHigh:
						{
							AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[16]); // stand med kick
							AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[ 1]); // stand jab
							AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[ 0]); // crouch jab
							AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[15]); // special anti air
							AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[ 8]); // stand medium punch
							AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[ 3]); // close crouch medium punch
							AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[ 7]); // back throw
							AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[13]); // jump short kick
							AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[14]); // jump med kick
							break;
						}
					case BHAIOpponentState.AttackLow:
						{
							AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[ 2]); // crouch medium punch
							AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[ 6]); // crouch medium kick
							AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[ 8]); // stand medium punch
							AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[10]); // crouching short kick
							AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[16]); // stand med kick
							AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[11]); // crouch far kick
							AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[12]); // stand far kick
							break;
						}
					case BHAIOpponentState.AttackO:
					case BHAIOpponentState.Jumping:
						{
							AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[13]); // jump short kick
							AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[14]); // jump med kick
							AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[16]); // stand med kick
							AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[11]); // crouch far kick
							AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[12]); // stand far kick
							break;
						}
					case BHAIOpponentState.Counter:
						{
							AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[ 0]); // crouch jab
							AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[15]); // special anti air
							break;
						}
					case BHAIOpponentState.CreatingProjectile:
						{
							AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[10]); // crouching short kick
							AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[ 1]); // stand jab
							AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[13]); // jump short kick
							AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[14]); // jump med kick
							AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[11]); // crouch far kick
							AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[12]); // stand far kick
							break;
						}
					case BHAIOpponentState.Throw:
						{
							AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[ 0]); // crouch jab
							AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[15]); // special anti air
							AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[11]); // crouch far kick
							AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[12]); // stand far kick
							AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[ 7]); // back throw
							AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[ 3]); // close crouch medium punch
							AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[ 8]); // stand medium punch
							AICheckToAddAttackToChoiceList(ai, ai.offseniveAttacks[ 6]);  // crouch/stand medium kick
							break;
						}
					default:
						{
							break;
						}
				}

				// Falls back to offence when no candidate was accepted. Otherwise an attack ID is
				// picked from the list before the selection step below.
				if (ai.attackListToChooseFrom.Count == 0)
				{
					AIOffenseUpdate(ai, fakeInput, gameTime);
					return;
				}
				else
					BHFighterBase.AIChooseAttackID(ai);
			}

			AISelectAnAttack(ai);
		}

		public override void AIOpponentCheck(BHArtificialIntelligence ai, BHFakeInput fakeInput, GameTime gameTime)
		{
			base.AIOpponentCheck(ai, fakeInput, gameTime);

			// Lowers the AI's X and Y danger values separately to the smallest coordinates of any
			// active projectile. For example, projectiles at (300,100) and (200,150) give
			// (200,100) when the starting values are larger.
			foreach (BHProjectile proj in Projectiles)
			{
				if (proj.Active)
				{
					ai.dangerPoints.X = Math.Min(ai.dangerPoints.X, proj.Location.X);
					ai.dangerPoints.Y = Math.Min(ai.dangerPoints.Y, proj.Location.Y);
				}
			}

			// Only when the base check left the state unclassified is this fighter's own FSM state
			// mapped to an AI category. Jump attacks 128 to 131 and any unlisted state stay Null.
			if (ai.opponentState == BHAIOpponentState.Null)
			{
				switch(fsm.State)
				{
					case STATE_ANTI_AIR_HEAVY:
					case STATE_ANTI_AIR_LIGHT:
					case STATE_ANTI_AIR:
						{
							ai.opponentState = BHAIOpponentState.AttackAA;
							break;
						}
					case STATE_SUPER_COMBO:
					case STATE_SUPER_COMBO_AXE:
					case STATE_SUPER_COMBO_SAW:
					case STATE_SUPER_COMBO_MAC:
					case 124:
					case 125:
						{
							ai.opponentState = BHAIOpponentState.AttackHigh;
							break;
						}
					case STATE_PROJ_HEAVY:
					case STATE_PROJ_LIGHT:
						{
							ai.opponentState = BHAIOpponentState.CreatingProjectile;
							break;
						}
					case STATE_SLAM_THROW:
					case STATE_SLAM_THROW_ATTEMPT:
						{
							ai.opponentState = BHAIOpponentState.Throw;
							break;
						}
					case 126:
					case 127:
					case 132:
					case 133:
					case 134:
					case 135:
						{
							ai.opponentState = BHAIOpponentState.AttackLow;
							break;
						}
					case 128:
					case 129:
					case 130:
					case 131:
					default:
						{
							break;
						}
				}
			}
		}

		public override void AIDefenseUpdate(BHArtificialIntelligence ai, BHFakeInput fakeInput, GameTime gameTime)
		{
			base.AIDefenseUpdate(ai, fakeInput, gameTime);
		}
	}
}
