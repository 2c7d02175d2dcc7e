namespace De.Lantavo.Client.Common {
    using System;

    /// <summary> The data of a change of the active connection setting. </summary>
    public class ActiveConnectionSettingChangedEventArgs : EventArgs {

        /// <summary> Initializes a new instance of the <see cref="ActiveConnectionSettingChangedEventArgs"/> class. </summary>
        /// <param name="newLogonRequired"> <see langword="true"/> if a relogin is required. </param>
        public ActiveConnectionSettingChangedEventArgs(bool newLogonRequired) {
            this.NewLogonRequired = newLogonRequired;
        }

        /// <summary> Gets a value indicating whether the client has to log on again. </summary>
        public bool NewLogonRequired { get; }
    }
}
