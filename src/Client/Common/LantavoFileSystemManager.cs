using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Management;
using De.Lantavo.Common;
using De.Lantavo.Common.FileSystem;

namespace De.Lantavo.Client.Common
{
    /// <summary>Defines an manager implementation for the file system.</summary>
    public sealed class LantavoFileSystemManager : ILantavoFileSystemManager
    {
        /// <summary>Defines the name for the <see cref="Initialized"/> property.</summary>
        public static readonly string InitializedPropertyName = LantavoNewToolsPortable.GetMemberName((LantavoFileSystemManager x) => x.Initialized);

        /// <summary>Defines the name for the <see cref="RemovableStorageDevices"/> property.</summary>
        public static readonly string RemovableStorageDevicesPropertyName = LantavoNewToolsPortable.GetMemberName((LantavoFileSystemManager x) => x.RemovableStorageDevices);

        #region | Fields |

        /// <summary>Defines a query to find any device creation events.</summary>
        private WqlEventQuery _queryCreation;

        /// <summary>Defines a query to find any device deletion events.</summary>
        private WqlEventQuery _queryDeletion;

        /// <summary>Defines a event watcher for any device creation event.</summary>
        private ManagementEventWatcher _managementEventWatcherCreation;

        /// <summary>Defines a event watcher for any device deletion event.</summary>
        private ManagementEventWatcher _managementEventWatcherDeletion;

        /// <summary>Holds the value if the module is initialized</summary>
        private bool _initialized;

        /// <summary>Holds the found removable storage devices.</summary>
        private ObservableCollection<ILantavoDirectoryInfo> _removableStorageDevices;

        /// <summary>Holds the value if the object is disposed.</summary>
        private bool _disposed;

        #endregion

        #region | Properties |

        /// <summary>Gets a list of all removable storage devices.</summary>
        public ObservableCollection<ILantavoDirectoryInfo> RemovableStorageDevices
        {
            get
            {
                return _removableStorageDevices;
            }

            private set
            {
                // Assigning the same collection instance raises no PropertyChanged.
                if (_removableStorageDevices == value)
                {
                    return;
                }

                _removableStorageDevices = value;
                OnPropertyChanged(RemovableStorageDevicesPropertyName);
            }
        }

        /// <summary>Gets a value indicating whether the module is initialized.</summary>
        public bool Initialized
        {
            get
            {
                return _initialized;
            }

            private set
            {
                if (_initialized == value)
                {
                    return;
                }

                _initialized = value;
                OnPropertyChanged(InitializedPropertyName);
            }
        }

        #endregion

        #region | Construction and Destruction |

        /// <summary>Initializes a new instance of the <see cref="LantavoFileSystemManager"/> type.</summary>
        public LantavoFileSystemManager()
        {
            Initialized = false;
            // The collection exists from construction on, so Initialize and the device handlers
            // can add to it without a null check.
            RemovableStorageDevices = new ObservableCollection<ILantavoDirectoryInfo>();
        }

        #endregion

        #region | Public |

        /// <summary>
        /// Creates an file system module for access on local file systems.
        /// </summary>
        /// <param name="mailboxInfo">The mailbox info for the module.</param>
        /// <returns>Gets an instance of an file system module.</returns>
        /// <exception cref="ArgumentNullException">If <paramref name="mailboxInfo"/> is null.</exception>
        /// <exception cref="ArgumentException">If <paramref name="mailboxInfo"/> isn't a local mailbox.</exception>
        public ILantavoMailboxModule CreateMailboxModule(LantavoMailboxInfo mailboxInfo)
        {
            if (mailboxInfo == null)
            {
                throw new ArgumentNullException(LantavoNewToolsPortable.GetMemberName(() => mailboxInfo));
            }

            if (!mailboxInfo.IsLocal)
            {
                throw new ArgumentException("Mailbox type isn't local.");
            }

            // The module is initialized before it is returned, so callers can use GetRoot and
            // GetChildren at once. Calling Initialize on it again throws.
            var result = new LantavoFileSystemModule(mailboxInfo);
            result.Initialize();
            return result;
        }

        /// <summary>Initializes the file system module.</summary>
        /// <exception cref="InvalidOperationException">If <see cref="Initialized"/> is true.</exception>
        public void Initialize()
        {
            // A second call would start another pair of watchers and add every drive to the list a
            // second time.
            if (Initialized)
            {
                throw new InvalidOperationException("Module is already initialized.");
            }

            _queryCreation = new WqlEventQuery();
            _queryCreation.EventClassName = "__InstanceCreationEvent";
            // WMI polls for these events every 2 seconds, so a drive being plugged in or pulled
            // out is reported up to about 2 seconds late.
            _queryCreation.WithinInterval = TimeSpan.FromSeconds(2);
            // Partition events fire for any disk, not only removable ones. The handler rescans the
            // drives and filters them by type, so events for other disks change nothing.
            _queryCreation.Condition = "TargetInstance ISA 'Win32_DiskDriveToDiskPartition'";
            _managementEventWatcherCreation = new ManagementEventWatcher(_queryCreation);
            _managementEventWatcherCreation.EventArrived += USBEventArrived_Creation;
            // EventArrived is raised on a thread of the management library, not on the thread
            // calling Initialize, so the handlers pass the rescan to the application's dispatcher.
            _managementEventWatcherCreation.Start();

            _queryDeletion = new WqlEventQuery();
            _queryDeletion.EventClassName = "__InstanceDeletionEvent";
            _queryDeletion.WithinInterval = TimeSpan.FromSeconds(2);
            _queryDeletion.Condition = "TargetInstance ISA 'Win32_DiskDriveToDiskPartition'  ";
            _managementEventWatcherDeletion = new ManagementEventWatcher(_queryDeletion);
            _managementEventWatcherDeletion.EventArrived += USBEventArrived_Deletion;
            _managementEventWatcherDeletion.Start();

            foreach (var drive in GetAllRemovableDevices())
            {
                // For a drive letter, DriveInfo.Name and RootDirectory.FullName give the same root
                // string, for example "E:\". This lets later rescans match these entries.
                RemovableStorageDevices.Add(new LantavoDirectoryInfo(drive.Name));
            }

            // Initialized becomes true only after both watchers run and the list is filled.
            // DevicesChanged is not raised for this first fill.
            Initialized = true;
        }

        #endregion

        #region | Events |

        /// <summary>
        /// Method to Catch USB Device Creation Event
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event arguments.</param>
        internal void USBEventArrived_Creation(object sender, EventArrivedEventArgs e)
        {
            // The event's target instance is not used. A full rescan works out which drives came
            // or went. It runs through the dispatcher, on the thread that reads the list, so two
            // rescans never run at once.
            LantavoDispatcherHelper.RunNormalPriorityAsync(UpdateRootDirectories);
        }

        /// <summary>
        /// Method to Catch USB Device Deletion Event
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event arguments.</param>
        internal void USBEventArrived_Deletion(object sender, EventArrivedEventArgs e)
        {
            // A removal triggers the same full rescan as an insertion.
            LantavoDispatcherHelper.RunNormalPriorityAsync(UpdateRootDirectories);
        }

        #endregion

        #region | Private |

        /// <summary>Updates the list of all removable devices.</summary>
        private void UpdateRootDirectories()
        {
            // Get all current removable storages
            var allRemovableStorageDevices = GetAllRemovableDevices();
            // The query is deferred, so the DriveType and IsReady filter runs again each time it
            // is enumerated below.
            bool changed = false;

            // Remove invalid ones
            foreach (var oldDrive in RemovableStorageDevices.ToList())
            {
                // Root paths are compared ordinally and case-sensitively.
                if (allRemovableStorageDevices.FirstOrDefault(x => x.RootDirectory.FullName.Equals(oldDrive.Name)) == null)
                {
                    RemovableStorageDevices.Remove(oldDrive);
                    changed = true;
                }
            }

            // Add missing ones
            int i = 0;
            foreach (var drive in allRemovableStorageDevices)
            {
                // i follows the position in the current drive order, so new drives are inserted
                // where they belong. Example: the list holds [E:\, G:\] and F:\ is plugged in; F:\
                // is reached with i = 1 and inserted there, giving [E:\, F:\, G:\].
                if (RemovableStorageDevices.FirstOrDefault(x => x.Name.Equals(drive.RootDirectory.FullName)) == null)
                {
                    RemovableStorageDevices.Insert(i, new LantavoDirectoryInfo(drive.RootDirectory.FullName));
                    changed = true;
                }

                i++;
            }

            // The event fires at most once per rescan, and only when an entry was added or
            // removed.
            if (changed)
            {
                OnDevicesChanged();
            }
        }

        /// <summary>
        /// Gets a collection of all removable drives.
        /// </summary>
        /// <returns>Gets a collection of removable drives.</returns>
        private static System.Collections.Generic.IEnumerable<System.IO.DriveInfo> GetAllRemovableDevices()
        {
            // IsReady excludes drives without media, such as empty card readers. A drive like that
            // is listed only after a later partition event finds it ready.
            return System.IO.DriveInfo.GetDrives().Where(x => x.DriveType == System.IO.DriveType.Removable && x.IsReady);
        }

        #endregion

        #region | ILantavoFileSystemManager |

        /// <summary>
        /// Gets notified when the list of available devices has been changed.
        /// </summary>
        public event EventHandler DevicesChanged;

        #endregion

        #region | Events |

        /// <summary>
        /// Invokes the <see cref="DevicesChanged"/> event.
        /// </summary>
        private void OnDevicesChanged()
        {
            if (DevicesChanged != null)
            {
                DevicesChanged(this, new EventArgs());
            }
        }

        #endregion

        #region | INotifyPropertyChanged |

        /// <summary>Event invoked, if any property changed it's value.</summary>
        /// <remarks><see cref="INotifyPropertyChanged"/>.</remarks>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Invokes the PropertyChanged event.</summary>
        /// <param name="propertyName">The name of the changed property.</param>
        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged.Raise(
                this,
                new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        #region | IDisposable |

        /// <summary>Disposes resources of the file system manager.</summary>
        /// <remarks><see cref="IDisposable"/>.</remarks>
        private void Dispose(bool disposing)
        {
            // Calls after the first one do nothing.
            if (!_disposed)
            {
                if (disposing)
                {
                    // get rid of managed resources
                    if (_managementEventWatcherCreation != null)
                    {
                        // The watcher is stopped before its handler is detached and it is
                        // disposed, so no event arrives on a half-released watcher.
                        _managementEventWatcherCreation.Stop();
                        _managementEventWatcherCreation.EventArrived -= USBEventArrived_Creation;
                        _managementEventWatcherCreation.Dispose();
                        _managementEventWatcherCreation = null;
                    }

                    if (_managementEventWatcherDeletion != null)
                    {
                        _managementEventWatcherDeletion.Stop();
                        _managementEventWatcherDeletion.EventArrived -= USBEventArrived_Deletion;
                        _managementEventWatcherDeletion.Dispose();
                        _managementEventWatcherDeletion = null;
                    }
                }

                // set flag that we are disposed
                _disposed = true;
            }
        }

        #endregion

        #region | IDisposable |

        /// <summary>Disposes the instance.</summary>
        [LantavoTraceEntryExit]
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
