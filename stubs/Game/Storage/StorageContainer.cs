// Replacement for XNA 4.0's StorageContainer (Microsoft.Xna.Framework.Storage), which MonoGame
// lacks: a folder under the save root (see StorageDevice) whose files are opened as FileStreams.
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Storage
{
    public sealed class StorageContainer : IDisposable
    {
        private readonly string folder;
        private bool disposed;

        internal StorageContainer(string folder)
        {
            this.folder = Path.GetFullPath(folder);
        }

        public bool FileExists(string file)
        {
            return File.Exists(FilePath(file));
        }

        public Stream OpenFile(string file, FileMode fileMode)
        {
            return OpenFile(file, fileMode, fileMode == FileMode.Append ? FileAccess.Write : FileAccess.ReadWrite);
        }

        public Stream OpenFile(string file, FileMode fileMode, FileAccess fileAccess)
        {
            return new FileStream(FilePath(file), fileMode, fileAccess, FileShare.Read);
        }

        public void Dispose()
        {
            disposed = true;
        }

        /// <summary>
        /// The full path of a file named relative to the container; it may not lead outside it.
        /// </summary>
        private string FilePath(string file)
        {
            if (disposed)
                throw new ObjectDisposedException("StorageContainer");
            if (string.IsNullOrEmpty(file))
                throw new ArgumentNullException("file");
            string path = Path.GetFullPath(Path.Combine(folder, file));
            if (!path.StartsWith(folder + Path.DirectorySeparatorChar, StringComparison.Ordinal))
                throw new ArgumentException("The file must lie inside the container.", "file");
            return path;
        }
    }
}
