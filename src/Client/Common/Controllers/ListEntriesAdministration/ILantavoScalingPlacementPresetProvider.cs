namespace De.Lantavo.Client.Common.Controllers.ListEntriesAdministration {
    /// <summary>
    /// Provides the entries of the kind LantavoScalingPlacementPreset.
    /// </summary>
    public interface ILantavoScalingPlacementPresetProvider
    {
    }
}
