/*
 * Drives a projectile that first plays a forming animation in place, then switches to a rock
 * animation that travels sideways. The rock moves and collides until it leaves the stage, and
 * bursts into dust when destroyed. Activate resets it to the forming stage with a new speed and
 * frame rate. Update advances the animation, and only in the rock stage does it move and test
 * collisions. Destroy stores the current center and speed in shared fields, then queues
 * CreateDestroyParticle with the match's particle system, which reads those fields when it runs
 * the action.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BattleHighLibrary.Animation;

namespace BattleHighSB.Characters.Individual
{
    public class BHJiroProjectile : BHProjectile
    {
        //Animation
        private String curAnim; private const String ANIM_FORM = "jiro_projectile_form", ANIM_ROCK = "jiro_projectile_rock";
        /// <summary>
        /// These hold the animation clock and the frame index. SimpleAnimUpdate advances them by
        /// reference.
        /// </summary>
        private float curTime; private int curFrame;
        private float frameRate = 1.0f;

        public BHJiroProjectile(BHFighterBase player, int attackIndex, float frameRate, float speed) : base (player, attackIndex)
        {
            //Setup of variables
            canDeflect = true; //collision
            // The projectile can deflect other attacks and is destroyed easily itself.
            easyDestroy = true; //easily destroyed
            Speed.X = speed; Speed.Y = 0; //setup speed
            this.frameRate = frameRate;
            curAnim = ANIM_FORM; //set animation

            //setup bounds
            Bounds.X = int.MinValue; Bounds.Y = int.MinValue;

            //particles
            particleColor = new Color(64, 48, 16);
        }

        public override void Destroy()
        {
            // The burst origin and speed are captured now because the particle action runs later,
            // through the particle system.
            particleLocation = new Vector2(this.Bounds.Center.X, this.Bounds.Center.Y);
            particleSpeed = this.Speed.X;
            BHFighterBase.Match.ParticleSystem.AddAction(CreateDestroyParticle);
            base.Destroy();
        }

        /// <summary>
        /// Setup to create particles on destruction
        /// </summary>
        public override void CreateDestroyParticle()
        {
            // Spawns 250 single dust particles per destruction.
            for (int i = 0; i < 250; ++i)
            {
                // The horizontal magnitude is drawn with bounds 0 and the negated travel speed.
                // The angle is kept within ±π/4, and the vertical part is halved. For example, a
                // magnitude of -8 at π/4 gives a speed of about (-5.66, -2.83).
                float hMag = BHEffectSystem.random.RandFloat(0, -particleSpeed);
                float angle = BHEffectSystem.random.RandFloat(-MathHelper.Pi / 4, MathHelper.Pi / 4);
                Vector2 speed = new Vector2(hMag * (float)Math.Cos(angle), 0.5f * hMag * (float)Math.Sin(angle));
                BHFighterBase.Match.ParticleSystem.AddParticles(1,
                    BHRoot.dustTempTexture ,
                    BHEffectSystem.random.RandFloat(0.1f, 0.3f),
                    particleLocation + BHEffectSystem.random.RandVec2(-5, -5, 5, 5),
                    speed,
                    BHEffectSystem.random.RandVec2(0f, 0.05f, 0f, 0.20f - 0.005f),
                    this.particleColor,
                    Vector2.One * 0.5f,
                    BHEffectSystem.random.RandFloat(0, 6.28318530717959f));
            }
        }

        public override void Update(GameTime gameTime)
        {
            if (Active)
            {
                //Time
                float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
                // The stage is read before animating, so the frame that reaches 12 is still
                // handled as the forming stage.
                bool onAnimForm = curAnim == ANIM_FORM;

                //Animate
                BHFighterBase.SimpleAnimUpdate(elapsed, onAnimForm, ref curAnim, ref player, ref curTime, ref frameRate, ref curFrame);

                if (onAnimForm)
                {
                    //if on animation frame
                    if (curFrame == 12)
                    {
                        //next change animation to rock
                        curAnim = ANIM_ROCK; curFrame = 0;
                        // This shifts the rock so it starts ahead of the forming sprite. A Side of
                        // 1 moves it 37 to the right (37 - 0×40). A Side of -1 gives -37 + 40 = 3.
                        Location.X += player.Side * 37 - (0.5f * player.Side - 0.5f) * 40;
                        Location.Y += 3;
                    }
                }
                else //in projectile animation
                {
                    //move
                    UpdatePosition();
                    //collision
                    Collide();
                }
            }
        }

        public override void Draw(GameTime gameTime, ref SpriteBatch spriteBatch, ref BHSpriteSheet spriteSheet)
        {
            if (Active)
            {
                #region Drawing with SpriteBatch
                spriteBatch.Draw(spriteSheet.Texture, Location, spriteSheet.GetRectangle(spriteSheet.Animations[curAnim][curFrame]), Color.White, 0.0f,
                    Vector2.Zero, 1.0f, player.Mirror, player.Depth - 0.01f);
                if (BHFighterBase.Match.ShowCollisions)
                    spriteBatch.Draw(BHRoot.pixel, Bounds, Color.White);

                #endregion
            }
        }

        /// <summary>
        /// Speed is added once per update and is not scaled by elapsed time, so the rock's speed is
        /// in pixels per frame.
        /// </summary>
        public override void UpdatePosition()
        {
            Location += Speed;
            Bounds.X = (int)Location.X;
            Bounds.Y = (int)Location.Y;

            // The rock is destroyed only once its bounds lie wholly outside the stage's horizontal
            // range.
            if (Bounds.Right < 0 || Bounds.Left > BHMatch.STAGE_RECT.Width)
            {
                Destroy();
            }
        }

        public void Activate(Vector2 location, float speed, float animRate, int attackIndex)
        {
            this.attackIndex = attackIndex;
            //reset timers
            curTime = 0.0f;
            // Each activation restarts at the forming animation, so a reused projectile forms
            // again before it flies.
            curAnim = ANIM_FORM;
            curFrame = 0;
            frameRate = animRate;
            Speed.X = speed;
            base.Activate(location, Speed); //Activate
        }
    }
}
