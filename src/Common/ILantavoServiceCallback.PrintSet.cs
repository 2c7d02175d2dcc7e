namespace De.Lantavo.Common {
    using System.ServiceModel;
    using De.Lantavo.Common.Model;

    public partial interface ILantavoServiceCallback
    {
        /// <summary>Offers a print set; answers whether the client accepted it (null: nobody answered).</summary>
        [OperationContract]
        bool? OnServiceSubmitPrintSet(LantavoPrintSetReceivedEventArgs e);

        /// <summary>Offers a test object; answers whether the client accepted it (null: nobody answered).</summary>
        [OperationContract]
        bool? OnServiceTestSubmitPrintSet(LantavoPrintSetTestEventArgs e);

        /// <summary>Interrupts the processing of a print job.</summary>
        [OperationContract]
        void OnServiceInterruptPrintJobProcessing(LantavoPrintJobInterruptedEventArgs e);
    }
}
