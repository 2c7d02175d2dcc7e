namespace De.Lantavo.Client.Common {
    /// <summary>
    /// A cache of values by key.
    /// </summary>
    public interface ILantavoCache<TKey, TValue>
    {
    }
}
