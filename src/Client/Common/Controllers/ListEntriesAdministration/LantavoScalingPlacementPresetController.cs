namespace De.Lantavo.Client.Common.Controllers.ListEntriesAdministration {
    using De.Lantavo.Common.Model;

    /// <summary>
    /// Administers the entries of the kind LantavoScalingPlacementPreset.
    /// </summary>
    public class LantavoScalingPlacementPresetController : ILantavoListEntryController<LantavoScalingPlacementPreset>, ILantavoScalingPlacementPresetProvider
    {
    }
}
