namespace De.Lantavo.Client.Common.Controllers {

    /// <summary>
    /// Controller for the server's settings.
    /// </summary>
    public interface ILantavoSettingController
    {
    }
}
