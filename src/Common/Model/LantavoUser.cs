namespace De.Lantavo.Common.Model {
    using System.Runtime.Serialization;

    /// <summary>
    /// A user of the server.
    /// </summary>
    [DataContract]
    public class LantavoUser
    {
        #region Properties

        /// <summary>
        /// Gets or sets the e-mail address of the user.
        /// </summary>
        [DataMember]
        public string Email { get; set; }

        #endregion // Properties
    }
}
