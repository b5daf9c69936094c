// Stand-in for Microsoft.Xna.Framework.Storage, which MonoGame does not have. A device is a folder
// on this machine: each container is a folder under RootDirectory (the user's local
// application-data folder unless a test points it elsewhere), and its files are real files. The
// selector and container opening finish at once.
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Storage
{
    public class StorageDevice
    {
        public static string RootDirectory { get; set; } = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create);

        private string _root;

        private StorageDevice(string root)
        {
            _root = root;
        }

        public bool IsConnected { get { return true; } }

        public long FreeSpace
        {
            get
            {
                Directory.CreateDirectory(_root);
                return new DriveInfo(Path.GetFullPath(_root)).AvailableFreeSpace;
            }
        }

        public static IAsyncResult BeginShowSelector(AsyncCallback callback, object state)
        {
            return CompletedAsyncResult.Complete(callback, state, new StorageDevice(RootDirectory));
        }

        /// <summary>
        /// The player is ignored here, so every player gets the same device folder.
        /// </summary>
        public static IAsyncResult BeginShowSelector(PlayerIndex player, AsyncCallback callback, object state)
        {
            return BeginShowSelector(callback, state);
        }

        public static StorageDevice EndShowSelector(IAsyncResult result)
        {
            return (StorageDevice)((CompletedAsyncResult)result).Result;
        }

        public IAsyncResult BeginOpenContainer(string displayName, AsyncCallback callback, object state)
        {
            string folder = Path.Combine(_root, displayName);
            Directory.CreateDirectory(folder);
            return CompletedAsyncResult.Complete(callback, state, new StorageContainer(this, folder));
        }

        public StorageContainer EndOpenContainer(IAsyncResult result)
        {
            return (StorageContainer)((CompletedAsyncResult)result).Result;
        }
    }

    public class StorageContainer : IDisposable
    {
        private string _folder;

        internal StorageContainer(StorageDevice device, string folder)
        {
            StorageDevice = device;
            _folder = folder;
        }

        public StorageDevice StorageDevice { get; private set; }

        public bool FileExists(string file)
        {
            return File.Exists(Path.Combine(_folder, file));
        }

        public Stream OpenFile(string file, FileMode fileMode)
        {
            return File.Open(Path.Combine(_folder, file), fileMode);
        }

        /// <summary>
        /// Dispose does nothing here; in XNA, disposing a container is what commits its changes to
        /// the device.
        /// </summary>
        public void Dispose() { }
    }
}
