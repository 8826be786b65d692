/*
 * Shows one demo-reminder sprite that slides from a start point toward an end point while fading
 * in from transparent white, then removes itself. A static flag allows only one live instance at a
 * time. A second instance built while the first is still moving disposes itself at once and never
 * joins the game's components. The texture is loaded once and shared, and drawing uses the
 * SpriteBatch that the game registers as a service.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
namespace BattleHighSB
{
    public class BHDemoReminder : Microsoft.Xna.Framework.DrawableGameComponent
    {
        private static bool active = false;

        public static Texture2D DemoTexture;
        private float speed;

        private Vector2 pos;
        private Vector2 endPos;

        private SpriteBatch sb;

        private Color c;

        public BHDemoReminder(Game game, Vector2 startPos, Vector2 endPos, float speed)
            : base(game)
        {
            c = BHRoot.TRANS_WHITE;

            if (active)
            {
                this.Dispose();

                return;
            }

            active = true;

            if (DemoTexture == null)
            {
                DemoTexture = game.Content.Load<Texture2D>("Interface\\DemoReminder");
            }


            this.speed = speed;
            this.endPos = endPos;
            pos = startPos;

            game.Components.Add(this);

            sb = game.Services.GetService(typeof(SpriteBatch)) as SpriteBatch;
        }



        public override void Update(GameTime gameTime)
        {
            // Each frame, both colour and position close a fraction of the remaining gap equal to
            // elapsed seconds times speed, so the motion slows as it nears the end. At 60 fps with
            // speed 3, that is about 5% of the gap per frame.
            c = Color.Lerp(c,Color.White, (float)gameTime.ElapsedGameTime.TotalSeconds * speed);

            Vector2.Lerp(ref pos, ref endPos, (float)gameTime.ElapsedGameTime.TotalSeconds * speed, out pos);

            if (Vector2.Distance(pos, endPos) < 0.0001f)
            {
                Game.Components.Remove(this);
                this.Dispose();
                active = false;

                return;
            }
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            sb.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
                sb.Draw(DemoTexture, pos, c);
            sb.End();
            base.Draw(gameTime);
        }

    }
}
