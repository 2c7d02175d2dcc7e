namespace De.Lantavo.Client.Common.Controllers {
    using De.Lantavo.Common.Model;

    /// <summary>
    /// Controller for the targets (printers) of the server.
    /// </summary>
    public interface ILantavoTargetController
    {
        /// <summary>
        /// Gets the printer of the server's host; null when it has none.
        /// </summary>
        ILantavoTarget HostPrinter { get; }
    }
}
