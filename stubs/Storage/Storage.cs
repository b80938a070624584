/*
 * Stands in for XNA 3.1's Microsoft.Xna.Framework.Storage (Xbox storage devices): one device that
 * is always connected, whose containers are folders under the save root (environment variable
 * SAVE_DIR, else the user's local application data folder).
 */
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Storage
{
    public sealed class StorageDevice
    {
        internal StorageDevice()
        {
        }

        public bool IsConnected { get { return true; } }

        public StorageContainer OpenContainer(string titleName)
        {
            return new StorageContainer(titleName);
        }
    }

    public sealed class StorageContainer : IDisposable
    {
        internal StorageContainer(string titleName)
        {
            var root = Environment.GetEnvironmentVariable("SAVE_DIR");
            if (string.IsNullOrEmpty(root))
                root = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create);

            this.Path = System.IO.Path.Combine(root, titleName);
            Directory.CreateDirectory(this.Path);
        }

        /// <summary>
        /// The container's folder; it exists and is writable.
        /// </summary>
        public string Path { get; private set; }

        /// <summary>
        /// Files are written straight to the folder, so there is nothing to commit.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
