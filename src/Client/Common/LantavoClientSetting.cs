namespace De.Lantavo.Client.Common {
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Configuration;
    using System.Data.Linq;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Runtime.Serialization;

    using De.Lantavo.Common;
    using De.Lantavo.Common.Localization;
    using De.Lantavo.Common.Model;
    using De.Lantavo.Service.Interface.Model;

    using Ninject.Activation;

    /// <summary> The LANTAVO client setting base class. </summary>
    [DataContract]
    public class LantavoClientSetting : ILantavoClientSetting, INotifyPropertyChanged {

        /// <summary> The name of the property that holds the list of connection settings. </summary>
        public const string ConnectionSettingsPropertyName = "ConnectionSettings";

        /// <summary> The name of the property that holds the active connection setting. </summary>
        public const string ActiveConnectionSettingPropertyName = "ActiveConnectionSetting";

        /// <summary> The name of the property that indicates whether the active setting is a standalone setting. </summary>
        public const string WorkingStandalonePropertyName = "WorkingStandalone";

        /// <summary> The list of existing client setting instances. </summary>
        [DataMember(Name = "ClientConnectionSettings")]
        private ObservableCollection<ILantavoClientConnectionSettingReadOnly> _clientConnectionSettings;

        /// <summary> Backing field for the display name of the active setting. </summary>
        [DataMember(Name = "ActiveConnectionSettingDisplayName")]
        private string _activeConnectionSettingDisplayName;

        /// <summary> The name of the settings key in the default data, where we can overwrite the file name as well. </summary>
        private const string _defaultSettingFileNameKey = "SettingFileName";
        
        /// <summary> Fully qualified path name to the setting file. </summary>
        private string _settingFilePath;

        /// <summary> Should the settings file be loaded or ignored (and a new one be created) </summary>
        private bool _settingLoadFile;

        /// <summary> Was the option provided at startup to override the server host name. </summary>
        private bool _overrideServerHost;

        /// <summary> The file name of the event setting for the event layout persistor. </summary>
        /// <value> The file name of the event setting for the event layout persistor. </value>
        private static string _fileNameOfSettingsFileForLayoutPersistor;

        /// <summary> List of existing client setting instances. </summary>
        private ReadOnlyObservableCollection<ILantavoClientConnectionSettingReadOnly> _connectionSettings;

        /// <summary> the active setting instance. </summary>
        private ILantavoClientConnectionSettingReadOnly _activeConnectionSetting;

        #region LantavoClientSetting

        /// <summary> Gets a read-only list (view) of the available connection settings. </summary>
        public ReadOnlyObservableCollection<ILantavoClientConnectionSettingReadOnly> ConnectionSettings {
            get {
                return this._connectionSettings;
            }

            private set {
                if (this._connectionSettings != value) {
                    this._connectionSettings = value;
                    this.OnPropertyChanged(LantavoClientSetting.ConnectionSettingsPropertyName);
                }
            }
        }

        /// <summary> Gets the currently active connection setting. </summary>
        public ILantavoClientConnectionSettingReadOnly ActiveConnectionSetting {
            get {
                return this._activeConnectionSetting;
            }

            private set {
                if (this._activeConnectionSetting != value) {
                    // WorkingStandalone is derived from the display name, so it is captured before
                    // and after the swap; its change event fires only when the value actually
                    // flips.
                    var oldWorkingStandalone = this.WorkingStandalone;
                    this._activeConnectionSetting = value;
                    // Kept in step with the active setting because this serialized name is what
                    // restores the active entry after the next load.
                    this._activeConnectionSettingDisplayName = this._activeConnectionSetting?.DisplayName;
		            var newWorkingStandalone = this.WorkingStandalone;
                    this.OnPropertyChanged(LantavoClientSetting.ActiveConnectionSettingPropertyName);
                    if (oldWorkingStandalone != newWorkingStandalone) {
                        this.OnPropertyChanged(LantavoClientSetting.WorkingStandalonePropertyName);
                    }
                }
            }
        }

        /// <summary> Gets a value indicating whether of not the standalone connection setting is currently active. </summary>
        /// <value> <see langword="true"/> if the standalone connection setting is currently active; otherwise <see langword="false"/>. </value>
        [IgnoreDataMember]
        public bool WorkingStandalone => this._activeConnectionSetting?.DisplayName == "<Standalone: scan-only>";

        /// <summary> Gets or sets the default client connection setting. </summary>
        protected static ILantavoClientConnectionSettingReadOnly DefaultClientConnectionSetting { get; set; }

        /// <summary> Gets or sets the absolute path of the data directory. </summary>
        [DataMember(IsRequired = true)]
        public static string DataDirectoryPath { get; set; }

        /// <summary> Gets or sets the absolute path of the temporary directory. </summary>
        [DataMember(IsRequired = true)]
        public static string TempDirectoryPath { get; set; }

        /// <summary> Initializes a new instance of the <see cref="LantavoClientSetting"/> class. </summary>
        public LantavoClientSetting() {
            this._clientConnectionSettings = new ObservableCollection<ILantavoClientConnectionSettingReadOnly>();
            this._connectionSettings = new ReadOnlyObservableCollection<ILantavoClientConnectionSettingReadOnly>(this._clientConnectionSettings);
            this._activeConnectionSetting = null;
        }

        /// <summary> occurs upon change of a property value. </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary> Occurs whenever the client setting changes. </summary>
        public event EventHandler<EventArgs> ClientSettingChanged;

        /// <summary> Occurs whenever the client setting changes. </summary>
        public event EventHandler<ActiveConnectionSettingChangedEventArgs> ActiveConnectionSettingChanged;

        /// <summary> Called when a property value has changed. </summary>
        /// <param name="propertyName"> Name of the property. </param>
        protected void OnPropertyChanged(string propertyName) {
            // Changing the active setting always asks for a new logon, and listeners get that
            // event before ClientSettingChanged and PropertyChanged.
            if (propertyName == LantavoClientSetting.ActiveConnectionSettingPropertyName) {
                this.OnActiveConnectionSettingChanged(true);
            }

            this.OnClientSettingChanged();

            LantavoNewToolsPortable.Raise(this.PropertyChanged, this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary> Called when the client setting has changed. </summary>
        protected void OnClientSettingChanged() {
            LantavoNewToolsPortable.Raise(this.ClientSettingChanged, this, EventArgs.Empty);
        }

        /// <summary> Called when the client setting has changed. </summary>
        /// <param name="newLogonRequired"> <see langword="true"/> if a relogin is required. </param>
        protected void OnActiveConnectionSettingChanged(bool newLogonRequired) {
            LantavoNewToolsPortable.Raise(this.ActiveConnectionSettingChanged, this, new ActiveConnectionSettingChangedEventArgs(newLogonRequired));
        }

        #endregion // LantavoClientSetting

        #region ILantavoClientSetting

        /// <summary> Check if the connection setting display name exists. </summary>
        /// <param name="settingDisplayName"> The connection settings display name to be checked. </param>
        /// <returns> true if connection settings exist. </returns>
        [LantavoTraceEntryExit]
        public bool ContainsConnectionSetting(string settingDisplayName) {
            return this.DoContainsConnectionSetting(settingDisplayName);
        }

        /// <summary> Return the connection settings. </summary>
        /// <param name="settingDisplayName"> The connection settings display name. </param>
        /// <returns> ILantavoClientConnectionSettingReadOnly. </returns>
        [LantavoTraceEntryExit]
        public ILantavoClientConnectionSettingReadOnly GetConnectionSetting(string settingDisplayName) {
            return this.DoGetConnectionSetting(settingDisplayName);
        }

        /// <summary> Rename connection settings. </summary>
        /// <param name="settingDisplayName"> The connection settings display name to rename. </param>
        /// <param name="newDisplayName"> The new connection settings display name. </param>
        /// <returns> true if connection settings are not available. </returns>
        [LantavoTraceEntryExit]
        public bool RenameConnectionSetting(string settingDisplayName, string newDisplayName) {
            // The duplicate check runs only when the name changes, so renaming to the same name
            // passes. A blank new name throws even when no setting has the old name.
            this.DoEnsureValidConnectionSettingDisplayName(newDisplayName, newDisplayName != settingDisplayName);

            var setting = this.DoGetConnectionSetting(settingDisplayName);

            // Returns true for any existing setting, including one that already had the new name
            // and so was left unchanged.
            if (setting != null && setting.DisplayName != newDisplayName) {
                setting.DisplayName = newDisplayName;

                if (this.ActiveConnectionSetting == setting) {
                    this._activeConnectionSettingDisplayName = newDisplayName;
                    // A pure rename keeps the server and client identity, so the active connection
                    // needs no new logon.
                    this.OnActiveConnectionSettingChanged(false);
                }

                this.OnClientSettingChanged();
            }

            return setting != null;
        }

        /// <inheritdoc cref="UpdateConnectionSetting(string,ILantavoClientConnectionSettingReadOnly)"/>> />
        /// <param name="newValues"> Update the new values. </param>
        /// <returns> true if connection settings updated for specified setting display name; otherwise false. </returns>
        public bool UpdateConnectionSetting(ILantavoClientConnectionSettingReadOnly newValues) {
            // Looks up by the new values' own display name, so this overload updates or adds under
            // that name and never renames.
            return this.UpdateConnectionSetting(newValues.DisplayName, newValues);
        }

        /// <summary> Update the connection setting. </summary>
        /// <param name="settingDisplayName"> The connection settings display name to be updated. </param>
        /// <param name="newValues"> The new connection settings to be. </param>
        /// <returns> true connection settings updated for specified setting display name; otherwise false. </returns>
        [LantavoTraceEntryExit]
        [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1405:DebugAssertMustProvideMessageText", Justification = "Will be reviewed, maybe later. This way the code is more readable")]
        public bool UpdateConnectionSetting(string settingDisplayName, ILantavoClientConnectionSettingReadOnly newValues) {
            if (newValues == null) {
                throw new ArgumentNullException("newValues");
            }

            // Same rule as for a rename: a blank name throws ArgumentException, and a name that
            // differs and already exists throws DuplicateKeyException.
            this.DoEnsureValidConnectionSettingDisplayName(newValues.DisplayName, newValues.DisplayName != settingDisplayName);

            var found = this.DoGetConnectionSetting(settingDisplayName);
            // The result reflects existence before the call, so a setting added below still
            // returns false.
            var result = found != null;

            if (!LantavoClientConnectionSetting.ValueEquals(found, newValues)) {
                if (found == null) {
                    found = new LantavoClientConnectionSetting { DisplayName = settingDisplayName };
                    this._clientConnectionSettings.Add(found);
                }

                // Compared before UpdateFrom, because afterwards the fields would match. Only
                // server, port, security, client id, client type or connection type count as a
                // reason to reconnect.
                var externallyReconnectionRequired =
                    found.UseSecuredConnection != newValues.UseSecuredConnection
                    || found.ServerHost != newValues.ServerHost || found.ServerPort != newValues.ServerPort
                    || found.ClientId != newValues.ClientId || found.ClientType != newValues.ClientType
                    || found.ClientConnectionType != newValues.ClientConnectionType;

                found.UpdateFrom(newValues);

                if (this.ActiveConnectionSetting == found) {
                    this._activeConnectionSettingDisplayName = found.DisplayName;
                    this.OnActiveConnectionSettingChanged(externallyReconnectionRequired);
                }

                this.OnClientSettingChanged();
            }

            return result;
        }

        /// <summary> Remove the connection setting. </summary>
        /// <param name="settingDisplayName"> The connection settings display name. </param>
        /// <returns> true if connection settings removed for specified setting display name; otherwise false. </returns>
        [LantavoTraceEntryExit]
        public bool RemoveConnectionSetting(string settingDisplayName) {
            var setting = this.DoGetConnectionSetting(settingDisplayName);
            // An unknown name gives a null setting, which DoRemoveConnectionSetting turns into
            // false.
            return this.DoRemoveConnectionSetting(setting);
        }

        /// <summary> Set the active connection setting. </summary>
        /// <param name="settingDisplayName"> The connection settings display name to be set as active. </param>
        [LantavoTraceEntryExit]
        [SuppressMessage("ReSharper", "PossibleMultipleEnumeration", Justification = "Reviewed. Suppression is OK here, because it is explicitly required.")]
        public void SetActiveConnectionSetting(string settingDisplayName) {
            // An unknown or null name yields null, which clears the active setting instead of
            // keeping the previous one.
            this.ActiveConnectionSetting = this.DoGetConnectionSetting(settingDisplayName);
        }

        /// <summary> Create new client connection setting. </summary>
        /// <param name="displayNamePrefix"> The Connection settings display name prefix to be created. </param>
        /// <returns> true if connection settings created. </returns>
        [LantavoTraceEntryExit]
        public LantavoClientConnectionSetting CreateNewConnectionSetting(string displayNamePrefix) {
            string result;

            var prefix = displayNamePrefix ?? LantavoLocalizationExtensions.GetLocalizedStringForEnum(LantavoLocalization.CurrentCulture.Culture, LantavoTagType.New, LantavoLocalizationPurpose.Generic, LantavoLocalizationContext.BaseNoun);
            var i = 0;

            do {
                // The counter is decremented before use, so with the prefix "Server" the
                // candidates are "Server-1", "Server-2" and so on until one is unused. The new
                // setting is returned but not added to the list.
                result = prefix + --i;
            } while (this.DoContainsConnectionSetting(result));

            return new LantavoClientConnectionSetting(DefaultClientConnectionSetting)
                       { DisplayName = result };
        }

        /// <summary> Set whether or not connection setting working normally (online) or offline. </summary>
        /// <param name="settingDisplayName"> The connection settings display name. </param>
        /// <param name="workingOffline"> Indicates whether or not working normally (online) or offline. </param>
        /// <returns> true if connection settings set to working offline, false if otherwise. </returns>
        [LantavoTraceEntryExit]
        public bool SetConnectionSettingWorkingOffline(string settingDisplayName, bool workingOffline) {
            var setting = this.DoGetConnectionSetting(settingDisplayName);

            if (setting != null && setting.WorkingOffline != workingOffline) {

                setting.WorkingOffline = workingOffline;

                if (this.ActiveConnectionSetting == setting) {
                    this.OnActiveConnectionSettingChanged(true);
                }

                this.OnClientSettingChanged();
            }

            return setting != null;
        }

        /// <summary> Set or reset the standalone connection setting. </summary>
        /// <param name="workingStandalone"> Indicates whether or not working standalone. </param>
        [LantavoTraceEntryExit]
        public void SetWorkingStandalone(bool workingStandalone) {
            // This reserved display name must match the one WorkingStandalone and
            // DoAdjustConnectionSettingsAndInstance test, or the entry is no longer recognised.
            var setting = this._clientConnectionSettings.OfType<LantavoClientConnectionSetting>().FirstOrDefault(s => s.DisplayName == "<Standalone: scan-only>");

            if (workingStandalone) {
                if (setting == null) {
                    // Created offline so that no connection attempt is made while scanning
                    // standalone.
                    setting = new LantavoClientConnectionSetting(DefaultClientConnectionSetting) {
                            DisplayName = "<Standalone: scan-only>",
                            ClientConnectionType = LantavoClientConnectionType.Standalone,
                            WorkingOffline = true
                        };

                    this._clientConnectionSettings.Add(setting);
                    // The add is announced here. Activating below raises its own events only if
                    // the entry was not already active.
                    this.OnClientSettingChanged();
                }

                this.ActiveConnectionSetting = setting;
            }
            else if (setting != null) {
                // If the standalone entry is active, removal first moves the active setting to
                // another entry.
                if (!this.DoRemoveConnectionSetting(setting)) {
                    LantavoTracer.TraceError("Standalone client connection setting couldn't be removed: {0}.", setting);
                }
            }
        }
        #endregion // ILantavoClientSetting

        /// <summary> Adjusts the local file transmission mode. </summary>
        /// <param name="mode"> The mode. </param>
        protected void AdjustLocalFileTransmissionMode(LantavoLocalFileTransmissionMode mode) {
            if (this.ConnectionSettings != null) {
                foreach (var conSetting in this.ConnectionSettings.OfType<LantavoClientConnectionSetting>()) {
                    // Only settings still at None are given the mode; explicit modes stay as they
                    // are.
                    if (conSetting != null && conSetting.LocalFileTransmissionMode == LantavoLocalFileTransmissionMode.None) {
                        conSetting.LocalFileTransmissionMode = mode;
                        LantavoTracer.TraceWarning("{0} had to be changed from {1} to {2} in ConnectionSetting with name '{3}'.", nameof(LantavoClientConnectionSetting.LocalFileTransmissionMode), LantavoLocalFileTransmissionMode.None, mode, conSetting.DisplayName);
                    }
                }
            }
        }

        /// <summary> Adjust connection settings and instance. </summary>
        /// <param name="reader"> The application settings reader. </param>
        protected void UpdateDefaultConnectionSettingFromDefaultData(AppSettingsReader reader) {
            var defaultSetting = this.DetermineDefaultConnectionSetting(reader);

            try {
                // Only blank names are rejected here (no existence check), and a blank name from
                // the config falls back to "Localhost".
                this.DoEnsureValidConnectionSettingDisplayName(defaultSetting.DisplayName, false);
            }
            catch (ArgumentException) {
                defaultSetting.DisplayName = "Localhost";
            }

            // Adds the default if no setting has its name, otherwise overwrites the existing one
            // with the config values.
            this.UpdateConnectionSetting(defaultSetting);
        }

        /// <summary> Update from additional data after load from its persistency store instance. The engine component settings can define an initialization switch.<br/> Set this switch and use it in the implementation of this method to modify the engine component settings after load dependent on the chosen initialization flag. </summary>
        /// <param name="reader"> The default application settings reader. </param>
        protected virtual void UpdateFromDefaultDataAfterLoad(AppSettingsReader reader) { }

        /// <summary> Update from additional data after creation of a new instance. The engine component settings can define an initialization switch.<br/> Set this switch and use it in the implementation of this method to modify the engine component settings after creation dependent on the chosen initialization flag. </summary>
        /// <param name="reader"> The default application settings reader. </param>
        protected virtual void UpdateFromDefaultDataAfterCreate(AppSettingsReader reader) {
            this.UpdateDefaultConnectionSettingFromDefaultData(reader);

            // The active name comes from the app config key "ActiveConnectionSetting"; a missing
            // key leaves no active setting.
            this._activeConnectionSettingDisplayName = LantavoNewTools.ReadNonEnumValue(reader, ActiveConnectionSettingPropertyName, (string)null);
            this.SetActiveConnectionSetting(this._activeConnectionSettingDisplayName);
        }

        /// <summary> Adjust the instance. </summary>
        protected virtual void AdjustInstance() {
            // Requires DefaultClientConnectionSetting to have been set by ApplyStaticData.
            this.AdjustLocalFileTransmissionMode(DefaultClientConnectionSetting.LocalFileTransmissionMode);
        }

        #region connection settings

        /// <summary> Remove connection settings. </summary>
        /// <param name="setting"> The connection settings to be removed. </param>
        private bool DoRemoveConnectionSetting(LantavoClientConnectionSetting setting) {
            var result = false;

            if (setting != null) {
                if (this.ActiveConnectionSetting == setting) {
                    // The active setting is moved before the entry leaves the list, so it never
                    // points at a removed entry. Removing the only entry leaves it null, which is
                    // traced.
                    this.ActiveConnectionSetting = this._clientConnectionSettings.FirstOrDefault(s => s != setting);

                    if (this.ActiveConnectionSetting == null) {
                        LantavoTracer.TraceThisCannotHappen("ActiveConnectionSetting is null. (was: {0})", setting);
                    }
                }

                if (this._clientConnectionSettings.Remove(setting)) {
                    result = true;
                    this.OnClientSettingChanged();
                }
            }

            return result;
        }

        /// <summary> Do ensure valid display name for connection settings. </summary>
        /// <param name="settingDisplayName"> The connection settings display name. </param>
        /// <param name="checkExistence"> if set to <see langword="true"/> [check existence]. </param>
        /// <exception cref="System.ArgumentException"> </exception>
        /// <exception cref="System.Data.Linq.DuplicateKeyException"> </exception>
        private void DoEnsureValidConnectionSettingDisplayName(string settingDisplayName, bool checkExistence) {
            if (string.IsNullOrWhiteSpace(settingDisplayName)) {
                throw new ArgumentException("The DisplayName is null, or empty, or consists of white-space characters only.", "settingDisplayName");
            }

            if (checkExistence && this._clientConnectionSettings.Any(s => s.DisplayName == settingDisplayName)) {
                throw new DuplicateKeyException(settingDisplayName, LantavoNewToolsPortable.ExceptionFormat("The DisplayName '{0}' already exists.", settingDisplayName));
            }
        }

        /// <summary> Gets connection settings. </summary>
        /// <param name="settingDisplayName"> The connection settings display name. </param>
        /// <returns> LantavoClientConnectionSetting. </returns>
        private LantavoClientConnectionSetting DoGetConnectionSetting(string settingDisplayName) {
            // Lookups assume display names are unique; a second match is reported through the
            // trace callback.
            return this._clientConnectionSettings.OfType<LantavoClientConnectionSetting>().SingleOrFirstOrDefault(s => s.DisplayName == settingDisplayName, s => LantavoTracer.TraceThisCannotHappen("More than one connection setting has {0}.", LantavoNewToolsPortable.GetMemberNameAndValue(s, x => x.DisplayName)));
        }

        /// <summary> Does the setting contain connection setting. </summary>
        /// <param name="settingDisplayName"> The connection settings display name to be checked. </param>
        /// <returns> true if connection settings exist. </returns>
        private bool DoContainsConnectionSetting(string settingDisplayName) {
            // Only LantavoClientConnectionSetting instances are searched; other implementations
            // of the interface in the list are ignored here and in the lookup above.
            return this._clientConnectionSettings.OfType<LantavoClientConnectionSetting>().Any(s => s.DisplayName == settingDisplayName);
        }
        #endregion // connection settings

        /// <summary> Applies the static data. </summary>
        /// <param name="staticData"> The static data. </param>
        /// <param name="basicData"> The basic data which was gathered during its initialization. </param>
        public void ApplyStaticData(LantavoClientSettingStaticData staticData, LantavoClientSettingDetermineBasicDataResult basicData) {
            if (staticData != null) {
                // These values are static and shared by every instance, so the last call wins.
                DefaultClientConnectionSetting = staticData.ConnectionSetting;
                this._overrideServerHost = staticData.OverrideHost;
            }

            if (basicData != null) {
                DataDirectoryPath = basicData.DataDirectoryPath;
                TempDirectoryPath = basicData.TempDirectoryPath;
                this._settingFilePath = basicData.SettingFilePath;
                this._settingLoadFile = basicData.SettingLoadFile;
            }

            // Set even when basicData is null; it then takes whatever this instance already held,
            // which is null for a fresh one, and GetSettingFilePathSibling returns null.
            _fileNameOfSettingsFileForLayoutPersistor = this._settingFilePath;
        }

        /// <summary> Adjust connection settings and instance. </summary>
        /// <param name="reader"> The application settings reader. </param>
        [SuppressMessage("ReSharper", "PossibleMultipleEnumeration", Justification = "Reviewed. ToArray Suppression is OK here.")]
        [LantavoTraceEntryExit]
        private void DoAdjustConnectionSettingsAndInstance(AppSettingsReader reader) {
            // The field can be null after loading. An empty collection is created so that the
            // read-only view below wraps the same instance and sees later adds.
            if (this._clientConnectionSettings == null) {
                this._clientConnectionSettings = new ObservableCollection<ILantavoClientConnectionSettingReadOnly>(); // need to catch upcoming collection changed events
            }

            // The view is not a data member, so it is rebuilt here after load and create.
            // Replacing it raises ConnectionSettings change notifications.
            this.ConnectionSettings = new ReadOnlyObservableCollection<ILantavoClientConnectionSettingReadOnly>(this._clientConnectionSettings);

            // An empty list is filled with the default setting from the app config.
            if (!this.ConnectionSettings.Any()) {
                this.UpdateDefaultConnectionSettingFromDefaultData(reader);
            }

            var connectionSettings = this._clientConnectionSettings.OfType<LantavoClientConnectionSetting>().ToArray();

            // The host override is applied to the first setting only.
            if (this._overrideServerHost) {
                DoAdjustServerHost(reader, new[] { connectionSettings.FirstOrDefault() });
            }

            // do not try to connect at first if working standalone.
            var standaloneSetting = connectionSettings.FirstOrDefault(s => s.DisplayName == "<Standalone: scan-only>");

            // Standalone entries are forced offline on every start, whatever was saved.
            if (standaloneSetting != null) {
                standaloneSetting.WorkingOffline = true;
            }

            // A standalone entry takes precedence over the saved active name.
            if (standaloneSetting != null) {
                this.ActiveConnectionSetting = standaloneSetting;
            }
            else {
                // Restores the saved active entry by name; a name that no longer exists clears the
                // active setting.
                this.SetActiveConnectionSetting(this._activeConnectionSettingDisplayName);
            }

            // Runs last so that a default setting added above is adjusted too.
            this.AdjustInstance();
        }

        /// <summary> Determine default connection setting based on application configuration. </summary>
        /// <param name="reader"> The application settings reader. </param>
        /// <returns> The default connection setting. </returns>
        [LantavoTraceEntryExit]
        private LantavoClientConnectionSetting DetermineDefaultConnectionSetting(AppSettingsReader reader) {
            // Starts from a copy of the static default, so every key missing from the config keeps
            // the default's value.
            var result = new LantavoClientConnectionSetting(DefaultClientConnectionSetting);

            result.DisplayName = LantavoNewTools.ReadNonEnumValue(reader, "ConnectionSettingName", result.DisplayName);

            result.ClientId = LantavoNewTools.ReadNonEnumValue(reader, "ClientId", result.ClientId);
            result.ClientType = LantavoNewTools.ReadEnumValue(reader, "ClientType", result.ClientType);
            result.ClientConnectionType = LantavoNewTools.ReadEnumValue(reader, "ClientConnectionType", result.ClientConnectionType);
            result.ServerHost = LantavoNewTools.ReadNonEnumValue(reader, "ServerHost", result.ServerHost);
            result.ServerPort = LantavoNewTools.ReadNonEnumValue(reader, "ServerPort", result.ServerPort);
            result.ServerMacAddress = LantavoNewTools.ReadNonEnumValue(reader, "ServerMacAddress", result.ServerMacAddress);
            result.UseSecuredConnection = LantavoNewTools.ReadNonEnumValue(reader, "UseSecuredConnection", result.UseSecuredConnection);
            result.LocalFileTransmissionMode = LantavoNewTools.ReadEnumValue(reader, "LocalFileTransmissionMode", result.LocalFileTransmissionMode);
            
            // With the override, the host read just above is replaced by the override rule.
            if (this._overrideServerHost) {
                DoAdjustServerHost(reader, new[] { result });
            }
            
            return result;
        }

        /// <summary> Get the static-data, which is used externally for initialization of this object. </summary>
        /// <returns> The static-data, which is used externally for initialization of this object. </returns>
        public virtual LantavoClientSettingStaticData GetExternalInitializationData() {
            return null;
        }

        #region Static Methods

        /// <summary> Do adjust server host of all connection settings from AppSettings. </summary>
        /// <param name="reader"> The application settings reader. </param>
        /// <param name="connectionSettings"> The connection settings where the server host will be updated. </param>
        private static void DoAdjustServerHost(AppSettingsReader reader, ICollection<LantavoClientConnectionSetting> connectionSettings) {
            // Null is treated as an empty list, which then triggers the count warning below.
            connectionSettings = connectionSettings ?? new LantavoClientConnectionSetting[0];

            var serverHost = LantavoNewTools.ReadNonEnumValue(reader, "ServerHost", (string)null);
            // An empty or missing ServerHost key falls back to the local machine's DNS host name.
            if (string.IsNullOrEmpty(serverHost)) {
                serverHost = Dns.GetHostEntry("LocalHost").HostName;
            }

            foreach (var conSetting in connectionSettings) {
                conSetting.ServerHost = serverHost;
            }

            // Exactly one setting is expected; any other count is traced, with the host as {0} and
            // the count as {1}.
            if (connectionSettings.Count != 1) {
                LantavoTracer.TraceWarning("ServerHost of {1} (instead of 1) connections set to {0}.", serverHost, connectionSettings.Count);
            }
        }

        /// <summary> Do determine basic data for creation of client setting class instance. </summary>
        /// <param name="reader"> The application settings reader. </param>
        /// <param name="staticData"> The static data. </param>
        /// <returns> The static data, which is used externally for initialization of this object. </returns>
        [LantavoTraceEntryExit]
        public static LantavoClientSettingDetermineBasicDataResult DetermineBasicData(AppSettingsReader reader, LantavoClientSettingStaticData staticData) {
            // Writes the default key back into the caller's staticData. A null staticData throws
            // here.
            if (string.IsNullOrWhiteSpace(staticData.FileNameKey)) {
                staticData.FileNameKey = _defaultSettingFileNameKey;
            }

            var result = new LantavoClientSettingDetermineBasicDataResult();

            // Loading the file is on unless the config sets LoadSetting to false.
            result.SettingLoadFile = LantavoNewTools.ReadNonEnumValue(reader, "LoadSetting", true);
            var dataDirectoryPath = LantavoNewTools.ReadNonEnumValue(reader, "DataDirectoryPath", staticData.DirectoryName);
            var settingFilePath = LantavoNewTools.ReadNonEnumValue(reader, staticData.FileNameKey, staticData.FileName);
            // The temp path is combined with the data directory below. A relative default such as
            // "temp" ends up inside it, while a rooted path replaces it.
            var tempDirectoryPath = LantavoNewTools.ReadNonEnumValue(reader, "TempDirectoryPath", "temp");

            try {
                result.DataDirectoryPath = LantavoNewTools.GetRootedPath(dataDirectoryPath, null, staticData.Folder, Environment.SpecialFolderOption.Create);
                Directory.CreateDirectory(result.DataDirectoryPath);
            }
            catch (SystemException ex) {
                // Without a data directory no other path can be formed, so all paths are returned
                // as null and SettingLoadFile is kept.
                LantavoTracer.TraceException(ex);
                result.DataDirectoryPath = null;
                result.SettingFilePath = null;
                result.TempDirectoryPath = null;
                return result;
            }

            try {
                result.SettingFilePath = Path.Combine(result.DataDirectoryPath, settingFilePath);
                // Path.Combine returns the setting file name unchanged if it is rooted; a name
                // that points at an existing directory is rejected and the path becomes null.
                if (Directory.Exists(result.SettingFilePath)) {
                    throw new ArgumentException(LantavoNewToolsPortable.ExceptionFormat("The path of the setting file refers to a directory: {0}", result.SettingFilePath));
                }
            }
            catch (SystemException ex) {
                LantavoTracer.TraceException(ex);
                result.SettingFilePath = null;
            }

            try {
                // A failure here clears only the temp path; the data directory and setting file
                // path stay valid.
                result.TempDirectoryPath = Path.Combine(result.DataDirectoryPath, tempDirectoryPath);
                Directory.CreateDirectory(result.TempDirectoryPath);
            }
            catch (SystemException ex) {
                LantavoTracer.TraceException(ex);
                result.TempDirectoryPath = null;
            }

            return result;
        }

        /// <summary> Create the local connection setting. </summary>
        /// <param name="clientType"> the client type. </param>
        /// <returns> The default (local) connection setting. </returns>
        protected static LantavoClientConnectionSetting CreateLocalClientConnectionSetting(LantavoClientTypes clientType) {
            // Every call generates a new ClientId.
            return new LantavoClientConnectionSetting {
                                                      DisplayName = "Localhost",
                                                      ClientId = Guid.NewGuid(),
                                                      ClientType = clientType,
                                                      ClientConnectionType = LantavoClientConnectionType.Standalone,
                                                      ServerHost = Dns.GetHostEntry("LocalHost").HostName,
                                                      ServerPort = 9888,
                                                      ServerMacAddress = null,
                                                      UseSecuredConnection = false,
                                                      LocalFileTransmissionMode = LantavoLocalFileTransmissionMode.Copy
                                                  };
        }

        /// <summary> Get setting file path sibling with name combined by the setting file name and the given suffix. </summary>
        /// <param name="suffix"> A suffix or other XML file name extension which is appended to the setting file name (not extension) with no intervening delimiter.<br/> It must be a valid file-name character sequence, and it must result in a file name that is different than the setting file name. </param>
        /// <returns> The path of a sibling of the setting file with a compound file name composed of the setting file name (not extension) and the <paramref name="suffix"/>, which is different from the setting file name. </returns>
        public static string GetSettingFilePathSibling(string suffix) {
            // Stays null until ApplyStaticData has run with a setting file path.
            if (_fileNameOfSettingsFileForLayoutPersistor == null) {
                return null;
            }

            // throw if the path won't be valid, e.g., for an invalid suffix or suffix combination.
            var sibling = Path.Combine(Path.GetDirectoryName(_fileNameOfSettingsFileForLayoutPersistor), Path.GetFileNameWithoutExtension(_fileNameOfSettingsFileForLayoutPersistor) + suffix);

            if (sibling != _fileNameOfSettingsFileForLayoutPersistor) {
                return sibling;
            }

            throw new ArgumentException("The suffix doesn't result in a setting file sibling, but in the setting file itself.", nameof(suffix));
        }

        /// <summary> Save client settings to file. </summary>
        /// <param name="setting"> The setting to be serialized. </param>
        /// <param name="settingFilePath"> The fully qualified path name to the setting file. </param>
        /// <returns> true if the setting is saved to file; otherwise false. </returns>
        public static bool SaveToFile<TSetting>(TSetting setting, string settingFilePath) where TSetting : LantavoClientSetting {
            if (setting == null) {
                throw new ArgumentNullException(nameof(setting));
            }

            // Only serialization errors are caught; I/O exceptions reach the caller.
            if (settingFilePath != null) {
                try {
                    LantavoXmlManager.SerializeInto(settingFilePath, setting, typeof(LantavoClientConnectionSetting));

                    return true;
                }
                catch (SerializationException ex) {
                    LantavoTracer.TraceExceptionMessageAndType(ex);
                }
            }
            else {
                LantavoTracer.TraceError("The filepath to save the setting to is invalid: '{0}'.", settingFilePath ?? "<null>");
            }

            return false;
        }

        /// <summary> Load client setting from file. </summary>
        /// <param name="staticData"> The static data. </param>
        /// <param name="basicData"> The result of the operation to determine the required base configuration. </param>
        /// <returns> The loaded client setting. </returns>
        public static TSetting LoadFromFile<TSetting>(LantavoClientSettingStaticData staticData, LantavoClientSettingDetermineBasicDataResult basicData) where TSetting : LantavoClientSetting {
            // LoadSetting false returns null without a trace. A null basicData does not stop here;
            // it fails the path check below instead.
            if (basicData != null && !basicData.SettingLoadFile) {
                return null;
            }

            if (!string.IsNullOrEmpty(basicData?.SettingFilePath) && File.Exists(basicData.SettingFilePath)) {
                var result = default(TSetting);

                try {
                    result = LantavoXmlManager.DeserializeFrom<TSetting>(basicData.SettingFilePath, typeof(LantavoClientConnectionSetting));
                }
                catch (SerializationException ex) {
                    LantavoTracer.TraceExceptionMessageAndType(ex);
                }

                // A file that fails to deserialize gives null, just like a missing file.
                if (result != null) {
                    // Static data must be applied before the adjustment, which needs
                    // DefaultClientConnectionSetting and the host override flag.
                    result.ApplyStaticData(staticData, basicData);

                    var reader = new AppSettingsReader();

                    // The subclass hook runs on the raw loaded state, before defaults are added
                    // and the active setting is restored.
                    result.UpdateFromDefaultDataAfterLoad(reader);
                    result.DoAdjustConnectionSettingsAndInstance(reader);
                    // Only the load path reads these options; CreateFromDefault leaves
                    // LantavoPsSetting as it is.
                    InitializePsSetting(reader);
                }

                return result;
            }
            else {
                LantavoTracer.TraceWarning("The filepath to load the setting from is invalid or file doesn't exist: '{0}'.", basicData?.SettingFilePath ?? "<null>");
            }

            return null;
        }

        /// <summary> Initializes the static values of the PostScript engine settings. </summary>
        private static void InitializePsSetting(AppSettingsReader reader) {
            if (reader == null) {
                throw new ArgumentNullException(nameof(reader));
            }

            // Each option has its own try block, so a bad value leaves only that option at its
            // previous value.
            try {
                // "PostscriptSuppressDelayBind" is initialized here
                LantavoPsSetting.SuppressDelayBind = LantavoNewTools.ReadNonEnumValue(reader, "PostscriptSuppressDelayBind", LantavoPsSetting.SuppressDelayBind);
            }
            catch (Exception ex) {
                LantavoTracer.TraceException(ex);
            }

            try {
                // "PostscriptMinimumLineWidthMode" is initialized here
                LantavoPsSetting.MinimumLineWidthMode = LantavoNewTools.ReadNonEnumValue(reader, "PostscriptMinimumLineWidthMode", LantavoPsSetting.MinimumLineWidthMode);
            }
            catch (Exception ex) {
                LantavoTracer.TraceException(ex);
            }

            try {
                // "PostscriptAlignToPixels" is initialized here
                LantavoPsSetting.AlignToPixels = LantavoNewTools.ReadNonEnumValue(reader, "PostscriptAlignToPixels", LantavoPsSetting.AlignToPixels);
            }
            catch (Exception ex) {
                LantavoTracer.TraceException(ex);
            }

            try {
                // "PostscriptGraphicsAlphaBits" is initialized here
                LantavoPsSetting.GraphicsAlphaBits = LantavoNewTools.ReadEnumValue(reader, "PostscriptGraphicsAlphaBits", LantavoPsSetting.GraphicsAlphaBits);
            }
            catch (Exception ex) {
                LantavoTracer.TraceException(ex);
            }

            try {
                // "PostscriptTextAlphaBits" is initialized here
                LantavoPsSetting.TextAlphaBits = LantavoNewTools.ReadEnumValue(reader, "PostscriptTextAlphaBits", LantavoPsSetting.TextAlphaBits);
            }
            catch (Exception ex) {
                LantavoTracer.TraceException(ex);
            }
        }

        /// <summary> Create a new client setting from default data. </summary>
        /// <param name="staticData"> The static data. </param>
        /// <param name="basicData"> The result of the operation to determine the required base configuration. </param>
        /// <returns> The newly created client setting. </returns>
        public static TSetting CreateFromDefault<TSetting>(LantavoClientSettingStaticData staticData, LantavoClientSettingDetermineBasicDataResult basicData) where TSetting : LantavoClientSetting, new() {
            var result = new TSetting();

            // Must run before UpdateFromDefaultDataAfterCreate, because the default setting is
            // copied from DefaultClientConnectionSetting.
            result.ApplyStaticData(staticData, basicData);

            var reader = new AppSettingsReader();

            result.UpdateFromDefaultDataAfterCreate(reader);
            // The list already holds the default here, so it is not added twice. The active
            // setting is resolved again from the same name.
            result.DoAdjustConnectionSettingsAndInstance(reader);

            return result;
        }
        #endregion // Static Methods
    }
}
