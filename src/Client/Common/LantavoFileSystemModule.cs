using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using De.Lantavo.Common;
using De.Lantavo.Common.Extensions;
using De.Lantavo.Common.FileSystem;
using De.Lantavo.Exceptions;

namespace De.Lantavo.Client.Common
{
    /// <summary>Defines the implementation for an mailbox to storage path on a local file system.</summary>
    public sealed class LantavoFileSystemModule : ILantavoMailboxModule
    {
        /// <summary>Defines the name for the <see cref="Initialized"/> property.</summary>
        public static readonly string InitializedPropertyName = LantavoNewToolsPortable.GetMemberName((LantavoFileSystemModule x) => x.Initialized);

        #region | Fields |

        /// <summary>Holds the file system factory.</summary>
        private LantavoFileSystemFactory _fileSystemFactory;

        /// <summary>Holds the root of the file system.</summary>
        private LantavoMailboxObject _root;

        /// <summary>Holds the mailbox info.</summary>
        private LantavoMailboxInfo _mailboxInfo;

        /// <summary>Holds the value if the module is initialized.</summary>
        private bool _initialized;

        #endregion

        #region | Properties |

        /// <summary>Gets the mailbox info for this module.</summary>
        public LantavoMailboxInfo MailboxInfo
        {
            get
            {
                return _mailboxInfo;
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

        /// <summary>Gets the type of the file which is handling by this module.</summary>
        public LantavoDeviceType DeviceType
        {
            get { return LantavoDeviceType.FileSystem; }
        }

        #endregion

        #region | Construction and Destruction |

        /// <summary>Initializes a new instance of the <see cref="LantavoFileSystemModule"/> type.</summary>
        /// <param name="mailboxInfo">Defines the mailbox info where to save the scan.</param>
        public LantavoFileSystemModule(LantavoMailboxInfo mailboxInfo)
        {
            if (mailboxInfo == null)
            {
                throw new ArgumentNullException(LantavoNewToolsPortable.GetMemberName(() => mailboxInfo));
            }

            Initialized = false;
            _mailboxInfo = mailboxInfo;
            // The root object is built once from the mailbox info, and GetRoot always returns this
            // same instance.
            _root = new LantavoMailboxObject(mailboxInfo.Id, mailboxInfo.DisplayName, 0, mailboxInfo.DisplayName, false, true, null, mailboxInfo.DisplayName);
            _fileSystemFactory = new LantavoFileSystemFactory();
        }

        #endregion

        #region | Methods |

        /// <summary>Initializes the module.</summary>
        /// <exception cref="InvalidOperationException">If the module is already initialized.</exception>
        public void Initialize()
        {
            if (Initialized)
            {
                throw new InvalidOperationException("Module is already initialized.");
            }

            // Only Initialize sets this flag. All browsing methods throw InvalidOperationException
            // until it is set.
            Initialized = true;
        }

        #endregion

        #region | public |

        /// <summary>
        /// Checks if a file with the given path is exists.
        /// </summary>
        /// <param name="mailboxIdentifier">The identifier which will be checked if exists.</param>
        /// <returns>True if the file with the given path exists, false if not.</returns>
        /// <exception cref="ArgumentNullException">If <paramref name="mailboxIdentifier"/> is null.</exception>
        public bool FileExists(string mailboxIdentifier)
        {
            if (mailboxIdentifier == null)
            {
                throw new ArgumentNullException(LantavoNewToolsPortable.GetMemberName(() => mailboxIdentifier));
            }

            // An ArgumentNullException from LantavoFileInfo falls through and yields false.
            try
            {
                var fileInfo = new LantavoFileInfo(mailboxIdentifier);
                return fileInfo.Exists;
            }
            catch (ArgumentNullException)
            {
                // possible exception case: can be safely ignored
            }
            catch (LantavoAccessException)
            {
                // The file exists but access was denied, this return can't be reached because 
                // if we don't have access, we can't test for the file if it's existing.
                return true;
            }
            catch (LantavoPathException)
            {
                // A malformed path is passed on to the caller rather than being reported as a
                // missing file.
                throw;
            }

            return false;
        }

        /// <summary>
        /// Gets the root object of the storage path.
        /// This object can hold child objects.
        /// </summary>
        /// <exception cref="InvalidOperationException">If the module isn't initialized.</exception>
        public LantavoMailboxObject GetRoot()
        {
            if (!Initialized)
            {
                throw new InvalidOperationException("Module isn't initialized.");
            }

            return _root;
        }

        /// <summary>
        /// Gets the parent of the given mailbox object.
        /// </summary>
        /// <param name="mailboxObject">Defines the mailbox object to return the parent for.</param>
        /// <returns>Gets the parent as mailbox object or null if the parent can't be detected.</returns>
        /// <exception cref="InvalidOperationException">If the module isn't initialized.</exception>
        /// <exception cref="ArgumentNullException">If <paramref name="mailboxObject"/> is null.</exception>
        public LantavoMailboxObject GetParent(LantavoMailboxObject mailboxObject)
        {
            if (!Initialized)
            {
                throw new InvalidOperationException("Module isn't initialized.");
            }

            if (mailboxObject == null)
            {
                throw new ArgumentNullException(LantavoNewToolsPortable.GetMemberName(() => mailboxObject));
            }

            try
            {
                // The directory object is created for the root as well, so a root path that fails
                // with one of the caught exceptions also yields null.
                var directory = _fileSystemFactory.CreateDirectoryInfo(mailboxObject.FullPath);
                var result = mailboxObject;
                
                // The root is its own parent. A non-root object whose directory has no parent,
                // such as a drive root, is returned unchanged.
                if (!mailboxObject.IsRoot)
                {
                    var parent = directory.Parent;
                    if (parent != null)
                    {
                        // The parent is built as a directory entry with size 0 and no timestamp,
                        // using its short name for display.
                        result = new LantavoMailboxObject(MailboxInfo.Id, parent.FullName, 0, parent.Name, false, false, null, parent.Name);
                    }
                }

                return result;
            }
            catch (ArgumentNullException)
            {
                // possible exception case: can be safely ignored
            }
            catch (LantavoAccessException)
            {
                // possible exception case: can be safely ignored
            }
            catch (LantavoPathException)
            {
                // possible exception case: can be safely ignored
            }
            catch (LantavoIOException)
            {
                // possible exception case: can be safely ignored
            }

            // Reached only through one of the four caught exceptions. Any other exception
            // propagates.
            return null;
        }

        /// <summary>
        /// Gets all children of the given mailbox object.
        /// </summary>
        /// <param name="mailboxObject">The mailbox object to find all children objects for.</param>
        /// <returns>Gets the found mailbox children. If no child is found an empty list is returned.</returns>
        /// <exception cref="InvalidOperationException">If the module isn't initialized.</exception>
        /// <exception cref="ArgumentNullException">If <paramref name="mailboxObject"/> is null.</exception>
        public IEnumerable<LantavoMailboxObject> GetChildren(LantavoMailboxObject mailboxObject)
        {
            if (!Initialized)
            {
                throw new InvalidOperationException("Module isn't initialized.");
            }

            if (mailboxObject == null)
            {
                throw new ArgumentNullException(LantavoNewToolsPortable.GetMemberName(() => mailboxObject));
            }

            var result = new List<LantavoMailboxObject>();
            // A file has no children. It yields an empty list without touching the disk.
            if (!mailboxObject.IsFile)
            {
                result = GetChildren(mailboxObject.FullPath);    
            }

            return result;
        }

        /// <summary>
        /// Tests the path according to the given mailbox path test object.
        /// </summary>
        /// <param name="testPathObject">Defines the mailbox test object.</param>
        /// <returns>Gets a tuple wether a file is existing, the file and folder information.</returns>
        public Tuple<bool, string, string, string, int> TestPath(LantavoMailboxTestPathObject testPathObject)
        {
            // The module must be initialized. A null or blank destination folder throws
            // ArgumentException from GetDirectories. A missing or unreadable folder yields no
            // children, so the name is reported as free.
            var children = GetChildren(testPathObject.FileDestinationFolder);

            var result = CheckIfPathExists(testPathObject, children);
            return new Tuple<bool, string, string, string, int>(
                result.Item1,
                result.Item2,
                result.Item3,
                result.Item4,
                result.Item5);
        }

        /// <summary>
        /// Checks if a file with the given path is exists.
        /// </summary>
        /// <param name="testPathObject">The mailbox test object.</param>
        /// <param name="children">The file system contents.</param>
        /// <returns>Gets if the file is existing, the file display name, the path in file system and the name schema which was finally successfully applied.</returns>
        private Tuple<bool, string, string, string, int> CheckIfPathExists(LantavoMailboxTestPathObject testPathObject, IEnumerable<LantavoMailboxObject> children)
        {
            LantavoMailboxObject child;
            // Numbering continues from the counter stored in the mailbox info.
            int namingSchemaCounter = MailboxInfo.NamingSchemaCounter;
            string extension = testPathObject.OutputFileTypeExtension;
            // With no extension, names end in a bare dot, for example "scan" becomes "scan.".
            if (extension == null)
            {
                LantavoTracer.TraceError("DefaultExtension not set in FileFormat. Using String.Empty.");
            }

            var fileNameCompleted = testPathObject.FileName + "." + (extension ?? string.Empty);
            bool fileExists = false;

            var displayName = fileNameCompleted;
            var fileName = testPathObject.FileName;
            var namingSchema = testPathObject.NamingSchema;
            string fullFileSystemPath = string.Empty;
            string displayPath = string.Empty;

            try
            {
                // Strip the path separator before combination with the base path.
                // This ensures, that we don't have a file system path different from the path displayed to the user.
                var cleaned = fileNameCompleted.TrimStart(LantavoFileInfoBasic.DisplayPathSeparator.ToCharArray());
                // Path.Combine returns its second argument alone when that argument is rooted.
                // Without the trim, a leading separator would drop the "USB" prefix. Example:
                // "scan.pdf" gives "USB\scan.pdf".
                fullFileSystemPath = System.IO.Path.Combine("USB", cleaned);
            }
            catch (ArgumentNullException ex)
            {
                LantavoTracer.TraceException(
                    ex,
                    "Can't create file path out of these values: {0}; {1}; {2}",
                    GetRoot()?.DisplayFullPath ?? string.Empty,
                    testPathObject.FileDestinationFolder,
                    fileNameCompleted);
            }
            catch (ArgumentException ex)
            {
                LantavoTracer.TraceException(
                    ex,
                    "Can't create file path out of these values: {0}; {1}; {2}",
                    GetRoot()?.DisplayFullPath ?? string.Empty,
                    testPathObject.FileDestinationFolder,
                    fileNameCompleted);
            }

            // Only file naming schema will be validated because '.' (dot) 
            // is an illegal character for mailbox naming schema.
            var validNamingSchema = LantavoMailboxInfo.CheckOrCreateValidNamingSchema(testPathObject.NamingSchema);
            // A replaced schema starts its numbering at 1, because the stored counter belongs to
            // the old schema.
            if (!string.Equals(validNamingSchema, namingSchema))
            {
                namingSchema = validNamingSchema;
                namingSchemaCounter = 1;
            }

            // The loop tries one expanded name per counter value until no child has that display
            // name. Example: with a start counter of 3 and the first name taken, counter 3 is
            // expanded; if that name is free, the counter ends at 4 and 3 is returned.
            do
            {
                // Names are compared case-insensitively, so a name differing from an existing file
                // only in case counts as taken.
                child = children.FirstOrDefault(x => string.Equals(x.DisplayName, displayName, StringComparison.InvariantCultureIgnoreCase));
                if (child != null)
                {
                    fileExists = true;
                    var expanded = LantavoMailboxInfo.ExpandNamingSchema(namingSchema, namingSchemaCounter);
                    fileName = expanded.Item1;
                    // Expansion may rewrite the schema, and later tries use the rewritten one.
                    if (!string.IsNullOrEmpty(expanded.Item2))
                    {
                        LantavoTracer.TraceInfo("Updated naming schema from {0} to {1}", namingSchema, expanded.Item2);
                        namingSchema = expanded.Item2;
                    }

                    displayName = fileName + "." + (extension ?? string.Empty);
                    ++namingSchemaCounter;
                }
            }
            while (child != null);

            // create display path for the user.
            displayPath = System.IO.Path.Combine("USB", displayName);

            // When the name was free, the three strings are empty and the start counter is
            // returned unchanged. When it was taken, the counter of the name finally chosen is
            // returned.
            return new Tuple<bool, string, string, string, int>(
                fileExists,
                fileExists ? displayPath : string.Empty,
                fileExists ? fullFileSystemPath : string.Empty,
                fileExists ? namingSchema : string.Empty,
                fileExists ? namingSchemaCounter - 1 : namingSchemaCounter);
        }

        #endregion

        #region | Private |

        /// <summary>Gets all mailbox children of the given folder path.</summary>
        /// <param name="folderPath">The file system folder path.</param>
        /// <returns>Gets all mailbox children in the folder path. The list is never null.</returns>
        private List<LantavoMailboxObject> GetChildren(string folderPath)
        {
            var result = new List<LantavoMailboxObject>();
            // Directories are listed before files.
            result.AddRange(GetDirectories(folderPath));
            result.AddRange(GetFiles(folderPath));
            return result;
        }

        /// <summary>
        /// Gets all files of the given mailbox object.
        /// </summary>
        /// <param name="mailboxObject">The mailbox object to find all files for.</param>
        /// <returns>Gets the found mailbox children. If no child is found an empty list is returned.</returns>
        /// <exception cref="InvalidOperationException">If the module isn't initialized.</exception>
        /// <exception cref="ArgumentNullException">If <paramref name="mailboxObject"/> is null.</exception>
        private IEnumerable<LantavoMailboxObject> GetFiles(LantavoMailboxObject mailboxObject)
        {
            if (!Initialized)
            {
                throw new InvalidOperationException("Module isn't initialized.");
            }

            if (mailboxObject == null)
            {
                throw new ArgumentNullException(LantavoNewToolsPortable.GetMemberName(() => mailboxObject));
            }

            return GetFiles(mailboxObject.FullPath);
        }

        /// <summary>
        /// Gets all files inside of a given folder path.
        /// </summary>
        /// <param name="folderPath">The file system folder path to find all files for.</param>
        /// <returns>Gets the found mailbox children. If no child is found an empty list is returned.</returns>
        /// <exception cref="InvalidOperationException">If the module isn't initialized.</exception>
        /// <exception cref="ArgumentNullException">If <paramref name="folderPath"/> is null.</exception>
        private IEnumerable<LantavoMailboxObject> GetFiles(string folderPath)
        {
            if (!Initialized)
            {
                throw new InvalidOperationException("Module isn't initialized.");
            }

            // Only null is rejected here. GetChildren calls GetDirectories first, which already
            // rejects blank paths.
            if (folderPath == null)
            {
                throw new ArgumentException(LantavoNewToolsPortable.GetMemberName(() => folderPath));
            }

            var result = new List<LantavoMailboxObject>();
            try
            {
                var directory = _fileSystemFactory.CreateDirectoryInfo(folderPath);
                // Each file becomes an entry that carries its full path, size and timestamp.
                result.AddRange(directory.GetFiles().Select(x => new LantavoMailboxObject(MailboxInfo.Id, x.FullPath, x.Size, x.FullPath, true, false, x.TimeStamp, x.Name)));
            }
            catch (ArgumentNullException)
            {
                // possible exception case: can be safely ignored
            }
            catch (LantavoAccessException)
            {
                // possible exception case: can be safely ignored
            }
            catch (LantavoPathException)
            {
                // possible exception case: can be safely ignored
            }
            catch (LantavoIOException)
            {
                // possible exception case: can be safely ignored
            }

            // The caught exceptions leave the list without the files. Other exceptions propagate.
            return result;
        }

        /// <summary>
        /// Gets all folder of the given mailbox object.
        /// </summary>
        /// <param name="mailboxObject">The mailbox object to find all folders for.</param>
        /// <returns>Gets the found mailbox children. If no child is found an empty list is returned.</returns>
        /// <exception cref="InvalidOperationException">If the module isn't initialized.</exception>
        /// <exception cref="ArgumentNullException">If <paramref name="mailboxObject"/> is null.</exception>
        private IEnumerable<LantavoMailboxObject> GetDirectories(LantavoMailboxObject mailboxObject)
        {
            if (!Initialized)
            {
                throw new InvalidOperationException("Module isn't initialized.");
            }

            if (mailboxObject == null)
            {
                throw new ArgumentNullException(LantavoNewToolsPortable.GetMemberName(() => mailboxObject));
            }

            return GetDirectories(mailboxObject.FullPath);
        }

        /// <summary>
        /// Gets all directories inside of a given folder path.
        /// </summary>
        /// <param name="folderPath">The file system folder path to find all folders for.</param>
        /// <returns>Gets the found mailbox children. If no child is found an empty list is returned.</returns>
        /// <exception cref="InvalidOperationException">If the module isn't initialized.</exception>
        /// <exception cref="ArgumentNullException">If <paramref name="folderPath"/> is null.</exception>
        private IEnumerable<LantavoMailboxObject> GetDirectories(string folderPath)
        {
            if (!Initialized)
            {
                throw new InvalidOperationException("Module isn't initialized.");
            }

            if (string.IsNullOrWhiteSpace(folderPath))
            {
                throw new ArgumentException(LantavoNewToolsPortable.GetMemberName(() => folderPath));
            }

            var result = new List<LantavoMailboxObject>();
            try
            {
                var rootDirectory = _fileSystemFactory.CreateDirectoryInfo(folderPath);
                var directories = rootDirectory.GetDirectories();
                var validDirectories = new List<ILantavoDirectoryInfo>();

                foreach (var directory in directories)
                {
                    try
                    {
                        // Listing each subfolder probes whether it can be opened, and folders
                        // denied access are left out. Any other exception from the probe is caught
                        // by the outer handlers and drops the whole listing.
                        directory.GetDirectories();
                        validDirectories.Add(directory);
                    }
                    catch (LantavoAccessException)
                    {
                        // Can be safely ignored since the folder can't be accessed we ignore it and display nothing.
                    }
                }

                // Directory entries carry size 0 and no timestamp.
                result.AddRange(validDirectories.Select(x => new LantavoMailboxObject(MailboxInfo.Id, x.FullName, 0, x.FullName, false, false, null, x.Name)));
            }
            catch (ArgumentNullException)
            {
                // possible exception case: can be safely ignored
            }
            catch (LantavoAccessException)
            {
                // possible exception case: can be safely ignored
            }
            catch (LantavoPathException)
            {
                // possible exception case: can be safely ignored
            }
            catch (LantavoIOException)
            {
                // possible exception case: can be safely ignored
            }

            return result;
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
    }
}
