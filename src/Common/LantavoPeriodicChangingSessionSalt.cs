namespace De.Lantavo.Common {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Security.Cryptography;
    using System.Threading;

    /// <summary>
    /// Changes the session salt periodically and keeps the last salts as the current ones, so
    /// tokens made shortly before a change still pass.
    /// </summary>
    public sealed class LantavoPeriodicChangingSessionSalt : ILantavoChangingSessionSalt
    {
        #region Members

        private const int SaltLength = 32;

        private readonly object _sessionSaltLock = new object();
        private readonly List<byte[]> _sessionSalts = new List<byte[]>();
        private readonly int _saltCount;
        private Timer _timer;

        #endregion // Members

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the LantavoPeriodicChangingSessionSalt class with a new
        /// actual salt and starts changing it.
        /// </summary>
        /// <param name="changeInterval">The time between two salt changes.</param>
        /// <param name="saltCount">How many salts stay current: the actual one and the ones before it.</param>
        [LantavoTraceEntryExit]
        public LantavoPeriodicChangingSessionSalt(TimeSpan changeInterval, int saltCount)
        {
            if (saltCount < 1)
            {
                throw new ArgumentOutOfRangeException(LantavoNewToolsPortable.GetMemberName(() => saltCount));
            }

            _saltCount = saltCount;
            _sessionSalts.Add(CreateSalt());
            _timer = new Timer(state => ChangeSalt(), null, changeInterval, changeInterval);
        }

        #endregion // Constructor

        #region Properties

        /// <inheritdoc />
        public object SessionSaltLock
        {
            get { return _sessionSaltLock; }
        }

        /// <inheritdoc />
        public IEnumerable<byte[]> SessionSalts
        {
            get
            {
                lock (_sessionSaltLock)
                {
                    return _sessionSalts.ToArray();
                }
            }
        }

        #endregion // Properties

        #region Events

        /// <inheritdoc />
        public event EventHandler<EventArgs> SessionSaltChanged;

        #endregion // Events

        #region Methods

        /// <inheritdoc />
        public byte[] GetActualSalt()
        {
            lock (_sessionSaltLock)
            {
                return _sessionSalts[0];
            }
        }

        /// <inheritdoc />
        [LantavoTraceEntryExit]
        public void FinalSalt()
        {
            lock (_sessionSaltLock)
            {
                // A change already waiting for the lock sees no timer and leaves the salts alone.
                _timer?.Dispose();
                _timer = null;
            }
        }

        private void ChangeSalt()
        {
            lock (_sessionSaltLock)
            {
                if (_timer == null)
                {
                    return;
                }

                _sessionSalts.Insert(0, CreateSalt());
                if (_sessionSalts.Count > _saltCount)
                {
                    _sessionSalts.RemoveRange(_saltCount, _sessionSalts.Count - _saltCount);
                }
            }

            LantavoTracer.TraceInfo("Session salt changed.");
            LantavoNewToolsPortable.Raise(SessionSaltChanged, this, EventArgs.Empty);
        }

        private static byte[] CreateSalt()
        {
            var salt = new byte[SaltLength];
            using (var random = new RNGCryptoServiceProvider())
            {
                random.GetBytes(salt);
            }

            return salt;
        }

        #endregion // Methods
    }
}
