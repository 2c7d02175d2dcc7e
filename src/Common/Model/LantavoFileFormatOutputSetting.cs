namespace De.Lantavo.Common.Model {
    using System.Runtime.Serialization;

    /// <summary>
    /// The file format a scan is saved in.
    /// </summary>
    [DataContract]
    public class LantavoFileFormatOutputSetting
    {
        #region Properties

        /// <summary>
        /// Gets or sets the extension of the format without the dot, e.g. "pdf".
        /// </summary>
        [DataMember]
        public string DefaultExtension { get; set; }

        #endregion
    }
}
