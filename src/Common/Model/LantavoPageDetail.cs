namespace De.Lantavo.Common.Model {
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    /// <summary>
    /// What the server detected of a page of a file.
    /// </summary>
    [DataContract]
    public class LantavoPageDetail
    {
        #region Properties

        /// <summary>
        /// Gets or sets the colour mode of the page.
        /// </summary>
        [DataMember]
        public LantavoColorMode ColorMode { get; set; }

        /// <summary>
        /// Gets or sets the colour spaces of the page.
        /// </summary>
        [DataMember]
        public List<LantavoColorSpaceInfo> ColorSpaceInfos { get; set; }

        #endregion // Properties
    }
}
