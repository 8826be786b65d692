// Stand-ins for MonoGame's Video and VideoPlayer (Microsoft.Xna.Framework.Media), which throw
// NotImplementedException on DesktopGL, and a content reader for the .xnb that MonoGame's
// VideoProcessor writes. Nothing is decoded: the player keeps the video's time, so its state
// goes from Playing to Stopped after the video's duration, and its frame is plain black.
// Call Video.RegisterReader() once at start, before the first ContentManager.Load<Video>.
using System;
using System.Diagnostics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Media
{
    public sealed class Video
    {
        // The reader name that MonoGame's VideoWriter puts in the .xnb.
        private const string ReaderName = "Microsoft.Xna.Framework.Content.VideoReader";
        private static bool readerRegistered;

        internal Video(GraphicsDevice graphicsDevice, TimeSpan duration, int width, int height)
        {
            GraphicsDevice = graphicsDevice;
            Duration = duration;
            Width = width;
            Height = height;
        }

        public TimeSpan Duration { get; private set; }

        public int Width { get; private set; }

        public int Height { get; private set; }

        internal GraphicsDevice GraphicsDevice { get; private set; }

        /// <summary>
        /// Makes ContentManager read videos with this stand-in's reader instead of MonoGame's,
        /// which throws here. Call it before the first video is loaded (and before any other
        /// AddTypeCreator call); calling it again does nothing.
        /// </summary>
        public static void RegisterReader()
        {
            if (readerRegistered)
                return;
            // MonoGame 3.8.6 comes with a creator for each of its own readers, its VideoReader
            // among them, and AddTypeCreator never replaces one. Without the table MonoGame finds
            // its other readers by their names, as it does for any reader not in it.
            ContentTypeReaderManager.ClearTypeCreators();
            ContentTypeReaderManager.AddTypeCreator(ReaderName, () => new VideoReader());
            readerRegistered = true;
        }

        /// <summary>
        /// Reads what MonoGame's VideoWriter writes: the video file's name, the duration in
        /// milliseconds, the width, the height, the frames per second and the soundtrack type,
        /// each as a typed object.
        /// </summary>
        private sealed class VideoReader : ContentTypeReader<Video>
        {
            protected override Video Read(ContentReader input, Video existingInstance)
            {
                input.ReadObject<string>();
                int durationMilliseconds = input.ReadObject<int>();
                int width = input.ReadObject<int>();
                int height = input.ReadObject<int>();
                input.ReadObject<float>();
                input.ReadObject<int>();

                IGraphicsDeviceService graphics = (IGraphicsDeviceService)input.ContentManager.ServiceProvider.GetService(typeof(IGraphicsDeviceService));
                if (graphics == null)
                    throw new ContentLoadException("A video needs a graphics device service to make its frames.");
                return new Video(graphics.GraphicsDevice, TimeSpan.FromMilliseconds(durationMilliseconds), width, height);
            }
        }
    }

    public sealed class VideoPlayer : IDisposable
    {
        private readonly Stopwatch clock = new Stopwatch();
        private Video video;
        private Texture2D frame;
        private bool playing;
        private bool disposed;

        public VideoPlayer()
        {
        }

        /// <summary>
        /// Playing until the video's duration has gone by since Play, then Stopped.
        /// </summary>
        public MediaState State
        {
            get
            {
                if (playing && clock.Elapsed >= video.Duration)
                    Stop();
                return playing ? MediaState.Playing : MediaState.Stopped;
            }
        }

        public void Play(Video video)
        {
            CheckDisposed();
            if (video == null)
                throw new ArgumentNullException("video");
            this.video = video;
            playing = true;
            clock.Restart();
        }

        public void Stop()
        {
            CheckDisposed();
            playing = false;
            clock.Reset();
        }

        /// <summary>
        /// The current frame: black, the size of the video (1x1 if the video gives no size).
        /// </summary>
        public Texture2D GetTexture()
        {
            CheckDisposed();
            if (video == null)
                throw new InvalidOperationException("No video has been played on this player.");
            int width = Math.Max(1, video.Width);
            int height = Math.Max(1, video.Height);
            if (frame == null || frame.Width != width || frame.Height != height || frame.GraphicsDevice != video.GraphicsDevice)
            {
                if (frame != null)
                    frame.Dispose();
                frame = new Texture2D(video.GraphicsDevice, width, height);
                Color[] black = new Color[width * height];
                for (int i = 0; i < black.Length; i++)
                    black[i] = Color.Black;
                frame.SetData(black);
            }
            return frame;
        }

        public void Dispose()
        {
            if (frame != null)
                frame.Dispose();
            frame = null;
            playing = false;
            disposed = true;
        }

        private void CheckDisposed()
        {
            if (disposed)
                throw new ObjectDisposedException("VideoPlayer");
        }
    }
}
