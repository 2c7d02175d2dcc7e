namespace De.Lantavo.Client.Common.Controllers {

    /// <summary>
    /// Controller for the job items of the client.
    /// </summary>
    public interface ILantavoJobItemsController
    {
    }
}
