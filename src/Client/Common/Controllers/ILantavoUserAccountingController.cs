namespace De.Lantavo.Client.Common.Controllers {
    /// <summary>
    /// The controller of the user accounting: it holds the authentication of the signed-in user.
    /// </summary>
    public interface ILantavoUserAccountingController : ILantavoAuthenticationProvider
    {
    }
}
