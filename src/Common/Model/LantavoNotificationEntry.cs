namespace De.Lantavo.Common.Model {
    /// <summary>
    /// The list entry of a notification entry.
    /// </summary>
    public class LantavoNotificationEntry
    {
    }
}
