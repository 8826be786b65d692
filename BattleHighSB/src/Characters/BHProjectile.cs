using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BattleHighLibrary.Animation;

namespace BattleHighSB.Characters
{
    /// <summary>
    /// An attack object owned by a fighter (fireballs, spikes, fields). It is built once with the
    /// fighter and reused: Activate puts it in play against the fighter's opponent, Destroy takes it
    /// out again. The fighter updates and draws its Projectiles every frame.
    /// </summary>
    public class BHProjectile
    {
        protected BHFighterBase player;
        protected BHFighterBase target;

        public Rectangle Bounds;
        public Vector2 Location;
        protected Vector2 Speed;

        public bool Active { get; protected set; }
        public bool canDeflect;
        public bool easyDestroy;

        // Attack ID looked up with player.Parameters.GetAttackIndex when the projectile connects.
        protected int attackIndex;

        // Read by the destroy burst, which runs later on the particle system.
        protected Color particleColor = Color.White;
        protected Vector2 particleLocation;
        protected float particleSpeed;

        public BHProjectile(BHFighterBase player, int attackIndex)
        {
            this.player = player;
            this.attackIndex = attackIndex;
        }

        protected void Activate(Vector2 location, Vector2 speed)
        {
            // The opponent is not known when the fighters are built, so it is taken at launch.
            target = player.opponent;
            Location = location;
            Speed = speed;
            Active = true;
        }

        public virtual void Destroy()
        {
            Active = false;
        }

        public virtual void Update(GameTime gameTime)
        {
        }

        public virtual void Draw(GameTime gameTime, ref SpriteBatch spriteBatch, ref BHSpriteSheet spriteSheet)
        {
        }

        /// <summary>
        /// Checks a flying projectile against the opponent's projectiles, the opponent and the
        /// stage, destroying it on contact.
        /// </summary>
        protected void Collide()
        {
            //We check collision against character projectiles
            foreach (BHProjectile i in target.Projectiles)
            {
                if (i.Active &&
                    i.Bounds.Intersects(Bounds))
                {
                    //destroy if easily collided with
                    if (i.easyDestroy)
                    {
                        // Both projectiles are destroyed only when the other one is
                        // easyDestroy. Otherwise this update just stops and this projectile
                        // carries on.
                        this.Destroy();
                        i.Destroy();
                    }
                    return;
                }
            }
            //Collide with player
            if (Bounds.Intersects(target.BoundingBox) && target.canBeHit)
            {
                player.testHit(player.Parameters.GetAttackIndex(attackIndex));
                Destroy();
                return;
            }

            //Check if the stage was hit at the projectile still exists.
            if (BHFighterBase.Match.TestAttackInStage(player.FighterIndex, player.Parameters.GetAttackIndex(attackIndex), ref Bounds))
            {
                Destroy();
            }
        }

        public virtual void UpdatePosition()
        {
            Location += Speed;
            Bounds.X = (int)Location.X;
            Bounds.Y = (int)Location.Y;
        }

        /// <summary>
        /// Default burst: sparks of particleColor thrown back against the projectile's travel.
        /// </summary>
        public virtual void CreateDestroyParticle()
        {
            for (int i = 0; i < 100; ++i)
            {
                float magnitude = BHEffectSystem.random.RandFloat(0, -particleSpeed);
                float angle = BHEffectSystem.random.RandFloat(-MathHelper.PiOver4, MathHelper.PiOver4);
                Vector2 speed = new Vector2(magnitude * (float)Math.Cos(angle), magnitude * (float)Math.Sin(angle));
                BHFighterBase.Match.ParticleSystem.AddParticles(1,
                    BHRoot.hitSparkTwoTexture,
                    BHEffectSystem.random.RandFloat(0.1f, 0.3f),
                    particleLocation,
                    speed,
                    Vector2.Zero,
                    particleColor,
                    new Vector2(BHEffectSystem.random.RandFloat(0.125f, 0.5f)),
                    BHEffectSystem.random.RandFloat(0, MathHelper.TwoPi));
            }
        }
    }
}
