namespace De.Lantavo.Client.Common {
    using De.Lantavo.Common.Model;

    /// <summary>
    /// A cache of the media info subsets by id.
    /// </summary>
    public class LantavoMediaInfoSubsetCache : ILantavoCache<long, LantavoMediaInfoSubset>
    {
    }
}
