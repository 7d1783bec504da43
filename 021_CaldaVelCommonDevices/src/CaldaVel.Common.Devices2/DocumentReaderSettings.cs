using System;

namespace CaldaVel.Common.Devices2
{
    /// <summary>Settings for configuring the CaldaVel document readers.</summary>
    public class DocumentReaderSettings
    {
        public DocumentReaderSettings() {
            DocumentReaderDll = string.Empty;
            CropMargin = 10;
            // The float literal is widened to double, so the stored value is the nearest float to
            // 0.7, slightly below 0.7 as a double.
            OtsuFactor = 0.7f;
            LocationImages = false;
            // Defaults: chip reading on, location images off.
            ReadChipEnabled = true;
        }

        /// <summary>The name of the DLL containing the driver for the document reader firmware.</summary>
        public String DocumentReaderDll { get; set; }
        /// <summary>Margin used to create location images when LocationImages is true.</summary>
        public Int32 CropMargin { get; set; }
        /// <summary>The Otsu factor used to post process images.</summary>
        public Double OtsuFactor { get; set; }
        /// <summary>Whether location images should be created from the Visible, Infrared, and Ultraviolet modules.</summary>
        public Boolean LocationImages { get; set; }
        /// <summary>Whether the chip will be read.</summary>
        public Boolean ReadChipEnabled { get; set; }
    }
}
