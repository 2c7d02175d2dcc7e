namespace De.Lantavo.Common.Model {
    using System.Runtime.Serialization;

    /// <summary>
    /// The colour settings of a job file.
    /// </summary>
    [DataContract]
    public class LantavoPrintQualitySetting
    {
        #region Properties

        /// <summary>
        /// Gets or sets the colour mode to print in.
        /// </summary>
        [DataMember]
        public LantavoColorMode ColorMode { get; set; }

        /// <summary>
        /// Gets or sets the colour space colour management uses.
        /// </summary>
        [DataMember]
        public LantavoColorManagementColorSpace ColorManagementColorSpace { get; set; }

        #endregion // Properties
    }
}
