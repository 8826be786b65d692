/*
 * States a computer-controlled fighter can occupy, covering movement, attacks, blocks, throws and
 * projectiles.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
namespace BattleHighSB.Characters
    {
    public enum BHAIOpponentState
        {
	    /// <summary>
	    /// Null is zero, so default values land here.
	    /// </summary>
	    Null,	
	    Advancing,	
	    Retreating,	
	    AttackO,	
	    AttackAA,	
	    AttackHigh,	
	    AttackLow,	
	    Falling, 
	    Hit,	
	    BlockHigh,	
	    BlockLow,	
	    Jumping,	
	    Idle,	
	    Crouch,	
	    Counter,	
	    Throw,
	    CreatingProjectile
        }
    }
