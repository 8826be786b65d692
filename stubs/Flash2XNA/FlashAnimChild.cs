// Stand-in for the Flash2XNA library's animated part (content type): a texture asset name and
// the part's keyframes, in ascending frame order.
namespace Flash2XNA
{
    public class FlashAnimChild
    {
        /// <summary>
        /// Asset name of the part's texture.
        /// </summary>
        public string Name;

        /// <summary>
        /// In ascending Frame order. The part is hidden before its first keyframe, moves linearly
        /// from each keyframe to the next and holds the last one to the end.
        /// </summary>
        public FlashAnimKeyframe[] Keyframes;
    }
}
