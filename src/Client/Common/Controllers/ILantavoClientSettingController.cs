namespace De.Lantavo.Client.Common.Controllers {
    /// <summary>
    /// Controller for the client setting.
    /// </summary>
    public interface ILantavoClientSettingController<TSetting>
    {
    }
}
