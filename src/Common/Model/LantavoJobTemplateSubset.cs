namespace De.Lantavo.Common.Model {
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// A job template of the server with the settings it applies.
    /// </summary>
    [DataContract]
    public class LantavoJobTemplateSubset
    {
        #region Properties

        /// <summary>
        /// Gets or sets the id of the template.
        /// </summary>
        [DataMember]
        public Guid Id { get; set; }

        /// <summary>
        /// Gets or sets the name shown for the template.
        /// </summary>
        [DataMember]
        public string DisplayName { get; set; }

        /// <summary>
        /// Gets or sets the job types the template is made for.
        /// </summary>
        [DataMember]
        public LantavoJobTypes JobType { get; set; }

        /// <summary>
        /// Gets or sets the secure printing mode the template sets on a job.
        /// </summary>
        [DataMember]
        public LantavoSecurePrintingMode SecurePrintingMode { get; set; }

        /// <summary>
        /// Gets or sets the scaling the template sets on the files of a job.
        /// </summary>
        [DataMember]
        public LantavoScalingSetting ScalingSetting { get; set; }

        #endregion // Properties
    }
}
