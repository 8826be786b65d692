// Stand-in for the Flash2XNA library's animation data (content type, built from XnaContent XML
// with the stock XmlImporter and read back by MonoGame's reflective reader): one cut-out
// animation, its timeline length and speed, and its parts (children), drawn in array order.
using Microsoft.Xna.Framework.Content;

namespace Flash2XNA
{
    public class FlashAnimData
    {
        /// <summary>
        /// Timeline speed in frames per second (Flash's default, 24, if left out).
        /// </summary>
        [ContentSerializer(Optional = true)]
        public float FrameRate = 24f;

        /// <summary>
        /// Timeline length in frames (0 to FrameCount - 1); the animation lasts
        /// FrameCount / FrameRate seconds.
        /// </summary>
        public int FrameCount;

        /// <summary>
        /// The textured parts, back to front.
        /// </summary>
        public FlashAnimChild[] Children;
    }
}
