using System;
using System.Xml.Serialization;

namespace De.Lantavo.Client.Common {
    /// <summary>
    /// Host specific client setting data which is constant in one application lifetime.
    /// </summary>
    public class LantavoClientSettingStaticData {
        #region Properties

        /// <summary>
        /// Gets or sets the host specific folder where the application data should be placed.
        /// </summary>
        public Environment.SpecialFolder Folder { get; set; }

        /// <summary>
        /// Gets or sets the host specific directory name where the application data should be placed.
        /// </summary>
        public string DirectoryName { get; set; }

        /// <summary>
        /// Gets or sets the host specific setting file name where the application data should be placed.
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this client should connect to a different server as defined in <see cref="ConnectionSetting"/>.
        /// </summary>
        public bool OverrideHost { get; set; }

        /// <summary>
        /// Gets or sets the connection setting which should be used to overrride the setting file's settings.
        /// </summary>
        public LantavoClientConnectionSetting ConnectionSetting { get; set; }

        /// <summary>
        /// Gets or sets the key where the setting file name can be found within the host installer's settings.
        /// </summary>
        public string FileNameKey { get; set; }

        #endregion

        #region (De)Serialization support
        
        /// <summary>
        /// Initializes a new instance of this class (for (de)serialization purposes only).
        /// </summary>
        public LantavoClientSettingStaticData() { }
        
        /// <summary>
        /// Initializes a new instance of this class.
        /// </summary>
        /// <param name="folder">The host specific folder.</param>
        /// <param name="fallbackDirectoryName">The host specific directory name.</param>
        /// <param name="fallbackSettingFileName">The host specific setting file name.</param>
        /// <param name="overrideHost">Flag defining whether the host should get overriden.</param>
        /// <param name="defaultClientConnectionSetting">The host setting to get overriden.</param>
        /// <param name="settingFileNameKey">The file name key which was used to determine the setting file name.</param>
        public LantavoClientSettingStaticData(Environment.SpecialFolder folder, string fallbackDirectoryName, string fallbackSettingFileName, bool overrideHost, LantavoClientConnectionSetting defaultClientConnectionSetting, string settingFileNameKey) {
            // The directory and file names given here are fallbacks, stored as-is in DirectoryName
            // and FileName.
            Folder = folder;
            DirectoryName = fallbackDirectoryName;
            FileName = fallbackSettingFileName;
            // OverrideHost only flags whether ConnectionSetting should replace the setting file's
            // connection; this constructor does not check that ConnectionSetting is non-null when
            // the flag is set.
            OverrideHost = overrideHost;
            ConnectionSetting = defaultClientConnectionSetting;
            // FileNameKey records which key in the host installer's settings was used to find the
            // setting file name.
            FileNameKey = settingFileNameKey;
        }

        #endregion
    }
}
