namespace De.Lantavo.Service.Interface.Model {

    /// <summary>
    /// How a client hands local files to the server.
    /// </summary>
    public enum LantavoLocalFileTransmissionMode
    {
        /// <summary>Not set.</summary>
        None,

        /// <summary>The file is copied to a place the server reads.</summary>
        Copy,

        /// <summary>The file is transferred through the service.</summary>
        Transfer
    }
}
