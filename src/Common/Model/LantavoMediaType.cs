namespace De.Lantavo.Common.Model {
    using System.Runtime.Serialization;

    /// <summary>
    /// The type of a medium as its parameters name it.
    /// </summary>
    [DataContract]
    public class LantavoMediaType
    {
        #region Properties

        /// <summary>
        /// Gets or sets the media type parameter.
        /// </summary>
        [DataMember]
        public string MediaTypeParameter { get; set; }

        /// <summary>
        /// Gets or sets the media sub type parameter.
        /// </summary>
        [DataMember]
        public string MediaSubTypeParameter { get; set; }

        #endregion // Properties
    }
}
