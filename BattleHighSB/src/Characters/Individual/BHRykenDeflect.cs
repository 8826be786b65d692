/*
 * A short-lived deflect effect owned by a fighter. Activate places its hit box beside the fighter
 * on the given side and restarts its animation. Each Update advances the animation, then either
 * destroys the first active, deflectable projectile of the target that overlaps the box, or in
 * ExBall mode checks the box against the stage; either one sets success. If neither happens, the
 * effect destroys itself once the animation reaches frame 4.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BattleHighLibrary.Animation;
using BattleHighSB.Menu;

namespace BattleHighSB.Characters.Individual
{
    public class BHRykenDeflect : BHProjectile
    {
        string ANIM = "ryken_projectile_deflect_fx";
        int curFrame = 0;
        float frameRate = 2f;
        float curTime = 0f;
        Vector2 origin = Vector2.Zero;
        public bool success = false;

        public BHRykenDeflect(BHFighterBase player)
            : base(player, 4000)
        {
            easyDestroy = false;
            canDeflect = false;
            Speed = Vector2.Zero;
            // Until Activate runs, the box sits at int.MinValue so it cannot overlap any
            // projectile; only its 39x53 size is fixed here.
            Bounds.X = int.MinValue; Bounds.Y = int.MinValue; Bounds.Width = 39; Bounds.Height = 53;
        }

        public override void Update(GameTime gameTime)
        {
            if (!Active)
                return;

            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
            BHFighterBase.SimpleAnimUpdate(elapsed, false, ref ANIM, ref player, ref curTime, ref frameRate, ref curFrame);

            foreach (BHProjectile proj in target.Projectiles)
            {
                if (proj.Active && proj.Bounds.Intersects(Bounds) && proj.canDeflect)
                {
                    proj.Destroy();
                    success = true;
                    // Only the first overlapping projectile is removed, and the effect stays
                    // active rather than falling through to the frame check below.
                    return;
                }
            }
            if (BHFighterBase.Match.modeType == BHModeType.ExBall && BHFighterBase.Match.TestAttackInStage(player.FighterIndex, player.Parameters.GetAttackIndex(attackIndex), ref Bounds))
            {
                success = true;
                return;
            }
            // The effect ends only on a frame where nothing was deflected.
            if (curFrame >= 4)
                Destroy();
        }

        public override void Draw(GameTime gameTime, ref SpriteBatch spriteBatch, ref BHSpriteSheet spriteSheet)
        {
            if (!Active)
                return;
            spriteBatch.Draw(spriteSheet.Texture, Location, spriteSheet.GetRectangle(spriteSheet.Animations[ANIM][curFrame]), Color.White, 0, origin, 1, player.Mirror, player.Depth - 0.01f);
            if (BHFighterBase.Match.ShowCollisions)
                spriteBatch.Draw(BHRoot.pixel, Bounds, Color.White);
        }
        
        public void Activate(Vector2 location, int attackIndex, int Side)
        {
            this.success = false;
            this.Location = location;
            // When Side is not 1, the sprite is drawn 108 pixels further left.
            Location.X = Side == 1 ? location.X : location.X - 108;
            // The box is placed from the location argument, not the shifted Location. For Side 1
            // the cast term is (int)0 = 0, so the box starts at x+65. For Side -1 it is (int)-1 =
            // -1, giving x-65-39 = x-104, so the box covers x-104 to x-65 and mirrors the
            // right-facing box.
            this.Bounds.X = (int)(location.X - origin.X) + 65* Side + (int)(Side * 0.5f - 0.5f) * Bounds.Width;
            this.Bounds.Y = (int)(location.Y - origin.Y);
            this.attackIndex = attackIndex;
            curFrame = 0;
            base.Activate(Location, Speed);
        }
    }
}
