namespace De.Lantavo.Common.Model {
    using System.Runtime.Serialization;

    /// <summary>
    /// An authenticated user.
    /// </summary>
    [DataContract]
    public class LantavoUser
    {
        #region Properties

        /// <summary>
        /// Gets or sets the user id; 0 stands for no authenticated user.
        /// </summary>
        [DataMember]
        public int Id { get; set; }

        /// <summary>
        /// Gets or sets the name shown for the user.
        /// </summary>
        [DataMember]
        public string DisplayName { get; set; }

        /// <summary>
        /// Gets or sets the user's e-mail address.
        /// </summary>
        [DataMember]
        public string Email { get; set; }

        #endregion // Properties
    }
}
