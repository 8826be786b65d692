using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BattleHighLibrary.Animation;
using BattleHighLibrary.Characters;
using BattleHighLibraryTwo;

namespace BattleHighSB.Characters.Individual
{
    /// <summary>
    /// The fighter of roster slot BHCharSelect.SHINJI_INDEX. It has no moves of its own yet and runs
    /// the base fighter's default state table.
    /// </summary>
    public class BHShinji : BHFighterBase
    {
        public BHShinji(Game game, BHFighterParameters parameters, BHFighterExtras extras, BHSpriteSheet spritesheet, Texture2D palTexture, int palIndex, int fighterIndex, BHMatchInput input)
            : base(game, parameters, extras, spritesheet, palTexture, palIndex, fighterIndex, input)
        {
        }
    }
}
