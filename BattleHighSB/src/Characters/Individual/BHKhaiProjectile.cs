/*
 * Plays a stationary whirlwind attack that stays where it was activated while a fixed animation
 * runs. Activate resets the timer, the frame and the attack state. Each Update advances the
 * animation, and during frames 5 to 13 the whirlwind clashes with the opponent's projectiles or
 * hits the opponent or the stage once. Destroy only deactivates it from frame 19 on, and frame 20
 * ends it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BattleHighLibrary.Animation;

namespace BattleHighSB.Characters.Individual
{
	/// <summary>
	/// Khai's Forward + A projectile constructor
	/// </summary>
	public class BHKhaiProjectile : BHProjectile
	{
		private float _animRate = 1f;
		private float _curTime;
		private int _curFrame;
		private byte atkState;
		
		Vector2 origin = new Vector2(42, 183);
		string ANIM ="khai_whirlwind";
		
		/// <summary>
		/// Only one useful projectile
		/// </summary>
		/// <param name="player">The character</param>
		/// <param name="attackIndex">The attack index for bounds</param>
		/// <param name="frameRate">The animation speed</param>
		public BHKhaiProjectile(BHFighterBase player,int attackIndex, float frameRate)
			: base(player,attackIndex)
		{
			canDeflect = false;
			easyDestroy = false;
			Speed = Vector2.Zero;
			_animRate = frameRate;
			// Parks the box far off the stage until the first UpdatePosition moves it to the
			// location.
			Bounds.X = int.MinValue;
			Bounds.Y = int.MinValue;
			Bounds.Width = 84;
			Bounds.Height = 183;
		}

		public override void UpdatePosition()
		{
			// Centres the box horizontally on the location and places it wholly above it; a
			// location of (300, 500) gives the box (256, 317, 84, 183).
			Bounds.X = (int)Location.X - 44;
			Bounds.Y = (int)Location.Y - 183;
		}

		public override void Update(GameTime gameTime)
		{
			if (Active)
			{
				float elapsedTime = (float)gameTime.ElapsedGameTime.TotalSeconds;
				BHFighterBase.SimpleAnimUpdate(elapsedTime, false, ref ANIM, ref player, ref _curTime, ref _animRate, ref _curFrame);
				// Frame 20 ends the attack only once frame 5 has set the state, and by then
				// Destroy passes its frame-19 check.
				if (_curFrame >= 20 && atkState > 0)
				{
					Destroy();
					return;
				}
				if (atkState == 0 && _curFrame == 5)
				{
					Bounds.Width = 84;
					Bounds.Height = 183;
					atkState = 1;
				}
				UpdatePosition();
				if (_curFrame > 4 && _curFrame < 14)
				{
					foreach (BHProjectile proj in target.Projectiles)
					{
						// Any overlapping active projectile skips this frame's hit check; only
						// easily destroyed ones are removed, and the whirlwind itself stays.
						if (proj.Active && proj.Bounds.Intersects(Bounds))
						{
							if (proj.easyDestroy)
								proj.Destroy();
							return;
						}
					}

					if (atkState == 1)
					{
						if (Bounds.Intersects(target.BoundingBox) && target.canBeHit)
						{
							player.testHit(player.Parameters.GetAttackIndex(attackIndex));
							Destroy();
							// Destroy does not deactivate before frame 19, so state 2 is what
							// stops repeated hits while the animation finishes.
							atkState = 2;
							return;
						}

						//stage
						if (BHFighterBase.Match.TestAttackInStage(player.FighterIndex, player.Parameters.GetAttackIndex(attackIndex), ref Bounds))
						{
							Destroy();
							atkState = 2;
						}
					}
				}
			}
		}

		public override void Draw(GameTime gameTime, ref SpriteBatch spriteBatch, ref BHSpriteSheet spriteSheet)
		{
			if (Active)
			{
				spriteBatch.Draw(spriteSheet.Texture, Location, spriteSheet.GetRectangle(spriteSheet.Animations[ANIM][_curFrame]), Color.White, 0f, origin, 1f, player.Mirror, player.Depth - 0.01f);

				if (BHFighterBase.Match.ShowCollisions)
					spriteBatch.Draw(BHRoot.pixel, Bounds, Color.White);
			}
		}

		public override void Destroy()
		{
			if (_curFrame >= 19)
            {
				Active = false;
				base.Destroy();
			}
		}

		/// <summary>
		/// Activate khai fwd A
		/// </summary>
		/// <param name="location"></param>
		/// <param name="animRate"></param>
		public void Activate(Vector2 location, float animRate, int attackIndex)
		{
			this.attackIndex = attackIndex;
			atkState = 0;

			//Anim
			_curTime = 0;
			_curFrame = 0;
			_animRate = animRate;

			base.Activate(location, Speed);
		}
	}
}
