namespace De.Lantavo.Client.Common.Controllers {
    /// <summary>
    /// Controller for the scanners.
    /// </summary>
    public interface ILantavoScannerController
    {
    }
}
