namespace De.Lantavo.Common.Model {
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// The result of an authentication: the user and the token that proves it.
    /// </summary>
    [DataContract]
    public class LantavoAuthenticationContainer
    {
        #region Properties

        /// <summary>
        /// Gets or sets the authenticated user; null when nobody is authenticated.
        /// </summary>
        [DataMember]
        public LantavoUser User { get; set; }

        /// <summary>
        /// Gets or sets the authentication token.
        /// </summary>
        [DataMember]
        public Guid AuthenticationToken { get; set; }

        #endregion // Properties
    }
}
