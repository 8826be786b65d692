using Microsoft.Xna.Framework;
using BattleHighSB.Characters;
using BattleHighSB.Menu;

namespace BattleHighSB
{
    /// <summary>
    /// The Bash Ball extracurricular: one player on one of eight levels.
    /// </summary>
    public class BHMatchBalls : BHMatch
    {
        // The chosen level; -1 means none has been picked yet.
        public static int level = -1;

        public static string[] BALL_LEVEL_NAMES = { "LEVEL 1", "LEVEL 2", "LEVEL 3", "LEVEL 4", "LEVEL 5", "LEVEL 6", "LEVEL 7", "LEVEL 8" };

        public BHMatchBalls(Game game, BHModeType modeType, BHFighterBase playerOne, BHFighterBase playerTwo, BHStage stage)
            : base(game, modeType, playerOne, playerTwo, stage)
        {
        }
    }
}
