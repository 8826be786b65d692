namespace BattleHighSB
{
    //Time handler, no limit
    public class BHTimer
    {
        public delegate void BHTimerEndFunction();
        BHTimerEndFunction endFunction;
        private bool nullify;

        private float startTime;
        private float time;
        private bool off;
        //[tag] used to group timers with each by specifying an number tag
        //0 means no tag
        public byte tag;
        public BHTimer(float time, BHTimerEndFunction endFunction, bool nullify)
        {
            this.time = time;
            this.startTime = time;
            this.endFunction = endFunction;
            this.nullify = nullify;
        }

        public void Reinitialize(float time, bool nullify)
        {
            Reinitialize(time, endFunction, nullify);
        }

        /// <summary>
        /// Clears the off flag, so a nullified timer counts again from the new time.
        /// </summary>
        public void Reinitialize(float time, BHTimerEndFunction endFunction, bool nullify)
        {
            this.time = time;
            this.startTime = time;
            this.endFunction = endFunction;
            this.nullify = nullify;
            off = false;
        }

        public float GetPercentage()
        {
            // Goes from 1 at start toward 0; a start time of 0 divides by zero.
            return (time / startTime);
        }

        //If [nullify] is true, then when the timer reaches 0, it will reset
        //and wait for call to Reinitialize() again
        //If [nullify] is false, the timer resets and repeats timing again
        public void Update(float gameTime)
        {
            if (!off)
            {
                // Elapsed seconds are subtracted; with a start time of 2 and frames of 0.016, the
                // callback fires on about the 125th update.
                time -= gameTime;
                if (time <= 0)
                {
                    // Time is restored before the callback runs, so a Reinitialize inside the
                    // callback is not overwritten.
                    time = startTime;
                    off = nullify;
                    if (endFunction != null)
                        endFunction();
                }
            }
        }
        /// <summary>
        /// Uses elapsed game time in seconds, so the timer follows game time, not wall time.
        /// </summary>
        public void Update(Microsoft.Xna.Framework.GameTime gameTime)
        {
            Update((float)gameTime.ElapsedGameTime.TotalSeconds);
        }
    }
}
