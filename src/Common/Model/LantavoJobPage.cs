namespace De.Lantavo.Common.Model {
    /// <summary>
    /// A page of a job file; a placeholder stands for the pages while they are detected.
    /// </summary>
    public class LantavoJobPage
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the LantavoJobPage class.
        /// </summary>
        /// <param name="pageDetail">The detected page, or null for a placeholder.</param>
        public LantavoJobPage(LantavoPageDetail pageDetail)
        {
            PageDetail = pageDetail;
        }

        #endregion // Constructor

        #region Properties

        /// <summary>
        /// Gets the detected page; null for a placeholder.
        /// </summary>
        public LantavoPageDetail PageDetail { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the page only stands for pages not yet detected.
        /// </summary>
        public bool IsPlaceholderItem
        {
            get { return PageDetail == null; }
        }

        #endregion // Properties
    }
}
