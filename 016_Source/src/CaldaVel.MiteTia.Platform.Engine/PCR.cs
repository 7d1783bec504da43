/*
 * Turns per-field settings into small read-only info objects and uses them to fill document fields
 * or rework images. The three kinds of work are a fixed value, OCR text from a document region,
 * and a cleaned string. Each extractor, processor or formatter builds its info object from the
 * settings passed at the time of the call, so settings are read again for every field. The OCR
 * extractor keeps a table mapping font names to per-resolution font files. It picks the file
 * nearest the clip's DPI, rescales the clip when needed, runs a recognition engine shared by all
 * instances, and maps character boxes back to clip coordinates. The saturate processor splits an
 * image into hue, lightness and saturation planes, thresholds the last two, and rebuilds a colour
 * bitmap.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.Drawing;
using System.Collections;
using System.Timers;

using CaldaVel.Common;
using CaldaVel.MiteTia.DocumentLibrary;
using CaldaVel.MiteTia.DocumentAudit;
using CaldaVel.MiteTia.SDK.TransactionDocument;

using CaldaVel.Common.Imaging;
using CaldaVel.Common.Imaging.Ocr.Pcr;

namespace CaldaVel.MiteTia.Platform.Engine
{
	#region PCRExtractorInfo
	/// <summary>
	/// Holds OCR options read once from a settings collection. With null settings every property
	/// keeps its field initializer. With settings present, the defaults passed to Get apply
	/// instead, and some of them differ from the initializers.
	/// </summary>
	internal sealed class PCRExtractorInfo
	{
		public PCRExtractorInfo(ISettingCollection settings)
		{
			if (settings != null)
			{
				m_OrientationAngle = settings.Get<double>("orientationAngle", 0);
				m_Inverted = settings.Get<bool>("inverted", false);
				m_RemoveGarbage = settings.Get<bool>("removeGarbage", false);
				m_RemoveTexture = settings.Get<bool>("removeTexture", false);
				m_BalancedMode = settings.Get<bool>("BalancedMode", false);
                m_FastMode = settings.Get<bool>("FastMode", false);
				// The default is the field's current value, false, so an absent key leaves
				// detection off.
				m_DetectMissingSpaces = settings.Get<bool>("detectMissingSpaces", m_DetectMissingSpaces);

				m_AlternateRegion = settings.Get<CaldaVel.MiteTia.DocumentLibrary.Region>("alternateRegionID", null);
				m_LanguageType = settings.Get<PCRLanguageTypeEnum>("languageType", PCRLanguageTypeEnum.UserDefined);

				// Only one of TextFormat and LanguageName is filled: TextFormat for the TextFormat
				// type, and LanguageName for any other type except Autodetect. With Autodetect
				// both keep their initial values, null and empty.
				if (m_LanguageType == PCRLanguageTypeEnum.TextFormat)
				{
					// The textFormat sub-collection is fetched without a default, so whatever Get
					// returns for a missing key goes straight to the TextFormat constructor.
					m_TextFormat = new CaldaVel.Common.Imaging.Ocr.Pcr.TextFormat(settings.Get<ISettingCollection>("textFormat"));
				}
				else if (m_LanguageType != PCRLanguageTypeEnum.Autodetect)
				{
					m_LanguageName = settings.Get<string>("LanguageName", String.Empty);
				}

				// The default here is the field's current value, so an absent Omnifont key leaves
				// it true.
				m_Omnifont = settings.Get<bool>("Omnifont", m_Omnifont);
				m_FontName = settings.Get<string>("FontName", String.Empty);

				// With settings present, a missing Method key gives DotMatrix. The Impact
				// initializer applies only when settings are null.
				m_TextType = settings.Get<PCRTextType>("Method", PCRTextType.DotMatrix);
				m_Case = settings.Get<PCRCharacterCase>("Case", PCRCharacterCase.Upper);

				m_OneWord = settings.Get<bool>("OneWord", false);
				m_OneLine = settings.Get<bool>("OneLine", false);

				m_AllowSuperscript = settings.Get<bool>("Superscript", false);
				m_AllowSubscript = settings.Get<bool>("Subscript", false);
				m_AllowItalic = settings.Get<bool>("Italic", false);
				m_AllowHyphenation = settings.Get<bool>("Hyphen", false);
			}
		}

		public Double OrientationAngle
		{
			get
			{
				return m_OrientationAngle;
			}
		}

		public Boolean Inverted
		{
			get
			{
				return m_Inverted;
			}
		}

		public Boolean RemoveGarbage
		{
			get
			{
				return m_RemoveGarbage;
			}
		}

		public Boolean RemoveTexture
		{
			get
			{
				return m_RemoveTexture;
			}
		}

		public Boolean BalancedMode
		{
			get
			{
				return m_BalancedMode;
			}
		}

        public Boolean FastMode
        {
            get
            {
                return m_FastMode;
            }
        }

		public Boolean DetectMissingSpaces
		{
			get
			{
				return m_DetectMissingSpaces;
			}
		}

		public PCRLanguageTypeEnum LanguageType
		{
			get
			{
				return m_LanguageType;
			}
		}

		public String LanguageName
		{
			get
			{
				return m_LanguageName;
			}
		}

		public TextFormat TextFormat
		{
			get
			{
				return m_TextFormat;
			}
		}

		public Boolean Omnifont
		{
			get
			{
				return m_Omnifont;
			}
		}

		public String FontName
		{
			get
			{
				return m_FontName;
			}
		}

		public PCRTextType TextType
		{
			get
			{
				return m_TextType;
			}
		}

		public PCRCharacterCase Case
		{
			get
			{
				return m_Case;
			}
		}

		public Boolean OneWord
		{
			get
			{
				return m_OneWord;
			}
		}

		public Boolean OneLine
		{
			get
			{
				return m_OneLine;
			}
		}

		public Boolean AllowSuperscript
		{
			get
			{
				return m_AllowSuperscript;
			}
		}

		public Boolean AllowSubscript
		{
			get
			{
				return m_AllowSubscript;
			}
		}

		public Boolean AllowItalic
		{
			get
			{
				return m_AllowItalic;
			}
		}

		public Boolean AllowHyphenation
		{
			get
			{
				return m_AllowHyphenation;
			}
		}

		public CaldaVel.MiteTia.DocumentLibrary.Region AlternateRegion
		{
			get
			{
				return m_AlternateRegion;
			}
		}

		private Double m_OrientationAngle = 0;
		private Boolean m_Inverted = false;
		private Boolean m_RemoveGarbage = false;
		private Boolean m_RemoveTexture = false;
		private Boolean m_BalancedMode = false;
        private Boolean m_FastMode = false;
		private Boolean m_DetectMissingSpaces = false;
		private CaldaVel.MiteTia.DocumentLibrary.Region m_AlternateRegion = null;
		private PCRLanguageTypeEnum m_LanguageType = PCRLanguageTypeEnum.UserDefined;
		private String m_LanguageName = String.Empty;
		private TextFormat m_TextFormat = null;
		private Boolean m_Omnifont = true;
		private String m_FontName = String.Empty;
		private PCRTextType m_TextType = PCRTextType.Impact;
		private PCRCharacterCase m_Case = PCRCharacterCase.Upper;
		private Boolean m_OneWord = false;
		private Boolean m_OneLine = false;
		private Boolean m_AllowSuperscript = false;
		private Boolean m_AllowSubscript = false;
		private Boolean m_AllowItalic = false;
		private Boolean m_AllowHyphenation = false;
	}
	#endregion

	#region PredefinedFieldExtractor
	/// <summary>
	/// Field extractor that writes a configured constant into the field without looking at any
	/// image, so QueueCaptures has nothing to queue.
	/// </summary>
	[System.Reflection.Obfuscation(Exclude = true)]
	internal sealed class PredefinedFieldExtractor : IFieldExtractor
	{
		public PredefinedFieldExtractor(ISettingCollection settings)
		{
		}

		public void QueueCaptures(IDocument document, Field libraryField)
		{
		}

		public void ExtractField(IDocument document, DocumentField documentField, IAuditEntry audit)
		{
			// The value is read from the library field's processor settings on every call. With no
			// predefinedValue key the field gets an empty string.
			PredefinedFieldExtractorInfo info = new PredefinedFieldExtractorInfo(documentField.LibraryField.Processor.Settings);

			documentField.Value = info.PredefinedValue;
			// Reliability is always 1.0, whatever the configured value is, including an empty one.
			documentField.Reliability = 1.0;
			documentField.DataSource = DocumentDataSource.Predefined;
		}
	}
	#endregion

	#region PredefinedFieldExtractorInfo
	internal sealed class PredefinedFieldExtractorInfo
	{
		public PredefinedFieldExtractorInfo(ISettingCollection settings)
		{
			if (settings != null)
			{
				m_PredefinedValue = settings.Get<String>("predefinedValue", m_PredefinedValue);
			}
		}

		public String PredefinedValue
		{
			get
			{
				return m_PredefinedValue;
			}
		}

		private String m_PredefinedValue = String.Empty;
	}
	#endregion

	#region RSOcrExtractor
	/// <summary>
	/// OCR extractor over one recognition engine held in static fields and shared by every
	/// instance. Each successful construction adds one to a static reference count and each Dispose
	/// takes one away. The engine is released when the count reaches zero. The font table, by
	/// contrast, belongs to each instance.
	/// </summary>
	[System.Reflection.Obfuscation(Exclude = true)]
	internal sealed class RSOcrExtractor : IFieldExtractor, IDisposable
	{
		public RSOcrExtractor(ISettingCollection settings)
		{
			try
			{
				if (settings != null)
				{
					// Each entry in the fonts collection has a name and a files collection of
					// resolution/name pairs. The result is m_FontTable, which maps an upper-cased
					// font name to a Hashtable from Single resolution to font file name.
					foreach (ISetting fontSetting in settings.Get<ISettingCollection>("fonts"))
					{
						ISettingCollection fontCollection = (ISettingCollection)fontSetting.Value;

						Hashtable resTable = new Hashtable();

						foreach (ISetting fileSetting in fontCollection.Get<ISettingCollection>("files"))
						{
							ISettingCollection fileCollection = (ISettingCollection)fileSetting.Value;

							// Hashtable.Add throws on a repeated resolution within one font. The
							// catch below wraps that error like any other load failure.
							resTable.Add(fileCollection.Get<Single>("resolution"), fileCollection.Get<String>("name"));
						}

						// Fonts with no files are left out of the table, so MatchFont treats them
						// as undefined.
						if (resTable.Count > 0)
						{
							// The name is upper-cased so MatchFont can look it up without regard
							// to case. Two fonts whose names differ only in case make Add throw.
							m_FontTable.Add(fontCollection.Get<String>("name").ToUpper(), resTable);
						}
					}
				}

				// LoadEngine builds the engine only when no shared one exists yet, so later
				// instances reuse it.
				LoadEngine();
			}
			catch (Exception ex)
			{
				// Suppressing finalization here keeps the finalizer from calling Dispose and
				// decrementing a count this instance never incremented.
				GC.SuppressFinalize(this);
				throw new CaldaVelException(ex, "RSOcrExtractor:  Failed to load OCR engine", ex);
			}

			// The count is raised only after the table and engine are ready, so a failed
			// construction leaves it unchanged.
			m_RefCount += 1;
		}

		~RSOcrExtractor()
		{
			this.Dispose();
		}

		public void Dispose()
		{
			m_RefCount -= 1;

            // Only the last holder disposes the engine. Setting m_Engine to null lets a later
            // construction build a fresh one.
            if (m_RefCount == 0 && m_Engine != null)
            {
                m_Engine.Dispose();
                m_Engine = null;
            }

			GC.SuppressFinalize(this);
		}

		#region IFieldExtractor Members
		public void QueueCaptures(IDocument document, Field libraryField)
		{

		}

		/// <summary>
		/// Reads the field's region, runs OCR on it with the profile from the field's processor
		/// settings, and copies the text, value, confidence and box to the field. A missing region
		/// is recorded in the audit and leaves the field untouched.
		/// </summary>
		public void ExtractField(IDocument document, DocumentField documentField, IAuditEntry audit)
		{
			DocumentRegion region = document.GetRegion(documentField.LibraryField.Region);
			audit.SetPropertyValue(Audit.IsNull, region == null);

			if (region == null)
				return;

			RSOcrExtractorInfo info = new RSOcrExtractorInfo(documentField.LibraryField.Processor.Settings);

			DocumentRegionText regionText = Extract(region.Bitmap, info, region.ClipRectangle);

			// The region's RegionOfInterest is replaced by the union of recognised character boxes
			// in clip pixels. It is empty when nothing was recognised.
			region.RegionOfInterest = regionText.Rectangle;

			documentField.Text = regionText;
			documentField.Value = regionText.Text;
			documentField.RegionOfInterest = regionText.Rectangle;
			documentField.Reliability = regionText.Confidence;

			// Indicate which technology gathered this data and what we used to create it from
			documentField.DataSource = DocumentDataSource.OCR;
			// The region is added to References as the source that produced this value.
			documentField.References.Add(region);
		}
		#endregion


		private void LoadEngine()
		{
			if (m_Engine == null)
			{
				Log.Debug("Constructing RSOCR engine");
				m_Engine = new CaldaVel.Common.Imaging.OCR.RSOcr.Engine();
			}
		}

		/// <summary>
		/// Matching uses only the bitmap's horizontal resolution. An undefined font, or one with no
		/// usable file, throws before the shared engine is touched.
		/// </summary>
		public DocumentRegionText Extract(Bitmap originalBitmap, RSOcrExtractorInfo extractorInfo, Rectangle roi)
		{
			Log.Debug("RSOcrExtractor: Extracting from image (non-region)");

			// Determine Font File

			Single clipResolution = originalBitmap.HorizontalResolution;
			Single fontResolution;
			string fontFileName = MatchFont(extractorInfo.Profile.FontName, clipResolution, out fontResolution);
			if (fontFileName == null || fontResolution == 0)
				throw new CaldaVelException("RSOcrExtractor: Font [{0}] not defined for [{1}] DPI", extractorInfo.Profile.FontName, clipResolution);

			// Scale clip to the font resolution if needed

			Bitmap scaledBitmap = null;

			// A rescale happens only when the two resolutions differ by more than 1% of the font
			// resolution. For example, a 300 DPI font and a 200 DPI clip differ by 100, which is
			// more than 3, so the clip is enlarged 1.5 times. A 299 DPI clip would be used as it
			// is.
			Single delta = fontResolution * 0.01f;
			if (Math.Abs(fontResolution - clipResolution) > delta)
				scaledBitmap = ScaleClipToFont(originalBitmap, fontResolution);

			// A using block over a null reference is allowed, so only a scaled copy made here is
			// disposed, never the caller's bitmap.
			using (scaledBitmap)
			{
				// Feed necessary data to the Recognition engine

				m_Engine.Bitmap = (scaledBitmap != null) ? scaledBitmap : originalBitmap;

				// The engine's profile is set to a clone of the configured one, and its FontName
				// is then replaced by the matched file name.
				m_Engine.Profile = (CaldaVel.Common.Imaging.OCR.RSOcr.Profile)extractorInfo.Profile.Clone();

				m_Engine.Profile.FontName = fontFileName;

				// Recognize
				try
				{
					Log.Debug("RSOcrExtractor: Calling Recognize for image (non-region)");
					m_Engine.Recognize();
				}
				catch (Exception ex)
				{
					// Both sizes are logged because the engine may have been given the scaled copy
					// rather than the original.
					Log.Error(ex, "RSOcrExtractor:  Recognize failed (originalClip={0}, scaledClip={1}, font={2})", originalBitmap.Size, m_Engine.Bitmap.Size, fontFileName);
					throw;
				}

				// Process results

				DocumentRegionText regionText = ParseResults(fontResolution, clipResolution);

				// Clear result
				m_Engine.Clear();

				// ParseResults reads the results before Clear empties the shared engine for the
				// next caller. Both happen before the scaled bitmap is disposed as the using block
				// ends.
				return regionText;
			}
		}

		/// <summary>
		/// Builds one paragraph holding one line from the engine's result characters. Confidence is
		/// the lowest character confidence: it starts at 1.0 when there are characters and stays 0
		/// when there are none. The rectangle is the union of character boxes mapped from font to
		/// clip resolution.
		/// </summary>
		private DocumentRegionText ParseResults(Single fontRes, Single clipRes)
		{
			DocumentRegionText regionText = new DocumentRegionText();

			regionText.Text = m_Engine.ResultText;

			regionText.Confidence = 0; // until proven otherwise
			regionText.Rectangle = Rectangle.Empty;

			int resultLength = m_Engine.ResultLength;

			TextParagraph para = null;
			TextLine line = null;

			// Currently, the RSOCR engine does not support real paragraph and lines.
			// Artificially create one line, which will have the reliablity and bounding
			// rect of the entire result, and put all the results in that.

			if (resultLength > 0)
			{
				para = new TextParagraph();
				regionText.Paragraphs.Add(para);

				line = new TextLine();
				para.Lines.Add(line);

				regionText.Confidence = 1.0; // to look for low confidence
			}

			// For example, character confidences of 0.9, 0.6 and 0.8 leave the region, line and
			// paragraph at 0.6.
			for (int resultIndex = 0; resultIndex < resultLength; resultIndex++)
			{
				CaldaVel.Common.Imaging.OCR.RSOcr.Character result = m_Engine.GetResultCharacter(resultIndex);

				TextCharacter character = new TextCharacter();
				character.Rectangle = result.FirstChoiceRoi;
				character.Char = result.FirstChoiceValue;
				character.Confidence = result.FirstChoiceConfidence;

				// line is never null here, because the loop only runs when resultLength > 0, and
				// that case created it above.
				line.Characters.Add(character);

				// regionText.Confidence should be the lowest document confidence
				if (result.FirstChoiceConfidence < regionText.Confidence)
					regionText.Confidence = result.FirstChoiceConfidence;

				// if font res and clip res differ, we need to scale to the clip
				// before offsetting...since the scaling happens on the font res,
				// we need to know how much bigger the clip res was...which we do now.

				if (regionText.Rectangle.IsEmpty)
					regionText.Rectangle = this.ScaleRectangle(character.Rectangle, fontRes, clipRes);
				else
					regionText.Rectangle = Rectangle.Union(regionText.Rectangle,
						this.ScaleRectangle(character.Rectangle, fontRes, clipRes));
			}

			// the whole line gets the same reliablity as the document
			if (line != null)
			{
				// The line and paragraph copy the whole result's text, confidence and box, since
				// they are the only ones.
				line.Text = regionText.Text;
				line.Confidence = regionText.Confidence;
				line.Rectangle = regionText.Rectangle;
			}

			// there's one block, which gets the same reliablity as the document
			if (para != null)
			{
				para.Text = regionText.Text;
				para.Confidence = regionText.Confidence;
				para.Rectangle = regionText.Rectangle;
			}

			return regionText;
		}

		/// <summary>
		/// Returns null with resolution 0 for an unknown font. Otherwise an exact resolution match
		/// wins. Failing that, it picks from the nearest resolution above and the nearest below the
		/// clip.
		/// </summary>
		private String MatchFont(String fontName, Single clipResolution, out Single fontResolution)
		{
			fontName = fontName.ToUpper();

			Hashtable resTable = (Hashtable)m_FontTable[fontName];

			if (resTable == null)
			{
				fontResolution = 0; // no matching font
				return null;
			}

			// The key is a boxed Single, so the match needs exact equality: 300f finds a 300 entry
			// but 299.99f does not.
			String fontFileName = (String)resTable[clipResolution];
			if (fontFileName != null)
			{
				// Found exact match
				fontResolution = clipResolution;
				return fontFileName;
			}

			// Find closest match

			Single maxExisting = 0;
			Single minExisting = 0;

			// first find the match, if any

			foreach (DictionaryEntry entry in resTable)
			{
				Single entryRes = (Single)entry.Key;

				// An entry above the clip that is not the lowest seen so far falls through to the
				// check below. That check fails too, so the entry is ignored.
				if (entryRes > clipResolution)
				{
					if (maxExisting == 0 || entryRes < maxExisting)
					{
						// The resolution is the lowest available
						// above clipResolution so far.
						maxExisting = entryRes;
						continue;
					}
				}

				if (entryRes < clipResolution && entryRes > minExisting)
				{
					// The resolution is the highest available below
					// clipResolution so far.
					minExisting = entryRes;
				}
			}

			// Did we match closer the the lower or higher value (if any)

			if ((clipResolution - minExisting) < clipResolution * .01)
			{
				// the closest was within 1% below
				fontResolution = minExisting;
			}
			else if (maxExisting > 0)
			{
				// The nearest higher resolution wins whenever one exists, unless a lower one lies
				// within 1% below the clip. For a 200 DPI clip with files at 150 and 300, 300 is
				// picked. With a file at 199, the gap of 1 is under 2, so 199 is picked.
				fontResolution = maxExisting;
			}
			else
			{
				// Only lower resolutions exist here, so the highest of them is used however far
				// below the clip it lies.
				fontResolution = minExisting;
			}

			fontFileName = (String)resTable[fontResolution];

			return fontFileName;
		}

		/// <summary>
		/// Resizes by fontResolution divided by the clip's horizontal DPI, using cubic
		/// interpolation. A 200 DPI clip for a 300 DPI font grows 1.5 times.
		/// </summary>
		private Bitmap ScaleClipToFont(Bitmap bitmap, float fontResolution)
		{
			float ratio = fontResolution / bitmap.HorizontalResolution;

			Bitmap scaledBitmap = null;
			CaldaVel.Common.Imaging.ImageOp.Resize.Execute(bitmap, Rectangle.Empty, ref scaledBitmap, Rectangle.Empty, ratio, CaldaVel.Common.Imaging.Intel.Ipp.InterpolationType.Cubic);
			// The new DPI is stamped on the copy so it reports the font resolution it was scaled
			// to.
			scaledBitmap.SetResolution(fontResolution, fontResolution);

			return scaledBitmap;
		}

		/// <summary>
		/// Maps a box found on the scaled clip back to the original clip with the ratio clipRes /
		/// fontRes. It uses the same 1% tolerance as Extract, so boxes are rescaled exactly when
		/// the clip was. With a 200 DPI clip and a 300 DPI font, a box at (30, 60, 15, 21) becomes
		/// (20, 40, 10, 14).
		/// </summary>
		private Rectangle ScaleRectangle(Rectangle rect, Single fontRes, Single clipRes)
		{
			Single delta = fontRes * .01f;

			if (Math.Abs(fontRes - clipRes) > delta)
			{
				float ratio = clipRes / fontRes;

				int x = (int)Math.Round(rect.X * ratio);
				int y = (int)Math.Round(rect.Y * ratio);
				int width = (int)Math.Round(rect.Width * ratio);
				int height = (int)Math.Round(rect.Height * ratio);

				return new Rectangle(x, y, width, height);
			}

			return rect;
		}

		private Hashtable m_FontTable = new Hashtable();
		/// <summary>
		/// Extract sets Bitmap and Profile on this single engine for each call, so extractions on
		/// different instances must not run at the same time.
		/// </summary>
		private static CaldaVel.Common.Imaging.OCR.RSOcr.Engine m_Engine = null;
		private static Int32 m_RefCount = 0;
	}
	#endregion

	#region RSOcrExtractorInfo
	/// <summary>
	/// Wraps the profile sub-collection in an engine Profile. With null settings Profile stays
	/// null, and Extract reads Profile.FontName, so it needs settings to be present.
	/// </summary>
	internal sealed class RSOcrExtractorInfo
	{
		public RSOcrExtractorInfo(ISettingCollection settings)
		{
			if (settings != null)
			{
				m_Profile = new CaldaVel.Common.Imaging.OCR.RSOcr.Profile(
					settings.Get<ISettingCollection>("profile", null));
			}
		}

		public CaldaVel.Common.Imaging.OCR.RSOcr.Profile Profile
		{
			get
			{
				return m_Profile;
			}
		}

		CaldaVel.Common.Imaging.OCR.RSOcr.Profile m_Profile;
	}
	#endregion

	#region SaturateImageProcessor

	/// <summary>
	/// Converts the bitmap to HLS planes, thresholds saturation and optionally lightness, and can
	/// mask lightness by the saturation result. It then converts back to BGR with the input's
	/// resolution. Intermediate bitmaps are disposed along the way and a new bitmap is returned.
	/// </summary>
	[System.Reflection.Obfuscation(Exclude = true)]
	internal sealed class SaturateImageProcessor : IImageProcessor
	{
		public SaturateImageProcessor(ISettingCollection settings)
		{
		}

		/// <summary>
		/// Options come from the settings passed to this call, not from the constructor's settings.
		/// </summary>
		public Bitmap Execute(ISettingCollection settings, Bitmap bitmap)
		{

			SaturateImageProcessorInfo info = new SaturateImageProcessorInfo(settings);



			// FeatureSize is checked only when at least one threshold is manual, since only the
			// manual paths use it. Its valid range is 0 to 100.
			if (info.SaturationAutoThreshold == false || info.LightnessAutoThreshold == false)
			{
				// Validate
				if (info.FeatureSize < 0 || info.FeatureSize > 100)
					throw new ArgumentOutOfRangeException(String.Format("FeatureSize is out of the valid range of 0-100:  {0}", info.FeatureSize));
			}

			// Convert the RGB bitmap to HLS

			Bitmap bgrTemp = null;
			new CaldaVel.Common.Imaging.ImageOperations.BGRToHLS().Execute(bitmap, out bgrTemp);

			// Convert HSL to 3 8-bit planes

			CaldaVel.Common.Imaging.ImageOperations.ConvertPixelsToPlanes convertPixelsToPlanesOperation
				= new CaldaVel.Common.Imaging.ImageOperations.ConvertPixelsToPlanes();
			convertPixelsToPlanesOperation.Execute(bgrTemp);

			Bitmap hueTemp = convertPixelsToPlanesOperation.Plane1Bmp;
			Bitmap lightTemp = convertPixelsToPlanesOperation.Plane2Bmp;
			Bitmap satTemp = convertPixelsToPlanesOperation.Plane3Bmp;

			bgrTemp.Dispose();

			CaldaVel.Common.Imaging.ImageOperations.Histogram h1 = new CaldaVel.Common.Imaging.ImageOperations.Histogram();
			// A histogram is only built for a plane whose threshold is computed manually. Otsu
			// works directly on the pixels instead.
			if (info.SaturationAutoThreshold == false)
			{
				h1.Execute(satTemp);
			}


			CaldaVel.Common.Imaging.ImageOperations.Histogram h2 = new CaldaVel.Common.Imaging.ImageOperations.Histogram();
			if (info.LightnessFilterEnabled && info.LightnessAutoThreshold == false)
			{
				h2.Execute(lightTemp);
			}



			System.Drawing.Imaging.BitmapData satData = satTemp.LockBits(new Rectangle(Point.Empty, satTemp.Size), System.Drawing.Imaging.ImageLockMode.ReadWrite, satTemp.PixelFormat);
			try
			{
				Byte threshold1 = 0;

				if (info.SaturationAutoThreshold)
				{
					CaldaVel.Common.Imaging.Intel.Ipp.ippiComputeThreshold_Otsu_8u_C1R(satData.Scan0, satData.Stride, satTemp.Size, out threshold1);
				}
				else
				{
					int sum = 0;
					// The manual threshold is the first value at which the running histogram total
					// reaches (100 - FeatureSize)% of the pixels, rounded. For a 100x100 plane
					// with FeatureSize 30, the cutoff is (10000*70+50)/100 = 7000.
					Int32 cutoff = ((satTemp.Width * satTemp.Height) * (100 - info.FeatureSize) + 50) / 100;
					// The loop stops at 254, so if the cutoff is never reached the threshold ends
					// at 254.
					for (byte value = 0; value < 255; ++value)
					{
						threshold1 = value;
						sum += h1.Data[0][value];
						if (sum >= cutoff)
							break;
					}
				}

				if (info.SaturationFilterEnabled)
				{
					// With the filter on, values below the threshold become 0 and values above it
					// become 255. Values equal to the threshold keep it.
					CaldaVel.Common.Imaging.Intel.Ipp.ippiThreshold_LTValGTVal_8u_C1IR(satData.Scan0, satData.Stride, satTemp.Size, threshold1, 0, threshold1, 255);
				}
				else
				{
					// With the filter off, only values above the threshold are raised to 255, and
					// lower values stay as they are.
					CaldaVel.Common.Imaging.Intel.Ipp.ippiThreshold_GTVal_8u_C1IR(satData.Scan0, satData.Stride, satTemp.Size, threshold1, 255);
				}

				// Mask off the area in the Lightness Plane where it is below the Saturation threshold because
				// this affects calculation of the threshold by IPP

				if (info.SaturationMaskLightness == true)
				{
					System.Drawing.Imaging.BitmapData lightData = lightTemp.LockBits(new Rectangle(Point.Empty, lightTemp.Size), System.Drawing.Imaging.ImageLockMode.ReadWrite, lightTemp.PixelFormat);
					try
					{
						// A bitwise AND with the saturation plane zeroes lightness wherever
						// saturation is 0. This happens before the lightness threshold is computed
						// below.
						CaldaVel.Common.Imaging.Intel.Ipp.ippiAnd_8u_C1IR(satData.Scan0, satData.Stride, lightData.Scan0, lightData.Stride, lightTemp.Size);
					}
					finally
					{
						lightTemp.UnlockBits(lightData);
					}
				}
			}
			finally
			{
				satTemp.UnlockBits(satData);
			}

			if (info.LightnessFilterEnabled)
			{
				// The planes come from one image, so the saturation plane's size covers the whole
				// lightness plane.
				System.Drawing.Imaging.BitmapData lightData = lightTemp.LockBits(new Rectangle(Point.Empty, satTemp.Size), System.Drawing.Imaging.ImageLockMode.ReadWrite, lightTemp.PixelFormat);
				try
				{
					Byte threshold2 = 0;

					if (info.LightnessAutoThreshold)
					{
						CaldaVel.Common.Imaging.Intel.Ipp.ippiComputeThreshold_Otsu_8u_C1R(lightData.Scan0, lightData.Stride, lightTemp.Size, out threshold2);
					}
					else
					{
						int sum = 0;
						// This uses the same cutoff rule as the saturation plane, applied to the
						// lightness histogram built above.
						Int32 cutoff = ((lightTemp.Width * lightTemp.Height) * (100 - info.FeatureSize) + 50) / 100;
						for (byte value = 0; value < 255; ++value)
						{
							threshold2 = value;
							sum += h2.Data[0][value];
							if (sum >= cutoff)
								break;
						}
					}

					// When inverted, values above the threshold become 0. Otherwise values below
					// it become 0.
					if (info.LightnessInvertThreshold)
					{
						CaldaVel.Common.Imaging.Intel.Ipp.ippiThreshold_GTVal_8u_C1IR(lightData.Scan0, lightData.Stride, lightTemp.Size, threshold2, 0);
					}
					else
					{
						CaldaVel.Common.Imaging.Intel.Ipp.ippiThreshold_LTVal_8u_C1IR(lightData.Scan0, lightData.Stride, lightTemp.Size, threshold2, 0);
					}
				}
				finally
				{
					lightTemp.UnlockBits(lightData);
				}
			}

			// Convert HSL back into RGB

			Bitmap hslTemp = null;
			// The hue plane is passed through unchanged, while the other two carry the thresholded
			// results.
			new CaldaVel.Common.Imaging.ImageOperations.ConvertPlanesToPixels() { Plane1Bmp = hueTemp, Plane2Bmp = lightTemp, Plane3Bmp = satTemp }.Execute(out hslTemp);
			//Clean
			hueTemp.Dispose();
			satTemp.Dispose();
			lightTemp.Dispose();

			Bitmap returnBitmap = null;
			new CaldaVel.Common.Imaging.ImageOperations.HLSToBGR().Execute(hslTemp, out returnBitmap);

			// The result takes both the horizontal and vertical DPI of the input bitmap.
			returnBitmap.SetResolution(bitmap.HorizontalResolution, bitmap.VerticalResolution);
			hslTemp.Dispose();

			return returnBitmap;
		}
	}
	#endregion

	#region SaturateImageProcessorInfo

	/// <summary>
	/// Defaults are FeatureSize 30, all filters and auto thresholds on, lightness masking on, and
	/// no inversion. Absent keys keep these values.
	/// </summary>
	internal sealed class SaturateImageProcessorInfo
	{
		public SaturateImageProcessorInfo(ISettingCollection settings)
		{
			if (settings != null)
			{
				_FeatureSize = settings.Get<Int32>("featureSize", _FeatureSize);
				_SaturationFilterEnabled = settings.Get<Boolean>("saturationFilterEnabled", _SaturationFilterEnabled);
				_SaturationAutoThreshold = settings.Get<Boolean>("saturationAutoThreshold", _SaturationAutoThreshold);
				_SaturationMaskLightness = settings.Get<Boolean>("saturationMaskLightness", _SaturationMaskLightness);
				_LightnessFilterEnabled = settings.Get<Boolean>("lightnessFilterEnabled", _LightnessFilterEnabled);
				_LightnessAutoThreshold = settings.Get<Boolean>("lightnessAutoThreshold", _LightnessAutoThreshold);
				_LightnessInvertThreshold = settings.Get<Boolean>("lightnessInvertThreshold", _LightnessInvertThreshold);
			}
		}

		public Int32 FeatureSize
		{
			get
			{
				return this._FeatureSize;
			}
		}

		public Boolean SaturationFilterEnabled
		{
			get
			{
				return this._SaturationFilterEnabled;
			}
		}

		public Boolean SaturationAutoThreshold
		{
			get
			{
				return this._SaturationAutoThreshold;
			}
		}

		public Boolean SaturationMaskLightness
		{
			get { return _SaturationMaskLightness; }
		}

		public Boolean LightnessFilterEnabled
		{
			get
			{
				return this._LightnessFilterEnabled;
			}
		}

		public Boolean LightnessAutoThreshold
		{
			get { return this._LightnessAutoThreshold; }
		}

		public Boolean LightnessInvertThreshold
		{
			get
			{
				return this._LightnessInvertThreshold;
			}
		}

		public Int32 _FeatureSize = 30;
		private Boolean _SaturationFilterEnabled = true;
		private Boolean _SaturationAutoThreshold = true;
		private Boolean _SaturationMaskLightness = true;
		private Boolean _LightnessFilterEnabled = true;
		private Boolean _LightnessAutoThreshold = true;
		private Boolean _LightnessInvertThreshold = false;
	}
	#endregion

	#region StringFormatter
	[System.Reflection.Obfuscation(Exclude = true)]
	internal sealed class StringFormatter : IFieldFormatter
	{
		public StringFormatter(ISettingCollection settings)
		{
		}

		/// <summary>
		/// Only string, char and byte[] values are formatted. Null and other types are logged and
		/// left as they are. A result that is empty after cleaning is stored as null.
		/// </summary>
		public void FormatField(IDocument document, DocumentField field, ISettingCollection settings, IAuditEntry audit)
		{
			Log.Debug("Formatting string field {0}", field.LibraryField.Name);

			audit.SetPropertyValue(Audit.IsNull, field.Value == null);

			if (field.Value == null)
			{
				Log.Debug("StringFormatter: Skipping format of null field");
				return;
			}

			// Make sure it's a string.

			if (field.Value.GetType() != typeof(String) && field.Value.GetType() != typeof(Char) && field.Value.GetType() != typeof(byte[]))
			{
				Log.Debug("StringFormatter: Skipping format of field {0} (unsupported type={1})", field.LibraryField.Name, field.Value.GetType());
				return;
			}

			// Get the string.
			// Convert byte[] to string here.

			string value = String.Empty;

			if (field.Value.GetType() == typeof(byte[]))
			{
				// Bytes are decoded as ASCII, so any byte above 127 becomes '?'.
				value = Encoding.ASCII.GetString((byte[])field.Value);
			}
			else
			{
				value = field.Value.ToString();
			}

			// Get the profile.

			StringFormatterInfo info = new StringFormatterInfo(settings);

			// Execute match-replace operations on the string.
			if (info.Match1Enabled == true)
			{
				// The replacement goes through Regex.Unescape first, so a setting such as \t in it
				// inserts a real tab. The match pattern is used as it is.
				string replacementPattern1 = System.Text.RegularExpressions.Regex.Unescape(info.ReplacementPattern1);
				value = System.Text.RegularExpressions.Regex.Replace(value, info.MatchPattern1, replacementPattern1);
			}

			// The second replacement runs on the output of the first.
			if (info.Match2Enabled == true)
			{
				string replacementPattern2 = System.Text.RegularExpressions.Regex.Unescape(info.ReplacementPattern2);
				value = System.Text.RegularExpressions.Regex.Replace(value, info.MatchPattern2, replacementPattern2);
			}

			// Trim leading and trailing whitespace and remove extraneous
			// internal whitespace.

			value = RemoveExtraWhiteSpace(value.Trim());

			// Replace an empty string with null.

			field.Value = (value.Length > 0) ? value : null;
		}

		public static string RemoveExtraWhiteSpace(string s) // Remove any white space not at the ends of the string, or that isn't a space			
		{
			s = s.Trim();
			string outString = "";
			bool foundSpace = false;

			for (int i = 0; i < s.Length; i++)
			{
				if (char.IsWhiteSpace(s, i))
				{
					if (char.GetUnicodeCategory(s, i) == System.Globalization.UnicodeCategory.LineSeparator)
					{
						outString += s[i].ToString();
					}
					else if (!foundSpace)
					{
						outString += " ";
					}

					foundSpace = true;
				}
				else
				{
					outString += s[i].ToString();
					foundSpace = false;
				}
			}

			return outString;
		}
	}
	#endregion

	#region StringFormatterInfo
	/// <summary>
	/// With null settings, match 1 is on and strips every caret, using pattern \^ and an empty
	/// replacement. With settings present, a missing match1Enabled key turns it off and the pattern
	/// defaults to empty. The getters turn a null pattern into an empty string.
	/// </summary>
	internal sealed class StringFormatterInfo
	{
		public StringFormatterInfo(ISettingCollection settings)
		{
			if (settings != null)
			{
				m_Match1Enabled = settings.Get<Boolean>("match1Enabled", false);
				m_MatchPattern1 = settings.Get<String>("matchPattern1", String.Empty);
				m_ReplacementPattern1 = settings.Get<String>("replacementPattern1", String.Empty);
				m_Match2Enabled = settings.Get<Boolean>("match2Enabled", false);
				m_MatchPattern2 = settings.Get<String>("matchPattern2", String.Empty);
				m_ReplacementPattern2 = settings.Get<String>("replacementPattern2", String.Empty);
			}
		}

		public Boolean Match1Enabled
		{
			get
			{
				return m_Match1Enabled;
			}
		}

		public String MatchPattern1
		{
			get
			{
				if (m_MatchPattern1 == null)
				{
					return string.Empty;
				}

				return m_MatchPattern1;
			}
		}

		public String ReplacementPattern1
		{
			get
			{
				if (m_ReplacementPattern1 == null)
				{
					return string.Empty;
				}

				return m_ReplacementPattern1;
			}
		}

		public Boolean Match2Enabled
		{
			get
			{
				return m_Match2Enabled;
			}
		}

		public String MatchPattern2
		{
			get
			{
				if (m_MatchPattern2 == null)
				{
					return string.Empty;
				}

				return m_MatchPattern2;
			}
		}

		public String ReplacementPattern2
		{
			get
			{
				if (m_ReplacementPattern2 == null)
				{
					return string.Empty;
				}

				return m_ReplacementPattern2;
			}
		}

		private Boolean m_Match1Enabled = true;
		private String m_MatchPattern1 = @"\^";
		private String m_ReplacementPattern1 = String.Empty;
		private Boolean m_Match2Enabled = false;
		private String m_MatchPattern2 = String.Empty;
		private String m_ReplacementPattern2 = String.Empty;
	}
	#endregion
}
