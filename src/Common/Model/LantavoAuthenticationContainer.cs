namespace De.Lantavo.Common.Model {
    using System.Runtime.Serialization;

    /// <summary>
    /// The authentication of the signed-in user.
    /// </summary>
    [DataContract]
    public class LantavoAuthenticationContainer
    {
        #region Properties

        /// <summary>
        /// Gets or sets the signed-in user; null when nobody is signed in.
        /// </summary>
        [DataMember]
        public LantavoUser User { get; set; }

        #endregion // Properties
    }
}
