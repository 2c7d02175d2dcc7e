namespace De.Lantavo.Client.Common.Controllers {
    using System.ComponentModel;
    using De.Lantavo.GraphicsEngine;

    /// <summary>
    /// Hosts the renderer that makes previews on the client. A host hands it in; by default there is none.
    /// </summary>
    public interface ILantavoGraphicsEngineController : INotifyPropertyChanged
    {
        /// <summary>
        /// Gets the renderer, or null while none is running. A change raises PropertyChanged with
        /// "GraphicsEngineProvider".
        /// </summary>
        ILantavoGraphicsEngineProvider GraphicsEngineProvider { get; }

        /// <summary>
        /// Starts the renderer.
        /// </summary>
        void StartGraphicsEngineProvider();
    }
}
