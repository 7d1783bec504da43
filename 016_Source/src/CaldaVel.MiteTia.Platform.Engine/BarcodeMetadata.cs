namespace CaldaVel.MiteTia.Platform.Engine
{
    /// <summary>
    /// Symbol structure of a decoded two-dimensional barcode, kept in the document's internal values under
    /// "BarcodeMetadata-&lt;field id&gt;" for <see cref="BarcodeEncodingAuthenticator"/>.
    /// </summary>
    sealed class BarcodeMetadata
    {
        /// <summary>Number of data columns of the symbol.</summary>
        public int Columns { get; set; }

        /// <summary>Number of rows of the symbol.</summary>
        public int Rows { get; set; }

        /// <summary>Error correction level of the symbol.</summary>
        public int ErrorCorrectionLevel { get; set; }

        /// <summary>Number of data bytes in the symbol.</summary>
        public int Length { get; set; }
    }
}
