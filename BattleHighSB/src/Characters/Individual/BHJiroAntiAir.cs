/*
 * Runs a stationary anti-air spike for a fighter. Activate resets its frame, hit state and rate,
 * and each Update advances the shared animation helper and reads the current frame to decide when
 * the hitbox is live. Frames 3 to 6 are the active window: overlapping opposing projectiles are
 * checked first, then the opposing fighter, then the stage. atkState moves 0, 1, 2, so at most one
 * hit lands per activation. Destroy only takes effect from frame 8, so the spike keeps drawing
 * through its animation even after it connects.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BattleHighLibrary.Animation;
namespace BattleHighSB.Characters.Individual
{
    public class BHJiroAntiAir : BHProjectile
    {
        float curTime;
        int curFrame = 0;
        private string ANIM = "jiro_anti_air_spike";
        private float frameRate = 1.0f;
        /// <summary>
        /// 0 before frame 3, 1 while a hit can still land, 2 once the fighter or stage test has
        /// passed.
        /// </summary>
        byte atkState;
        public BHJiroAntiAir(BHFighterBase player, int attackIndex, float frameRate)
            : base(player, attackIndex)
        {
            this.canDeflect = false;
            this.easyDestroy = false;
            Speed = Vector2.Zero;
            this.frameRate = frameRate;
            // Starting at int.MinValue keeps the box far from anything it could intersect.
            Bounds.X = int.MinValue;
            Bounds.Y = int.MinValue;
            Bounds.Width = 90;
            Bounds.Height = 167;
        }
        public override void Update(GameTime gameTime)
        {
            if (Active)
            {
                float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
                BHFighterBase.SimpleAnimUpdate(elapsed, false, ref ANIM, ref player, ref curTime, ref frameRate, ref curFrame);

                // Teardown needs atkState above 0, which is set only on reaching frame 3; Destroy
                // then deactivates because curFrame is 8.
                if (curFrame == 8 && atkState > 0)
                {
                    Destroy();
                    return;
                }

                if (atkState == 0 && curFrame == 3)
                {
                    Bounds.Width = 90; Bounds.Height = 167;
                    atkState = 1;
                }

                UpdatePosition();

                if (curFrame > 2 && curFrame < 7)
                {
                    // Any active overlapping opposing projectile ends this frame's work and skips
                    // the hit test; only those flagged easyDestroy are destroyed.
                    foreach (BHProjectile check in target.Projectiles)
                    {
                        if (check.Active && check.Bounds.Intersects(Bounds))
                        {
                            if (check.easyDestroy)
                            {
                                Destroy();
                                check.Destroy();
                            }
                            return;
                        }
                    }
                    if (atkState == 1)
                    {
                        // The stage test runs only when the fighter was not hit, and either
                        // success sets atkState to 2 so later frames skip both.
                        if (Bounds.Intersects(target.BoundingBox) && target.canBeHit)
                        {
                            player.testHit(player.Parameters.GetAttackIndex(attackIndex));
                            Destroy();
                            atkState = 2;
                        }
                        else if (BHFighterBase.Match.TestAttackInStage(player.FighterIndex, player.Parameters.GetAttackIndex(attackIndex), ref Bounds))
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
                spriteBatch.Draw(spriteSheet.Texture, Location, spriteSheet.GetRectangle(spriteSheet.Animations[ANIM][curFrame]),
                    Color.White, 0, Vector2.Zero, 1, player.Mirror, player.Depth - .01f);
                if (BHFighterBase.Match.ShowCollisions)
                    spriteBatch.Draw(BHRoot.pixel, Bounds, Color.White);
            }
        }
        /// <summary>
        /// Calls before frame 8, such as those made right after a hit, change nothing, so the
        /// effect plays out its animation.
        /// </summary>
        public override void Destroy()
        {
            if (curFrame >= 8)
            {
                Active = false;
                base.Destroy();
            }
        }

        /// <summary>
        /// Bounds are not resized or moved here, and speed stays zero from the constructor.
        /// </summary>
        public void Activate(Vector2 location, float animRate, int attackIndex)
        {
            this.attackIndex = attackIndex;
            atkState = 0;
            curTime = 0;
            curFrame = 0;
            frameRate = animRate;
            base.Activate(location, Speed);
        }

    }
}
