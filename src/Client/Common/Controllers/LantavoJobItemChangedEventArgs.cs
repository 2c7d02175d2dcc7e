namespace De.Lantavo.Client.Common.Controllers {
    using System;

    /// <summary>
    /// Tells which job item changed.
    /// </summary>
    public class LantavoJobItemChangedEventArgs : EventArgs
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the LantavoJobItemChangedEventArgs class.
        /// </summary>
        /// <param name="jobKey">The key of the job item.</param>
        public LantavoJobItemChangedEventArgs(Guid jobKey)
        {
            JobKey = jobKey;
        }

        #endregion // Constructor

        #region Properties

        /// <summary>
        /// Gets the key of the job item.
        /// </summary>
        public Guid JobKey { get; private set; }

        #endregion // Properties
    }
}
