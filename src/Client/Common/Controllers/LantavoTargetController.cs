namespace De.Lantavo.Client.Common.Controllers {
    using System.Linq;
    using De.Lantavo.Common.Model;

    /// <summary>
    /// Gives the targets (printers) of the server.
    /// </summary>
    public class LantavoTargetController : LantavoController, ILantavoTargetController
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="LantavoTargetController"/> class.
        /// </summary>
        /// <param name="communicationContext">The communication context.</param>
        public LantavoTargetController(ILantavoCommunicationContext communicationContext)
            : base(communicationContext)
        {
            FinalizeConstructor(null);
        }

        #endregion // Constructor

        #region ILantavoTargetController

        /// <inheritdoc />
        public ILantavoTarget HostPrinter
        {
            get { return CommunicationContext.Execute(service => service.ServiceGetTargets().FirstOrDefault(x => x.IsHostPrinter), "service.ServiceGetTargets()"); }
        }

        #endregion // ILantavoTargetController
    }
}
