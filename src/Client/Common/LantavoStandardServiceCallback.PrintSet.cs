namespace De.Lantavo.Client.Common {
    using De.Lantavo.Common.Model;

    public partial class LantavoStandardServiceCallback
    {
        /// <inheritdoc />
        public bool? OnServiceSubmitPrintSet(LantavoPrintSetReceivedEventArgs e)
        {
            return this._printSetController?.OnServiceSubmitPrintSet(e);
        }

        /// <inheritdoc />
        public bool? OnServiceTestSubmitPrintSet(LantavoPrintSetTestEventArgs e)
        {
            return this._printSetController?.OnServiceTestSubmitPrintSet(e);
        }

        /// <inheritdoc />
        public void OnServiceInterruptPrintJobProcessing(LantavoPrintJobInterruptedEventArgs e)
        {
            this._printSetController?.OnServiceInterruptPrintJobProcessing(e);
        }
    }
}
