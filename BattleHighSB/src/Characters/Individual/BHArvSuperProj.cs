/*
 * A stationary beam attack drawn as a beam sprite with a ring sprite above it. Activate places the
 * beam to one side of the given point, resets both animations and clears checkAttack. The public
 * checkAttack field decides whether Update tests for hits at all. While it is set, Update tests
 * the beam against the target's projectiles, the target fighter and the stage, and the first hit
 * that stops testing clears the flag. UpdatePosition only restores the full beam size and never
 * moves it.
 */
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
    public class BHArvSuperProj : BHProjectile
    {
        /// <summary>
        /// These are static and passed by ref to SimpleAnimUpdate, so all instances share them.
        /// </summary>
        static string ANIM_BEAM = "rom_beam";
        static string ANIM_RING = "rom_ring";

        int beamFrame;
        int ringFrame;
        float beamTime;
        float ringTime;
        
        /// <summary>
        /// These rates go to SimpleAnimUpdate together with the matching timer and frame for the
        /// beam and the ring.
        /// </summary>
        float frameRate = 2f;
        float ringRate = 4f;

        Vector2 ringLocation = Vector2.Zero;

        public bool checkAttack;        

        /// <summary>
        /// Speed stays zero, so the beam never moves. Bounds start at int.MinValue so nothing
        /// overlaps it before Activate.
        /// </summary>
        public BHArvSuperProj(BHFighterBase player)
            : base(player, 6010)
        {
            canDeflect = false;
            easyDestroy = false;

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

                BHFighterBase.SimpleAnimUpdate(el, false, ref ANIM_BEAM, ref player, ref beamTime, ref frameRate, ref beamFrame);
                BHFighterBase.SimpleAnimUpdate(el, true, ref ANIM_RING, ref player, ref ringTime, ref ringRate, ref ringFrame);

                UpdatePosition();

                if (checkAttack)
                {
                    // Any active target projectile that overlaps the beam stops it for good. That
                    // projectile is destroyed only if it is easyDestroy.
                    foreach (BHProjectile p in target.Projectiles)
                    {
                        if (p.Active && p.Bounds.Intersects(Bounds))
                        {
                            if (p.easyDestroy) p.Destroy();
                            checkAttack = false;
                            return;
                        }                    
                    }
                    // A fighter hit clears the flag but does not return, so the stage test below
                    // still runs in the same update.
                    if (Bounds.Intersects(target.BoundingBox) && target.canBeHit)
                    {
                        player.testHit(player.Parameters.GetAttackIndex(attackIndex));
                        checkAttack = false;                        
                    }

                    if (BHFighterBase.Match.TestAttackInStage(player.FighterIndex,
                                            player.Parameters.GetAttackIndex(attackIndex),
                                            ref Bounds))
                    {
                        checkAttack = false;
                    }
                }
            }
        }

        public override void Draw(GameTime gameTime, ref SpriteBatch spriteBatch, ref BHSpriteSheet spriteSheet)
        {
            if (Active)
            {
                spriteBatch.Draw(spriteSheet.Texture, Location,
                    spriteSheet.GetRectangle(spriteSheet.Animations[ANIM_BEAM][beamFrame]),
                    Color.White, 0f, Vector2.Zero, 1f, 
                                 player.Mirror, player.Depth - 0.01f);

                spriteBatch.Draw(spriteSheet.Texture, ringLocation,
                    spriteSheet.GetRectangle(spriteSheet.Animations[ANIM_RING][ringFrame]),
                    Color.White, 0f, Vector2.Zero, 1f,
                                 player.Mirror, player.Depth - 0.015f);

                if (BHFighterBase.Match.ShowCollisions)
                    spriteBatch.Draw(BHRoot.pixel, Bounds, Color.LightBlue);
            }
        }
        public override void UpdatePosition()
        {
            // The beam is 356 wide and 107 tall. Activate zeroes this size, and the first Update
            // sets it again.
            Bounds.Width = 356;
            Bounds.Height = 96 + 11;
        }
        
        /// <summary>
        /// Sets up the Projectile to start moving.
        /// </summary>
        /// <param name="location">Location for with the X offset for the side</param>
        /// <param name="attackIndex">The attack index to use.</param>
        public void Activate(Vector2 location, int attackIndex, int side)
        {
            this.attackIndex = attackIndex;
            Bounds.Width = 0;
            Bounds.Height = 0;

            beamFrame = 0;
            ringFrame = 0;
            ringTime = 0;
            beamTime = 0;
            
            // The offset factor is (-.5·side + .5)·-356. With side 1 it is 0, and with side -1 X
            // moves 356 left, one beam width, so the beam lies left of the point.
            location.X += (-.5f * side + .5f) * -356;

            Bounds.X = (int)location.X;
            Bounds.Y = (int)location.Y;
            ringLocation.X = location.X;
            // The ring sits 34.5 pixels above the beam's top edge.
            ringLocation.Y = location.Y - 34.5f;

            checkAttack = false;

            // Speed is still zero here, so base.Activate only places the beam.
            base.Activate(location, Speed);
        }
    }
}
