namespace De.Lantavo.ServerStub {
    using System;

    /// <summary>
    /// A file the stand-in received for a job and keeps by its fingerprint.
    /// </summary>
    public sealed class LantavoServerStubFile
    {
        public LantavoServerStubFile(string fileName, byte[] content)
        {
            this.FileName = fileName;
            this.Content = content;
            this.Received = DateTime.Now;
        }

        /// <summary>Gets the path of the file on the client.</summary>
        public string FileName { get; }

        /// <summary>Gets the content.</summary>
        public byte[] Content { get; }

        /// <summary>Gets when the file was received.</summary>
        public DateTime Received { get; }
    }
}
