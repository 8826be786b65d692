/*
 * Names one sprite's file; FileName defaults to an empty string rather than null.
 */
using Microsoft.Xna.Framework;

namespace BattleHighLibrary.Animation
{
    public class BHSprite
    {
        public string FileName = "";

        public BHSprite()
        {
            
        }
    }
}
