namespace De.Lantavo.Client.Common.Controllers {
    /// <summary>
    /// Controller for the page sizes.
    /// </summary>
    public class LantavoPageSizeController : ILantavoPageSizeController, ILantavoPageSizeProvider
    {
    }
}
