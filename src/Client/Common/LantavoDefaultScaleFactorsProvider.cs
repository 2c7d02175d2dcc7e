namespace De.Lantavo.Client.Common {
    /// <summary>
    /// Provides the default scale factors.
    /// </summary>
    public class LantavoDefaultScaleFactorsProvider : ILantavoScaleFactorsProvider
    {
    }
}
