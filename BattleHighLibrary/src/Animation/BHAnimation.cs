/*
 * Plain data for one named animation: an origin point and an array of BHSprite.
 */
using Microsoft.Xna.Framework;

namespace BattleHighLibrary.Animation
{
    public class BHAnimation
    {
        public string Name;
        public float OriginX;
        public float OriginY;
        public BHSprite[] Sprites;
    }
}
