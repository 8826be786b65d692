/*
 * Describes one attack as plain data: the frames it is active in, sounds tied to frames, strength
 * and target kinds, hit rectangles, and the damage applied on a hit or on a block.
 */
using Microsoft.Xna.Framework;

namespace BattleHighLibrary.Characters
{
    public struct BHAtkSoundParameter
    {
        public int Frame;
        public string ID;
        public float Pitch;
    }

    /// <summary>
    /// Each value is a distinct power of two, so values can be combined bitwise.
    /// </summary>
    public enum BHAttackStrength
    {
        Light = 2,
        Heavy = 4,
        Launch = 8,
        Special = 16,
        Super = 32,
        Trip = 64,
        Throw = 128,
        Projectile = 256,
        Medium = 512,
        Overhead = 1024,
        SpecialLight = 2048,
        SpecialHeavy = 4096,
        PushBack = 8192,
    }

    public enum BHAttackTargets
    {
        None = 0,
        Low = 2,
        Overhead = 4,
        Middle = 8,
        High = 16,
        Unblockable = 32,
        Ground = 64,
        GroundProjectile = 128,
        Self = 256,
        Air = 512,
        AirProjectile = 1024,
    }

    public enum BHFighterElement
    {
        Lightning = 0,
        Fire = 1,
        Rock = 2,
        Water = 3,
        Air = 4,
    }

    public class BHAttackParameters
    {
        /// <summary>
        /// An ID or frame of -1 means unset; GetAttackIndex looks attacks up by ID.
        /// </summary>
        public int ID = -1;
        public int StartFrame = -1;
        public int EndFrame = -1;
        public BHAtkSoundParameter[] Sounds;
        public BHAttackStrength Strength = BHAttackStrength.Light;
        public BHAttackTargets Target = BHAttackTargets.Low;
        /// <summary>
        /// Bounds starts as an empty array, while Sounds, DamItems and BlkItems start null.
        /// </summary>
        public Rectangle[] Bounds = new Rectangle[0];
        public BHDamageParameters DamItems;
        public BHDamageParameters BlkItems;
    }
}
