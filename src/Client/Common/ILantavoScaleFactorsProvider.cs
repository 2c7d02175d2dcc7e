namespace De.Lantavo.Client.Common {
    /// <summary>
    /// Provides the scale factors.
    /// </summary>
    public interface ILantavoScaleFactorsProvider
    {
    }
}
