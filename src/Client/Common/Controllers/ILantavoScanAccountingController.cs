namespace De.Lantavo.Client.Common.Controllers {
    /// <summary>
    /// Controller for the scan accounting.
    /// </summary>
    public interface ILantavoScanAccountingController
    {
    }
}
