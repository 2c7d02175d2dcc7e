// Stand-in for the graphics engine controller that a host hands in to the client library. The real
// engine is not rebuilt here: this one only starts the stand-in renderer (LantavoGraphicsEngineProviderStub),
// so that the library's local preview paths run.
namespace De.Lantavo.GraphicsEngine.Stub {
    using System.ComponentModel;
    using De.Lantavo.Client.Common.Controllers;

    /// <summary>
    /// Stand-in graphics engine controller: its provider is the stand-in renderer once started.
    /// </summary>
    public class LantavoGraphicsEngineControllerStub : ILantavoGraphicsEngineController
    {
        #region Events

        /// <summary>
        /// Occurs when the provider changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion // Events

        #region Properties

        /// <summary>
        /// Gets the stand-in renderer, or null before it is started.
        /// </summary>
        public ILantavoGraphicsEngineProvider GraphicsEngineProvider { get; private set; }

        #endregion // Properties

        #region Methods

        /// <summary>
        /// Starts the stand-in renderer and reports the new provider.
        /// </summary>
        public void StartGraphicsEngineProvider()
        {
            GraphicsEngineProvider = new LantavoGraphicsEngineProviderStub();
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(GraphicsEngineProvider)));
        }

        #endregion // Methods
    }
}
