// Replacement for XNA 4.0's StorageContainer (Microsoft.Xna.Framework.Storage), which MonoGame
// lacks: a folder under the save root (see StorageDevice) whose files are opened as FileStreams.
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Storage
{
    public sealed class StorageContainer : IDisposable
    {
        private readonly string folder;

        internal StorageContainer(string folder)
        {
            this.folder = folder;
        }

        public bool FileExists(string file)
        {
            return File.Exists(Path.Combine(folder, file));
        }

        public Stream OpenFile(string file, FileMode fileMode)
        {
            return OpenFile(file, fileMode, fileMode == FileMode.Append ? FileAccess.Write : FileAccess.ReadWrite);
        }

        public Stream OpenFile(string file, FileMode fileMode, FileAccess fileAccess)
        {
            return new FileStream(Path.Combine(folder, file), fileMode, fileAccess, FileShare.Read);
        }

        /// <summary>
        /// Nothing is held open between calls; every stream is closed by its caller.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
