namespace De.Lantavo.Client.Common.Controllers {
    using De.Lantavo.Client.Common.Controllers.ListEntriesAdministration;
    using De.Lantavo.Common.Model;

    /// <summary>
    /// Controller for the server's settings and the notification entries.
    /// </summary>
    public class LantavoSettingController : ILantavoSettingController, ILantavoListEntryController<LantavoNotificationEntry>
    {
    }
}
