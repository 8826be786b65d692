/*
 * Runs a short absorb effect that removes deflectable opposing projectiles and turns them into
 * energy for the owning fighter. Activate places the sprite and hitbox on the given side. Each
 * Update then advances the animation and absorbs at most one overlapping opposing projectile per
 * frame, for a sound and 50 energy. In ExBall mode it also grants 50 energy whenever the stage
 * attack test passes, and it destroys itself after frame 5 on any frame where that test does not
 * pass.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BattleHighLibrary.Animation;
using BattleHighSB.Menu;

namespace BattleHighSB.Characters.Individual
{
    public class BHRykenAbsorb : BHProjectile
    {
        private int curFrame = 0;
        float curTime;
        private string ANIM = "ryken_projectile_absorb_fx";
        private float frameRate = 2.0f;
        private Vector2 origin = Vector2.Zero;

        public BHRykenAbsorb(BHFighterBase player)
            : base(player, 4000)
        {
            this.canDeflect = false;
            Speed = Vector2.Zero;
            Bounds.X = int.MinValue;
            Bounds.Y = int.MinValue;
            Bounds.Width = 45;
            Bounds.Height = 50;
        }
        public override void Update(GameTime gameTime)
        {
            if (Active)
            {
                float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
                BHFighterBase.SimpleAnimUpdate(elapsed, false, ref ANIM, ref player, ref curTime, ref frameRate, ref curFrame);

                // The return after one absorption skips both the ExBall test and the frame-5
                // teardown for that frame.
                foreach (BHProjectile check in target.Projectiles)
                {
                    if (check.Active && check.Bounds.Intersects(Bounds) && check.canDeflect)
                    {
                        player.PlaySFX(4);
                        player.Energy += 50;
                        check.Destroy();
                        return;
                    }
                }

                if (BHFighterBase.Match.modeType == BHModeType.ExBall && BHFighterBase.Match.TestAttackInStage(player.FighterIndex, player.Parameters.GetAttackIndex(attackIndex), ref Bounds))
                {
                    player.PlaySFX(4);
                    player.Energy += 50;
                }
                else if (curFrame > 5)
                    Destroy();
            }
        }

        public override void Draw(GameTime gameTime, ref SpriteBatch spriteBatch, ref BHSpriteSheet spriteSheet)
        {
            if (Active)
            {
                spriteBatch.Draw(spriteSheet.Texture, Location, spriteSheet.GetRectangle(spriteSheet.Animations[ANIM][curFrame]),
                    Color.White, 0, origin, 1, player.Mirror, player.Depth - .01f);
                if (BHFighterBase.Match.ShowCollisions)
                    spriteBatch.Draw(BHRoot.pixel, Bounds, Color.White);
            }
        }

        public void Activate(Vector2 location, int attackIndex, int Side)
        {
            Location = location;
            // Only a Side of 1 keeps the given X; any other value shifts the sprite 135 pixels
            // left.
            Location.X = (Side == 1) ? location.X : location.X - 135;
            // Worked from the unshifted location: Side 1 gives (int)0, so Bounds.X = x + 70; Side
            // -1 gives (int)-1, so Bounds.X = x - 70 - 45 = x - 115, placing the 45-wide box on
            // the other side of x.
            Bounds.X = (int)location.X - (int)origin.X + (70 * Side) + (int)(Side*.5f-.5f)*Bounds.Width;
            Bounds.Y = (int)location.Y - (int)origin.Y;
            this.attackIndex = attackIndex;
            curFrame = 0;
            base.Activate(Location, Speed);
        }
    }
}
