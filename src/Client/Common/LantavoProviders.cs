namespace De.Lantavo.Client.Common {

    /// <summary>
    /// Holds the providers that the controllers register for each other.
    /// </summary>
    public class LantavoProviders : ILantavoProviders
    {
        #region Properties

        /// <inheritdoc/>
        public ILantavoPreviewProvider PreviewProvider { get; set; }

        /// <inheritdoc/>
        public ILantavoPreviewSourceProvider PreviewSourceProvider { get; set; }

        #endregion // Properties
    }
}
