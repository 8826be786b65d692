/*
 * Drives one fire shot owned by a fighter. RealActivate places and launches it. While it is
 * active, Update advances its looping animation, moves it and checks collisions each frame, and
 * Draw shows the current frame from the owner's sprite sheet. Destroying it, including when it
 * leaves the stage, queues a particle burst at its centre.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BattleHighLibrary.Animation;

namespace BattleHighSB.Characters.Individual
{
    /// <summary>
    /// Ryken's fire blast: a looping shot that flies straight ahead until it hits the opponent,
    /// trades with a projectile, strikes the stage or leaves it.
    /// </summary>
    public class BHRykenProjectile : BHProjectile
    {
        //Animation
        private String curAnim = "ryken_fireball";
        private float curTime; private int curFrame;
        private float frameRate = 1.0f;

        public BHRykenProjectile(BHFighterBase player, int attackIndex, float frameRate, float speed) : base(player, attackIndex)
        {
            canDeflect = true;
            easyDestroy = true;
            Speed.X = speed; Speed.Y = 0;
            this.frameRate = frameRate;

            // Parked at int.MinValue until RealActivate sets the real position; the box is 46 by
            // 30.
            Bounds.X = int.MinValue; Bounds.Y = int.MinValue;
            Bounds.Width = 46; Bounds.Height = 30;

            particleColor = new Color(96, 32, 8);
        }

        public override void Destroy()
        {
            // The particle position and speed are filled in from the shot's current box and speed
            // before the action is queued and base.Destroy runs.
            particleLocation = new Vector2(Bounds.Center.X, Bounds.Center.Y);
            particleSpeed = Speed.X;
            BHFighterBase.Match.ParticleSystem.AddAction(CreateDestroyParticle);
            base.Destroy();
        }

        public override void Update(GameTime gameTime)
        {
            if (Active)
            {
                float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
                BHFighterBase.SimpleAnimUpdate(elapsed, true, ref curAnim, ref player, ref curTime, ref frameRate, ref curFrame);

                UpdatePosition();
                // UpdatePosition destroys the shot once it is past the stage edge, and Collide is
                // skipped then.
                if (!Active)
                {
                    return;
                }

                Collide();
            }
        }

        public override void Draw(GameTime gameTime, ref SpriteBatch spriteBatch, ref BHSpriteSheet spriteSheet)
        {
            if (Active)
            {
                // Drawn with the owner's mirroring, at a depth 0.01 below the owner's.
                spriteBatch.Draw(spriteSheet.Texture, Location, spriteSheet.GetRectangle(spriteSheet.Animations[curAnim][curFrame]), Color.White, 0.0f,
                    Vector2.Zero, 1.0f, player.Mirror, player.Depth - 0.01f);
            }
        }

        public override void UpdatePosition()
        {
            base.UpdatePosition();

            // Removed once fully past either side of the stage.
            if (Bounds.Right < 0 || Bounds.Left > BHMatch.STAGE_RECT.Width)
            {
                Destroy();
            }
        }

        /// <summary>
        /// Launches the shot at the given point; speedX carries the facing direction.
        /// </summary>
        public void RealActivate(Vector2 location, float speedX)
        {
            // Each launch restarts the loop from frame 0, so a frame left from the last shot is
            // not shown.
            curTime = 0.0f;
            curFrame = 0;
            Bounds.X = (int)location.X;
            Bounds.Y = (int)location.Y;
            base.Activate(location, new Vector2(speedX, 0));
        }
    }
}
