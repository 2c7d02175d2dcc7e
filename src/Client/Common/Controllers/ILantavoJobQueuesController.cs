namespace De.Lantavo.Client.Common.Controllers {
    /// <summary>
    /// Controller for the job queues.
    /// </summary>
    public interface ILantavoJobQueuesController
    {
    }
}
