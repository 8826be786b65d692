/*
 * Drives a card-shaped projectile that grows from one tenth to full size as it flies. Activate
 * resets its size, speed and attack index and shifts its start point. Each Update first moves and
 * grows it through UpdatePosition, then tests it in turn against the opponent's active
 * projectiles, the opponent's body and the match's stage test. Any of these hits, or leaving the
 * stage width, ends in Destroy, which queues a particle burst at the bounds' centre before the
 * base class deactivates it.
 */
using BattleHighLibrary;
using BattleHighLibrary.Animation;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using System;

namespace BattleHighSB.Characters.Individual
{
    public class BHArvProjectile : BHProjectile
    {
        private static string ANIM = @"rom_projectile_card_form";

        public BHArvProjectile(BHFighterBase player)
            : base(player, 6010)
        {
            canDeflect = false;
            easyDestroy = false;
            Speed.X = 0;
            Speed.Y = 0;
            Bounds.X = int.MinValue;
            Bounds.Y = int.MinValue;
            easyDestroy = true;
            particleColor = new Color(16, 48, 48);
        }

        float scale = 0.1f;

        int curFrame = 0;
        /// <summary>
        /// Origin (33, 14.5) is the centre of the 66 by 29 sprite, so scaling and the half-turn
        /// rotation in Draw both happen about its middle.
        /// </summary>
        Vector2 origin = new Vector2(33, 29 * .5f);


        Color curColor = Color.White;
        public override void Update(GameTime gameTime)
        {
            if (!Active)
                return;

            curFrame = BHRoot.random.RandInt(0,1);

            UpdatePosition();
            foreach (BHProjectile proj in target.Projectiles)
            {
                if (!proj.Active) continue;
                // Touching any active opposing projectile ends this one, even when the other one
                // survives because it is not easyDestroy.
                if (proj.Bounds.Intersects(this.Bounds))
                {
                    if(proj.easyDestroy)
                        proj.Destroy();
                    this.Destroy();
                    return;
                }
            }

            if (Bounds.Intersects(target.BoundingBox) && target.canBeHit)
            {
                player.testHit(player.Parameters.GetAttackIndex(attackIndex));
                this.Destroy();
                return;
            }

            if (BHFighterBase.Match.TestAttackInStage(player.FighterIndex, player.Parameters.GetAttackIndex(attackIndex), ref Bounds))
                this.Destroy();
        }

        public override void Draw(GameTime gameTime, ref SpriteBatch spriteBatch, ref BHSpriteSheet spriteSheet)
        {
            if (!Active)
                return;
            // Facing is shown by rotating a half turn (Pi) when the owner is mirrored, not by a
            // sprite flip.
            spriteBatch.Draw(spriteSheet.Texture, Location, spriteSheet.GetRectangle(spriteSheet.Animations[ANIM][curFrame]), Color.White, player.Mirror == SpriteEffects.None ? 0.0f : MathHelper.Pi, origin, scale, SpriteEffects.None, player.Depth - 0.01f);
            if (BHFighterBase.Match.ShowCollisions)
                spriteBatch.Draw(BHRoot.pixel, Bounds, Color.White);
        }

        public override void UpdatePosition()
        {
            Location += Speed;

            // Grows by 0.035 each update from 0.1: 0.1 + 26 × 0.035 = 1.01, so it is capped at 1
            // on the 26th update.
            scale = Math.Min(1, scale + 0.035f);

            Bounds.Width = (int)(66 * scale);
            Bounds.Height = (int)(29 * scale);

            // Bounds are rebuilt from the scaled origin so they stay centred on Location; at scale
            // 0.1 they are (int)6.6 = 6 by (int)2.9 = 2 pixels.
            Bounds.X = ((int)Location.X) - (int)(origin.X * scale);
            Bounds.Y = ((int)Location.Y) - (int)(origin.Y * scale);

            if (Bounds.Right < 0 || Bounds.Left > BHMatch.STAGE_RECT.Width)
                Destroy();

                
        }

        public override void Destroy()
        {
            // Speed and centre are stored before base.Destroy so the queued CreateDestroyParticle
            // action can read them later.
            particleSpeed = Speed.X;
            particleLocation = new Vector2(Bounds.Center.X, Bounds.Center.Y);
            BHFighterBase.Match.ParticleSystem.AddAction(CreateDestroyParticle);
            base.Destroy();
        }

        public void Activate(Vector2 location, float speedX, int attackIndex, int side)
        {
            this.attackIndex = attackIndex;

            curColor = Color.White;

            BHRoot.random.RandInt(0, 3);

            scale = 0.1f;
            Bounds.Width = (int)(66 * scale);
            Bounds.Height = (int)(29 * scale);

            curFrame = 0;

            Speed.X = speedX;

            
            // With side 1 the factor is 0 and the start is unchanged; with side -1 it is 1, so the
            // start moves left by the 6-pixel starting width.
            location.X += (-0.5f * side + 0.5f) * -Bounds.Width;

            base.Activate(location, Speed);
        }
    }
}
