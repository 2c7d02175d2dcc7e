namespace De.Lantavo.Client.Common.Controllers
{
	/// <summary>
	/// A controller that talks to the server.
	/// </summary>
	public interface ILantavoController : ILantavoControllerBase
	{
	}
}
