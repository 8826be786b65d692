using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;

namespace BattleHighLibrary.Helpers
{
    /// <summary>
    /// Wraps System.Random so game code gets inclusive ranges, swapped bounds accepted, and
    /// optional seeding for repeatable runs.
    /// </summary>
    public class HelperRandom
    {
        private Random random;

        /// <summary>
        /// Constructor
        /// </summary>
        public HelperRandom()
        {
            //Unseeded number generators use the run time and some other fun things
            random = new Random();
        }

        /// <summary>
        /// The same seed gives the same sequence of results from every method here.
        /// </summary>
        public HelperRandom(int seed)
        {
            random = new Random(seed);
        }


        //Easy access to Microsoft's 'Random' object
        public int RandInt(int a, int b)
        {
            if (a < b)
            {
                // Random.Next excludes its upper bound, so adding one makes b reachable;
                // RandInt(1, 6) yields 1 to 6. b equal to int.MaxValue overflows here.
                return random.Next(a, b + 1);
            }

            // Reached when a >= b; the bounds are swapped so callers may pass them in either
            // order, and a == b always returns a.
            return random.Next(b, a + 1);
        }

        /// <summary>
        /// Returns a random float from the range [min, max]
        /// </summary>
        public float RandFloat(float a, float b)
        {
            if (a < b)
            {
                // NextDouble is in [0, 1), so the result never quite reaches the larger bound.
                return (float)random.NextDouble() * (b - a) + a;
            }

            return (float)random.NextDouble() * (a - b) + b;
        }

        /// <summary>
        /// Returns a random object from a given list
        /// </summary>
        public object Choose(List<object> list)
        {
            // An empty list gives -1 here, which is caught below before RandInt would be asked for
            // the range 0..-1.
            int index = list.Count - 1;
            if (index == -1)
            {
                throw new Exception("List must have at least one memeber");
            }

            return list[RandInt(0, index)];
        }

        /// <summary>
        /// Generates a random Vector2 from the given range
        /// (min, max)
        /// </summary>
        public Vector2 RandVec2(float xMin, float yMin, float xMax, float yMax)
        {
            return new Vector2(RandFloat(xMin, xMax), RandFloat(yMin, yMax));
        }

        public Vector2 RandVec2(Vector2 Vec1, Vector2 Vec2)
        {
            return new Vector2(RandFloat(Vec1.X, Vec2.X), RandFloat(Vec1.Y, Vec2.Y));
        }

        /// <summary>
        /// Returns a random Vector3 object from the range
        /// [min, max]
        /// </summary>
        public Vector3 RandVec3(float xMin, float yMin, float zMin, float xMax, float yMax, float zMax)
        {
            return new Vector3(RandFloat(xMin, xMax), RandFloat(yMin, yMax), RandFloat(zMin, zMax));
        }

        /// <summary>
        /// Returns a random Color object where the rgb values are
        /// randomly picked from the given range (min, max)
        /// </summary>
        public Color RandColor(float minR, float maxR, float minG, float maxG, float minB, float maxB)
        {
            // These are the XNA float channels, so each value should lie in 0 to 1; Color clamps
            // anything outside that range.
            return new Color(RandFloat(minR, maxR), RandFloat(minG, maxG), RandFloat(minB, maxB));
        }

        /// <summary>
        /// Returns a random Color object where the alpha rgba
        /// values are randomly picked from the given ranges (min, max)
        /// </summary>
        /// <param name="minR"></param>
        /// <param name="maxR"></param>
        /// <param name="minG"></param>
        /// <param name="maxG"></param>
        /// <param name="minB"></param>
        /// <param name="maxB"></param>
        /// <param name="minA">Majority of alpha values should be between 100-255</param>
        /// <param name="maxA">Majority of alpha values should be between 100-255</param>
        /// <returns></returns>
        public Color RandColor(float minR, float maxR, float minG, float maxG, float minB, float maxB, float minA, float maxA)
        {
            Color answer = RandColor(minR, maxR, minG, maxG, minB, maxB);
            // Alpha is truncated by the byte cast, so a maximum of 255 is effectively never
            // produced; values above 255 wrap.
            answer.A = (byte)RandFloat(minA, maxA);
            return answer;
        }

        /// <summary>
        /// Mimics the throw of an n-sided die. Returns 'true' if the 
        /// die roll is 1
        /// </summary>
        public bool RollDie(int sides)
        {
            // The chance is 1 in sides; a sides value of 1 or less always returns true, because
            // RandInt swaps the bounds.
            if (RandInt(1,sides) == 1)
            {
                return true;
            }

            return false;
        }
    }
}
