namespace De.Lantavo.Common.Model {
    using System.Runtime.Serialization;

    /// <summary>
    /// The accounting of a job.
    /// </summary>
    [DataContract]
    public class LantavoAccountingSetting
    {
        #region Properties

        /// <summary>
        /// Gets or sets the id of the user the job is accounted to.
        /// </summary>
        [DataMember]
        public int UserId { get; set; }

        #endregion // Properties
    }
}
