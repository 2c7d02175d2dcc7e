namespace De.Lantavo.Client.Common {
    using System;

    /// <summary>
    /// Tells that the tile preview requests of a view became busy or idle.
    /// </summary>
    public class LantavoIsBusyChangedEventArgs : EventArgs
    {
        #region Constructors

        /// <summary>
        /// Creates the event data.
        /// </summary>
        /// <param name="customId">The view's custom id.</param>
        /// <param name="isBusy">Whether the view's requests are busy now.</param>
        public LantavoIsBusyChangedEventArgs(Guid customId, bool isBusy)
        {
            CustomId = customId;
            IsBusy = isBusy;
        }

        #endregion // Constructors

        #region Properties

        /// <summary>
        /// Gets the view's custom id.
        /// </summary>
        public Guid CustomId { get; private set; }

        /// <summary>
        /// Gets whether the view's requests are busy now.
        /// </summary>
        public bool IsBusy { get; private set; }

        #endregion // Properties
    }
}
