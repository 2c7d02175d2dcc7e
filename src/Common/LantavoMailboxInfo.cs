namespace De.Lantavo.Common {
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Runtime.Serialization;
    using System.Text;
    using De.Lantavo.Common.Localization;
    using De.Lantavo.Common.Model;

    /// <summary>
    /// A mailbox: a storage place for scans, kept by the server or, for a local mailbox, a folder of
    /// this machine.
    /// </summary>
    [DataContract]
    public class LantavoMailboxInfo : INotifyPropertyChanged, ILantavoListEntry
    {
        #region Constants

        /// <summary>The placeholder of a naming schema that the counter fills, one digit per character.</summary>
        private const char CounterPlaceholder = '#';

        #endregion

        #region Fields

        private int _id;
        private int _mailboxTypeId;
        private string _displayName;
        private bool _isLocal;
        private LantavoMailboxGroup _group;
        private string _namingSchema;
        private int _namingSchemaCounter = 1;
        private bool _isVisible = true;
        private bool _isActive;
        private bool? _useUserEmailAsRecipient;
        private bool _canBeRead = true;
        private byte[] _mailboxLogo;
        private string _localizationKey;
        private bool _isPrivate;
        private int _userId;
        private LantavoMailboxConnectionStatus _lastValidState;

        #endregion

        #region Construction

        /// <summary>Initializes a new instance of the <see cref="LantavoMailboxInfo"/> class.</summary>
        /// <param name="mailboxTypeId">The id of the mailbox type (module); local mailboxes use the value of <see cref="LantavoMailboxGroup.Local"/>.</param>
        /// <param name="displayName">The name shown to the user.</param>
        /// <param name="isLocal">True for a folder of this machine, which the server never sees.</param>
        /// <param name="group">The group of the mailbox.</param>
        /// <param name="namingSchema">The schema for file names, '#' standing for a digit of the counter.</param>
        public LantavoMailboxInfo(int mailboxTypeId, string displayName, bool isLocal, LantavoMailboxGroup group, string namingSchema)
        {
            _mailboxTypeId = mailboxTypeId;
            _displayName = displayName;
            _isLocal = isLocal;
            _group = group;
            _namingSchema = namingSchema;
        }

        #endregion

        #region Properties

        /// <summary>Gets or sets the id of the mailbox.</summary>
        [DataMember]
        public int Id { get { return _id; } set { Set(ref _id, value); } }

        /// <summary>Gets or sets the id of the mailbox type (module).</summary>
        [DataMember]
        public int MailboxTypeId { get { return _mailboxTypeId; } set { Set(ref _mailboxTypeId, value); } }

        /// <summary>Gets or sets the name shown to the user.</summary>
        [DataMember]
        public string DisplayName { get { return _displayName; } set { Set(ref _displayName, value); } }

        /// <summary>Gets or sets a value indicating whether the mailbox is a folder of this machine.</summary>
        [DataMember]
        public bool IsLocal { get { return _isLocal; } set { Set(ref _isLocal, value); } }

        /// <summary>Gets or sets the group of the mailbox.</summary>
        [DataMember]
        public LantavoMailboxGroup Group { get { return _group; } set { Set(ref _group, value); } }

        /// <summary>Gets or sets the schema for file names.</summary>
        [DataMember]
        public string NamingSchema { get { return _namingSchema; } set { Set(ref _namingSchema, value); } }

        /// <summary>Gets or sets the counter the next file name is numbered from.</summary>
        [DataMember]
        public int NamingSchemaCounter { get { return _namingSchemaCounter; } set { Set(ref _namingSchemaCounter, value); } }

        /// <summary>Gets or sets a value indicating whether the mailbox is shown; true by default.</summary>
        [DataMember]
        public bool IsVisible { get { return _isVisible; } set { Set(ref _isVisible, value); } }

        /// <summary>Gets or sets a value indicating whether the mailbox is in use.</summary>
        [DataMember]
        public bool IsActive { get { return _isActive; } set { Set(ref _isActive, value); } }

        /// <summary>Gets or sets a value indicating whether a website mailbox sends to the signed-in user's e-mail.</summary>
        [DataMember]
        public bool? UseUserEmailAsRecipient { get { return _useUserEmailAsRecipient; } set { Set(ref _useUserEmailAsRecipient, value); } }

        /// <summary>Gets or sets a value indicating whether the mailbox's content can be browsed; true by default.</summary>
        [DataMember]
        public bool CanBeRead { get { return _canBeRead; } set { Set(ref _canBeRead, value); } }

        /// <summary>Gets or sets the logo image.</summary>
        [DataMember]
        public byte[] MailboxLogo { get { return _mailboxLogo; } set { Set(ref _mailboxLogo, value); } }

        /// <summary>Gets or sets the localization key of the mailbox's group name.</summary>
        [DataMember]
        public string LocalizationKey { get { return _localizationKey; } set { Set(ref _localizationKey, value); } }

        /// <summary>Gets or sets a value indicating whether only its owner may use the mailbox.</summary>
        [DataMember]
        public bool IsPrivate { get { return _isPrivate; } set { Set(ref _isPrivate, value); } }

        /// <summary>Gets or sets the id of the owner; 0 for none.</summary>
        [DataMember]
        public int UserId { get { return _userId; } set { Set(ref _userId, value); } }

        /// <summary>Gets or sets the result of the last connection check; kept on the client only.</summary>
        public LantavoMailboxConnectionStatus LastValidState { get { return _lastValidState; } set { Set(ref _lastValidState, value); } }

        #endregion

        #region Methods

        /// <summary>
        /// Gets the key of the mailboxes' sort order: the display name regardless of case, then the id.
        /// </summary>
        /// <param name="mailbox">The mailbox.</param>
        /// <returns>The sort key.</returns>
        public static Tuple<string, int> CreateSortKey(LantavoMailboxInfo mailbox)
        {
            return Tuple.Create((mailbox.DisplayName ?? string.Empty).ToUpperInvariant(), mailbox.Id);
        }

        /// <summary>
        /// Checks a file naming schema. A valid schema is returned unchanged; otherwise a valid one is
        /// made from it: characters not allowed in file names and dots are dropped, a counter "###" is
        /// added when it has no '#', and an empty schema becomes the default schema.
        /// </summary>
        /// <param name="namingSchema">The schema.</param>
        /// <returns>A valid schema.</returns>
        public static string CheckOrCreateValidNamingSchema(string namingSchema)
        {
            var invalid = Path.GetInvalidFileNameChars().Concat(new[] { '.' }).ToArray();
            if (!string.IsNullOrWhiteSpace(namingSchema) && namingSchema.IndexOfAny(invalid) < 0 && namingSchema.IndexOf(CounterPlaceholder) >= 0)
            {
                return namingSchema;
            }

            var result = new string((namingSchema ?? string.Empty).Where(x => !invalid.Contains(x)).ToArray()).Trim();
            if (result.Length == 0)
            {
                return LantavoLocalization.CurrentCulture.Culture.GetLocalizedStringForKey("_EditorString_MailboxDefaultNamingScheme");
            }

            return result.IndexOf(CounterPlaceholder) < 0 ? result + new string(CounterPlaceholder, 3) : result;
        }

        /// <summary>
        /// Expands a naming schema with a counter: the last run of '#' becomes the counter with as many
        /// digits, e.g. "scan###" and 7 give "scan007". A counter with more digits than the run widens
        /// the run, and the widened schema is returned as well.
        /// </summary>
        /// <param name="namingSchema">The schema.</param>
        /// <param name="counter">The counter.</param>
        /// <returns>The file name, and the rewritten schema or null when it is unchanged.</returns>
        public static Tuple<string, string> ExpandNamingSchema(string namingSchema, int counter)
        {
            var schema = namingSchema ?? string.Empty;
            var end = schema.LastIndexOf(CounterPlaceholder);
            var digits = counter.ToString(CultureInfo.InvariantCulture);
            if (end < 0)
            {
                return Tuple.Create(schema + digits, (string)null);
            }

            var start = end;
            while (start > 0 && schema[start - 1] == CounterPlaceholder)
            {
                start--;
            }

            var width = end - start + 1;
            string newSchema = null;
            if (digits.Length > width)
            {
                width = digits.Length;
                newSchema = schema.Substring(0, start) + new string(CounterPlaceholder, width) + schema.Substring(end + 1);
            }

            var fileName = new StringBuilder(schema.Substring(0, start))
                .Append(digits.PadLeft(width, '0'))
                .Append(schema.Substring(end + 1))
                .ToString();
            return Tuple.Create(fileName, newSchema);
        }

        /// <summary>
        /// Copies every value of another instance of the same mailbox into this one, except the
        /// client-side <see cref="LastValidState"/>.
        /// </summary>
        /// <param name="source">The mailbox to copy from.</param>
        /// <param name="raisePropertyChanged">True to raise PropertyChanged for each value that changes.</param>
        public void CopyContentFrom(LantavoMailboxInfo source, bool raisePropertyChanged)
        {
            if (source == null)
            {
                throw new ArgumentNullException(LantavoNewToolsPortable.GetMemberName(() => source));
            }

            Set(ref _id, source.Id, raisePropertyChanged, nameof(Id));
            Set(ref _mailboxTypeId, source.MailboxTypeId, raisePropertyChanged, nameof(MailboxTypeId));
            Set(ref _displayName, source.DisplayName, raisePropertyChanged, nameof(DisplayName));
            Set(ref _isLocal, source.IsLocal, raisePropertyChanged, nameof(IsLocal));
            Set(ref _group, source.Group, raisePropertyChanged, nameof(Group));
            Set(ref _namingSchema, source.NamingSchema, raisePropertyChanged, nameof(NamingSchema));
            Set(ref _namingSchemaCounter, source.NamingSchemaCounter, raisePropertyChanged, nameof(NamingSchemaCounter));
            Set(ref _isVisible, source.IsVisible, raisePropertyChanged, nameof(IsVisible));
            Set(ref _isActive, source.IsActive, raisePropertyChanged, nameof(IsActive));
            Set(ref _useUserEmailAsRecipient, source.UseUserEmailAsRecipient, raisePropertyChanged, nameof(UseUserEmailAsRecipient));
            Set(ref _canBeRead, source.CanBeRead, raisePropertyChanged, nameof(CanBeRead));
            Set(ref _mailboxLogo, source.MailboxLogo, raisePropertyChanged, nameof(MailboxLogo));
            Set(ref _localizationKey, source.LocalizationKey, raisePropertyChanged, nameof(LocalizationKey));
            Set(ref _isPrivate, source.IsPrivate, raisePropertyChanged, nameof(IsPrivate));
            Set(ref _userId, source.UserId, raisePropertyChanged, nameof(UserId));
        }

        private void Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            Set(ref field, value, true, propertyName);
        }

        private void Set<T>(ref T field, T value, bool raisePropertyChanged, string propertyName)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return;
            }

            field = value;
            if (raisePropertyChanged)
            {
                PropertyChanged.Raise(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        #region INotifyPropertyChanged

        /// <summary>Event invoked, if any property changed it's value.</summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
    }
}
