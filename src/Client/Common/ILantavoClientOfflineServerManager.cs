namespace De.Lantavo.Client.Common {
    /// <summary>
    /// Manages the server used while working offline.
    /// </summary>
    public interface ILantavoClientOfflineServerManager
    {
    }
}
