/*
 * Game buttons as distinct power-of-two bits, so a set of buttons can be packed into one integer.
 */
namespace BattleHighSB.Characters
    {
    public enum BHInputButtons
        {
        Up=2,
        Down=4,
        Left=8,
        Right=16,
        LPunch=32,
        LKick=64,
        HPunch=128,
        HKick=256,
        Throw=512,
        JAttack=1024,
        Back=2048,
        Start=4096
        }
    }
