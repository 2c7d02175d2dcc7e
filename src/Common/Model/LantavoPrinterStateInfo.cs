namespace De.Lantavo.Common.Model {
    using System;
    using System.IO;
    using System.Runtime.Serialization;

    /// <summary>
    /// The state of a printer: its activities, errors and warnings.
    /// </summary>
    [DataContract]
    public class LantavoPrinterStateInfo
    {
        #region Properties

        /// <summary>
        /// Gets or sets the printer activities.
        /// </summary>
        [DataMember]
        public LantavoPrinterActivities Activities { get; set; }

        /// <summary>
        /// Gets or sets the printer errors.
        /// </summary>
        [DataMember]
        public LantavoPrinterErrors Errors { get; set; }

        /// <summary>
        /// Gets or sets the printer warnings.
        /// </summary>
        [DataMember]
        public LantavoPrinterWarnings Warnings { get; set; }

        #endregion // Properties

        #region Methods

        /// <summary>
        /// Creates a deep copy through the data contract serializer.
        /// </summary>
        /// <returns>The copy, or null when copying failed.</returns>
        public LantavoPrinterStateInfo DeepClone()
        {
            try
            {
                var serializer = new DataContractSerializer(typeof(LantavoPrinterStateInfo));
                using (var stream = new MemoryStream())
                {
                    serializer.WriteObject(stream, this);
                    stream.Position = 0;
                    return (LantavoPrinterStateInfo)serializer.ReadObject(stream);
                }
            }
            catch (Exception ex)
            {
                LantavoTracer.TraceException(ex);
                return null;
            }
        }

        #endregion // Methods
    }
}
