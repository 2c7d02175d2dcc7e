namespace De.Lantavo.Client.Common {
    using System;
    using De.Lantavo.Common.Model;

    public partial class LantavoStandardServiceCallback
    {
        /// <inheritdoc />
        public void OnServiceJobFilePrepared(Guid jobKey, Guid fileKey, LantavoFileDetail fileDetail)
        {
            this._jobItemsPreparationHandler?.OnServiceJobFilePrepared(jobKey, fileKey, fileDetail);
        }
    }
}
