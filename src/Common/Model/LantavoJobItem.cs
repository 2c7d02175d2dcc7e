namespace De.Lantavo.Common.Model {
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Runtime.Serialization;

    /// <summary>
    /// A job: its files and the settings it is submitted with.
    /// </summary>
    [DataContract]
    public class LantavoJobItem : INotifyPropertyChanged
    {
        #region Fields

        private int _excludedCount;

        #endregion // Fields

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the LantavoJobItem class.
        /// </summary>
        /// <param name="jobKey">The key of the job.</param>
        /// <param name="jobType">The type of the job.</param>
        public LantavoJobItem(Guid jobKey, LantavoJobTypes jobType)
        {
            JobKey = jobKey;
            JobType = jobType;
            JobFiles = new ObservableCollection<LantavoJobFile>();
            AccountingSetting = new LantavoAccountingSetting();
        }

        #endregion // Constructor

        #region Properties

        /// <summary>
        /// Gets the key of the job.
        /// </summary>
        [DataMember]
        public Guid JobKey { get; private set; }

        /// <summary>
        /// Gets or sets the type of the job.
        /// </summary>
        [DataMember]
        public LantavoJobTypes JobType { get; set; }

        /// <summary>
        /// Gets the files of the job.
        /// </summary>
        [DataMember]
        public ObservableCollection<LantavoJobFile> JobFiles { get; private set; }

        /// <summary>
        /// Gets the pages of all files, in file order.
        /// </summary>
        public IEnumerable<LantavoJobPage> JobPages
        {
            get { return JobFiles.ToList().SelectMany(x => x.JobPages.ToList()); }
        }

        /// <summary>
        /// Gets or sets the number of files left out of the job.
        /// </summary>
        public int ExcludedCount
        {
            get { return _excludedCount; }
            set
            {
                _excludedCount = value;
                PropertyChanged.Raise(this, new PropertyChangedEventArgs(nameof(ExcludedCount)));
            }
        }

        /// <summary>
        /// Gets the accounting of the job.
        /// </summary>
        [DataMember]
        public LantavoAccountingSetting AccountingSetting { get; private set; }

        /// <summary>
        /// Gets or sets the owner shown for the job.
        /// </summary>
        [DataMember]
        public string JobOwner { get; set; }

        /// <summary>
        /// Gets or sets the title of the job.
        /// </summary>
        [DataMember]
        public string JobTitle { get; set; }

        /// <summary>
        /// Gets or sets the secure printing mode of the job.
        /// </summary>
        [DataMember]
        public LantavoSecurePrintingMode SecurePrintingMode { get; set; }

        /// <summary>
        /// Gets or sets the id of the template applied last; Guid.Empty when none was applied.
        /// </summary>
        [DataMember]
        public Guid TemplateId { get; set; }

        #endregion // Properties

        #region Events

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion // Events

        #region Methods

        /// <summary>
        /// Numbers the files in the order they have in <see cref="JobFiles"/>.
        /// </summary>
        public void AdjustOrderIndexes()
        {
            for (int i = 0; i < JobFiles.Count; i++)
            {
                JobFiles[i].FileIndex = i;
            }
        }

        #endregion // Methods
    }
}
