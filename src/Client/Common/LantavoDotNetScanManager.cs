/*
 * Turns raw scanner pixel rows into a frozen WPF bitmap, taking width, resolution, row stride and
 * pixel format from the preview info, and stores it as the manager's current image.
 */
using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using De.Lantavo.Common;

namespace De.Lantavo.Client.Common
{
    /// <summary>This class provides access to scanners by using an implementation of the dot net framework. </summary>
    public class LantavoDotNetScanManager : LantavoScanManager<BitmapSource>
    {
        /// <summary>Creates the image source.</summary>
        protected override void CreateImageSource(byte[] imageData, uint imageHeight, LantavoPreviewInfoResponse currentPreviewInfo)
        {
            if (currentPreviewInfo == null)
            {
                throw new ArgumentNullException("currentPreviewInfo");
            }

            // Rgb24 stays the format for any color model other than GrayScale.
            PixelFormat format = PixelFormats.Rgb24;
            switch (currentPreviewInfo.ColorModel)
            {
                case LantavoColorModel.GrayScale:
                    format = PixelFormats.Gray8;
                    break;
                case LantavoColorModel.RGB:
                    format = PixelFormats.Rgb24;
                    break;
            }

            // Stride is BytesPerRow, so each row may be padded past its pixels: 100 Gray8 samples
            // need at least 100 bytes per row. A uint above int.MaxValue makes Convert.ToInt32
            // throw OverflowException.
            BitmapSource source = BitmapSource.Create(
                Convert.ToInt32(currentPreviewInfo.SamplesPerRow),
                Convert.ToInt32(imageHeight),
                Convert.ToInt32(currentPreviewInfo.DpiX),
                Convert.ToInt32(currentPreviewInfo.DpiY),
                format,
                null,
                imageData,
                Convert.ToInt32(currentPreviewInfo.BytesPerRow));

            // A frozen bitmap is read-only and can be used from threads other than the one that
            // created it.
            source.Freeze();
            ImageSource = source;
        }
    }
}
