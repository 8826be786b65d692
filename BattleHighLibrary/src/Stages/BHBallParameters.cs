using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace BattleHighLibrary.Stages
{
    /// <summary>
    /// Content-loaded settings for a thrown ball; the fields marked ignored are runtime state that
    /// is never read from content.
    /// </summary>
    public class BHBallParameters
    {
        /// <summary>
        /// Compared against activityState; the states are distinct values, not bit flags.
        /// </summary>
        public const byte STATE_ACTIVE = 1; //If not in harmless state this ball is active and can be thrown/picked up
        public const byte STATE_INACTIVE = 0; //If not in harmless state this ball is not in play
        public const byte STATE_HARMLESS = 2; //Ball is visible and has animations, but cannot be picked up or thrown
        public const byte STATE_OFF = 3; //Ball is invisible, cannot be picked up or thrown

        public float entryTime;

        public string textureName;

        public Rectangle boundingBox;
        //A rectangle around the center of the texture where other characters may catch the ball

        public Vector2 position;

        public Vector2 speed;

        //Using an uneccesary Vector2 instead of a float here leaves room to add in wind speed if we ever choose
        public Vector2 gravity;

        //How bouncy is the ball
        public float bounceStrength;

        /// <summary>
        /// Holds one of the STATE_ constants above and is not loaded from content.
        /// </summary>
        [ContentSerializerIgnore]
        public byte activityState;

        [ContentSerializerIgnore]
        public float angle; //A radian value specifying the angle at which the ball collides with the ground

        /// <summary>
        /// -1 means the ball has not hit anyone yet.
        /// </summary>
        [ContentSerializerIgnore]
        public float hitTime; //The time in seconds on the clock, when the ball last hit an opponents, -1 if it has not been hit
    }
}
