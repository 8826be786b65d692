// Stand-in for the Flash2XNA library's player: runs a FlashAnimData timeline at its frame rate,
// once or looped, and draws each part at its pose, interpolated between its keyframes.
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Flash2XNA
{
    public class FlashAnimPlayer
    {
        private readonly FlashAnimData data;
        private float frame;
        private bool isPlaying;
        private bool loop = true;

        public FlashAnimPlayer(FlashAnimData data, bool play)
        {
            if (data == null)
                throw new ArgumentNullException("data");
            if (data.FrameRate <= 0f)
                throw new ArgumentException("The frame rate must be above zero.", "data");
            this.data = data;
            isPlaying = play;
        }

        /// <summary>
        /// True (the default) starts again from frame 0 at the end; false stops on the last frame.
        /// </summary>
        public bool Loop
        {
            get { return loop; }
            set { loop = value; }
        }

        public bool IsPlaying
        {
            get { return isPlaying; }
        }

        private int FrameCount
        {
            get { return Math.Max(1, data.FrameCount); }
        }

        public void Update(float elapsedSeconds)
        {
            if (!isPlaying)
                return;
            frame += elapsedSeconds * data.FrameRate;
            if (frame < FrameCount)
                return;
            if (loop)
            {
                frame %= FrameCount;
            }
            else
            {
                frame = FrameCount - 1;
                isPlaying = false;
            }
        }

        /// <summary>
        /// Draws one part with its texture at its current pose; a part hidden at this frame draws
        /// nothing. The sprite batch must already be begun.
        /// </summary>
        public void Draw(ref SpriteBatch spriteBatch, ref Texture2D texture, int childIndex)
        {
            FlashAnimKeyframe[] keys = data.Children[childIndex].Keyframes;
            float now = Math.Min(frame, FrameCount - 1);
            if (texture == null || keys == null || keys.Length == 0 || now < keys[0].Frame)
                return;

            int k = 0;
            while (k + 1 < keys.Length && keys[k + 1].Frame <= now)
                k++;
            FlashAnimKeyframe from = keys[k];
            if (!from.Visible)
                return;

            FlashAnimKeyframe to = k + 1 < keys.Length ? keys[k + 1] : from;
            float amount = to.Frame > from.Frame ? (now - from.Frame) / (to.Frame - from.Frame) : 0f;
            Vector2 position = Vector2.Lerp(from.Position, to.Position, amount);
            Vector2 origin = Vector2.Lerp(from.Origin, to.Origin, amount);
            Vector2 scale = Vector2.Lerp(from.Scale, to.Scale, amount);
            float rotation = MathHelper.Lerp(from.Rotation, to.Rotation, amount);
            Color color = Color.Lerp(from.Color, to.Color, amount);
            if (color.A == 0)
                return;

            spriteBatch.Draw(texture, position, null, color, rotation, origin, scale, SpriteEffects.None, 0f);
        }
    }
}
