#region Using directives

using System;

#endregion

namespace CaldaVel.MiteTia.Devices2
{
	/// <summary>
	/// Contains settings used by the CaldaVel HID reader.
	/// </summary>
	internal sealed class ARHReaderSettings : CaldaVel.Common.IConfigurable
	{
		#region Private variables

		private const int DefaultCaptureDelay = 250;
		private const string DefaultCertificateDirectory = @"[CommonApplicationData]\AssureTec\MiteTia\Certificates";
		/// <summary>
		/// A semicolon-separated list of extensions, given without leading dots.
		/// </summary>
		private const string DefaultCertificateTypes = "cer;crl;crt;cvcert;der";
		private const bool DefaultDetectDarkDocuments = false;
		private const int DefaultDetectionInterval = 400;
		private const bool DefaultEnableEnhancedUV = true;
		private const bool DefaultEnableLogging = false;
		private const bool DefaultEnableUVWarming = false;
		private const bool DefaultReadMrz = true;
        private const bool DefaultMeasuredResolution = true;

		#endregion

		/// <summary>
		/// Initializes a new instance of the <see cref="ARHReaderSettings"/> class.
		/// </summary>
		/// <param name="readerType">Type of the reader.</param>
		public ARHReaderSettings( ARHReaderType readerType )
		{
			// Defaults are set here so every property holds a usable value when LoadConfigData is
			// never called or a key is absent.
			CaptureDelay = DefaultCaptureDelay;
			CaptureSettings = new ARHCaptureSettingCollection();
			// The directory is stored already resolved, so any comparison against the default must
			// resolve it the same way.
			CertificateDirectory = CaldaVel.Common.AbsolutePath.GetAbsolutePath( DefaultCertificateDirectory );
			CertificateTypes = DefaultCertificateTypes;
			Cropping = new ARHCroppingSettings();
			DetectDarkDocuments = DefaultDetectDarkDocuments;
			DetectionInterval = DefaultDetectionInterval;
			EnableEnhancedUV = DefaultEnableEnhancedUV;
			EnableLogging = DefaultEnableLogging;
			EnableUVWarming = DefaultEnableUVWarming;
			ImageAdjustments = new ARHImageAdjustmentCollection();
			ReaderType = readerType;
			ReadMrz = DefaultReadMrz;
            MeasuredResolution = DefaultMeasuredResolution;
		}

		#region Properties

        /// <summary>
		/// Gets the capture delay.
		/// </summary>
		/// <value>The capture delay.</value>
		public int CaptureDelay { get; private set; }

		/// <summary>
		/// Gets the capture settings.
		/// </summary>
		/// <value>The capture settings.</value>
		public ARHCaptureSettingCollection CaptureSettings { get; private set; }

		/// <summary>
		/// Gets the certificate directory.
		/// </summary>
		/// <value>The certificate directory.</value>
		public string CertificateDirectory { get; private set; }

		/// <summary>
		/// Gets the certificate types.
		/// </summary>
		/// <value>The certificate types.</value>
		public string CertificateTypes { get; private set; }

		/// <summary>
		/// Gets the cropping.
		/// </summary>
		/// <value>The cropping.</value>
		public ARHCroppingSettings Cropping { get; private set; }

		/// <summary>
		/// Gets a value indicating whether [detect dark documents].
		/// </summary>
		/// <value><c>true</c> if [detect dark documents]; otherwise, <c>false</c>.</value>
		public bool DetectDarkDocuments { get; private set; }

		/// <summary>
		/// Gets the detection interval.
		/// </summary>
		/// <value>The detection interval.</value>
		public int DetectionInterval { get; private set; }

		/// <summary>
		/// Gets a value indicating whether [enable enhanced UV].
		/// </summary>
		/// <value><c>true</c> if [enable enhanced UV]; otherwise, <c>false</c>.</value>
		public bool EnableEnhancedUV { get; private set; }

        /// <summary>
		/// Gets a value indicating whether [measured resolution].
		/// </summary>
		/// <value><c>true</c> if [measured resolution]; otherwise, <c>false</c>.</value>
		public bool MeasuredResolution { get; private set; }

		/// <summary>
		/// Gets a value indicating whether [enable logging].
		/// </summary>
		/// <value><c>true</c> if [enable logging]; otherwise, <c>false</c>.</value>
		public bool EnableLogging { get; private set; }

		/// <summary>
		/// Gets a value indicating whether [enable UV warming].
		/// </summary>
		/// <value><c>true</c> if [enable UV warming]; otherwise, <c>false</c>.</value>
		public bool EnableUVWarming { get; private set; }

		/// <summary>
		/// Gets the image adjustments.
		/// </summary>
		/// <value>The image adjustments.</value>
		public ARHImageAdjustmentCollection ImageAdjustments { get; private set; }

		/// <summary>
		/// Gets the type of the reader.
		/// </summary>
		/// <value>The type of the reader.</value>
		public ARHReaderType ReaderType { get; private set; }

		/// <summary>
		/// Gets a value indicating whether [read MRZ].
		/// </summary>
		/// <value><c>true</c> if [read MRZ]; otherwise, <c>false</c>.</value>
		public bool ReadMrz { get; private set; }

		#endregion

		#region IConfigurable Members

		/// <summary>
		/// Loads the config data.
		/// </summary>
		/// <param name="node">The config node.</param>
		public void LoadConfigData( CaldaVel.Common.ConfigurationNode node )
		{
			// Each setting is logged only when it differs from its default. The booleans test
			// their non-default state directly: detectDarkDocuments logs when true,
			// enableEnhancedUV and readMrz log when false.
			CaptureDelay = node.GetInt32( "captureDelay", DefaultCaptureDelay );
			if ( CaptureDelay != DefaultCaptureDelay )
				CaldaVel.Common.Log.Info( "    Capture delay = {0}", CaptureDelay );

			CertificateDirectory = CaldaVel.Common.AbsolutePath.GetAbsolutePath( node.GetString( "certificateDirectory", DefaultCertificateDirectory ) );
			// The default is resolved through GetAbsolutePath before comparing, matching how
			// CertificateDirectory is stored. An unresolved default would never compare equal, so
			// it would always log.
			if ( CertificateDirectory != CaldaVel.Common.AbsolutePath.GetAbsolutePath( DefaultCertificateDirectory ) )
				CaldaVel.Common.Log.Info( "    Certificate directory = '{0}'", CertificateDirectory );

			CertificateTypes = node.GetString( "certificateTypes", DefaultCertificateTypes );
			// This is an exact string comparison. The same extensions in another order, or with
			// different case, count as changed and are logged.
			if ( CertificateTypes != DefaultCertificateTypes )
				CaldaVel.Common.Log.Info( "    Certificate types = '{0}'", CertificateTypes );

			DetectDarkDocuments = node.GetBoolean( "detectDarkDocuments", DefaultDetectDarkDocuments );
			if ( DetectDarkDocuments )
				CaldaVel.Common.Log.Info( "    Detect dark documents = {0}", DetectDarkDocuments );

			DetectionInterval = node.GetInt32( "detectionInterval", DefaultDetectionInterval );
			if ( DetectionInterval != DefaultDetectionInterval )
				CaldaVel.Common.Log.Info( "    Detection interval = {0}", DetectionInterval );

			// The device section is chosen by the reader type's enum name, so a `devices/device`
			// element applies only when its readerType attribute matches that name exactly.
			// ReaderType is fixed in the constructor, so every load reads the same device element.
			string xpath = string.Format( "devices/device[@readerType='{0}']", ReaderType );
			CaldaVel.Common.ConfigurationNode settings = node[xpath];

			// Capture settings, cropping and image adjustments load only when their element exists
			// under the device node. Otherwise they keep the empty or default objects built in the
			// constructor.
			if ( settings[ "captureSettings", false ] != null )
				CaptureSettings.LoadConfigData( settings[ "captureSettings" ] );

			if ( settings[ "cropping", false ] != null )
				Cropping.LoadConfigData( settings[ "cropping" ] );

			// EnableEnhancedUV, MeasuredResolution and image adjustments come from the device
			// node. The other scalar settings are read from the root node passed in.
			EnableEnhancedUV = settings.GetBoolean( "enableEnhancedUV", DefaultEnableEnhancedUV );
			if ( !EnableEnhancedUV )
				CaldaVel.Common.Log.Info( "    Enable enhanced UV = {0}", EnableEnhancedUV );

            // The key is read as written, with a leading capital, unlike the camelCase keys around
            // it. This value is logged on every load, not only when it differs from its default.
            MeasuredResolution = settings.GetBoolean("MeasuredResolution", DefaultMeasuredResolution);
            CaldaVel.Common.Log.Info("    Measured Resolution = {0}", MeasuredResolution);

			if ( settings[ "imageAdjustments", false ] != null )
				ImageAdjustments.LoadConfigData( settings[ "imageAdjustments" ] );

			// These last three settings are read from the root node again, not from the device
			// node above. Their log lines therefore follow the device-specific ones.
			EnableLogging = node.GetBoolean( "enableLogging", DefaultEnableLogging );
			if ( EnableLogging )
				CaldaVel.Common.Log.Info( "    Enable logging = {0}", EnableLogging );

			EnableUVWarming = node.GetBoolean( "enableUVWarming", DefaultEnableUVWarming );
			if ( EnableUVWarming )
				CaldaVel.Common.Log.Info( "    Enable UV warming = {0}", EnableUVWarming );

			ReadMrz = node.GetBoolean( "readMrz", DefaultReadMrz );
			if ( !ReadMrz )
				CaldaVel.Common.Log.Info( "    Read MRZ = {0}", ReadMrz );
		}

		/// <summary>
		/// Saves the config data.
		/// </summary>
		/// <param name="node">The config node.</param>
		public void SaveConfigData( CaldaVel.Common.ConfigurationNode node )
		{
			// These settings are load-only. Persisting through this method throws
			// NotSupportedException.
			throw new NotSupportedException();
		}

		#endregion
	}

	/// <summary>
	/// Contains capture settings for a specific lighting condition.
	/// </summary>
	internal sealed class ARHCaptureSetting : CaldaVel.Common.IConfigurable
	{
		#region Private variables

		private const double DefaultBrightness = 0.0;
		private const double DefaultContrast = 0.0;
		private const double DefaultSaturation = 0.0;

		#endregion

		/// <summary>
		/// Initializes a new instance of the <see cref="ARHCaptureSetting"/> class.
		/// </summary>
		public ARHCaptureSetting()
		{
			Brightness = DefaultBrightness;
			Contrast = DefaultContrast;
			Gamma = new ARHGammaSettings();
			Saturation = DefaultSaturation;
		}

		#region Properties

		/// <summary>
		/// Gets the brightness.
		/// </summary>
		/// <value>The brightness.</value>
		public double Brightness { get; private set; }

		/// <summary>
		/// Gets the contrast.
		/// </summary>
		/// <value>The contrast.</value>
		public double Contrast { get; private set; }

		/// <summary>
		/// Gets the gamma.
		/// </summary>
		/// <value>The gamma.</value>
		public ARHGammaSettings Gamma { get; private set; }

		/// <summary>
		/// Gets a value indicating whether this instance is default.
		/// </summary>
		/// <value><c>true</c> if this instance is default; otherwise, <c>false</c>.</value>
		public bool IsDefault
		{
			// Exact double equality is used. A value written as 0 or 0.0 in configuration parses
			// to 0.0 and still counts as default.
			get	{ return Brightness == DefaultBrightness && Contrast == DefaultContrast && Gamma.IsDefault && Saturation == DefaultSaturation; }
		}

		/// <summary>
		/// Gets the saturation.
		/// </summary>
		/// <value>The saturation.</value>
		public double Saturation { get; private set; }

		#endregion

		#region IConfigurable Members

		/// <summary>
		/// Loads the config data.
		/// </summary>
		/// <param name="node">The config node.</param>
		public void LoadConfigData( CaldaVel.Common.ConfigurationNode node )
		{
			Brightness = node.GetDouble( "brightness", DefaultBrightness );
			if ( Brightness != DefaultBrightness )
				CaldaVel.Common.Log.Info( "      Brightness = {0:F2}", Brightness );

			Contrast = node.GetDouble( "contrast", DefaultContrast );
			if ( Contrast != DefaultContrast )
				CaldaVel.Common.Log.Info( "      Contrast = {0:F2}", Contrast );

			// Gamma keeps its zero defaults when no gamma element is present.
			if ( node[ "gamma", false ] != null )
				Gamma.LoadConfigData( node[ "gamma" ] );

			Saturation = node.GetDouble( "saturation", DefaultSaturation );
			if ( Saturation != DefaultSaturation )
				CaldaVel.Common.Log.Info( "      Saturation = {0:F2}", Saturation );

			// IsDefault is checked only after all values, including gamma, have been loaded, so
			// "[Default]" reflects the final state.
			if ( IsDefault )
				CaldaVel.Common.Log.Info( "      [Default]" );
		}

		/// <summary>
		/// Saves the config data.
		/// </summary>
		/// <param name="node">The config node.</param>
		public void SaveConfigData( CaldaVel.Common.ConfigurationNode node )
		{
			// Capture settings are load-only, like the reader settings that own them.
			throw new NotSupportedException();
		}

		#endregion
	}

	/// <summary>
	/// Contains a collection of <see cref="ARHCaptureSetting"/> objects.
	/// </summary>
	internal sealed class ARHCaptureSettingCollection : System.Collections.ICollection, CaldaVel.Common.IConfigurable
	{
		/// <summary>
		/// Keys are LightSpectrum values and values are ARHCaptureSetting. Lookup is a linear
		/// search, which suits the few lighting entries one device defines.
		/// </summary>
		private System.Collections.Specialized.ListDictionary m_CaptureSettings;

		/// <summary>
		/// Initializes a new instance of the <see cref="ARHCaptureSettingCollection"/> class.
		/// </summary>
		public ARHCaptureSettingCollection()
		{
			m_CaptureSettings = new System.Collections.Specialized.ListDictionary();
		}

		#region ICollection Members

		/// <summary>
		/// Copies the elements of the <see cref="ICollection"/> to an <see cref="Array"/>, starting at a particular <see cref="Array"/> index.
		/// </summary>
		/// <param name="array">The one-dimensional <see cref="Array"/> that is the destination of the elements copied from <see cref="ICollection"/>. The <see cref="Array"/> must have zero-based indexing.</param>
		/// <param name="index">The zero-based index in <paramref name="array"/> at which copying begins.</param>
		public void CopyTo( Array array, int index )
		{
			// ListDictionary copies DictionaryEntry items, so the target array must accept
			// DictionaryEntry, not ARHCaptureSetting.
			m_CaptureSettings.CopyTo( array, index );
		}

		/// <summary>
		/// Gets the number of elements contained in the <see cref="ICollection"/>.
		/// </summary>
		/// <returns>The number of elements contained in the <see cref="ICollection"/>.</returns>
		public int Count
		{
			get { return m_CaptureSettings.Count; }
		}

		/// <summary>
		/// Gets a value indicating whether access to the <see cref="ICollection"/> is synchronized (thread safe).
		/// </summary>
		/// <returns>true if access to the <see cref="ICollection"/> is synchronized (thread safe); otherwise, false.</returns>
		public bool IsSynchronized
		{
			// ListDictionary is not synchronized. Callers sharing this collection across threads
			// must lock on SyncRoot themselves.
			get { return m_CaptureSettings.IsSynchronized; }
		}

		/// <summary>
		/// Gets an object that can be used to synchronize access to the <see cref="ICollection"/>.
		/// </summary>
		/// <returns>An object that can be used to synchronize access to the <see cref="ICollection"/>.</returns>
		public object SyncRoot
		{
			get { return m_CaptureSettings.SyncRoot; }
		}

		/// <summary>
		/// Returns an enumerator that can iterate through a collection.
		/// </summary>
		/// <returns>
		/// An <see cref="IEnumerator"/> that can be used to iterate through the collection.
		/// </returns>
		public System.Collections.IEnumerator GetEnumerator()
		{
			// The enumerator yields DictionaryEntry pairs, with the spectrum as Key and the
			// setting as Value.
			return m_CaptureSettings.GetEnumerator();
		}

		#endregion

		#region IConfigurable Members

		/// <summary>
		/// Loads the config data.
		/// </summary>
		/// <param name="node">The config node.</param>
		public void LoadConfigData( CaldaVel.Common.ConfigurationNode node )
		{
			foreach ( CaldaVel.Common.ConfigurationNode capture in node.GetNodes( "captureSetting" ) )
			{
				// Entries with a missing or empty light attribute are skipped without a warning.
				// Note that this collection reads "@light", while the image adjustment collection
				// reads "@lighting".
				string lighting = capture.GetString( "@light", string.Empty );
				if ( !string.IsNullOrEmpty( lighting ) )
				{
					CaldaVel.MiteTia.Common.DocumentLighting.LightSpectrum spectrum;
					// Enum.TryParse with this overload is case-sensitive and also accepts a
					// numeric string. A number that names no defined spectrum still parses and
					// becomes a key.
					if ( Enum.TryParse( lighting, out spectrum ) )
					{
						// The header is logged before the setting loads, so its indented lines
						// appear beneath it.
						CaldaVel.Common.Log.Info( "    Capture settings ({0}):", lighting );

						ARHCaptureSetting setting = new ARHCaptureSetting();
						setting.LoadConfigData( capture );

						// ListDictionary.Add throws ArgumentException when the spectrum is already
						// present. Two entries with the same light, or a second call to
						// LoadConfigData, will throw, and entries added before the failure remain.
						m_CaptureSettings.Add( spectrum, setting );
					}
					else
						CaldaVel.Common.Log.Warning( "ARHReader:  Capture setting light ({0}) not valid", lighting );
				}
			}
		}

		/// <summary>
		/// Saves the config data.
		/// </summary>
		/// <param name="node">The config node.</param>
		public void SaveConfigData( CaldaVel.Common.ConfigurationNode node )
		{
			// The collection cannot be written back to configuration. Calling this method throws.
			throw new NotSupportedException();
		}

		#endregion

		#region Indexers

		/// <summary>
		/// Gets the <see cref="CaldaVel.MiteTia.Devices2.ARHCaptureSetting"/> with the specified lighting.
		/// </summary>
        public ARHCaptureSetting this[CaldaVel.MiteTia.Common.DocumentLighting.LightSpectrum light]
		{
			// ListDictionary returns null for a missing key, so a light with no configured entry
			// yields null rather than throwing. Callers must check for null.
			get	{ return (ARHCaptureSetting)m_CaptureSettings[light]; }
		}

		#endregion
	}

	/// <summary>
	/// Contains cropping settings.
	/// </summary>
	internal sealed class ARHCroppingSettings : CaldaVel.Common.IConfigurable
	{
		#region Private variables

		private const double DefaultBackgroundThreshold = 80.0;
		private const int DefaultMargin = 2;
		private const double DefaultOtsuFactor = 0.7;
		private const bool DefaultUseDevice = false;

		#endregion

		/// <summary>
		/// Initializes a new instance of the <see cref="ARHCroppingSettings"/> class.
		/// </summary>
		public ARHCroppingSettings()
		{
			BackgroundThreshold = DefaultBackgroundThreshold;
			Margin = DefaultMargin;
			OtsuFactor = DefaultOtsuFactor;
			UseDevice = DefaultUseDevice;
		}

		#region Properties

		/// <summary>
		/// Gets the background threshold.
		/// </summary>
		/// <value>The background threshold.</value>
		public double BackgroundThreshold { get; private set; }

		/// <summary>
		/// Gets a value indicating whether this instance is default.
		/// </summary>
		/// <value><c>true</c> if this instance is default; otherwise, <c>false</c>.</value>
		public bool IsDefault
		{
			// UseDevice alone makes the settings non-default, whatever the other three values are.
			get	{ return !UseDevice && BackgroundThreshold == DefaultBackgroundThreshold && Margin == DefaultMargin && OtsuFactor == DefaultOtsuFactor; }
		}

		/// <summary>
		/// Gets the margin.
		/// </summary>
		/// <value>The margin.</value>
		public int Margin { get; private set; }

		/// <summary>
		/// Gets the otsu factor.
		/// </summary>
		/// <value>The otsu factor.</value>
		public double OtsuFactor { get; private set; }

		/// <summary>
		/// Gets a value indicating whether to use device cropping.
		/// </summary>
		/// <value><c>true</c> if use device cropping; otherwise, <c>false</c>.</value>
		public bool UseDevice { get; private set; }

		#endregion

		#region IConfigurable Members

		/// <summary>
		/// Load the config data.
		/// </summary>
		/// <param name="node">The config node.</param>
		public void LoadConfigData( CaldaVel.Common.ConfigurationNode node )
		{
			// The header is logged on every load, even when every cropping value is default.
			// Indentation nests these lines under the capture settings header.
			CaldaVel.Common.Log.Info( "      Cropping settings:" );

			UseDevice = node.GetBoolean( "useDevice", DefaultUseDevice );
			if ( UseDevice )
				CaldaVel.Common.Log.Info( "        Use device = {0}", UseDevice );

			// With device cropping on, the software cropping values are not read and keep their
			// current values. On first load these are the constructor defaults.
			if ( !UseDevice )
			{
				BackgroundThreshold = node.GetDouble( "backgroundThreshold", DefaultBackgroundThreshold );
				if ( BackgroundThreshold != DefaultBackgroundThreshold )
					CaldaVel.Common.Log.Info( "        Background threshold = {0:F2}", BackgroundThreshold );

				Margin = node.GetInt32( "margin", DefaultMargin );
				if ( Margin != DefaultMargin )
					CaldaVel.Common.Log.Info( "        Margin = {0}", Margin );

				OtsuFactor = node.GetDouble( "otsuFactor", DefaultOtsuFactor );
				if ( OtsuFactor != DefaultOtsuFactor )
					CaldaVel.Common.Log.Info( "        Otsu factor = {0:F2}", OtsuFactor );
			}

			if ( IsDefault )
				CaldaVel.Common.Log.Info( "        [Default]" );
		}

		/// <summary>
		/// Saves the config data.
		/// </summary>
		/// <param name="node">The config node.</param>
		public void SaveConfigData( CaldaVel.Common.ConfigurationNode node )
		{
			// Cropping settings are load-only.
			throw new NotSupportedException();
		}

		#endregion
	}

	/// <summary>
	/// Contains gamma settings per color channel.
	/// </summary>
	internal sealed class ARHGammaSettings : CaldaVel.Common.IConfigurable
	{
		#region Private variables

		private const double DefaultBlue = 0.0;
		private const double DefaultGreen = 0.0;
		private const double DefaultRed = 0.0;

		#endregion

		/// <summary>
		/// Initializes a new instance of the <see cref="ARHGammaSettings"/> class.
		/// </summary>
		public ARHGammaSettings()
		{
			Blue = DefaultBlue;
			Green = DefaultGreen;
			Red = DefaultRed;
		}

		#region Properties

		/// <summary>
		/// Gets the blue gamma.
		/// </summary>
		/// <value>The blue gamma.</value>
		public double Blue { get; private set; }

		/// <summary>
		/// Gets the green gamma.
		/// </summary>
		/// <value>The green gamma.</value>
		public double Green { get; private set; }

		/// <summary>
		/// Gets a value indicating whether this instance is default.
		/// </summary>
		/// <value><c>true</c> if this instance is default; otherwise, <c>false</c>.</value>
		public bool IsDefault
		{
			// A channel counts as default only at exactly 0.0, the value the constructor assigns.
			get	{ return Blue == DefaultBlue && Green == DefaultGreen && Red == DefaultRed; }
		}

		/// <summary>
		/// Gets the red gamma.
		/// </summary>
		/// <value>The red gamma.</value>
		public double Red { get; private set; }

		#endregion

		#region IConfigurable Members

		/// <summary>
		/// Loads the config data.
		/// </summary>
		/// <param name="node">The config node.</param>
		public void LoadConfigData( CaldaVel.Common.ConfigurationNode node )
		{
			CaldaVel.Common.Log.Info( "      Gamma:" );

			Blue = node.GetDouble( "blue", DefaultBlue );
			if ( Blue != DefaultBlue )
				CaldaVel.Common.Log.Info( "        Blue = {0:F2}", Blue );

			Green = node.GetDouble( "green", DefaultGreen );
			if ( Green != DefaultGreen )
				CaldaVel.Common.Log.Info( "        Green = {0:F2}", Green );

			Red = node.GetDouble( "red", DefaultRed );
			if ( Red != DefaultRed )
				CaldaVel.Common.Log.Info( "        Red = {0:F2}", Red );

			if ( IsDefault )
				CaldaVel.Common.Log.Info( "        [Default]" );
		}

		/// <summary>
		/// Saves the config data.
		/// </summary>
		/// <param name="node">The config node.</param>
		public void SaveConfigData( CaldaVel.Common.ConfigurationNode node )
		{
			// Gamma settings are load-only.
			throw new NotSupportedException();
		}

		#endregion
	}

    /// <summary>
	/// Contains image adjustments for a specific lighting.
	/// </summary>
	internal sealed class CalrefenImageAdjustment : CaldaVel.Common.IConfigurable
	{
		#region Private variables

		private const float DefaultBrightness = 0.0f;
		private const float DefaultContrast = 0.0f;
		/// <summary>
		/// Gamma defaults to 1.0 here, while ARHGammaSettings treats 0.0 as its default. IsDefault
		/// depends on this value.
		/// </summary>
		private const float DefaultGamma = 1.0f;
		private const float DefaultSaturation = 0.0f;

		#endregion

		/// <summary>
		/// Initializes a new instance of the <see cref="CalrefenImageAdjustment"/> class.
		/// </summary>
		public CalrefenImageAdjustment()
		{
			Brightness = DefaultBrightness;
			Contrast = DefaultContrast;
			Gamma = DefaultGamma;
			Saturation = DefaultSaturation;
		}

		#region Properties

		/// <summary>
		/// Gets the brightness.
		/// </summary>
		/// <value>The brightness.</value>
		public float Brightness { get; private set; }

		/// <summary>
		/// Gets the contrast.
		/// </summary>
		/// <value>The contrast.</value>
		public float Contrast { get; private set; }

		/// <summary>
		/// Gets the gamma.
		/// </summary>
		/// <value>The gamma.</value>
		public float Gamma { get; private set; }

		/// <summary>
		/// Gets a value indicating whether this instance is default.
		/// </summary>
		/// <value><c>true</c> if this instance is default; otherwise, <c>false</c>.</value>
		public bool IsDefault
		{
			get	{ return Brightness == DefaultBrightness && Contrast == DefaultContrast && Gamma == DefaultGamma && Saturation == DefaultSaturation; }
		}

		/// <summary>
		/// Gets the saturation.
		/// </summary>
		/// <value>The saturation.</value>
		public float Saturation { get; private set; }

		#endregion

		#region IConfigurable Members

		/// <summary>
		/// Loads the config data.
		/// </summary>
		/// <param name="node">The config node.</param>
		public void LoadConfigData( CaldaVel.Common.ConfigurationNode node )
		{
			// Values are read as double and narrowed to float. For example, 0.1 becomes
			// 0.100000001f, while 1.0 converts exactly to 1.0f. Comparisons against the float
			// defaults in IsDefault therefore stay exact for whole-number inputs.
			Brightness = (float)node.GetDouble( "brightness", DefaultBrightness );
			// Unlike the other settings classes, every value here is logged on each load, and no
			// "[Default]" line is written.
			CaldaVel.Common.Log.Info( "      Brightness = {0:F2}", Brightness );
            
            Contrast = (float)node.GetDouble( "contrast", DefaultContrast );
			CaldaVel.Common.Log.Info( "      Contrast = {0:F2}", Contrast );

			Gamma = (float)node.GetDouble( "gamma", DefaultGamma );
			CaldaVel.Common.Log.Info( "      Gamma = {0:F2}", Gamma );

			Saturation = (float)node.GetDouble( "saturation", DefaultSaturation );
			CaldaVel.Common.Log.Info( "      Saturation = {0:F2}", Saturation );
		}

		/// <summary>
		/// Saves the config data.
		/// </summary>
		/// <param name="node">The config node.</param>
		public void SaveConfigData( CaldaVel.Common.ConfigurationNode node )
		{
			// Image adjustments are load-only.
			throw new NotSupportedException();
		}

		#endregion
	}

	/// <summary>
	/// Contains a collection of <see cref="CalrefenImageAdjustment"/> objects.
	/// </summary>
	internal sealed class CalrefenImageAdjustmentCollection : System.Collections.ICollection, CaldaVel.Common.IConfigurable
	{
		private System.Collections.Specialized.ListDictionary m_ImageAdjustments;

		/// <summary>
		/// Initializes a new instance of the <see cref="CalrefenImageAdjustmentCollection"/> class.
		/// </summary>
		public CalrefenImageAdjustmentCollection()
		{
			m_ImageAdjustments = new System.Collections.Specialized.ListDictionary();
		}

		#region ICollection Members

		/// <summary>
		/// Copies the elements of the <see cref="ICollection"/> to an <see cref="Array"/>, starting at a particular <see cref="Array"/> index.
		/// </summary>
		/// <param name="array">The one-dimensional <see cref="Array"/> that is the destination of the elements copied from <see cref="ICollection"/>. The <see cref="Array"/> must have zero-based indexing.</param>
		/// <param name="index">The zero-based index in <paramref name="array"/> at which copying begins.</param>
		public void CopyTo( Array array, int index )
		{
			// Elements are copied as DictionaryEntry items keyed by LightSpectrum.
			m_ImageAdjustments.CopyTo( array, index );
		}

		/// <summary>
		/// Gets the number of elements contained in the <see cref="ICollection"/>.
		/// </summary>
		/// <returns>The number of elements contained in the <see cref="ICollection"/>.</returns>
		public int Count
		{
			get { return m_ImageAdjustments.Count; }
		}

		/// <summary>
		/// Gets a value indicating whether access to the <see cref="ICollection"/> is synchronized (thread safe).
		/// </summary>
		/// <returns>true if access to the <see cref="ICollection"/> is synchronized (thread safe); otherwise, false.</returns>
		public bool IsSynchronized
		{
			get { return m_ImageAdjustments.IsSynchronized; }
		}

		/// <summary>
		/// Gets an object that can be used to synchronize access to the <see cref="ICollection"/>.
		/// </summary>
		/// <returns>An object that can be used to synchronize access to the <see cref="ICollection"/>.</returns>
		public object SyncRoot
		{
			get { return m_ImageAdjustments.SyncRoot; }
		}

		/// <summary>
		/// Returns an enumerator that can iterate through a collection.
		/// </summary>
		/// <returns>
		/// An <see cref="IEnumerator"/> that can be used to iterate through the collection.
		/// </returns>
		public System.Collections.IEnumerator GetEnumerator()
		{
			return m_ImageAdjustments.GetEnumerator();
		}

		#endregion

		#region IConfigurable Members

		/// <summary>
		/// Loads the config data.
		/// </summary>
		/// <param name="node">The config node.</param>
		public void LoadConfigData( CaldaVel.Common.ConfigurationNode node )
		{
			foreach ( CaldaVel.Common.ConfigurationNode imageAdjustment in node.GetNodes( "imageAdjustment" ) )
			{
				// Entries are keyed by the "@lighting" attribute. Missing or empty values are
				// skipped silently.
				string lighting = imageAdjustment.GetString( "@lighting", string.Empty );
				if ( !string.IsNullOrEmpty( lighting ) )
				{
					CaldaVel.MiteTia.Common.DocumentLighting.LightSpectrum spectrum;
                    if ( Enum.TryParse( lighting, out spectrum ) )
					{
						// The header is logged first so the four value lines appear indented
						// beneath it.
						CaldaVel.Common.Log.Info( "    ImageAdjustments ({0}):", lighting );

						CalrefenImageAdjustment adjustment = new CalrefenImageAdjustment();
						adjustment.LoadConfigData( imageAdjustment );

						// A repeated lighting value makes Add throw ArgumentException, leaving
						// earlier entries in place.
						m_ImageAdjustments.Add( spectrum, adjustment );
					}
					else
						CaldaVel.Common.Log.Warning( "CalrefenReader:  Image adjustment lighting ({0}) not valid", lighting );
				}
			}
		}

		/// <summary>
		/// Saves the config data.
		/// </summary>
		/// <param name="node">The config node.</param>
		public void SaveConfigData( CaldaVel.Common.ConfigurationNode node )
		{
			// The collection cannot be written back to configuration.
			throw new NotSupportedException();
		}

		#endregion

		#region Indexers

		/// <summary>
		/// Gets the <see cref="CaldaVel.MiteTia.Devices2.CalrefenImageAdjustment"/> with the specified lighting.
		/// </summary>
		public CalrefenImageAdjustment this[CaldaVel.MiteTia.Common.DocumentLighting.LightSpectrum lighting]
		{
			// A lighting value with no entry returns null.
			get	{ return (CalrefenImageAdjustment)m_ImageAdjustments[lighting]; }
		}

		#endregion
	}
}
