namespace De.Lantavo.Client.Common.Controllers {
    using System.Collections.ObjectModel;
    using System.Linq;
    using De.Lantavo.Common.Model;

    /// <summary>
    /// Gives the media of the server's targets with their print modes.
    /// </summary>
    public class LantavoMediaInfoController : LantavoController, ILantavoMediaInfoController, ILantavoMediaInfoSubsetProvider
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="LantavoMediaInfoController"/> class.
        /// </summary>
        /// <param name="communicationContext">The communication context.</param>
        public LantavoMediaInfoController(ILantavoCommunicationContext communicationContext)
            : base(communicationContext)
        {
            FinalizeConstructor(null);
        }

        #endregion // Constructor

        #region ILantavoMediaInfoSubsetProvider

        /// <inheritdoc />
        public ObservableCollection<LantavoMediaInfoSubset> GetMediaInfoSubsetsForTarget(long targetId)
        {
            var subsets = CommunicationContext.Execute(service => service.ServiceGetMediaInfoSubsets(targetId).ToList(), "service.ServiceGetMediaInfoSubsets(targetId)");
            return subsets.Count == 0 ? null : new ObservableCollection<LantavoMediaInfoSubset>(subsets);
        }

        #endregion // ILantavoMediaInfoSubsetProvider
    }
}
