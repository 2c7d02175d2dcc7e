#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using De.Lantavo.Common;
using De.Lantavo.Common.FileSystem;

#endregion

namespace De.Lantavo.Client.Common.Controllers
{
	/// <summary>
	/// The base class of the controllers that talk to the server.
	/// </summary>
	public abstract class LantavoController : ILantavoController, ILantavoControllerBase, ILantavoDownloadAcceptor, INotifyPropertyChanged
	{
		#region member

		private readonly ILantavoChangesManager _changesManager;

		private LantavoTaskExecutionHelper[] _executors = new LantavoTaskExecutionHelper[0];

		#endregion member

		#region constructor

		/// <summary>
		/// Initialize a new instance of <see cref="LantavoController"/> without changes manager and connection controller.
		/// </summary>
		protected LantavoController(ILantavoCommunicationContext communicationContext)
			: this(communicationContext, null, null)
		{
		}

		/// <summary>
		/// Initialize a new instance of <see cref="LantavoController"/>.
		/// </summary>
		protected LantavoController(ILantavoCommunicationContext communicationContext, ILantavoChangesManager changesManager, ILantavoConnectionController connectionController)
		{
			this.CommunicationContext = communicationContext;
			this._changesManager = changesManager;
			this.ConnectionController = connectionController;
		}

		#endregion constructor

		#region properties

		/// <summary>
		/// Gets the communication context that runs the calls to the server.
		/// </summary>
		protected ILantavoCommunicationContext CommunicationContext { get; }

		/// <summary>
		/// Gets the connection controller; null when the controller was created without it.
		/// </summary>
		protected ILantavoConnectionController ConnectionController { get; }

		#endregion properties

		/// <inheritdoc />
		public event PropertyChangedEventHandler PropertyChanged;

		#region protected methods

		/// <summary>
		/// Ends the construction of a controller. Each executor of <paramref name="changeExecutors"/> is triggered when the
		/// changes manager reports its change; these and <paramref name="executors"/> are triggered after each log on and
		/// log off, because the server's data then are new or gone.
		/// </summary>
		/// <param name="initialize">Run once now; null for nothing.</param>
		/// <param name="changeExecutors">The executors per change; null for none.</param>
		/// <param name="executors">Further executors run after log on and log off.</param>
		protected void FinalizeConstructor(Action initialize = null, ChangeDictionary changeExecutors = null, params LantavoTaskExecutionHelper[] executors)
		{
			if (changeExecutors != null && this._changesManager != null)
			{
				foreach (var entry in changeExecutors)
				{
					this._changesManager.Register(entry.Key, entry.Value);
				}
			}

			this._executors = (changeExecutors?.Values ?? Enumerable.Empty<LantavoTaskExecutionHelper>())
				.Concat(executors).Distinct().ToArray();
			if (this._executors.Length > 0 && this.ConnectionController != null)
			{
				this.ConnectionController.LogOnSuccessful += (sender, e) => this.TriggerExecutors();
				this.ConnectionController.LogOffSuccessful += (sender, e) => this.TriggerExecutors();
				this.ConnectionController.LogOffFailed += (sender, e) => this.TriggerExecutors();
			}

			initialize?.Invoke();
		}

		/// <summary>
		/// Raises <see cref="PropertyChanged"/>.
		/// </summary>
		protected void OnPropertyChanged(string propertyName)
		{
			LantavoNewToolsPortable.Raise(this.PropertyChanged, this, new PropertyChangedEventArgs(propertyName));
		}

		#endregion protected methods

		#region interface ILantavoDownloadAcceptor

		/// <summary>
		/// Requests a save path for the file; a controller that handles no downloads answers unhandled (null).
		/// </summary>
		public virtual Tuple<string, bool> GetDownloadPath(Guid interactionId, Guid? customId, LantavoInteractionCategory interactionCategory, ILantavoFileInfoBasic fileInfoBasic)
		{
			return this.GetDownloadPathUnhandled(interactionCategory);
		}

		/// <summary>
		/// Informs about a finished download; a controller that handles no downloads answers unhandled (false).
		/// </summary>
		public virtual bool InformDownloadFinished(Guid interactionId, Guid? customId, LantavoInteractionCategory interactionCategory, bool canceled, string finalFilePath)
		{
			return this.InformDownloadFinishedUnhandled(interactionCategory);
		}

		#endregion interface ILantavoDownloadAcceptor

		private void TriggerExecutors()
		{
			foreach (var executor in this._executors)
			{
				executor.Trigger();
			}
		}

		/// <summary>
		/// The executors to trigger, per change the server reports.
		/// </summary>
		public class ChangeDictionary : Dictionary<LantavoChanges, LantavoTaskExecutionHelper>
		{
		}
	}
}
