/*
 * Holds one fighter's movement, gravity, element, bounds, attacks and throw offsets, and looks up
 * an attack by its ID.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;

namespace BattleHighLibrary.Characters
{
    public class BHFighterParameters
    {
        public string Name = "undefined";
        public float Gravity = 1;
        public float AdvanceSpeed;
        public float RetreatSpeed;
        public float AdvanceDash;
        public float RetreatDash;
        public float JumpStr;
        public BHFighterElement Element = BHFighterElement.Air;
        public Point[] Bounds = new Point[0];
        public BHAttackParameters[] Attacks = new BHAttackParameters[0];
        public Dictionary<int, Vector2[]> ThrowOffsets = new Dictionary<int,Vector2[]>();
        
        /// <summary>
        /// Returns the first attack whose ID equals index; with no match it falls back to
        /// Attacks[0], so attacks with IDs {3, 5} and index 7 give the ID-3 attack, and an empty
        /// Attacks array throws.
        /// </summary>
        public BHAttackParameters GetAttackIndex(int index)
        {
            foreach (BHAttackParameters attack in Attacks)
            {
                if (attack.ID == index)
                {
                    return attack;
                }
            }

            return Attacks[0];
        }
    }
}
