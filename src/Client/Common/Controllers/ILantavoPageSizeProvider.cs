namespace De.Lantavo.Client.Common.Controllers {
    /// <summary>
    /// Provides the page sizes.
    /// </summary>
    public interface ILantavoPageSizeProvider
    {
    }
}
