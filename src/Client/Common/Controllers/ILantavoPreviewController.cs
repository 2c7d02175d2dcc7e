namespace De.Lantavo.Client.Common.Controllers {

    /// <summary>
    /// Controller for previews: it makes the preview provider that ILantavoProviders hands on and is its
    /// way to the server.
    /// </summary>
    public interface ILantavoPreviewController : ILantavoPreviewProxy
    {
    }
}
