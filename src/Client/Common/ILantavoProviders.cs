namespace De.Lantavo.Client.Common {

    /// <summary>
    /// Hands on the providers that the controllers offer to each other.
    /// </summary>
    public interface ILantavoProviders
    {
    }
}
