namespace De.Lantavo.Client.Common.Properties {
    using System.Drawing;
    using System.IO;

    /// <summary>
    /// The images embedded in the assembly. Each getter returns a new bitmap. The project imports this
    /// namespace globally.
    /// </summary>
    internal static class Resources
    {
        #region Properties

        /// <summary>Gets the small placeholder shown until a preview exists.</summary>
        internal static Bitmap DefaultPreview_Small
        {
            get { return GetBitmap("DefaultPreview_Small"); }
        }

        /// <summary>Gets the middle-sized placeholder shown until a preview exists.</summary>
        internal static Bitmap DefaultPreview_Middle
        {
            get { return GetBitmap("DefaultPreview_Middle"); }
        }

        /// <summary>Gets the large placeholder shown until a preview exists.</summary>
        internal static Bitmap DefaultPreview_Large
        {
            get { return GetBitmap("DefaultPreview_Large"); }
        }

        /// <summary>Gets the small image shown when a preview failed.</summary>
        internal static Bitmap ErrorPreview_Small
        {
            get { return GetBitmap("ErrorPreview_Small"); }
        }

        /// <summary>Gets the middle-sized image shown when a preview failed.</summary>
        internal static Bitmap ErrorPreview_Middle
        {
            get { return GetBitmap("ErrorPreview_Middle"); }
        }

        /// <summary>Gets the large image shown when a preview failed.</summary>
        internal static Bitmap ErrorPreview_Large
        {
            get { return GetBitmap("ErrorPreview_Large"); }
        }

        #endregion // Properties

        #region Methods

        /// <summary>
        /// Reads the embedded PNG of that name. The bitmap keeps its own copy of the bytes, which GDI+
        /// needs for the bitmap's lifetime, and keeps PNG as its raw format.
        /// </summary>
        private static Bitmap GetBitmap(string name)
        {
            MemoryStream memoryStream = new MemoryStream();
            using (Stream stream = typeof(Resources).Assembly.GetManifestResourceStream(name + ".png"))
            {
                stream.CopyTo(memoryStream);
            }

            return new Bitmap(memoryStream);
        }

        #endregion // Methods
    }
}
