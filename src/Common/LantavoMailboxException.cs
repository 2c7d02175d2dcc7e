namespace De.Lantavo.Common {
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// The failure of a mailbox request, passed by the server to the client.
    /// </summary>
    [Serializable]
    public class LantavoMailboxException : Exception
    {
        #region Construction

        /// <summary>Initializes a new instance of the <see cref="LantavoMailboxException"/> class.</summary>
        /// <param name="exceptionType">The kind of failure.</param>
        /// <param name="mailboxId">The mailbox id.</param>
        /// <param name="message">The message.</param>
        public LantavoMailboxException(LantavoMailboxExceptionType exceptionType, int mailboxId, string message)
            : base(message)
        {
            ExceptionType = exceptionType;
            MailboxId = mailboxId;
        }

        /// <summary>Initializes a new instance of the <see cref="LantavoMailboxException"/> class from serialized data.</summary>
        /// <param name="info">The serialized data.</param>
        /// <param name="context">The stream context.</param>
        protected LantavoMailboxException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            ExceptionType = (LantavoMailboxExceptionType)info.GetInt32(nameof(ExceptionType));
            MailboxId = info.GetInt32(nameof(MailboxId));
        }

        #endregion

        #region Properties

        /// <summary>Gets the kind of failure.</summary>
        public LantavoMailboxExceptionType ExceptionType { get; private set; }

        /// <summary>Gets the mailbox id.</summary>
        public int MailboxId { get; private set; }

        #endregion

        #region Methods

        /// <inheritdoc />
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue(nameof(ExceptionType), (int)ExceptionType);
            info.AddValue(nameof(MailboxId), MailboxId);
        }

        #endregion
    }
}
