// Stand-in for the Flash2XNA library's keyframe (content type): where a part is at one frame of
// the timeline. Only Frame is required in the XML; the rest default to an untransformed,
// untinted, visible part.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace Flash2XNA
{
    public class FlashAnimKeyframe
    {
        public int Frame;

        /// <summary>
        /// Screen position of the origin, in pixels.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public Vector2 Position;

        /// <summary>
        /// Pivot in the texture, in pixels.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public Vector2 Origin;

        [ContentSerializer(Optional = true)]
        public Vector2 Scale = Vector2.One;

        /// <summary>
        /// Clockwise, in radians.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public float Rotation;

        /// <summary>
        /// Tint and alpha (not premultiplied).
        /// </summary>
        [ContentSerializer(Optional = true)]
        public Color Color = Color.White;

        /// <summary>
        /// False hides the part from this keyframe until the next.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public bool Visible = true;
    }
}
