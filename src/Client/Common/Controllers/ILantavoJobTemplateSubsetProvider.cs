namespace De.Lantavo.Client.Common.Controllers {
    /// <summary>
    /// Provides the job template subsets.
    /// </summary>
    public interface ILantavoJobTemplateSubsetProvider
    {
    }
}
