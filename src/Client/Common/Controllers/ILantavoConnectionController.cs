#region

using System;

#endregion

namespace De.Lantavo.Client.Common.Controllers
{
	/// <summary>
	/// Connects to the server of the active connection setting and logs on.
	/// </summary>
	public interface ILantavoConnectionController
	{
		/// <summary>
		/// Raised after a log on.
		/// </summary>
		event EventHandler<LantavoLogOnSuccessfulEventArgs> LogOnSuccessful;

		/// <summary>
		/// Raised when connecting or logging on failed.
		/// </summary>
		event EventHandler LogOnFailed;

		/// <summary>
		/// Raised after a log off.
		/// </summary>
		event EventHandler LogOffSuccessful;

		/// <summary>
		/// Raised when a log off failed or the connection was lost.
		/// </summary>
		event EventHandler LogOffFailed;

		/// <summary>
		/// Gets a value indicating whether the client is logged on.
		/// </summary>
		bool IsLoggedOn { get; }

		/// <summary>
		/// Gets the version of the running client program.
		/// </summary>
		LantavoProgramVersion ProgramVersion { get; }

		/// <summary>
		/// Starts the timer that connects and logs on whenever the client is not logged on.
		/// </summary>
		void StartReconnectTimer();
	}
}
