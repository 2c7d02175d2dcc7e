namespace De.Lantavo.Client.Common.Controllers {
    /// <summary>
    /// Controller for the client setting.
    /// </summary>
    public class LantavoClientSettingController<TSetting> : ILantavoClientSettingController<TSetting>
    {
    }
}
