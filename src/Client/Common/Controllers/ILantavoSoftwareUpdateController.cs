namespace De.Lantavo.Client.Common.Controllers {

    /// <summary>
    /// Controller for the software update.
    /// </summary>
    public interface ILantavoSoftwareUpdateController
    {
    }
}
