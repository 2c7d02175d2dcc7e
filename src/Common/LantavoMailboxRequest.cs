namespace De.Lantavo.Common {
    using System;
    using System.Runtime.Serialization;
    using De.Lantavo.Common.FileSystem;

    /// <summary>
    /// A request about a mailbox's content, answered by the server through the mailbox callbacks. Each
    /// request has its own id, which the answers carry back.
    /// </summary>
    [DataContract]
    [KnownType(typeof(LantavoFileInfoBasic))]
    [KnownType(typeof(LantavoMailboxObject))]
    public class LantavoMailboxRequest
    {
        #region Construction

        /// <summary>Initializes a new instance of the <see cref="LantavoMailboxRequest"/> class about a mailbox object.</summary>
        /// <param name="requestType">The request type.</param>
        /// <param name="sourceMailboxObject">The mailbox, file or folder the request is about.</param>
        public LantavoMailboxRequest(LantavoMailboxRequestType requestType, ILantavoFileInfoBasic sourceMailboxObject)
        {
            RequestId = Guid.NewGuid();
            RequestType = requestType;
            SourceMailboxObject = sourceMailboxObject;
        }

        /// <summary>Initializes a new instance of the <see cref="LantavoMailboxRequest"/> class for a destination test.</summary>
        /// <param name="requestType">The request type.</param>
        /// <param name="testPathObject">What to test.</param>
        public LantavoMailboxRequest(LantavoMailboxRequestType requestType, LantavoMailboxTestPathObject testPathObject)
        {
            RequestId = Guid.NewGuid();
            RequestType = requestType;
            TestPathObject = testPathObject;
        }

        #endregion

        #region Properties

        /// <summary>Gets the id of the request.</summary>
        [DataMember]
        public Guid RequestId { get; private set; }

        /// <summary>Gets the request type.</summary>
        [DataMember]
        public LantavoMailboxRequestType RequestType { get; private set; }

        /// <summary>Gets the mailbox, file or folder the request is about; null for a destination test.</summary>
        [DataMember]
        public ILantavoFileInfoBasic SourceMailboxObject { get; private set; }

        /// <summary>Gets what a destination test checks; null otherwise.</summary>
        [DataMember]
        public LantavoMailboxTestPathObject TestPathObject { get; private set; }

        /// <summary>Gets or sets the e-mail of the signed-in user; null when nobody is signed in.</summary>
        [DataMember]
        public string UserEmailAddress { get; set; }

        #endregion
    }
}
