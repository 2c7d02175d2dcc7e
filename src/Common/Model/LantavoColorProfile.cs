namespace De.Lantavo.Common.Model {
    /// <summary>
    /// The list entry of a colour profile.
    /// </summary>
    public class LantavoColorProfile
    {
    }
}
