namespace De.Lantavo.Client.Common {
    using System;
    using System.ComponentModel;
    using De.Lantavo.Common;

    /// <summary>
    /// The scan preview: <see cref="UpdatePreview"/> turns the image data of a preview into an image of type
    /// <typeparamref name="T"/>, made by the derived class, and sets the size of the scanned document from it.
    /// </summary>
    /// <typeparam name="T">The image type.</typeparam>
    public abstract class LantavoScanManager<T> : ILantavoScanPreviewManager<T>, ILantavoScanPreviewUpdateManager
    {
        #region Members

        private T _imageSource;

        #endregion // Members

        #region Properties

        /// <inheritdoc />
        public T ImageSource
        {
            get { return _imageSource; }
            protected set
            {
                _imageSource = value;
                OnPropertyChanged(LantavoNewToolsPortable.GetMemberName(() => ImageSource));
            }
        }

        /// <summary>
        /// Gets the width of the scanned document in device-independent units (1/96 inch).
        /// </summary>
        public double DocumentWidth { get; private set; }

        /// <summary>
        /// Gets the height of the scanned document in device-independent units (1/96 inch).
        /// </summary>
        public double DocumentHeight { get; private set; }

        #endregion // Properties

        #region Events

        /// <inheritdoc />
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion // Events

        #region Methods

        /// <inheritdoc />
        public void UpdatePreview(byte[] imageData, uint imageHeight, LantavoPreviewInfoResponse currentPreviewInfo)
        {
            CreateImageSource(imageData, imageHeight, currentPreviewInfo);
            DocumentWidth = currentPreviewInfo.SamplesPerRow * 96.0 / currentPreviewInfo.DpiX;
            DocumentHeight = imageHeight * 96.0 / currentPreviewInfo.DpiY;
            OnPropertyChanged(LantavoNewToolsPortable.GetMemberName(() => DocumentWidth));
            OnPropertyChanged(LantavoNewToolsPortable.GetMemberName(() => DocumentHeight));
        }

        /// <summary>
        /// Creates the image from the preview data and assigns it to <see cref="ImageSource"/>.
        /// </summary>
        /// <param name="imageData">The image data, row after row.</param>
        /// <param name="imageHeight">The number of rows.</param>
        /// <param name="currentPreviewInfo">The description of the image data.</param>
        protected abstract void CreateImageSource(byte[] imageData, uint imageHeight, LantavoPreviewInfoResponse currentPreviewInfo);

        private void OnPropertyChanged(string propertyName)
        {
            LantavoNewToolsPortable.Raise(PropertyChanged, this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion // Methods
    }
}
