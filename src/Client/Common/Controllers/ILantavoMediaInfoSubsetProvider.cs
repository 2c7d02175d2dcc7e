namespace De.Lantavo.Client.Common.Controllers {
    using System.Collections.ObjectModel;
    using De.Lantavo.Common.Model;

    /// <summary>
    /// Provides the media of the targets.
    /// </summary>
    public interface ILantavoMediaInfoSubsetProvider
    {
        /// <summary>
        /// Gets the media of a target with their print modes.
        /// </summary>
        /// <param name="targetId">The id of the target.</param>
        /// <returns>The media; null when the target has none.</returns>
        ObservableCollection<LantavoMediaInfoSubset> GetMediaInfoSubsetsForTarget(long targetId);
    }
}
