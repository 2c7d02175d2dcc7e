/*
 * Exposes an image source of generic type T and the document dimensions, with property-change
 * notification.
 */
using System.ComponentModel;

namespace De.Lantavo.Client.Common
{
    public interface ILantavoScanPreviewManager<T> : INotifyPropertyChanged
    {
        T ImageSource { get; }
        double DocumentWidth { get; }
        double DocumentHeight { get; }
    }
}
