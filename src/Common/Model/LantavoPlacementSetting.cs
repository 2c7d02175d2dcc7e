namespace De.Lantavo.Common.Model {
    using System.Runtime.Serialization;

    /// <summary>
    /// The placement of a job file on the medium.
    /// </summary>
    [DataContract]
    public class LantavoPlacementSetting
    {
        #region Properties

        /// <summary>
        /// Gets or sets how the file is placed.
        /// </summary>
        [DataMember]
        public LantavoPlacementMode PlacementMode { get; set; }

        /// <summary>
        /// Gets or sets where the file is anchored on a roll.
        /// </summary>
        [DataMember]
        public LantavoAnchorRoll AnchorRoll { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the file is cropped at the printer's margins.
        /// </summary>
        [DataMember]
        public bool DoCropOnPrinterMargins { get; set; }

        #endregion // Properties
    }
}
