/*
 * A projectile that animates while active, moves by its speed once per update and destroys itself
 * when it leaves the stage sideways, touches an active opposing projectile, hits the target or
 * registers a stage hit for its attack. The constructor leaves it still and far off-stage.
 * Activate sets its 48x48 bounds, speed, attack index and start position. Destroy stores the
 * centre and horizontal speed, then queues a particle action on the match's particle system before
 * the base teardown.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BattleHighLibrary.Animation;
using BattleHighSB.Characters;

namespace BattleHighSB.Characters.Individual
{
    public class BHMaiProjectile : BHProjectile
    {
        private static string ANIM = "crys_projectile_water";
        private int curFrame = 0;
        private float curTime = 0f;
        private Color curColor = new Color(255, 255, 255, 192);
        private float animRate = 2f;

        public BHMaiProjectile(BHFighterBase player) : base(player, 6010)
        {
            this.canDeflect = true;
            this.easyDestroy = true;
            this.Speed.X = 0f;
            this.Speed.Y = 0f;
            // Until Activate places them, the bounds sit at the far negative corner of the
            // coordinate range, away from the stage.
            this.Bounds.X = Int32.MinValue;
            this.Bounds.Y = Int32.MinValue;

            this.easyDestroy = true;
            this.canDeflect = true;
            this.particleColor = new Color(8, 12, 48);
        }

        public override void Update(GameTime gameTime)
        {
            if (this.Active)
            {
                float elapsedTimeInSeconds = (float)gameTime.ElapsedGameTime.TotalSeconds;
                // The shared helper advances curTime and curFrame through ref parameters using
                // elapsed seconds and animRate.
                BHFighterBase.SimpleAnimUpdate(elapsedTimeInSeconds, true, ref BHMaiProjectile.ANIM, ref player, ref curTime, ref animRate, ref curFrame);
                this.UpdatePosition();
                // Leaving the stage destroys the shot, and then nothing more is checked.
                if (!this.Active)
                    return;

                // Touching any active enemy shot cancels this one; the other shot is also
                // destroyed only when its easyDestroy is set.
                foreach (BHProjectile proj in target.Projectiles)
                {
                    if (proj.Active && proj.Bounds.Intersects(this.Bounds))
                    {
                        if (proj.easyDestroy)
                        {
                            proj.Destroy();
                        }
                        this.Destroy();
                        return;
                    }
                }

                // A target hit is counted only while canBeHit is true, and testHit receives the
                // attack data looked up from attackIndex.
                if (this.Bounds.Intersects(this.target.BoundingBox) && this.target.canBeHit)
                {
                    player.testHit(player.Parameters.GetAttackIndex(attackIndex));
                    this.Destroy();
                    return;
                }

                if (BHFighterBase.Match.TestAttackInStage(player.FighterIndex, player.Parameters.GetAttackIndex(attackIndex), ref this.Bounds))
                {
                    this.Destroy();
                    return;
                }
            }
        }

        public override void Draw(GameTime gameTime, ref SpriteBatch spriteBatch, ref BHSpriteSheet spriteSheet)
        {
            if (this.Active)
            {
                // The shot is drawn 0.01 below its owner's layer depth.
                spriteBatch.Draw(spriteSheet.Texture, this.Location, spriteSheet.GetRectangle(spriteSheet.Animations[BHMaiProjectile.ANIM][curFrame]), this.curColor, 0f, Vector2.Zero, 1f, SpriteEffects.None, this.player.Depth - 0.01f);
                if (BHFighterBase.Match.ShowCollisions)
                    spriteBatch.Draw(BHRoot.pixel, this.Bounds, Color.LightBlue);
            }
        }

        public override void Destroy()
        {
            // The centre and speed are written to the particle fields before the action is queued.
            particleLocation = new Vector2(Bounds.Center.X, Bounds.Center.Y);
            particleSpeed = Speed.X;
            BHFighterBase.Match.ParticleSystem.AddAction(CreateDestroyParticle);
            base.Destroy();
        }

        public override void UpdatePosition()
        {
            this.Location.X += this.Speed.X;
            this.Location.Y += this.Speed.Y;

            // The collision box sits 7 pixels right of and below the drawn location.
            this.Bounds.X = (int)this.Location.X + 7;
            this.Bounds.Y = (int)this.Location.Y + 7;

            // Only horizontal exits are checked; a shot moving vertically off-screen is not
            // destroyed here.
            if (this.Bounds.Right < 0 || this.Bounds.Left > BHMatch.STAGE_RECT.Width)
                this.Destroy();
        }

        public void Activate(Vector2 location, float speedX, int attackIndex, int side)
        {
            this.attackIndex = attackIndex;
            this.Bounds.Width = this.Bounds.Height = 48;

            this.curFrame = 0;
            this.Speed.X = speedX;

            // Factor is 0 for side 1, so there is no shift. For side -1 it is 1, shifting left by
            // the full 48, and for side 0 it shifts left by 24.
            location.X += (-.5f * side + .5f) * -Bounds.Width;
            base.Activate(location, Speed);
        }
    }
}
