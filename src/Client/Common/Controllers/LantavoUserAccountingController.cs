namespace De.Lantavo.Client.Common.Controllers {
    using System.ComponentModel;
    using De.Lantavo.Common;
    using De.Lantavo.Common.Model;

    /// <summary>
    /// Holds the authentication of the signed-in user, which the application sets after a sign-in.
    /// </summary>
    public class LantavoUserAccountingController : ILantavoUserAccountingController
    {
        /// <summary>Defines the name for the <see cref="Authentication"/> property.</summary>
        public static readonly string AuthenticationPropertyName = LantavoNewToolsPortable.GetMemberName((LantavoUserAccountingController x) => x.Authentication);

        #region Fields

        private LantavoAuthenticationContainer _authentication;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the current authentication; null when nobody is signed in. A change raises
        /// PropertyChanged with <see cref="AuthenticationPropertyName"/>.
        /// </summary>
        public LantavoAuthenticationContainer Authentication
        {
            get
            {
                return _authentication;
            }

            set
            {
                if (_authentication == value)
                {
                    return;
                }

                _authentication = value;
                PropertyChanged.Raise(this, new PropertyChangedEventArgs(AuthenticationPropertyName));
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Drops the current authentication.
        /// </summary>
        public void Reset()
        {
            Authentication = null;
        }

        #endregion

        #region INotifyPropertyChanged

        /// <summary>Event invoked, if any property changed it's value.</summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
    }
}
