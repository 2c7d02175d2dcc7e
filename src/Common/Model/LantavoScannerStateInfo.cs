namespace De.Lantavo.Common.Model {
    using System.Runtime.Serialization;

    /// <summary>
    /// The state of a printer's scanner: its errors and activities.
    /// </summary>
    [DataContract]
    public class LantavoScannerStateInfo
    {
        #region Properties

        /// <summary>
        /// Gets or sets the scanner errors.
        /// </summary>
        [DataMember]
        public LantavoScannerError Errors { get; set; }

        /// <summary>
        /// Gets or sets the scanner activities.
        /// </summary>
        [DataMember]
        public LantavoScannerActivity Activities { get; set; }

        #endregion // Properties
    }
}
