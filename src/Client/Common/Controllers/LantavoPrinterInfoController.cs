namespace De.Lantavo.Client.Common.Controllers {
    /// <summary>
    /// Controller for the printer information.
    /// </summary>
    public class LantavoPrinterInfoController : ILantavoPrinterInfoController
    {
    }
}
