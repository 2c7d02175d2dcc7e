using System.ComponentModel;

namespace De.Lantavo.Client.Common.Controllers
{
	/// <summary>
	/// The base of every controller: it reports the changes of its properties.
	/// </summary>
	public interface ILantavoControllerBase : INotifyPropertyChanged
	{
	}
}
