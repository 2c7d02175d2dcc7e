namespace De.Lantavo.Client.Common.Controllers {
    /// <summary>
    /// Provides the job template subsets.
    /// </summary>
    public class LantavoJobTemplateSubsetProvider : ILantavoJobTemplateSubsetProvider
    {
    }
}
