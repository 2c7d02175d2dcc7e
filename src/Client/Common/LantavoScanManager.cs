namespace De.Lantavo.Client.Common {
    using System;
    using System.ComponentModel;
    using De.Lantavo.Common;

    /// <summary>
    /// The scan preview: turns the image data of a preview into an image of type
    /// <typeparamref name="T"/>, made by the derived class.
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
        public double DocumentWidth { get; }

        /// <summary>
        /// Gets the height of the scanned document in device-independent units (1/96 inch).
        /// </summary>
        public double DocumentHeight { get; }

        #endregion // Properties

        #region Events

        /// <inheritdoc />
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion // Events

        #region Methods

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
