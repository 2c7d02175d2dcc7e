namespace De.Lantavo.ServiceInterface {
    using System;
    using System.Collections.Generic;
    using System.ServiceModel;
    using De.Lantavo.Common.Model;

    /// <summary>
    /// The operations for page previews.
    /// </summary>
    public partial interface ILantavoService
    {
        /// <summary>
        /// Asks the server to render a page preview of a file it holds. The server sends the PNG through
        /// the file-transfer callbacks as a Preview download whose custom id is <paramref name="requestId"/>.
        /// </summary>
        /// <param name="fileHashCode">The fingerprint of the file.</param>
        /// <param name="pageIndex">The zero-based page index.</param>
        /// <param name="standardPreviewSize">The standard size, or Undefined for <paramref name="previewSize"/>.</param>
        /// <param name="previewSize">The pixel size the preview fits into when no standard size is given.</param>
        /// <param name="requestId">The request id.</param>
        /// <returns>true if the server renders the preview; false if the file or page is not available.</returns>
        [OperationContract]
        bool ServiceRequestPreview(string fileHashCode, int pageIndex, LantavoStandardPreviewSize standardPreviewSize, LantavoPixelSize previewSize, Guid requestId);

        /// <summary>
        /// Cancels the rendering of previews; unknown ids are ignored.
        /// </summary>
        /// <param name="requestIds">The request ids.</param>
        [OperationContract]
        void ServiceCancelPreviewCreation(List<Guid> requestIds);
    }
}
