/*
 * A thrown prop projectile. Activate picks one of four props, and each prop has its own hitbox
 * size. The prop then flies under gravity. The first time it hits a target projectile, the target
 * fighter, the stage, a side edge or the floor, BounceBack queues a spark burst on the particle
 * worker thread, sends the prop back up and away at reduced speed, and makes it translucent. After
 * that it no longer tests hits and only flickers. When it next leaves the stage or reaches the
 * floor while falling, it is destroyed.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using System.Xml.Serialization;

using BattleHighLibrary;
using BattleHighLibrary.Animation;
using BattleHighLibrary.Helpers;
using BattleHighSB.Characters;
using BattleHighSB.Match;
using BattleHighSB.Characters.Individual; 

namespace BattleHighSB.Characters.Individual
{
    public class BHBryProjectile : BHProjectile
    {
        /// <summary>
        /// ANIMS and BOUNDS are paired by index. Activate uses one random index for both.
        /// </summary>
        static string[] ANIMS = {"bry_projectile_chair",
                           "bry_projectile_monitor",
                           "bry_projectile_sink",
                           "bry_projectile_toilet"};

        static Rectangle[] BOUNDS = { new Rectangle(0, 0, 92, 58),
                                      new Rectangle(0, 0, 54, 56),
                                      new Rectangle(0, 0, 50, 53),
                                      new Rectangle(0, 0, 60, 66) };

        string curAnim;
        int curFrame;

        /// <summary>
        /// Once true, hit tests stop, the alpha flickers, and the next edge or floor contact
        /// destroys the prop.
        /// </summary>
        bool inBB;

        float gravity = 0.5f;

        Color curColor = Color.White;
        
        /// <summary>
        /// This is the unit direction of travel at the moment of the bounce, which
        /// CreateDestroyParticle uses to aim the sparks.
        /// </summary>
        Vector2 particleVSpeed;

        public BHBryProjectile(BHFighterBase player)
            : base(player, 6010)
        {
            particleColor = new Color(16, 48, 48);
            canDeflect = true;
            easyDestroy = true;

            Speed.X = 0f;
            Speed.Y = 0f;

            Bounds.X = int.MinValue;
            Bounds.Y = int.MinValue;
        }

        public override void Update(GameTime gameTime)
        {
            if (Active)
            {
                float el = (float)gameTime.ElapsedGameTime.TotalSeconds;

                // A new frame is picked at random on every update.
                curFrame = BHRoot.random.RandInt(0, 2);

                UpdatePosition();

                if (!inBB)
                {
                    foreach (BHProjectile p in target.Projectiles)
                    {
                        if (p.Active && p.Bounds.Intersects(Bounds))
                        {
                            // The prop bounces first. The other projectile is then destroyed only
                            // if it is easyDestroy.
                            BounceBack();
                            if (p.easyDestroy) p.Destroy();
                            return;
                        }                    
                    }
                    if (Bounds.Intersects(target.BoundingBox) && target.canBeHit)
                    {
                        player.testHit(player.Parameters.GetAttackIndex(attackIndex));
                        BounceBack();
                        return;
                    }

                    if (BHFighterBase.Match.TestAttackInStage(player.FighterIndex,
                                            player.Parameters.GetAttackIndex(attackIndex),
                                            ref Bounds))
                    {
                        BounceBack();
                    }
                }
                else
                {
                    // After the bounce, the alpha is drawn at random each update from the range
                    // starting at 0 up to 128.
                    curColor.A = (byte)(BHRoot.random.RandInt(0, 128));
                }
            }
        }

        /// <summary>
        /// The centre, direction and speed are stored before Speed changes below. The queued
        /// CreateDestroyParticle reads these fields, not Speed.
        /// </summary>
        void BounceBack()
        {            
            particleLocation = new Vector2(Bounds.Center.X, Bounds.Center.Y);
            particleVSpeed = new Vector2(Speed.X, Speed.Y);
            particleVSpeed.Normalize();
            particleSpeed = Speed.Length();


            BHFighterBase.Match.ParticleSystem.AddAction(CreateDestroyParticle);

            // For example, a speed of (8, 3) becomes (-2, -4): a quarter of the horizontal speed,
            // reversed, and a fixed upward kick.
            Speed.X *= -.25f;
            Speed.Y = -4;
            curColor.A = 128;
            inBB = true;                    
        }

        public override void Draw(GameTime gameTime, ref SpriteBatch spriteBatch, ref BHSpriteSheet spriteSheet)
        {
            if (Active)
            {
                spriteBatch.Draw(spriteSheet.Texture, Location,
                    spriteSheet.GetRectangle(spriteSheet.Animations[curAnim][curFrame]),
                    curColor, 0f, Vector2.Zero, 1f,
                                 player.Mirror, player.Depth - 0.01f);

                // In Training with collisions shown, the hitbox is drawn as a tinted rectangle over
                // the sprite.
                if (BHFighterBase.Match.ShowCollisions)
                    spriteBatch.Draw(BHRoot.pixel, Bounds, curColor);
            }
        }
        /// <summary>
        /// The prop moves by Speed first, then gravity is added, and the bounds follow the new
        /// location.
        /// </summary>
        public override void UpdatePosition()
        {
            Location.X += Speed.X;
            Location.Y += Speed.Y;

            Speed.Y += gravity;

            Bounds.X = (int)Location.X;
            Bounds.Y = (int)Location.Y;

            // Contact means the prop is past either side of STAGE_RECT or its bottom has reached
            // 324.
            if (Bounds.Right < 0 ||
                Bounds.Left > BHMatch.STAGE_RECT.Width ||
                Bounds.Bottom >= 324)
            {
                // Contact counts only while the prop falls or is level. This keeps the -4 upward
                // kick from being caught at the floor again right after a bounce.
                if (Speed.Y >= 0)
                {
                    if (inBB)
                    {
                        Destroy();
                        return;
                    }
                    BounceBack();
                }
            }
        }

        public void Activate(Vector2 location, Vector2 speed, int attackIndex, int side)
        {
            this.attackIndex = attackIndex;
            curColor = Color.White;
            inBB = false;
            int type = BHRoot.random.RandInt(0, 3);
            curAnim = ANIMS[type];
            Bounds.Width = BOUNDS[type].Width;
            Bounds.Height = BOUNDS[type].Height;
            curFrame = 0;
            Speed = speed;

            // This is the same side offset as the beam: side 1 leaves X as it is, and side -1
            // moves the prop left by its own width.
            location.X += (-.5f * side + .5f) * -Bounds.Width;
            base.Activate(location, Speed);
        }

        /// <summary>
        /// This runs on the particle worker thread through AddAction and adds 250 sparks with one
        /// AddParticles call each.
        /// </summary>
        public override void CreateDestroyParticle()
        {
            for (int n = 0; n < 250; n++)
            {

                // The speed is drawn between 0 and -particleSpeed. A negative value sends the
                // spark back against theta.
                float speed = BHEffectSystem.random.RandFloat(0f, -particleSpeed);
                // Each spark's angle lies within π/4 of the prop's direction at the bounce.
                float theta = (float)Math.Atan2(particleVSpeed.Y, particleVSpeed.X)
                                        + BHEffectSystem.random.RandFloat(-MathHelper.PiOver4, MathHelper.PiOver4);

                // Passed as the particle speed: half the random speed along theta.
                Vector2 velocity = new Vector2(.5f * speed * (float)Math.Cos(theta),
                                              .5f * speed * (float)Math.Sin(theta));

                BHFighterBase.Match.ParticleSystem.AddParticles(1, BHRoot.hitSparkTwoTexture,
                                    BHEffectSystem.random.RandFloat(0.1f, 0.3f),
                                    particleLocation,
                                    velocity,
                                    BHEffectSystem.random.RandVec2(0f, -.073f, 0f, .095f),
                                    particleColor,
                                    new Vector2(BHEffectSystem.random.RandFloat(.125f,.5f)),
                                    BHEffectSystem.random.RandFloat(0f, MathHelper.TwoPi));

            }
        }

        public override void Destroy()
        {

            base.Destroy();
        }
    }
}
