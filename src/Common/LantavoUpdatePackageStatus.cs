namespace De.Lantavo.Common {
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    /// <summary>
    /// The result of verifying a version update package, reported to the server.
    /// </summary>
    [DataContract]
    public class LantavoUpdatePackageStatus
    {
        #region Constructors

        /// <summary>
        /// Initialize a new instance of <see cref="LantavoUpdatePackageStatus"/>.
        /// </summary>
        /// <param name="verified">Whether the package is verified to be as expected.</param>
        /// <param name="versionNumber">The version of the package.</param>
        /// <param name="extendedVersionDescriptions">The descriptions of the update procedure.</param>
        /// <param name="extendedVersionDescriptionLocalizationKeys">The localization keys of the descriptions of the update procedure.</param>
        public LantavoUpdatePackageStatus(bool verified, string versionNumber, List<string> extendedVersionDescriptions, List<string> extendedVersionDescriptionLocalizationKeys)
        {
            Verified = verified;
            VersionNumber = versionNumber;
            ExtendedVersionDescriptions = extendedVersionDescriptions;
            ExtendedVersionDescriptionLocalizationKeys = extendedVersionDescriptionLocalizationKeys;
        }

        #endregion // Constructors

        #region Properties

        /// <summary>
        /// Gets whether the package is verified to be as expected.
        /// </summary>
        [DataMember]
        public bool Verified { get; private set; }

        /// <summary>
        /// Gets the version of the package.
        /// </summary>
        [DataMember]
        public string VersionNumber { get; private set; }

        /// <summary>
        /// Gets the descriptions of the update procedure.
        /// </summary>
        [DataMember]
        public List<string> ExtendedVersionDescriptions { get; private set; }

        /// <summary>
        /// Gets the localization keys of the descriptions of the update procedure.
        /// </summary>
        [DataMember]
        public List<string> ExtendedVersionDescriptionLocalizationKeys { get; private set; }

        #endregion // Properties
    }
}
