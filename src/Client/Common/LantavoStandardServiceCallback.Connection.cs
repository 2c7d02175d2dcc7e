namespace De.Lantavo.Client.Common {
    using De.Lantavo.Common;

    public partial class LantavoStandardServiceCallback
    {
        /// <inheritdoc />
        public void OnServiceChanges(LantavoChanges changes)
        {
            this._changesManager?.ReportChanges(changes);
        }
    }
}
