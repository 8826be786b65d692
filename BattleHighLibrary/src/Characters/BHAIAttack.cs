using Microsoft.Xna.Framework;

namespace BattleHighLibraryTwo
{
    /// <summary>
    /// One scripted CPU attack; ID is also its position in the loaded array.
    /// </summary>
    public class BHAIAttack
    {
        public int ID;
        /// <summary>
        /// X is the largest and Y the smallest distance to the opponent the attack is meant for.
        /// </summary>
        public Vector2 Distance;
        public float MinEnergy;
        public BHAIAttackInput[] AttackProgress;
    }

    /// <summary>
    /// One input step of a CPU attack: a button, its press state and the delay in seconds
    /// before the next step (-1 holds the input as a charge).
    /// </summary>
    public class BHAIAttackInput
    {
        public int BHInputAttack;
        public int BHInputState;
        public float Delay;
    }
}
