namespace BattleHighLibrary.Characters
{
    public class BHDamageParameters
    {
        /// <summary>
        /// When blocked, the applied damage is this value divided by 10.
        /// </summary>
        public float Damage; //Damage to be taken as hit or (blocked / 10)
        public float DelayT; //Hit Stun or Block Stun in frames
        public float PshBck; //Push Back
        public float PFrict; //Push Back Friction
        public float Launch; //Character Y Velocity
    }
}
