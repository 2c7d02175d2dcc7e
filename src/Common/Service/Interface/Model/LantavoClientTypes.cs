namespace De.Lantavo.Service.Interface.Model {

    /// <summary>
    /// The kind of client that connects to the server.
    /// </summary>
    public enum LantavoClientTypes
    {
        /// <summary>The client type is not known.</summary>
        Unknown,

        /// <summary>A desktop client.</summary>
        Desktop,

        /// <summary>A touch panel client.</summary>
        Touch
    }
}
