namespace De.Lantavo.Client.Common {

    /// <summary>
    /// Hands on the providers that the controllers offer to each other.
    /// </summary>
    public interface ILantavoProviders
    {
        /// <summary>
        /// Gets or sets the provider of previews.
        /// </summary>
        ILantavoPreviewProvider PreviewProvider { get; set; }

        /// <summary>
        /// Gets or sets the provider that fetches the source files of job files.
        /// </summary>
        ILantavoPreviewSourceProvider PreviewSourceProvider { get; set; }
    }
}
