/*
 * Declares the contract for a printer controller: five events, each carrying its own event-args
 * type, plus one method that takes a printer id and a LantavoPrinterStateInfo.
 */
using System;
using System.ComponentModel;
using De.Lantavo.Common;
using De.Lantavo.Client.Common;
using De.Lantavo.Common.Model;

namespace De.Lantavo.Client.Common.Controllers
{
    /// <summary>
    /// Any implementer must also satisfy each of the five inherited interfaces.
    /// </summary>
    public interface ILantavoPrintServicePrinterController : ILantavoController, ILantavoControllerBase, ILantavoDownloadAcceptor, INotifyPropertyChanged, ILantavoServiceCallbackPrintServicePrinter
    {
        event EventHandler<LantavoPrinterChangedEventArgs> PrinterAdded;
        event EventHandler<LantavoPrinterChangedEventArgs> PrinterUpdated;
        event EventHandler<LantavoPrinterDeletedEventArgs> PrinterDeleted;
        event EventHandler<LantavoHostPrinterFunctionEventArgs> ExecuteHostPrinterFunctionRequested;
        event EventHandler<LantavoHostPrinterResetCounterEventArgs> ExecuteHostPrinterResetCounterRequested;
        void PrinterStateInfoChanged(long printerId, LantavoPrinterStateInfo printerState);
    }
}
