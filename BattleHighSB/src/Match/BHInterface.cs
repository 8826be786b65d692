/*
 * A game component for the match interface. It holds static health-bar and energy-bar textures
 * along with their origin and size vectors, while Initialize and Update only pass through to
 * GameComponent.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using BattleHighSB.Match;

namespace BattleHighSB.Match
{
    public class BHInterface : GameComponent
    {
        /// <summary>
        /// These textures are static, so one assignment serves every instance.
        /// </summary>
        public static Texture2D TextureHealthBar;
        public static Texture2D TextureEnergyBar;

        Vector2 energyOrigin = new Vector2(4, 19);
        Vector2 healthOrigin = new Vector2(197, 24);

        Vector2 energySize = new Vector2(182, 40);
        Vector2 healthSize = new Vector2(197, 50);

        public BHInterface(Game game)
            : base(game)
        {

            
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }
    }
}
