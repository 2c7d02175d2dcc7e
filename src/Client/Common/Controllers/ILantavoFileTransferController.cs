namespace De.Lantavo.Client.Common.Controllers {

    /// <summary>
    /// Controller for the file transfers between server and client.
    /// </summary>
    public interface ILantavoFileTransferController
    {
    }
}
