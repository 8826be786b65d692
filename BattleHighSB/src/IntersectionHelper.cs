using System;

using Microsoft.Xna.Framework;

namespace BattleHighSB
{
    /// <summary>
    /// Possibly useless class/struct that computes intersections.
    /// </summary>
    public class IntersectionHelper
    {
        /// <summary>
        /// NaN marker for no intersection; NaN never equals itself, so test with float.IsNaN.
        /// </summary>
        public readonly static Vector2
             NullVector2 = new Vector2(float.NaN, float.NaN);

        /// <summary>
        /// Shared scratch fields keep allocations down but make these methods unsafe to call from
        /// more than one thread at once.
        /// </summary>
        static Vector2 throwAwayVec = Vector2.Zero;

        static Vector2 point1 = Vector2.Zero;
        static Vector2 point2 = Vector2.Zero;

        static Vector2 point3 = Vector2.Zero;
        static Vector2 point4 = Vector2.Zero;

        /// <summary>
        /// The last computed intersection point.
        /// </summary>
        public static Vector2 Intersection
        {
            get { return throwAwayVec; }
        }

        /// <summary>
        /// Tests the segment against the four edges in top, right, bottom, left order and stops at
        /// the first hit, so Intersection holds that edge's point.
        /// </summary>
        public static bool LineRectIntersection(Rectangle testRect,
                                                Vector2 point1,
                                                Vector2 point2)
        {
            if (LineLineIntersection(testRect.Left, testRect.Top,
                                    testRect.Right, testRect.Top,
                                    point1.X, point1.Y, point2.X, point2.Y))
            {
                Console.WriteLine("INTERSECT TOP");
                return true;
            }
            if (LineLineIntersection(testRect.Right, testRect.Top,
                                    testRect.Right, testRect.Bottom,
                                    point1.X, point1.Y, point2.X, point2.Y))
            {
                Console.WriteLine("INTERSECT RIGHT");
                return true;
            }        
            if (LineLineIntersection(testRect.Left, testRect.Bottom,
                                    testRect.Right, testRect.Bottom,
                                    point1.X, point1.Y, point2.X, point2.Y))
            {
                Console.WriteLine("INTERSECT Bottom");
                return true;
            }
            if (LineLineIntersection(testRect.Left, testRect.Top,
                                    testRect.Left, testRect.Bottom,
                                    point1.X, point1.Y, point2.X, point2.Y))
            {
                Console.WriteLine("INTERSECT Left");
                return true;
            }
            return false;
        }
        /// <summary>
        /// Lets me see if it exists, doesn't return a Vector2, keeping allocations down.
        /// </summary>
        /// <returns>Whether or not there is an intersection</returns>
        public static bool LineLineIntersection(float x1,float y1,
                                                float x2,float y2,
                                                float x3,float y3,
                                                float x4,float y4)
        {
            // Stores the point in the shared field so Intersection can read it afterwards.
            return LineLineIntersection(x1, y1, x2, y2, x3, y3, x4, y4, out throwAwayVec);
        }
        /// <summary>
        /// Finds the intersection of two given lines.
        /// </summary>
        /// <param name="x1">The X Coordinate of the first point.</param>
        /// <param name="y1">The Y Coordinate of the first point.</param>
        /// <param name="x2">The X Coordinate of the second point.</param>
        /// <param name="y2">The Y Coordinate of the second point.</param>
        /// <param name="x3">The X Coordinate of the third point.</param>
        /// <param name="y3">The Y Coordinate of the third point.</param>
        /// <param name="x4">The X Coordinate of the fourth point.</param>
        /// <param name="y4">The Y Coordinate of the fourth point.</param>
        /// <param name="intersectionPoint">Out the intersection point.</param>
        /// <returns>Whether or not there is an intersection</returns>
        public static bool LineLineIntersection(float x1, float y1,
                                                float x2, float y2,
                                                float x3, float y3,
                                                float x4, float y4,
                                                out Vector2 intersectionPoint)
        {
            intersectionPoint = NullVector2;

            point1.X = x1; point1.Y = y1;
            point2.X = x2; point2.Y = y2;
            point3.X = x3; point3.Y = y3;
            point4.X = x4; point4.Y = y4;

            // ua and ub are the parametric positions along the first and second segments; both
            // within 0..1 means the segments cross.
            float ua = 
                          (point4.X - point3.X) * (point1.Y - point3.Y) -
                          (point4.Y - point3.Y) * (point1.X - point3.X);
            float ub = 
                          (point2.X - point1.X) * (point1.Y - point3.Y) -
                          (point2.Y - point1.Y) * (point1.X - point3.X);
            float denominator = 
                          (point4.Y - point3.Y) * (point2.X - point1.X) -
                          (point4.X - point3.X) * (point2.Y - point1.Y);
            bool isIntersection = false;

            // If the denominator is zero then the lines are collinear
            if (Math.Abs(denominator) <= 0.00001f)
            {
                // If the distances are also zero, coincident else parallel
                if (Math.Abs(ua) <= 0.00001f && Math.Abs(ub) <= 0.00001f)
                {
                    // On one line, the segments meet only where their spans overlap.
                    isIntersection = Math.Max(Math.Min(x1, x2), Math.Min(x3, x4)) <= Math.Min(Math.Max(x1, x2), Math.Max(x3, x4)) &&
                                     Math.Max(Math.Min(y1, y2), Math.Min(y3, y4)) <= Math.Min(Math.Max(y1, y2), Math.Max(y3, y4));

                    // For overlapping collinear segments the midpoint of the first segment is
                    // returned, even if the overlap lies elsewhere.
                    intersectionPoint = (point1 + point2) / 2;
                }
            }
            else
            {
                ua /= denominator;
                ub /= denominator;

                // Endpoints count, so touching segments intersect.
                if (ua >= 0f && ua <= 1f && ub >= 0f && ub <= 1f)
                {
                    isIntersection = true;
                    intersectionPoint.X = point1.X +
                        ua * (point2.X - point1.X);
                    intersectionPoint.Y = point1.Y +
                        ua * (point2.Y - point1.Y);
                }
            }
            return isIntersection;
        }
    }
}
