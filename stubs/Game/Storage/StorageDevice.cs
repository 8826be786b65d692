// Replacement for XNA 4.0's StorageDevice (Microsoft.Xna.Framework.Storage), which MonoGame
// lacks. The one device is a folder on this machine, the save root: the BATTLEHIGH_SAVE_ROOT
// environment variable, or "BattleHighSB" in the user's local application data folder. There
// is no selector screen: it picks that folder at once. Each container is a folder in it.
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Storage
{
    public sealed class StorageDevice
    {
        private const string SaveRootVariable = "BATTLEHIGH_SAVE_ROOT";

        private readonly string rootPath;

        private StorageDevice(string rootPath)
        {
            this.rootPath = rootPath;
        }

        public static IAsyncResult BeginShowSelector(PlayerIndex player, AsyncCallback callback, object state)
        {
            GuideResult result = new GuideResult(state, new StorageDevice(SaveRoot()));
            if (callback != null)
                callback(result);
            return result;
        }

        public static StorageDevice EndShowSelector(IAsyncResult result)
        {
            return (StorageDevice)((GuideResult)result).Value;
        }

        /// <summary>
        /// Opens the container of that name, creating its folder under the save root if it is new.
        /// </summary>
        public IAsyncResult BeginOpenContainer(string displayName, AsyncCallback callback, object state)
        {
            string folder = Path.Combine(rootPath, displayName);
            Directory.CreateDirectory(folder);
            GuideResult result = new GuideResult(state, new StorageContainer(folder));
            if (callback != null)
                callback(result);
            return result;
        }

        public StorageContainer EndOpenContainer(IAsyncResult result)
        {
            return (StorageContainer)((GuideResult)result).Value;
        }

        private static string SaveRoot()
        {
            string root = Environment.GetEnvironmentVariable(SaveRootVariable);
            if (string.IsNullOrEmpty(root))
                root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "BattleHighSB");
            return Path.GetFullPath(root);
        }
    }
}
