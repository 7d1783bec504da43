/*
 * Reads the peak-point document location parameters from a configuration node into a DefaultData
 * value and an array of valid document sizes. LoadConfigData looks for a DocumentLocationSettings
 * child, then for four optional sections (general, preprocessing, edge finding step 1 and step 2),
 * and fills the matching DefaultData group from each one. Each individual tag has a fallback
 * default constant, while a missing section leaves its group as it was. A ValidSizes section is
 * turned into ValidSize entries measured in inches at the resolution given to the constructor. DV
 * and ValidSizes return the loaded values after LoadConfigData has run.
 */
using CaldaVel.Common;
using static CaldaVel.Common.Imaging.Processing.GetROILocation;
using static CaldaVel.Common.Measure;

namespace CaldaVel.MiteTia.Devices
{
	/// <summary>
	/// Settingsn for document location (Peak Point)
	/// </summary>
	public class PeakPointSettings : IConfigurable
	{
		#region Configuration XML Tags
		/// <summary>
		/// Name of the child node that wraps every section LoadConfigData reads; the section names
		/// themselves, such as GeneralDefaultData, are written inline there rather than held as
		/// constants.
		/// </summary>
		private const string StringDocumentLocationSettings = "DocumentLocationSettings";
		// General Default Data
		private const string StringValidSize  = "ValidSize";
		private const string Stringrecord = "record";
		private const string ReductionRATag = "ReductionRA";
		private const string ReductionRTag = "ReductionR";
		private const string MinSizeTag = "MinSize";
		private const string AngleRangeTag = "AngleRange";
		private const string RotationReductionTag = "RotationReduction";
		private const string StepForAngleTag = "StepForAngle";
		private const string MinRatioTag = "MinRatio";
		private const string MomentThreshTag = "MomentThresh";
		// Preprocess Default Data
		private const string GaurdBandTag = "GaurdBand";
		private const string GateMedianFTag = "GateMedianF";
		private const string GateHighRankFTag = "GateHighRankF";
		private const string GateLowPassFTag = "GateLowPassF";
		private const string LowPassOffsV1Tag = "LowPassOffsV1";
		private const string LowPassOffsV0Tag = "LowPassOffsV0";
		private const string ThresholdTag = "Threshold";
		// Find Edges Step 1 Default Data
		private const string GateSumLowPassTag = "GateSumLowPass";
		private const string GateRankTag = "GateRank";
		private const string GateHighTransTag = "GateHighTrans";
		private const string ReductionCoeffTag = "ReductionCoeff";
		private const string SearchSzTag = "SearchSz";
		private const string GateSz1Tag = "GateSz1";
		private const string GateSz2Tag = "GateSz2";
		private const string GateLowPassF1Tag = "GateLowPassF1";
		private const string GateResultsTag = "GateResults";
		private const string Threshold1Tag = "Threshold1";
		// Find Edges Step 2 Default Data
		private const string GateLowPassF2Tag = "GateLowPassF2";
		private const string GateResults2Tag = "GateResults2";
		private const string CorrectionFlagTag = "CorrectionFlag";
		private const string Threshold2Tag = "Threshold2";
		private const string RelativeCoeffXTag = "RelativeCoeffX";
		private const string RelativeCoeffYTag = "RelativeCoeffY";
		private const string BestFitSearchGateValTag = "BestFitSearchGateVal";
		private const string BestFitSearchGateVal0Tag = "BestFitSearchGateVal0";
		private const string BestFitSearchGateVal1Tag = "BestFitSearchGateVal1";
		private const string MinScoreTag = "MinScore";
		private const string ExpValCoeffTag = "ExpValCoeff";
		private const string MaxCyclesTag = "MaxCycles";
		private const string SearchSz2Tag = "SearchSz2";

		// Valid Sizes
		private const string ValidSizesTag = "ValidSizes";
		/// <summary>
		/// Each ValidSize element holds Height, Width and SizeN as child elements whose inner text
		/// is parsed, not as attributes.
		/// </summary>
		private const string ValidSizeTag = "ValidSize";
		private const string ValidSizeHeightTag = "Height";
		private const string ValidSizeWidthTag = "Width";
		private const string ValidSizeSizeNTag = "SizeN";
		#endregion

		#region Defaults
		// General Default Data
		private const int DefaultReductionRA = 111;
		/// <summary>
		/// Each default is passed as the fallback argument to the getter for its tag; float values
		/// go through GetSingle, the flag through GetBoolean and the rest through GetInt32.
		/// </summary>
		private const int DefaultReductionR = 4;
		private const int DefaultMinSize = 400;
		private const float DefaultAngleRange = 30;
		private const int DefaultRotationReduction = 4;
		private const float DefaultStepForAngle = (float)1.5;
		private const float DefaultMinRatio = (float)1.75;
		private const int DefaultMomentThresh = 127;

		// Preprocess Default Data
		private const int DefaultGaurdBand = 111;
		private const int DefaultGateMedianF = 2;
		private const int DefaultGateHighRankF = 1;
		private const int DefaultGateLowPassF = 1;
		private const int DefaultLowPassOffsV0 = -1;
		private const int DefaultLowPassOffsV1 = -40;
		private const float DefaultThreshold = (float)0.65;

		// Find Edges Step 1 Default Data
		private const int DefaultGateSumLowPass = 111;
		private const int DefaultGateRank = 3;
		private const int DefaultGateHighTrans = 3;
		private const float DefaultReductionCoeff = (float)0.34;
		private const int DefaultSearchSz = 64;
		private const int DefaultGateSz1 = 0;
		private const int DefaultGateSz2 = 2;
		private const int DefaultGateLowPassF1 = 6;
		private const int DefaultGateResults = 0;
		private const float DefaultThreshold1 = 80;

		// Find Edges Step 2 Default Data
		private const int DefaultGateLowPassF2 = 111;
		private const int DefaultGateResults2 = 0;
		private const bool DefaultCorrectionFlag = false;
		private const float DefaultThreshold2 = 60;
		private const float DefaultRelativeCoeffX = 6.0f;
		private const float DefaultRelativeCoeffY = 2.0f;
		private const int DefaultBestFitSearchGateVal = 2;
		private const int DefaultBestFitSearchGateVal0 = 26;
		private const int DefaultBestFitSearchGateVal1 = 4;
		private const float DefaultMinScore = 2.0f;
		private const float DefaultExpValCoeff = (float)1.6;
		private const int DefaultMaxCycles = 4;
		private const int DefaultSearchSz2 = 4;
		#endregion

		/// <summary>
		/// Initializes a new instance of the PeakPointSettings class.
		/// </summary>
		private PeakPointSettings(){}

		/// <summary>
		/// Initializes a new instance of the PeakPointSettings class for the given resolution.
		/// </summary>
		public PeakPointSettings(float resolution)
		{
			// Resolution in dpi is kept only for building ValidSize measurements; the private
			// parameterless constructor leaves it at zero.
			m_Resolution = resolution;
		}



		public DefaultData DV { get { return m_DV; } }
		
		/// <summary>
		/// Null until a ValidSizes section has been loaded; after that it holds only the entries
		/// that parsed, in document order.
		/// </summary>
		public ValidSize[] ValidSizes { get {return m_ValidSizes; } }


		#region IConfigurable members


		public void LoadConfigData(ConfigurationNode node)
		{
			// A null node is accepted and leaves every setting unchanged.
			if (node != null)
			{
				// Every lookup in this method passes false and tests the result for null before
				// use, so an absent DocumentLocationSettings child skips all loading.
				ConfigurationNode DLSEntryNode = node[StringDocumentLocationSettings, false];
				if (DLSEntryNode != null)
				{
					ConfigurationNode tempNode = DLSEntryNode["GeneralDefaultData", false];
					if (tempNode != null)
					{
						// Example: a GeneralDefaultData node that holds only MinSize=500 gives
						// MinSize 500, ReductionRA 111 and AngleRange 30 from the defaults.
						m_DV.GenD.ReductionRA = tempNode.GetInt32(ReductionRATag, DefaultReductionRA);
						m_DV.GenD.ReductionR = tempNode.GetInt32(ReductionRTag, DefaultReductionR);
						m_DV.GenD.MinSize = tempNode.GetInt32(MinSizeTag, DefaultMinSize);
						m_DV.GenD.AngleRange = tempNode.GetSingle(AngleRangeTag, DefaultAngleRange);
						m_DV.GenD.RotationReduction = tempNode.GetInt32(RotationReductionTag, DefaultRotationReduction);
						m_DV.GenD.StepForAngle = tempNode.GetSingle(StepForAngleTag, DefaultStepForAngle);
						m_DV.GenD.MinRatio = tempNode.GetSingle(MinRatioTag, DefaultMinRatio);
						m_DV.GenD.MomentThresh = tempNode.GetInt32(MomentThreshTag, DefaultMomentThresh);
						Log.Info("     DocumentLocationSettingsNode1:GeneralDefaultData loaded");
					}

					DLSEntryNode = node[StringDocumentLocationSettings, false];
					ConfigurationNode tempNode2 = DLSEntryNode["PreprocDefaultData", false];
					if (tempNode2 != null)
					{
						m_DV.PrpD.GaurdBand = tempNode2.GetInt32(GaurdBandTag, DefaultGaurdBand);
						m_DV.PrpD.GateMedianF = tempNode2.GetInt32(GateMedianFTag, DefaultGateMedianF);
						m_DV.PrpD.GateHighRankF = tempNode2.GetInt32(GateHighRankFTag, DefaultGateHighRankF);
						m_DV.PrpD.GateLowPassF = tempNode2.GetInt32(GateLowPassFTag, DefaultGateLowPassF);
						m_DV.PrpD.LowPassOffsV0 = tempNode2.GetInt32(LowPassOffsV0Tag, DefaultLowPassOffsV0);
						m_DV.PrpD.LowPassOffsV1 = tempNode2.GetInt32(LowPassOffsV1Tag, DefaultLowPassOffsV1);
						m_DV.PrpD.Threshold = tempNode2.GetSingle(ThresholdTag, DefaultThreshold);
						Log.Info("     DocumentLocationSettingsNode2:PreprocDefaultData loaded");
					}

					DLSEntryNode = node[StringDocumentLocationSettings, false];
					tempNode = DLSEntryNode["FindEdgesStep1DefaultData", false];
					if (tempNode != null)
					{
						m_DV.FE1D.GateSumLowPass = tempNode.GetInt32(GateSumLowPassTag, DefaultGateSumLowPass);
						m_DV.FE1D.GateRank = tempNode.GetInt32(GateRankTag, DefaultGateRank);
						m_DV.FE1D.GateHighTrans = tempNode.GetInt32(GateHighTransTag, DefaultGateHighTrans);
						m_DV.FE1D.ReductionCoeff = tempNode.GetSingle(ReductionCoeffTag, DefaultReductionCoeff);
						m_DV.FE1D.SearchSz = tempNode.GetInt32(SearchSzTag, DefaultSearchSz);
						m_DV.FE1D.GateSz1 = tempNode.GetInt32(GateSz1Tag, DefaultGateSz1);
						m_DV.FE1D.GateSz2 = tempNode.GetInt32(GateSz2Tag, DefaultGateSz2);
						// Step-one tags carry a 1 suffix (GateLowPassF1, Threshold1), but they
						// fill the plain-named FE1D fields GateLowPassF and Threshold.
						m_DV.FE1D.GateLowPassF = tempNode.GetInt32(GateLowPassF1Tag, DefaultGateLowPassF1);
						m_DV.FE1D.GateResults = tempNode.GetInt32(GateResultsTag, DefaultGateResults);
						m_DV.FE1D.Threshold = tempNode.GetSingle(Threshold1Tag, DefaultThreshold1);
						Log.Info("     DocumentLocationSettingsNode1:FindEdgesStep1DefaultData loaded");
					}

					DLSEntryNode = node[StringDocumentLocationSettings, false];
					tempNode = DLSEntryNode["FindEdgesStep2DefaultData", false];
					if (tempNode != null)
					{
						// Step-two tags carry a 2 suffix (GateLowPassF2, Threshold2, SearchSz2),
						// but they fill the plain-named FE2D fields.
						m_DV.FE2D.GateLowPassF = tempNode.GetInt32(GateLowPassF2Tag, DefaultGateLowPassF2);
						m_DV.FE2D.GateResults = tempNode.GetInt32(GateResults2Tag, DefaultGateResults2);
						m_DV.FE2D.CorrectionFlag = tempNode.GetBoolean(CorrectionFlagTag, DefaultCorrectionFlag);
						m_DV.FE2D.Threshold = tempNode.GetSingle(Threshold2Tag, DefaultThreshold2);
						m_DV.FE2D.RelativeCoeffX = tempNode.GetSingle(RelativeCoeffXTag, DefaultRelativeCoeffX);
						m_DV.FE2D.RelativeCoeffY = tempNode.GetSingle(RelativeCoeffYTag, DefaultRelativeCoeffY);
						// The array length comes from BestFitSearchGateVal (default 2), and slots
						// 0 and 1 are then written from their own tags (defaults 26 and 4). The
						// configured length must therefore be at least 2 for the next two lines to
						// succeed.
						m_DV.FE2D.BestFitSearchGate = new int[tempNode.GetInt32(BestFitSearchGateValTag, DefaultBestFitSearchGateVal)];
						m_DV.FE2D.BestFitSearchGate[0] = tempNode.GetInt32(BestFitSearchGateVal0Tag, DefaultBestFitSearchGateVal0);
						m_DV.FE2D.BestFitSearchGate[1] = tempNode.GetInt32(BestFitSearchGateVal1Tag, DefaultBestFitSearchGateVal1);
						m_DV.FE2D.MinScore = tempNode.GetSingle(MinScoreTag, DefaultMinScore);
						m_DV.FE2D.ExpValCoeff = tempNode.GetSingle(ExpValCoeffTag, DefaultExpValCoeff);
						m_DV.FE2D.MaxCycles = tempNode.GetInt32(MaxCyclesTag, DefaultMaxCycles);
						m_DV.FE2D.SearchSz = tempNode.GetInt32(SearchSz2Tag, DefaultSearchSz2);
						Log.Info("     DocumentLocationSettingsNode1:FindEdgesStep2DefaultData loaded");
					}

					DLSEntryNode = node[StringDocumentLocationSettings, false];
					tempNode = DLSEntryNode[ValidSizesTag, false];
					if (tempNode != null)
					{
						// The .// search matches ValidSize elements at any depth below ValidSizes,
						// not only direct children.
						System.Xml.XmlNodeList nodes = null;
						if (tempNode != null)
							nodes = tempNode.Xml.SelectNodes(".//" + ValidSizeTag);

						// vs is a scratch buffer sized for every matched element; i counts only
						// the entries that parsed.
						ValidSize[] vs = new ValidSize[nodes.Count];
						int i = 0;
						foreach (System.Xml.XmlNode VSN in nodes)
						{
							// A missing Height, Width or SizeN child makes the XmlNode indexer
							// return null, so reading InnerText throws. Unparsable text makes
							// Convert throw. In either case the element is logged and skipped.
							// Convert uses the current culture for the decimal separator.
							try
							{
								// Get the attributes required for defining a ValidSize
								float Height = (float)System.Convert.ToSingle(VSN[ValidSizeHeightTag].InnerText);
								float Width = (float)System.Convert.ToSingle(VSN[ValidSizeWidthTag].InnerText);
								int SizeN = System.Convert.ToInt32(VSN[ValidSizeSizeNTag].InnerText);
								// The dimensions are tagged as inches and carry m_Resolution in
								// dpi. Width goes first into SizeF, although Height is parsed
								// first.
								ValidSize curValidSize = new ValidSize(new SizeM(new System.Drawing.SizeF(Width, Height), MeasureUnit.Inch, m_Resolution, ResolutionUnit.dpi), SizeN);
							
								vs[i] = curValidSize;
								i++;
							}
							catch (System.Exception ex)
							{
								Log.Error("PeakPointSettings:  Error loading ValidSize node (" + VSN.ToString() + ").  " + ex.Message);
							}
						}
						// Copies the i successful entries into an array of exact length. Example:
						// three elements with the second one malformed give vs = {a, c, null} and
						// a two-entry ValidSizes {a, c}.
						m_ValidSizes = new ValidSize[i];
						for (int j = 0; j < i; j++)
							m_ValidSizes[j] = vs[j];

						Log.Info("     DocumentLocationSettingsNode1:ValidSizeData loaded");
					}

				}
			}
			
		}

		public void SaveConfigData(ConfigurationNode node)
		{
		}
		#endregion

        #region Fields
		/// <summary>
		/// No constructor assigns m_DV; LoadConfigData writes straight into its GenD, PrpD, FE1D
		/// and FE2D groups.
		/// </summary>
		DefaultData m_DV;
		ValidSize[] m_ValidSizes;
		float m_Resolution;
		#endregion 
	}
}
