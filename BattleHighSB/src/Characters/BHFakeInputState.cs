/*
 * Phases of a simulated button press, each value a distinct power-of-two bit.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GarsaNor;
namespace BattleHighSB.Characters
    {
    public enum BHFakeInputState
        {
        WillDown=2,
        Down=4,
        WillPress=8,
        Pressed=16,
        Released=32,
        Up=64
        }
    }
