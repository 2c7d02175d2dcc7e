namespace De.Lantavo.GraphicsEngine {
    using De.Lantavo.Common.Model;

    /// <summary>
    /// What a view previews in tiles: the job file.
    /// </summary>
    public class LantavoTilePreviewFilterContainer
    {
        #region Constructors

        /// <summary>
        /// Creates the container for a job file.
        /// </summary>
        /// <param name="jobFile">The job file.</param>
        public LantavoTilePreviewFilterContainer(LantavoJobFile jobFile)
        {
            JobFile = jobFile;
        }

        #endregion // Constructors

        #region Properties

        /// <summary>
        /// Gets the job file.
        /// </summary>
        public LantavoJobFile JobFile { get; private set; }

        #endregion // Properties
    }
}
