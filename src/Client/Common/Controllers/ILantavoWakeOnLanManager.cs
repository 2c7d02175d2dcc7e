namespace De.Lantavo.Client.Common.Controllers {
    /// <summary>
    /// Manager for waking the server up over the network.
    /// </summary>
    public interface ILantavoWakeOnLanManager
    {
    }
}
