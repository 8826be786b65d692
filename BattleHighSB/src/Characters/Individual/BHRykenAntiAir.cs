/*
 * Drives a stationary explosion attack that stays where Activate puts it, with 65 by 74 bounds
 * placed around its origin. While it is active, each Update picks a random frame to flicker and
 * breaks any touching opposing projectile that is easyDestroy, while the explosion itself
 * survives. While atkState is 0, it then either lands one hit on the opponent and moves to
 * atkState 1, or ends if the match's stage test returns true. After the hit, Update only flickers
 * frames and checks projectiles.
 */
using BattleHighLibrary;
using BattleHighLibrary.Animation;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

using System.Collections.Concurrent;

using BattleHighSB;

namespace BattleHighSB.Characters.Individual
{
    public class BHRykenAntiAir : BHProjectile
    {
        private string ANIM = "ryken_ball_explode";
        int curFrame = 0;
        Vector2 origin = new Vector2(32.5f, 37);
        byte atkState = 0;
        public BHRykenAntiAir(BHFighterBase player)
            : base(player, 4000)
        {
            easyDestroy = false;
            canDeflect = false;
            this.Speed = Vector2.Zero;
            Bounds.X = int.MinValue;
            Bounds.Y = int.MinValue;
            Bounds.Width = 65;
            Bounds.Height = 74;
        }
        public override void Update(GameTime gameTime)
        {
            if (!Active)
                return;
            
            curFrame = BHRoot.random.RandInt(1, 6);

            foreach (BHProjectile proj in target.Projectiles)
            {
                if (!proj.Active) continue;
                if (proj.Bounds.Intersects(this.Bounds))
                {
                    if(proj.easyDestroy)
                        proj.Destroy();
                    // Returning here skips the hit and stage tests for this frame, so a touching
                    // projectile delays the attack instead of ending it.
                    return;
                }
            }
                

            
            if (atkState == 0)
            {
                if (Bounds.Intersects(target.BoundingBox) && target.canBeHit)
                {
                    player.testHit(player.Parameters.GetAttackIndex(attackIndex));
                    // Setting atkState to 1 stops later frames from calling testHit again while
                    // the explosion stays active.
                    atkState = 1;
                    return;
                }

                if (BHFighterBase.Match.TestAttackInStage(player.FighterIndex, player.Parameters.GetAttackIndex(attackIndex), ref Bounds))
                    this.Destroy();

                return;
            }
        }

        public override void Draw(GameTime gameTime, ref SpriteBatch spriteBatch, ref BHSpriteSheet spriteSheet)
        {
            if (!Active)
                return;
            spriteBatch.Draw(spriteSheet.Texture, Location, spriteSheet.GetRectangle(spriteSheet.Animations[ANIM][curFrame]), Color.White, 0, origin, 1.0f, player.Mirror, player.Depth - 0.01f);
            if (BHFighterBase.Match.ShowCollisions)
                spriteBatch.Draw(BHRoot.pixel, Bounds, Color.White);
        }


        public void Activate(Vector2 location, int attackIndex)
        {
            
            Location = location;
            // Places the bounds so the origin point (32.5, 37) lands on location; the casts
            // truncate toward zero.
            Bounds.X = (int)(location.X - origin.X);
            Bounds.Y = (int)(location.Y - origin.Y);
            this.attackIndex = attackIndex;
            
            atkState = 0;

            curFrame = 0;

            base.Activate(location, Speed);
        }
    }
}
