namespace De.Lantavo.Common.FileSystem {
    using System;
    using System.IO;
    using System.Runtime.Serialization;

    /// <summary>
    /// The basic data of a file the server sends to the client, as it crosses the wire.
    /// </summary>
    [DataContract]
    public class LantavoTransferFileInfo : LantavoFileInfoBasic
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="LantavoTransferFileInfo"/> class.
        /// </summary>
        /// <param name="fullPath">The path of the file where it was added.</param>
        /// <param name="size">The size in bytes.</param>
        /// <param name="timeStamp">The time of the last change.</param>
        /// <param name="fingerprint">The fingerprint of the content.</param>
        public LantavoTransferFileInfo(string fullPath, long size, DateTime? timeStamp, string fingerprint)
            : base(0, fullPath, size, timeStamp, Path.GetFileName(fullPath))
        {
            Fingerprint = fingerprint;
        }

        #endregion // Constructor
    }
}
