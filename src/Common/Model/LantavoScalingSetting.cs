namespace De.Lantavo.Common.Model {
    using System.Runtime.Serialization;

    /// <summary>
    /// The scaling of a job file.
    /// </summary>
    [DataContract]
    public class LantavoScalingSetting
    {
        #region Properties

        /// <summary>
        /// Gets or sets how the file is scaled.
        /// </summary>
        [DataMember]
        public LantavoScaleBy ScaleBy { get; set; }

        /// <summary>
        /// Gets or sets the scaling factor; 1 keeps the file's own size.
        /// </summary>
        [DataMember]
        public double Factor { get; set; }

        #endregion // Properties
    }
}
