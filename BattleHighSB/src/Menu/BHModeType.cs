/*
 * Menu modes with fixed numeric values, with the minigame entries at 110 and above.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
namespace BattleHighSB.Menu
    {
    public enum BHModeType
        {
        Arcade=0,
        Versus=1,
        Challenge=2,
        Training=3,
        Journal=4,
        Options=5,
        /// <summary>
        /// Numbering skips from 5 to 10 here.
        /// </summary>
        HonorRoll=10,
        Extracurriculars=11,
        // Extracurricular types
        ExCar=110,
        ExVolley=111,
        ExBall=112
        }
    }
