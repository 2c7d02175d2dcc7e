#region

using System;
using System.ServiceModel;
using System.Threading;
using De.Lantavo.Common;
using De.Lantavo.ServiceInterface;

#endregion

namespace De.Lantavo.Client.Common.Controllers
{
	/// <summary>
	/// Connects to the server of the setting's active connection setting and logs on, by a timer that retries while the
	/// client is not logged on. A host binds the setting instance it loaded (e.g. with ToConstant).
	/// </summary>
	/// <typeparam name="TSetting">The client setting type.</typeparam>
	public class LantavoConnectionController<TSetting> : ILantavoConnectionController, IDisposable where TSetting : LantavoClientSetting, new()
	{
		#region member

		/// <summary>
		/// The time between two connection attempts.
		/// </summary>
		private static readonly TimeSpan ReconnectInterval = TimeSpan.FromSeconds(5);

		private readonly object _connectionLock = new object();

		private readonly TSetting _setting;

		private readonly ILantavoChannelBuilder _channelBuilder;

		private readonly ILantavoCommunicationContext _communicationContext;

		private Timer _reconnectTimer;

		private DuplexChannelFactory<ILantavoService> _channelFactory;

		private ILantavoService _channel;

		private Guid _clientId;

		private volatile bool _isLoggedOn;

		#endregion member

		#region constructor

		/// <summary>
		/// Initialize a new instance of <see cref="LantavoConnectionController{TSetting}"/>.
		/// </summary>
		/// <param name="setting">The client setting whose active connection setting names the server.</param>
		/// <param name="channelBuilder">Builds the channels.</param>
		/// <param name="communicationContext">Gets the channel after log on.</param>
		public LantavoConnectionController(TSetting setting, ILantavoChannelBuilder channelBuilder, ILantavoCommunicationContext communicationContext)
		{
			this._setting = setting ?? throw new ArgumentNullException(LantavoNewToolsPortable.GetMemberName(() => setting));
			this._channelBuilder = channelBuilder ?? throw new ArgumentNullException(LantavoNewToolsPortable.GetMemberName(() => channelBuilder));
			this._communicationContext = communicationContext ?? throw new ArgumentNullException(LantavoNewToolsPortable.GetMemberName(() => communicationContext));
			this.ProgramVersion = new LantavoProgramVersion();
		}

		#endregion constructor

		#region ILantavoConnectionController

		public event EventHandler<LantavoLogOnSuccessfulEventArgs> LogOnSuccessful;

		public event EventHandler LogOnFailed;

		public event EventHandler LogOffSuccessful;

		public event EventHandler LogOffFailed;

		public bool IsLoggedOn => this._isLoggedOn;

		public LantavoProgramVersion ProgramVersion { get; }

		[LantavoTraceEntryExit]
		public void StartReconnectTimer()
		{
			lock (this._connectionLock)
			{
				if (this._reconnectTimer != null)
				{
					return;
				}

				this._setting.ActiveConnectionSettingChanged += this.Setting_ActiveConnectionSettingChanged;
				this._reconnectTimer = new Timer(this.ReconnectTimer_Tick, null, TimeSpan.Zero, ReconnectInterval);
			}
		}

		#endregion ILantavoConnectionController

		#region public methods

		/// <summary>
		/// Logs off, if logged on, and closes the channel. Raises <see cref="LogOffSuccessful"/> or <see cref="LogOffFailed"/>.
		/// </summary>
		[LantavoTraceEntryExit]
		public void LogOff()
		{
			lock (this._connectionLock)
			{
				if (!this._isLoggedOn)
				{
					return;
				}

				var channel = this._channel;
				var channelFactory = this._channelFactory;
				this.Detach();
				var loggedOff = false;
				try
				{
					channel.ServiceLogOff(this._clientId);
					loggedOff = true;
				}
				catch (Exception ex)
				{
					LantavoTracer.TraceException(ex);
				}

				// The session ends with the log off. Mono's Close waits for the whole close timeout here, so the channel
				// is aborted.
				channelFactory.Abort();
				this.Raise(loggedOff ? this.LogOffSuccessful : this.LogOffFailed);
			}
		}

		/// <summary>
		/// Stops the reconnect timer and logs off.
		/// </summary>
		public void Dispose()
		{
			lock (this._connectionLock)
			{
				this._reconnectTimer?.Dispose();
				// A tick that runs after this logs on no more.
				this._reconnectTimer = null;
				this._setting.ActiveConnectionSettingChanged -= this.Setting_ActiveConnectionSettingChanged;
				this.LogOff();
			}
		}

		#endregion public methods

		#region private methods

		private void ReconnectTimer_Tick(object state)
		{
			// A tick that finds the previous one still connecting is skipped.
			if (!Monitor.TryEnter(this._connectionLock))
			{
				return;
			}

			try
			{
				if (this._isLoggedOn)
				{
					// Mono neither faults the channel of a server that went away nor raises Closed when a failed call
					// aborts it, so the state is looked at here.
					if (((ICommunicationObject)this._channel).State != CommunicationState.Opened)
					{
						this.ConnectionLost();
					}
				}
				else if (this._reconnectTimer != null)
				{
					this.LogOn();
				}
			}
			finally
			{
				Monitor.Exit(this._connectionLock);
			}
		}

		/// <summary>
		/// Connects to the server of the active connection setting and logs on. Called under the connection lock.
		/// </summary>
		private void LogOn()
		{
			var connectionSetting = this._setting.ActiveConnectionSetting;
			DuplexChannelFactory<ILantavoService> channelFactory = null;
			try
			{
				if (connectionSetting == null)
				{
					throw new InvalidOperationException("There is no active connection setting.");
				}

				channelFactory = this._channelBuilder.CreateChannelFactory(connectionSetting);
				var channel = channelFactory.CreateChannel();
				((ICommunicationObject)channel).Open();
				channel.ServiceLogOn(connectionSetting.ClientId, this.ProgramVersion.ToString());
				((ICommunicationObject)channel).Faulted += this.Channel_Faulted;

				this._channelFactory = channelFactory;
				this._channel = channel;
				this._clientId = connectionSetting.ClientId;
				this._communicationContext.Service = channel;
				this._isLoggedOn = true;
			}
			catch (Exception ex)
			{
				LantavoTracer.TraceException(ex, "Log on to {0}:{1} failed.", connectionSetting?.ServerHost, connectionSetting?.ServerPort);
				channelFactory?.Abort();
				this.Raise(this.LogOnFailed);
				return;
			}

			LantavoTracer.TraceInfo("Logged on to {0}:{1}.", connectionSetting.ServerHost, connectionSetting.ServerPort);
			try
			{
				LantavoNewToolsPortable.Raise(this.LogOnSuccessful, this, new LantavoLogOnSuccessfulEventArgs());
			}
			catch (Exception ex)
			{
				LantavoTracer.TraceException(ex);
			}
		}

		/// <summary>
		/// Forgets the channel: the client counts as logged off.
		/// </summary>
		private void Detach()
		{
			((ICommunicationObject)this._channel).Faulted -= this.Channel_Faulted;
			this._isLoggedOn = false;
			this._communicationContext.Service = null;
			this._channel = null;
			this._channelFactory = null;
		}

		private void Channel_Faulted(object sender, EventArgs e)
		{
			lock (this._connectionLock)
			{
				if (this._isLoggedOn && ((ICommunicationObject)this._channel).State == CommunicationState.Faulted)
				{
					this.ConnectionLost();
				}
			}
		}

		/// <summary>
		/// Forgets the channel of a lost connection and raises <see cref="LogOffFailed"/>. Called under the connection lock.
		/// </summary>
		private void ConnectionLost()
		{
			LantavoTracer.TraceWarning("The connection to the server was lost.");
			var channelFactory = this._channelFactory;
			this.Detach();
			channelFactory.Abort();
			this.Raise(this.LogOffFailed);
		}

		private void Setting_ActiveConnectionSettingChanged(object sender, ActiveConnectionSettingChangedEventArgs e)
		{
			// The timer logs on to the new active connection setting.
			if (e.NewLogonRequired)
			{
				this.LogOff();
			}
		}

		private void Raise(EventHandler handler)
		{
			try
			{
				handler?.Invoke(this, EventArgs.Empty);
			}
			catch (Exception ex)
			{
				LantavoTracer.TraceException(ex);
			}
		}

		#endregion private methods
	}
}
