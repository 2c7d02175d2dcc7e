namespace De.Lantavo.Common.Model {
    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Runtime.Serialization;

    /// <summary>
    /// A file of a job item with the settings it is printed with.
    /// </summary>
    [DataContract]
    [KnownType(typeof(LantavoTarget))]
    public class LantavoJobFile : INotifyPropertyChanged
    {
        #region Fields

        private LantavoPreparationStatuses _preparationStatus;

        #endregion // Fields

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the LantavoJobFile class.
        /// </summary>
        /// <param name="jobItem">The job item the file belongs to.</param>
        /// <param name="originalFileName">The path of the file.</param>
        public LantavoJobFile(LantavoJobItem jobItem, string originalFileName)
        {
            JobItem = jobItem;
            FileKey = Guid.NewGuid();
            OriginalFileName = originalFileName;
            FileDetail = new LantavoFileDetail { OriginalFileName = originalFileName };
            JobPages = new ObservableCollection<LantavoJobPage>();
            UnitaryPrintQualitySetting = new LantavoPrintQualitySetting();
            UnitaryScalingSetting = new LantavoScalingSetting();
            UnitaryPlacementSetting = new LantavoPlacementSetting();
        }

        #endregion // Constructor

        #region Properties

        /// <summary>
        /// Gets the job item the file belongs to.
        /// </summary>
        public LantavoJobItem JobItem { get; private set; }

        /// <summary>
        /// Gets the key of the file within its job item.
        /// </summary>
        [DataMember]
        public Guid FileKey { get; private set; }

        /// <summary>
        /// Gets or sets the position of the file in its job item.
        /// </summary>
        [DataMember]
        public int FileIndex { get; set; }

        /// <summary>
        /// Gets the path of the file where it was added.
        /// </summary>
        [DataMember]
        public string OriginalFileName { get; private set; }

        /// <summary>
        /// Gets the fingerprint of the file, the one of its detail.
        /// </summary>
        public string HashCode
        {
            get { return FileDetail.HashCode; }
        }

        /// <summary>
        /// Gets what the server detected of the file.
        /// </summary>
        [DataMember]
        public LantavoFileDetail FileDetail { get; private set; }

        /// <summary>
        /// Gets or sets how far the file is prepared.
        /// </summary>
        public LantavoPreparationStatuses PreparationStatus
        {
            get { return _preparationStatus; }
            set
            {
                _preparationStatus = value;
                PropertyChanged.Raise(this, new PropertyChangedEventArgs(nameof(PreparationStatus)));
            }
        }

        /// <summary>
        /// Gets the pages of the file.
        /// </summary>
        public ObservableCollection<LantavoJobPage> JobPages { get; private set; }

        /// <summary>
        /// Gets or sets the printer the file is printed on.
        /// </summary>
        [DataMember]
        public ILantavoTarget UnitaryTarget { get; set; }

        /// <summary>
        /// Gets the colour settings of the file.
        /// </summary>
        [DataMember]
        public LantavoPrintQualitySetting UnitaryPrintQualitySetting { get; private set; }

        /// <summary>
        /// Gets or sets the medium the file is printed on.
        /// </summary>
        [DataMember]
        public LantavoMediaInfoSubset UnitaryMediaInfoSubset { get; set; }

        /// <summary>
        /// Gets or sets the print mode the file is printed in.
        /// </summary>
        [DataMember]
        public LantavoPrintModeSubset UnitaryPrintModeSubset { get; set; }

        /// <summary>
        /// Gets the scaling of the file.
        /// </summary>
        [DataMember]
        public LantavoScalingSetting UnitaryScalingSetting { get; private set; }

        /// <summary>
        /// Gets the placement of the file.
        /// </summary>
        [DataMember]
        public LantavoPlacementSetting UnitaryPlacementSetting { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether only the inked area of the file is printed.
        /// </summary>
        [DataMember]
        public bool UnitaryIsInkedArea { get; set; }

        #endregion // Properties

        #region Events

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion // Events
    }
}
