/*
 * A value bundle of everything one shadow sprite draw needs: position, tint, source rectangle,
 * origin, mirroring and layer depth. The constructor copies each argument into its field
 * unchanged.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using BattleHighLibrary.Animation;

namespace BattleHighSB.Characters
{
    public struct ShadowParameters
    {
        // Starting positional residue
        public Vector2 position;

        // Coloration
        public Color color;

        // Drawn rectangular space
        public Rectangle drawRect;

        /// <summary>
        /// The origin is given relative to drawRect.
        /// </summary>
        public Vector2 origin;

        public SpriteEffects mirror;

        /// <summary>
        /// This depth is the layer depth for the draw call.
        /// </summary>
        public float depth;

        /// <summary>
        /// A constructor for ShadowParameters instances.
        /// </summary>
        public ShadowParameters(Vector2 position, Color color, Rectangle rect, Vector2 origin, SpriteEffects mirror, float depth)
        {
            this.position = position;
            this.color = color;
            this.drawRect = rect;
            this.origin = origin;
            this.mirror = mirror;
            this.depth = depth;
        }
    }
}
