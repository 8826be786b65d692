/*
 * Carries, by value, what the pre-match loader needs to build one fighter: content names to load,
 * the fighter class, a palette number and a large-portrait index.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BattleHighSB.Menu
{
    public struct BHFighterData
    {
        public string spriteString;
        public string paletteString;
        public string parameterString;
        public string extraString;
        /// <summary>
        /// Built by reflection through its first constructor, which has to accept the loader's
        /// eight arguments in their order.
        /// </summary>
        public Type type;
        public int paletteID;
        public int index;

        public BHFighterData(string spriteString, string paletteString, string parameterString, string extraString, Type type, int paletteID, int index)
        {
            this.index = index;
            this.spriteString = spriteString;
            this.paletteString = paletteString;
            this.parameterString = parameterString;
            this.extraString = extraString;
            this.type = type;
            this.paletteID = paletteID;
        }
    }
}
