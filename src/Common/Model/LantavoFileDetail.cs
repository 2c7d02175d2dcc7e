namespace De.Lantavo.Common.Model {
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Runtime.Serialization;

    /// <summary>
    /// What the server detected of a file, and where the client keeps a copy it fetched.
    /// </summary>
    [DataContract]
    public class LantavoFileDetail : INotifyPropertyChanged
    {
        #region Fields

        private string _downloadFilePath;

        private bool _downloadingSourceFile;

        #endregion // Fields

        #region Properties

        /// <summary>
        /// Gets or sets the fingerprint of the file's content, by which the server keeps it.
        /// </summary>
        [DataMember]
        public string HashCode { get; set; }

        /// <summary>
        /// Gets or sets the type of the file.
        /// </summary>
        [DataMember]
        public LantavoFileType FileType { get; set; }

        /// <summary>
        /// Gets or sets the path of the file where it was added.
        /// </summary>
        [DataMember]
        public string OriginalFileName { get; set; }

        /// <summary>
        /// Gets or sets the detected pages; empty when the server found no valid page.
        /// </summary>
        [DataMember]
        public List<LantavoPageDetail> PageDetails { get; set; }

        /// <summary>
        /// Gets or sets the local path of a copy fetched from the server.
        /// </summary>
        public string DownloadFilePath
        {
            get { return _downloadFilePath; }
            set
            {
                _downloadFilePath = value;
                OnPropertyChanged(nameof(DownloadFilePath));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the file is being fetched from the server.
        /// </summary>
        public bool DownloadingSourceFile
        {
            get { return _downloadingSourceFile; }
            set
            {
                _downloadingSourceFile = value;
                OnPropertyChanged(nameof(DownloadingSourceFile));
            }
        }

        #endregion // Properties

        #region Events

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion // Events

        #region Methods

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged.Raise(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion // Methods
    }
}
