namespace De.Lantavo.Common.Model {
    using System.Runtime.Serialization;

    /// <summary>
    /// The cost tracking data of a print job object.
    /// </summary>
    [DataContract]
    public class LantavoCostTrackingData
    {
        /// <summary>
        /// Gets or sets the number of printed pages.
        /// </summary>
        [DataMember]
        public int PageCount { get; set; }

        /// <summary>
        /// Gets or sets the printed area in square metres.
        /// </summary>
        [DataMember]
        public double PrintedArea { get; set; }
    }
}
