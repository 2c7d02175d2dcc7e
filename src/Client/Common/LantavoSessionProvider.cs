namespace De.Lantavo.Client.Common {
    using System;
    using System.Linq;
    using De.Lantavo.Common;

    /// <summary>
    /// Session provider.
    /// </summary>
    /// <see cref="ILantavoSessionProvider" />
    public class LantavoSessionProvider : ILantavoSessionProvider, IDisposable
    {
        #region Members

        /// <summary>
        /// The salt source is shared; this provider borrows its lock so token creation and checks
        /// can't interleave with a salt change.
        /// </summary>
        private ILantavoChangingSessionSalt _changingSessionSalt;
        private readonly object _sessionSaltLock;

        private bool _disposed = false;

        #endregion // Members

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the LantavoSessionProvider class.
        /// </summary>
        /// <param name="changingSessionSalt">Changing session salt.</param>
        [LantavoTraceEntryExit]
        public LantavoSessionProvider(ILantavoChangingSessionSalt changingSessionSalt)
        {
            if (changingSessionSalt == null)
            {
                throw new ArgumentNullException(LantavoNewToolsPortable.GetMemberName(() => changingSessionSalt));
            }

            _changingSessionSalt = changingSessionSalt;
            // Callers that take SessionSaltLock synchronise with the salt source itself, not with
            // a private lock.
            _sessionSaltLock = changingSessionSalt.SessionSaltLock;
            _changingSessionSalt.SessionSaltChanged += this.PeriodicChangingSessionSalt_SessionSaltChanged;
        }
        #endregion // Constructor

        #region Properties

        /// <summary>
        /// Gets the lock object guarding the session salts.
        /// </summary>
        public object SessionSaltLock
        {
            get { return _sessionSaltLock; }
        }

        #endregion // Properties

        #region Methods

        /// <summary>
        /// See <see cref="System.IDisposable"/>.
        /// </summary>
        /// <param name="disposing">Determines if unmanaged resources can be disposed..</param>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    // Unsubscribing first stops salt changes from raising events on a provider
                    // that is being finalised.
                    _changingSessionSalt.SessionSaltChanged -= this.PeriodicChangingSessionSalt_SessionSaltChanged;
                    // Disposing this provider also finalises the shared salt source.
                    _changingSessionSalt.FinalSalt();
                }

                _disposed = true;
            }
        }

        /// <summary>
        /// Gets the actual session salt.
        /// </summary>
        /// <returns>The actual session salt.</returns>
        public byte[] GetSessionSalt()
        {
            // Unlike the token methods, this read takes no lock.
            return _changingSessionSalt.GetActualSalt();
        }

        /// <inheritdoc />
        [LantavoTraceEntryExit]
        public byte[] CreateActualSessionToken(byte[] secret)
        {
            lock (_sessionSaltLock)
            {
                // The lock keeps the salt from changing between being read and being used, so the
                // token matches one salt.
                return CreateSessionToken(secret, _changingSessionSalt.GetActualSalt());
            }
        }


        /// <inheritdoc />
        [LantavoTraceEntryExit]
        public bool CheckSessionToken(byte[] sessionToken, byte[] secret, ref byte[] sessionSalt) {
            bool success = false;

            lock (this._sessionSaltLock) {
                // sessionSalt is in/out: a non-null value is checked alone; null means try every
                // current salt, and on success it is set to the salt that matched.
                if (sessionSalt != null) {
                    LantavoTracer.TraceInfo("Check with known session salt");

                    // A salt that is no longer in the current set fails even when the token would
                    // match it.
                    if (this.IsSessionSaltValid(sessionSalt)) {
                        var sessionTokenCalculated = CreateSessionToken(secret, sessionSalt);
                        success = AreSessionTokensEqual(sessionToken, sessionTokenCalculated);
                    }
                } else {
                    LantavoTracer.TraceInfo("Check with unknown session salt");

                    // With no salt list the result is false and sessionSalt stays null.
                    if (this._changingSessionSalt.SessionSalts != null) {
                        foreach (var salt in _changingSessionSalt.SessionSalts) {
                            LantavoTracer.TraceInfo("Check session salt..");

                            sessionSalt = salt;

                            // The recursive call re-enters the lock on the same thread, which
                            // Monitor allows.
                            success = CheckSessionToken(sessionToken, secret, ref sessionSalt);

                            if (success) {
                                break;
                            }
                        }

                        if (!success) {
                            // On failure the caller gets null back, never the last salt tried.
                            sessionSalt = null;
                        }
                    }
                }
            }

            if (success) {
                LantavoTracer.TraceInfo("CheckSessionToken() succeeded with SessionSalt=0x{0}.", sessionSalt.ByteArrayToHexString());
            } else {
                LantavoTracer.TraceInfo("CheckSessionToken() failed.");
            }
            return success;
        }

        /// <summary>
        /// Dispose.
        /// </summary>
        [LantavoTraceEntryExit]
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion // Methods

        #region Events

        /// <inheritdoc/>
        public event EventHandler<EventArgs> SessionSaltChanged;


        private void OnSessionSaltChanged()
        {
            LantavoNewToolsPortable.Raise<EventArgs>(SessionSaltChanged, this, EventArgs.Empty);
        }


        private void PeriodicChangingSessionSalt_SessionSaltChanged(object sender, EventArgs e)
        {
            // Exceptions from subscribers are traced and swallowed so they don't propagate back
            // into the salt source that raised the change.
            try
            {
                this.OnSessionSaltChanged();
            }
            catch (Exception ex)
            {
                LantavoTracer.TraceException(ex);
            }
        }
        #endregion // Events

        #region Private Helper

        [LantavoTraceEntryExit]
        private byte[] CreateSessionToken(byte[] secret, byte[] sessionSalt) {
            // Returns null for a salt not in the current set; callers then compare against null.
            if (this.IsSessionSaltValid(sessionSalt)) {
                return LantavoNewTools.CreateToken(sessionSalt, secret);
            } 
            return null;
        }

        [LantavoTraceEntryExit]
        private bool IsSessionSaltValid(byte[] sessionSalt) {
            // The salt is matched by content, not by reference.
            return this._changingSessionSalt.SessionSalts?.FirstOrDefault(x => x.SequenceEqual(sessionSalt)) != null;
        }

        [LantavoTraceEntryExit]
        private static bool AreSessionTokensEqual(byte[] sessionTokenOne, byte[] sessionTokenTwo) {
            // Every byte is compared, so the time taken doesn't show where the tokens differ.
            // A null token throws; the caller only reaches here after the salt was validated.
            int difference = sessionTokenOne.Length ^ sessionTokenTwo.Length;
            for (int i = 0; i < sessionTokenOne.Length && i < sessionTokenTwo.Length; i++) {
                difference |= sessionTokenOne[i] ^ sessionTokenTwo[i];
            }
            return difference == 0;
        }

        #endregion // Private Helper

    }
}
