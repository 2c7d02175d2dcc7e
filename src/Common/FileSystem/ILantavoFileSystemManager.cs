namespace De.Lantavo.Common.FileSystem {
    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;

    /// <summary>
    /// Watches the removable drives of this machine and makes mailbox modules for local mailboxes.
    /// </summary>
    public interface ILantavoFileSystemManager : INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Gets the root folders of the removable drives.
        /// </summary>
        ObservableCollection<ILantavoDirectoryInfo> RemovableStorageDevices { get; }

        /// <summary>
        /// Starts watching the drives; throws when called a second time.
        /// </summary>
        void Initialize();

        /// <summary>
        /// Creates the initialized mailbox module of a local mailbox.
        /// </summary>
        /// <param name="mailboxInfo">The local mailbox.</param>
        /// <returns>The module.</returns>
        ILantavoMailboxModule CreateMailboxModule(LantavoMailboxInfo mailboxInfo);
    }
}
