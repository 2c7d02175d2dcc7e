/*
 * Exercises LantavoClientSetting in four areas: working out the data folder and setting file path,
 * and building a setting from the static default plus the configured values. It also saves the
 * setting to an XML file and loads it back, and runs the list operations on its connection
 * settings along with the events they raise. Each test gets its own temporary folder, created in
 * the constructor and deleted with its contents in Dispose. xUnit calls Dispose after every test
 * because it makes a new instance per test. The helpers StaticData, BasicData and Create build the
 * inputs the factory methods need and point all file paths into that folder.
 */
namespace De.Lantavo.Client.Common.Tests {
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Data.Linq;
    using System.IO;
    using System.Linq;

    using De.Lantavo.Common.Model;
    using De.Lantavo.Service.Interface.Model;

    using Xunit;

    /// <summary> Client setting: basic data, default, file round trip and connection setting list. </summary>
    public class ClientSettingTests : IDisposable {

        /// <summary>
        /// The client id that the configured connection setting is expected to carry after
        /// CreateFromDefault.
        /// </summary>
        private static readonly Guid ConfigClientId = new Guid("6f1c2d3e-4b5a-4c7d-8e9f-0a1b2c3d4e5f");

        private readonly string _dir = Path.Combine(Path.GetTempPath(), "LantavoSettingTests-" + Guid.NewGuid().ToString("N"));

        public ClientSettingTests() {
            Directory.CreateDirectory(this._dir);
        }

        public void Dispose() {
            Directory.Delete(this._dir, true);
        }

        /// <summary>
        /// The static default's values (static-host, port 1, NamedPipes, secured, Copy) all differ
        /// from the configured ones, so each test can tell which source a value came from. The
        /// folder and file names are never used, because BasicData hands the paths in directly.
        /// </summary>
        private static LantavoClientSettingStaticData StaticData(bool overrideHost = false) {
            var defaultSetting = new LantavoClientConnectionSetting {
                DisplayName = "Default", ClientType = LantavoClientTypes.Desktop, ClientConnectionType = LantavoClientConnectionType.NamedPipes,
                ServerHost = "static-host", ServerPort = 1, UseSecuredConnection = true, LocalFileTransmissionMode = LantavoLocalFileTransmissionMode.Copy
            };
            return new LantavoClientSettingStaticData(Environment.SpecialFolder.LocalApplicationData, "unused", "unused.xml", overrideHost, defaultSetting, null);
        }

        /// <summary>
        /// With load false, SettingLoadFile is off, which makes LoadFromFile give null even when
        /// the file exists.
        /// </summary>
        private LantavoClientSettingDetermineBasicDataResult BasicData(bool load = true) {
            return new LantavoClientSettingDetermineBasicDataResult { DataDirectoryPath = this._dir, SettingFilePath = Path.Combine(this._dir, "setting.xml"), SettingLoadFile = load };
        }

        private LantavoClientSetting Create() {
            return LantavoClientSetting.CreateFromDefault<LantavoClientSetting>(StaticData(), this.BasicData());
        }

        [Fact]
        public void DetermineBasicData_FormsDataFolderBelowSpecialFolder_SettingFileFromConfigKey_TempInside() {
            // A unique folder name keeps repeated runs apart. It lies below the real
            // LocalApplicationData rather than the test folder, so the finally block has to delete
            // it.
            var name = "LantavoSettingTests-" + Guid.NewGuid().ToString("N");
            var expectedDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), name);
            // The last argument is the configuration key for the file name. The expected
            // settings-from-config.xml, rather than fallback.xml, shows that the name is read from
            // the app settings under that key.
            var staticData = new LantavoClientSettingStaticData(Environment.SpecialFolder.LocalApplicationData, name, "fallback.xml", false, null, "TestSettingFileName");
            try {
                var result = LantavoClientSetting.DetermineBasicData(new AppSettingsReader(), staticData);

                Assert.Equal(expectedDir, result.DataDirectoryPath);
                Assert.True(Directory.Exists(expectedDir));
                Assert.Equal(Path.Combine(expectedDir, "settings-from-config.xml"), result.SettingFilePath);
                Assert.Equal(Path.Combine(expectedDir, "temp"), result.TempDirectoryPath);
                Assert.True(Directory.Exists(result.TempDirectoryPath));
                Assert.True(result.SettingLoadFile);
            }
            finally {
                if (Directory.Exists(expectedDir)) {
                    Directory.Delete(expectedDir, true);
                }
            }
        }

        [Fact]
        public void DetermineBasicData_FolderAsSettingFileGivesNullPath_UnusableDataFolderGivesAllNull() {
            Directory.CreateDirectory(Path.Combine(this._dir, "sub"));
            // The directory name is absolute, and the test expects it to be used as the data
            // folder as it stands. The file name names an existing folder, so no setting file path
            // is expected.
            var staticData = new LantavoClientSettingStaticData(Environment.SpecialFolder.LocalApplicationData, this._dir, "sub", false, null, null);

            var result = LantavoClientSetting.DetermineBasicData(new AppSettingsReader(), staticData);

            // A null key in the constructor falls back to SettingFileName.
            Assert.Equal("SettingFileName", staticData.FileNameKey);
            Assert.Equal(this._dir, result.DataDirectoryPath);
            Assert.Null(result.SettingFilePath);
            Assert.Equal(Path.Combine(this._dir, "temp"), result.TempDirectoryPath);

            var file = Path.Combine(this._dir, "a-file");
            File.WriteAllText(file, "x");
            // Pointing the data folder at a file makes it unusable, so every path is expected to
            // be null while SettingLoadFile still stays true.
            staticData.DirectoryName = file;

            result = LantavoClientSetting.DetermineBasicData(new AppSettingsReader(), staticData);

            Assert.Null(result.DataDirectoryPath);
            Assert.Null(result.SettingFilePath);
            Assert.Null(result.TempDirectoryPath);
            Assert.True(result.SettingLoadFile);
        }

        [Fact]
        public void CreateFromDefault_ReadsConfig_SaveAndLoadKeepSettingsAndActive() {
            var setting = this.Create();

            // CreateFromDefault is expected to hold exactly one connection setting and make it
            // active. Its values are the configured ones, not the static default's.
            var active = Assert.IsType<LantavoClientConnectionSetting>(Assert.Single(setting.ConnectionSettings));
            Assert.Same(active, setting.ActiveConnectionSetting);
            Assert.Equal(("Server", ConfigClientId, LantavoClientTypes.Touch, LantavoClientConnectionType.TcpIp), (active.DisplayName, active.ClientId, active.ClientType, active.ClientConnectionType));
            Assert.Equal(("localhost", 9889, "00-11-22-33-44-55"), (active.ServerHost, active.ServerPort, active.ServerMacAddress));
            Assert.False(active.UseSecuredConnection);
            Assert.Equal(LantavoLocalFileTransmissionMode.Transfer, active.LocalFileTransmissionMode);

            // The copy gets a new display name, so the update adds a second setting instead of
            // changing Server. The copy is then made active, so the load can show that the active
            // choice survives.
            setting.UpdateConnectionSetting(new LantavoClientConnectionSetting(active) { DisplayName = "Other", ServerPort = 7000, LocalFileTransmissionMode = LantavoLocalFileTransmissionMode.None });
            setting.SetActiveConnectionSetting("Other");
            Assert.True(LantavoClientSetting.SaveToFile(setting, this.BasicData().SettingFilePath));

            var loaded = LantavoClientSetting.LoadFromFile<LantavoClientSetting>(StaticData(), this.BasicData());

            Assert.Equal(2, loaded.ConnectionSettings.Count);
            Assert.True(LantavoClientConnectionSetting.ValueEquals(loaded.ConnectionSettings[0], active));
            Assert.Equal("Other", loaded.ActiveConnectionSetting.DisplayName);
            Assert.Equal(7000, loaded.ActiveConnectionSetting.ServerPort);
            // A mode left at None takes the static default's mode after the load.
            Assert.Equal(LantavoLocalFileTransmissionMode.Copy, loaded.ActiveConnectionSetting.LocalFileTransmissionMode);
            // These are static members of LantavoPsSetting rather than of the loaded object, so
            // the values checked here are shared by the whole test process.
            Assert.Equal((true, 3, LantavoPsAlphaBits.Four, LantavoPsAlphaBits.Two), (LantavoPsSetting.SuppressDelayBind, LantavoPsSetting.MinimumLineWidthMode, LantavoPsSetting.GraphicsAlphaBits, LantavoPsSetting.TextAlphaBits));

            // The active setting renamed, directly or through an update, is still active after the next load.
            Assert.True(loaded.RenameConnectionSetting("Other", "Renamed"));
            Assert.True(LantavoClientSetting.SaveToFile(loaded, this.BasicData().SettingFilePath));
            loaded = LantavoClientSetting.LoadFromFile<LantavoClientSetting>(StaticData(), this.BasicData());
            Assert.Equal("Renamed", loaded.ActiveConnectionSetting?.DisplayName);
            // The update is addressed by the old name and carries a new display name, so it
            // renames the active setting while copying its values.
            Assert.True(loaded.UpdateConnectionSetting("Renamed", new LantavoClientConnectionSetting(loaded.ActiveConnectionSetting) { DisplayName = "Updated" }));
            Assert.True(LantavoClientSetting.SaveToFile(loaded, this.BasicData().SettingFilePath));
            Assert.Equal("Updated", LantavoClientSetting.LoadFromFile<LantavoClientSetting>(StaticData(), this.BasicData()).ActiveConnectionSetting?.DisplayName);
        }

        [Fact]
        public void LoadFromFile_NullWhenNotToLoadOrMissing_OverrideHostReplacesTheFirstHost() {
            var setting = this.Create();
            setting.UpdateConnectionSetting(new LantavoClientConnectionSetting(setting.ActiveConnectionSetting) { ServerHost = "saved-host" });
            LantavoClientSetting.SaveToFile(setting, this.BasicData().SettingFilePath);

            // Two cases give null: SettingLoadFile switched off, and a path to a file that doesn't
            // exist.
            Assert.Null(LantavoClientSetting.LoadFromFile<LantavoClientSetting>(StaticData(), this.BasicData(false)));
            Assert.Null(LantavoClientSetting.LoadFromFile<LantavoClientSetting>(StaticData(), new LantavoClientSettingDetermineBasicDataResult { SettingFilePath = Path.Combine(this._dir, "missing.xml"), SettingLoadFile = true }));
            Assert.Equal("saved-host", LantavoClientSetting.LoadFromFile<LantavoClientSetting>(StaticData(), this.BasicData()).ActiveConnectionSetting.ServerHost);
            // With overrideHost set, the saved host is replaced by localhost, the host that
            // CreateFromDefault took from configuration.
            Assert.Equal("localhost", LantavoClientSetting.LoadFromFile<LantavoClientSetting>(StaticData(true), this.BasicData()).ActiveConnectionSetting.ServerHost);
        }

        [Fact]
        public void ConnectionSettings_NewNamesRenameUpdateRemoveOfflineAndStandalone() {
            var setting = this.Create();
            var changes = new List<bool>();
            var properties = new List<string>();
            var clientChanges = 0;
            // The three handlers record every event; changes keeps whether each active-setting
            // change demands a new logon.
            setting.ActiveConnectionSettingChanged += (s, e) => changes.Add(e.NewLogonRequired);
            setting.PropertyChanged += (s, e) => properties.Add(e.PropertyName);
            setting.ClientSettingChanged += (s, e) => clientChanges++;

            // CreateNewConnectionSetting numbers the given base name from 1 and fills the other
            // values from the static default, as the static-host and Copy checks show.
            var first = setting.CreateNewConnectionSetting("Server");
            Assert.Equal("Server-1", first.DisplayName);
            Assert.Equal(("static-host", LantavoLocalFileTransmissionMode.Copy), (first.ServerHost, first.LocalFileTransmissionMode));
            // The update returns false because Server-1 is not yet in the list, so it is added
            // rather than updated. That is why the next call for Server gives Server-2, while a
            // null base name gives New-1. Neither of those two is added.
            Assert.False(setting.UpdateConnectionSetting(first));
            Assert.Equal("Server-2", setting.CreateNewConnectionSetting("Server").DisplayName);
            Assert.Equal("New-1", setting.CreateNewConnectionSetting(null).DisplayName);

            // Renaming the active setting raises one change that needs no new logon, while
            // changing its port does need one.
            Assert.True(setting.RenameConnectionSetting("Server", "Main"));
            Assert.Equal(new[] { false }, changes);
            Assert.True(setting.UpdateConnectionSetting(new LantavoClientConnectionSetting(setting.ActiveConnectionSetting) { ServerPort = 9000 }));
            Assert.Equal(new[] { false, true }, changes);

            // Switching the active setting to offline is also expected to ask for a new logon.
            Assert.True(setting.SetConnectionSettingWorkingOffline("Main", true));
            Assert.True(setting.ActiveConnectionSetting.WorkingOffline);
            Assert.Equal(new[] { false, true, true }, changes);

            // Removing the active setting leaves Server-1 as the only one and makes it active.
            Assert.True(setting.RemoveConnectionSetting("Main"));
            Assert.Equal("Server-1", setting.ActiveConnectionSetting.DisplayName);
            Assert.False(setting.ContainsConnectionSetting("Main"));

            // Going standalone adds a Standalone, offline setting and makes it active, so the
            // count rises to two. Leaving standalone removes it again and leaves only Server-1.
            setting.SetWorkingStandalone(true);
            Assert.True(setting.WorkingStandalone);
            Assert.True(setting.ActiveConnectionSetting.WorkingOffline);
            Assert.Equal(LantavoClientConnectionType.Standalone, setting.ActiveConnectionSetting.ClientConnectionType);
            Assert.Equal(2, setting.ConnectionSettings.Count);
            setting.SetWorkingStandalone(false);
            Assert.False(setting.WorkingStandalone);
            Assert.Equal(new[] { "Server-1" }, setting.ConnectionSettings.Select(s => s.DisplayName));

            // An unknown name leaves no active setting rather than keeping the old one.
            setting.SetActiveConnectionSetting("nobody");
            Assert.Null(setting.ActiveConnectionSetting);
            const string A = LantavoClientSetting.ActiveConnectionSettingPropertyName, S = LantavoClientSetting.WorkingStandalonePropertyName;
            // S appears once for each SetWorkingStandalone call. 13 is the total number of
            // ClientSettingChanged events the test expects across all the steps above.
            Assert.Equal(new[] { A, A, S, A, S, A }, properties);
            Assert.Equal(13, clientChanges);
        }

        [Theory]
        [InlineData("", false)]
        [InlineData("Other", true)]
        public void RenameAndUpdate_RefuseBlankOrExistingName(string newName, bool duplicate) {
            var setting = this.Create();
            setting.UpdateConnectionSetting(new LantavoClientConnectionSetting(setting.ActiveConnectionSetting) { DisplayName = "Other" });
            // A blank name is rejected as an argument error. Other already exists after the update
            // above, so taking it again gives a DuplicateKeyException.
            var expected = duplicate ? typeof(DuplicateKeyException) : typeof(ArgumentException);

            Assert.IsType(expected, Record.Exception(() => setting.RenameConnectionSetting("Server", newName)));
            Assert.IsType(expected, Record.Exception(() => setting.UpdateConnectionSetting("Server", new LantavoClientConnectionSetting(setting.ActiveConnectionSetting) { DisplayName = newName })));
            // Both refused calls leave the names as they were.
            Assert.Equal(new[] { "Server", "Other" }, setting.ConnectionSettings.Select(s => s.DisplayName));
        }

        [Theory]
        [InlineData("ServerHost", true)]
        [InlineData("ServerPort", true)]
        [InlineData("UseSecuredConnection", true)]
        [InlineData("ClientId", true)]
        [InlineData("ClientType", true)]
        [InlineData("ClientConnectionType", true)]
        [InlineData("ServerMacAddress", false)]
        public void UpdateOfActiveSetting_AsksForLogonOnlyForConnectionValues(string property, bool newLogonRequired) {
            var setting = this.Create();
            var changes = new List<bool>();
            setting.ActiveConnectionSettingChanged += (s, e) => changes.Add(e.NewLogonRequired);
            var newValues = new LantavoClientConnectionSetting(setting.ActiveConnectionSetting);
            var info = typeof(LantavoClientConnectionSetting).GetProperty(property);
            var value = info.GetValue(newValues);
            // Each property type gets a value sure to differ: a string gets x appended, an int
            // grows by one, a bool flips and a Guid is replaced. An enum whose underlying value is
            // 1 becomes 0, and any other becomes 1.
            info.SetValue(newValues, value is string s ? s + "x" : value is int i ? i + 1 : value is bool b ? !b : value is Guid ? Guid.NewGuid() : Enum.ToObject(value.GetType(), (int)value == 1 ? 0 : 1));

            Assert.True(setting.UpdateConnectionSetting(newValues));
            // The second, identical update still returns true but must raise no further event, so
            // changes holds exactly one entry.
            Assert.True(setting.UpdateConnectionSetting(newValues));

            // Only connection values such as host, port, security, client id and the two types ask
            // for a new logon; the MAC address does not.
            Assert.Equal(new[] { newLogonRequired }, changes);
            Assert.True(LantavoClientConnectionSetting.ValueEquals(setting.ActiveConnectionSetting, newValues));
        }
    }
}
