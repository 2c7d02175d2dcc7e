namespace De.Lantavo.Client.Common {

    /// <summary>
    /// Provides the previews of job files.
    /// </summary>
    public interface ILantavoPreviewProvider
    {
    }
}
