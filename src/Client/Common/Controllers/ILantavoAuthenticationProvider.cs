namespace De.Lantavo.Client.Common.Controllers {
    using System.ComponentModel;
    using De.Lantavo.Common.Model;

    /// <summary>
    /// Provides the authentication of the signed-in user; a change is raised as PropertyChanged with
    /// the name "Authentication".
    /// </summary>
    public interface ILantavoAuthenticationProvider : INotifyPropertyChanged
    {
        /// <summary>
        /// Gets the current authentication; null when nobody is signed in.
        /// </summary>
        LantavoAuthenticationContainer Authentication { get; }

        /// <summary>
        /// Drops the current authentication.
        /// </summary>
        void Reset();
    }
}
