namespace De.Lantavo.Client.Common.Controllers {
    /// <summary>
    /// Controller for the media of the server's targets.
    /// </summary>
    public interface ILantavoMediaInfoController
    {
    }
}
