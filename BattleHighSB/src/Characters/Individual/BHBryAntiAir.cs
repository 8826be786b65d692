using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BattleHighLibrary.Animation;

namespace BattleHighSB.Characters.Individual
{
    /// <summary>
    /// Anti-air sphere that stays in place, grows from frame 3 and ends at frame 17. atkState is 0
    /// before the hit window opens, 1 while hits are tested and 2 once a hit or stage contact has
    /// happened.
    /// </summary>
    public class BHBryAntiAir : BHProjectile
    {
        private String ANIM = "bry_sphere";
        private float frameRate = 1.0f;
        private float curTime;
        private int curFrame;

        private Vector2 origin = new Vector2(74, 107);
        private float scale = 1.0f;
        private float scaleFactor = 0.5f;

        byte atkState;

        public BHBryAntiAir(BHFighterBase player, int attackIndex, float frameRate)
            : base(player, attackIndex)
        {
            //Setup of variables
            canDeflect = false; //no collision effect with other attacks
            easyDestroy = false; //it will not destroy attacks
            Speed = Vector2.Zero; //speed is nonexistent
            this.frameRate = frameRate;

            // The bounds start far off-stage so nothing collides with the sphere before it starts
            // to grow.
            Bounds.X = int.MinValue;
            Bounds.Y = int.MinValue;
            Bounds.Width = 90; //bounds of the sphere 
            Bounds.Height = 167;
            scale = 1.0f;
        }

        public override void Update(GameTime gameTime)
        {
            if (Active)
            {
                #region Animation and Scale Timing Update

                float elapsedTime = (float)gameTime.ElapsedGameTime.TotalSeconds;
                int frameBefore = curFrame;

                //Update frame
                BHFighterBase.SimpleAnimUpdate(elapsedTime, false, ref ANIM, ref player, ref curTime, ref frameRate, ref curFrame);

                //destroy projectile at end of animation
                if (curFrame >= 17)
                {
                    Destroy();
                    return;
                }
                else if (curFrame > 2)
                {
                    //Sphere increases in size every frame, once when the frame changes
                    if (curFrame != frameBefore)
                    {
                        scale += scaleFactor; scaleFactor -= 0.005f;
                    }
                    //Change bounds
                    Bounds.X = (int)this.Location.X - (int)(74.0f * scale);
                    // These offsets match the draw origin (74, 107) so the box stays lined up with
                    // the scaled sprite. Example: on the first growing frame scale is 1.075, so
                    // Width = (int)(148 * 1.075) = 159.
                    Bounds.Y = (int)this.Location.Y - (int)(107.0f * scale);
                    Bounds.Width = (int)(148.0f * scale); Bounds.Height = (int)(107.0f * scale);

                    //If hit has not yet been detected, we're in the 'detection window', so
                    //set hit state to '1'
                    if (atkState == 0)
                        atkState = 1;
                }
                #endregion

                #region Projectile Collision Update
                //loop through projectiles
                if(curFrame > 2 && curFrame < 13)
                { //This only occurs between frames 2 and 13, when the sphere is at full biggness

                    //We check collision against character projectiles
                    foreach (BHProjectile i in target.Projectiles)
                    {
                        // Any active enemy projectile overlapping the sphere ends this update
                        // before hit testing, whether or not that projectile gets destroyed.
                        if (i.Active &&
                            i.Bounds.Intersects(Bounds))
                        {
                            //destroy if easily collided with
                            if (i.easyDestroy)
                            {
                                i.Destroy();
                            }
                            return;
                        }
                    }
                    #endregion

                    #region Hit Testing
                    //If we have reached this point, we have not destroyed a projectile, and we are in the 
                    //'detection window'

                    //We check if the sphere has hit the target.
                    if (atkState == 1)
                    {
                        //targetT hit
                        if (Bounds.Intersects(target.BoundingBox) && target.canBeHit)
                        {
                            // The hit is registered before Destroy. atkState 2 stops further hit
                            // tests even if the sphere stays active, because Destroy has no effect
                            // before frame 8.
                            player.testHit(player.Parameters.GetAttackIndex(attackIndex));
                            Destroy();
                            atkState = 2;
                            return;
                        }

                        //Check if the stage was hit at the projectile still exists.
                        if (BHFighterBase.Match.TestAttackInStage(player.FighterIndex, player.Parameters.GetAttackIndex(attackIndex), ref Bounds))
                        {
                            Destroy();
                            atkState = 2;
                        }
                    }
                }
                #endregion
            }
        }

        public override void Draw(GameTime gameTime, ref SpriteBatch spriteBatch, ref BHSpriteSheet spriteSheet)
        {
            if (Active)
            {
                #region Drawing with SpriteBatch

                // The origin is the same point used to place the bounds, so the sphere grows
                // around the spot where it was activated.
                spriteBatch.Draw(spriteSheet.Texture, Location, spriteSheet.GetRectangle(spriteSheet.Animations[ANIM][curFrame]), Color.White, 0.0f,
                    origin, scale, player.Mirror, player.Depth - 0.01f);

                if (BHFighterBase.Match.ShowCollisions)
                    spriteBatch.Draw(BHRoot.pixel, Bounds, Color.White);

                #endregion
            }
        }

        /// <summary>
        /// Destroy only takes effect from frame 8 on. Earlier calls leave the sphere active and
        /// animating.
        /// </summary>
        public override void Destroy()
        {
            if (curFrame >= 8)
            {
                Active = false;
                base.Destroy();
                return;
            }
        }

        public void Activate(Vector2 location, float animRate, int attackIndex)
        {
            this.scale = 1.0f;
            // Growth slows each frame: scale goes 1.075, 1.145, 1.210 and so on, because the step
            // shrinks by 0.005 every frame.
            this.scaleFactor = 0.075f;
            this.Bounds.X = -100000; this.Bounds.Y = -100000; //reset collisions
            this.attackIndex = attackIndex;
            atkState = 0;
            //reset timers
            curTime = 0.0f;
            curFrame = 0;
            frameRate = animRate;

            // Zero speed keeps the sphere fixed where it was activated.
            base.Activate(location, Vector2.Zero); //Activate
        }
    }
}
