namespace De.Lantavo.Common.Model {
    using System.Runtime.Serialization;

    /// <summary>
    /// A colour space that the data of a page uses.
    /// </summary>
    [DataContract]
    public class LantavoColorSpaceInfo
    {
        #region Properties

        /// <summary>
        /// Gets or sets the colour space.
        /// </summary>
        [DataMember]
        public LantavoColorSpace ColorSpace { get; set; }

        #endregion // Properties
    }
}
