namespace De.Lantavo.Client.Common.Controllers {
    /// <summary>
    /// Controller for the media tags.
    /// </summary>
    public interface ILantavoMediaTagController
    {
    }
}
