namespace De.Lantavo.Client.Common.Controllers {
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using De.Lantavo.Common;
    using De.Lantavo.Common.FileSystem;

    /// <summary>
    /// The browsing state of one mailbox view: the folder shown, its children, the result of the last
    /// destination test and a pending sign-in. The mailbox controller fills it.
    /// </summary>
    public class LantavoMailboxHelper : INotifyPropertyChanged
    {
        #region Fields

        private readonly ILantavoMailboxController _controller;
        private LantavoMailboxObject _currentDirectory;
        private bool _authenticationCanceled;
        private Uri _authenticationUrl;
        private Guid _authenticationRequestId;

        #endregion

        #region Construction

        /// <summary>Initializes a new instance of the <see cref="LantavoMailboxHelper"/> class.</summary>
        /// <param name="controller">The mailbox controller that fills the helper.</param>
        /// <param name="key">The key of the helper at the controller.</param>
        public LantavoMailboxHelper(ILantavoMailboxController controller, Guid key)
        {
            if (controller == null)
            {
                throw new ArgumentNullException(LantavoNewToolsPortable.GetMemberName(() => controller));
            }

            _controller = controller;
            Key = key;
            Children = new ObservableCollection<LantavoMailboxObject>();
        }

        #endregion

        #region Properties

        /// <summary>Gets the key of the helper at the controller.</summary>
        public Guid Key { get; private set; }

        /// <summary>Gets the folders and files of the folder shown.</summary>
        public ObservableCollection<LantavoMailboxObject> Children { get; private set; }

        /// <summary>Gets the folder shown.</summary>
        public LantavoMailboxObject CurrentDirectory
        {
            get { return _currentDirectory; }
            private set { Set(ref _currentDirectory, value, nameof(CurrentDirectory)); }
        }

        /// <summary>Gets a value indicating whether the last tested file name is taken.</summary>
        public bool PathExists { get; private set; }

        /// <summary>Gets the free path suggested for a taken name.</summary>
        public string SuggestedUniqueName { get; private set; }

        /// <summary>Gets the path of the taken name.</summary>
        public string OriginalFilePath { get; private set; }

        /// <summary>Gets the naming schema of the suggestion.</summary>
        public string NewNamingSchema { get; private set; }

        /// <summary>Gets the counter of the suggestion.</summary>
        public int NewNamingSchemaCounter { get; private set; }

        /// <summary>Gets a value indicating whether the last sign-in ended without success.</summary>
        public bool AuthenticationCanceled
        {
            get { return _authenticationCanceled; }
            private set { Set(ref _authenticationCanceled, value, nameof(AuthenticationCanceled)); }
        }

        /// <summary>Gets the address of the sign-in page last asked for; null until a sign-in is needed and after
        /// <see cref="FinishMailboxAuthenticationNeeded"/>. A completed sign-in leaves it set.</summary>
        public Uri AuthenticationUrl
        {
            get { return _authenticationUrl; }
            private set { Set(ref _authenticationUrl, value, nameof(AuthenticationUrl)); }
        }

        /// <summary>Gets the id of the request waiting for the sign-in.</summary>
        public Guid AuthenticationRequestId
        {
            get { return _authenticationRequestId; }
            private set { Set(ref _authenticationRequestId, value, nameof(AuthenticationRequestId)); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Shows a folder the server named (a root or a parent) and asks the controller for its
        /// children.
        /// </summary>
        /// <param name="location">The folder.</param>
        public void SetLocation(LantavoMailboxObject location)
        {
            CurrentDirectory = location;
            _controller.SetCurrentDirectory(Key, location);
        }

        /// <summary>
        /// Sets the folder shown without asking for anything.
        /// </summary>
        /// <param name="location">The folder.</param>
        public void SetCurrentLocation(LantavoMailboxObject location)
        {
            CurrentDirectory = location;
        }

        /// <summary>
        /// Replaces the children shown.
        /// </summary>
        /// <param name="children">The children, in the order to show.</param>
        public void UpdateChildren(IEnumerable<LantavoMailboxObject> children)
        {
            Children.ClearAndAdd(children);
        }

        /// <summary>
        /// Removes the children shown.
        /// </summary>
        public void ClearChildren()
        {
            Children.Clear();
        }

        /// <summary>
        /// Takes the result of a destination test; PropertyChanged is raised for each of its values.
        /// </summary>
        /// <param name="pathExists">True when the tested name is taken.</param>
        /// <param name="suggestedUniqueName">The free path suggested.</param>
        /// <param name="originalFilePath">The path of the taken name.</param>
        /// <param name="newNamingSchema">The naming schema of the suggestion.</param>
        /// <param name="newNamingSchemaCounter">The counter of the suggestion.</param>
        public void SetPathTestResult(bool pathExists, string suggestedUniqueName, string originalFilePath, string newNamingSchema, int newNamingSchemaCounter)
        {
            PathExists = pathExists;
            SuggestedUniqueName = suggestedUniqueName;
            OriginalFilePath = originalFilePath;
            NewNamingSchema = newNamingSchema;
            NewNamingSchemaCounter = newNamingSchemaCounter;
            OnPropertyChanged(nameof(PathExists));
            OnPropertyChanged(nameof(SuggestedUniqueName));
            OnPropertyChanged(nameof(OriginalFilePath));
            OnPropertyChanged(nameof(NewNamingSchema));
            OnPropertyChanged(nameof(NewNamingSchemaCounter));
        }

        /// <summary>
        /// Marks that the mailbox waits for a sign-in on a page.
        /// </summary>
        /// <param name="url">The address of the sign-in page.</param>
        /// <param name="requestId">The id of the request waiting.</param>
        public void SetAuthenticationNeeded(Uri url, Guid requestId)
        {
            AuthenticationUrl = url;
            AuthenticationRequestId = requestId;
            AuthenticationCanceled = false;
        }

        /// <summary>
        /// Ends the wait for a sign-in.
        /// </summary>
        /// <param name="canceled">True when the sign-in ended without success.</param>
        public void FinishMailboxAuthenticationNeeded(bool canceled)
        {
            AuthenticationCanceled = canceled;
            AuthenticationUrl = null;
        }

        private void Set<T>(ref T field, T value, string propertyName)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return;
            }

            field = value;
            OnPropertyChanged(propertyName);
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged.Raise(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        #region INotifyPropertyChanged

        /// <summary>Event invoked, if any property changed it's value.</summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
    }
}
