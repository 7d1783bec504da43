namespace CaldaVel.MiteTia.Platform.Engine
{
    using CaldaVel.Common;
    using CaldaVel.Common.Imaging;
    using CaldaVel.MiteTia.Common;
    using CaldaVel.MiteTia.DocumentAudit;
    using CaldaVel.MiteTia.DocumentLibrary;

    /// <summary>
    /// MRZ region locator
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    internal sealed class MRZRegionLocator : IRegionLocator
    {
        private MRZLocationMethod m_MRZLocationMethod;

        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="MRZRegionLocator"/> class.
        /// </summary>
        public MRZRegionLocator(ISettingCollection settings)
        {
            // With null settings the location method keeps its enum default.
            if (settings != null)
            {
                // Set properties in your config file if any.
                m_MRZLocationMethod = settings.Get<MRZLocationMethod>("MRZLocationMethod", m_MRZLocationMethod);
            }
        }

        #endregion Public Constructors

        #region Public Methods

        /// <summary>
        /// Locates the specified document.
        /// </summary>
        /// <param name="document">The document.</param>
        /// <param name="docRegion">The region.</param>
        public RectangleM Locate(IDocument document, DocumentRegion docRegion, IAuditEntry audit)
        {
            // Settings are read from the region's processor on every call, so each region can
            // choose its own MRZ line.
            MRZRegionLocatorInfo mrzInfo = new MRZRegionLocatorInfo(docRegion.LibraryRegion.Processor.Settings);

            // The image comes from the current side under the light spectrum of the region's
            // capture profile.
            DocumentImage documentImage = document.GetImage(document.CurrentSide, new CaldaVel.MiteTia.Common.DocumentLighting(docRegion.LibraryRegion.CaptureProfile.LightSpectrum));
            MRZLocation location = MRZ.Locate(document, docRegion.LibraryRegion.Document, documentImage, m_MRZLocationMethod);

            // A line of 0 returns the type-and-country region. Other values are 1-based, so a line
            // of 2 reads MRZLine[1].
            if (mrzInfo.Line == 0)
            {
                return location.MRZTypeAndCountry;
            }
            else
            {
                return location.MRZLine[mrzInfo.Line-1];
            }
        }

        #endregion Public Methods
    }

    internal sealed class MRZRegionLocatorInfo
    {
        /// <summary>
        /// Defines what line of MRZ data we are extracting
        /// </summary>
        private int m_Line = 0;

        /// <summary>
        /// Initializes a new instance of the <see cref="MRZRegionLocatorInfo"/> class.
        /// </summary>
        public MRZRegionLocatorInfo(ISettingCollection settings)
        {
            if (settings != null)
            {
                // When "line" is not set it stays 0, which selects the type-and-country region.
                m_Line = settings.Get<int>("line", m_Line);
            }
        }

        public int Line
        {
            get
            {
                return m_Line;
            }
        }
    }
}
