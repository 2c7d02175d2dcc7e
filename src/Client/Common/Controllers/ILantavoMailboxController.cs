namespace De.Lantavo.Client.Common.Controllers {

    /// <summary>
    /// Controller for the mailboxes.
    /// </summary>
    public interface ILantavoMailboxController
    {
    }
}
