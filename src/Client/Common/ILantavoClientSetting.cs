namespace De.Lantavo.Client.Common {

    /// <summary> The client setting: the list of connection settings and the active one. </summary>
    public interface ILantavoClientSetting {

        /// <summary> Check if the connection setting display name exists. </summary>
        /// <param name="settingDisplayName"> The connection settings display name to be checked. </param>
        /// <returns> true if connection settings exist. </returns>
        bool ContainsConnectionSetting(string settingDisplayName);

        /// <summary> Return the connection settings. </summary>
        /// <param name="settingDisplayName"> The connection settings display name. </param>
        /// <returns> The connection setting, or null. </returns>
        ILantavoClientConnectionSettingReadOnly GetConnectionSetting(string settingDisplayName);

        /// <summary> Rename connection settings. </summary>
        /// <param name="settingDisplayName"> The connection settings display name to rename. </param>
        /// <param name="newDisplayName"> The new connection settings display name. </param>
        /// <returns> true if the setting exists. </returns>
        bool RenameConnectionSetting(string settingDisplayName, string newDisplayName);

        /// <summary> Update or add the connection setting with the display name of the new values. </summary>
        /// <param name="newValues"> The new values. </param>
        /// <returns> true if the setting existed before. </returns>
        bool UpdateConnectionSetting(ILantavoClientConnectionSettingReadOnly newValues);

        /// <summary> Update the connection setting. </summary>
        /// <param name="settingDisplayName"> The connection settings display name to be updated. </param>
        /// <param name="newValues"> The new values. </param>
        /// <returns> true if the setting existed before. </returns>
        bool UpdateConnectionSetting(string settingDisplayName, ILantavoClientConnectionSettingReadOnly newValues);

        /// <summary> Remove the connection setting. </summary>
        /// <param name="settingDisplayName"> The connection settings display name. </param>
        /// <returns> true if the setting was removed. </returns>
        bool RemoveConnectionSetting(string settingDisplayName);

        /// <summary> Set the active connection setting. </summary>
        /// <param name="settingDisplayName"> The connection settings display name to be set as active. </param>
        void SetActiveConnectionSetting(string settingDisplayName);

        /// <summary> Create a new connection setting with an unused display name. </summary>
        /// <param name="displayNamePrefix"> The display name prefix, or null for the localized default. </param>
        /// <returns> The new connection setting, not yet in the list. </returns>
        LantavoClientConnectionSetting CreateNewConnectionSetting(string displayNamePrefix);

        /// <summary> Set whether the connection setting works online or offline. </summary>
        /// <param name="settingDisplayName"> The connection settings display name. </param>
        /// <param name="workingOffline"> true to work offline. </param>
        /// <returns> true if the setting exists. </returns>
        bool SetConnectionSettingWorkingOffline(string settingDisplayName, bool workingOffline);

        /// <summary> Set or reset the standalone connection setting. </summary>
        /// <param name="workingStandalone"> Indicates whether or not working standalone. </param>
        void SetWorkingStandalone(bool workingStandalone);
    }
}
