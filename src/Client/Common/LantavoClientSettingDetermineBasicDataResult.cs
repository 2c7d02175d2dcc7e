using System.Xml.Serialization;

namespace De.Lantavo.Client.Common {
    /// <summary>
    /// Contains informations regarding the client settings.
    /// </summary>
    public class LantavoClientSettingDetermineBasicDataResult {
        /// <summary>
        /// Represents the full path to the scpsettings depending on the user.
        /// </summary>
        public string DataDirectoryPath { get; set; }

        /// <summary>
        /// Represents the full path to the client settings.
        /// </summary>
        public string SettingFilePath { get; set; }

        /// <summary>
        /// Indicates if the settings were loaded or not.
        /// </summary>
        public bool SettingLoadFile { get; set; }

        /// <summary>
        /// Represents the path to the tempfolder depending the user.
        /// </summary>
        public string TempDirectoryPath { get; set; }
    }
}
