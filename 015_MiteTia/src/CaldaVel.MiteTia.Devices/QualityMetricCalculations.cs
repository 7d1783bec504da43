/*
 * Measures image-quality statistics of a Bayer-pattern image and stores them in named
 * QualityMetric entries of a QualityMetricCollection. The static ExecuteImpl first measures the
 * whole source into the "bayer" entry. Then, depending on the RGB and HSV flags, it splits the
 * image into colour planes and averages the two green planes. For RGB it measures the red, green
 * and blue planes directly; for HSV it rebuilds pixels, converts them to HSV and measures each
 * resulting plane. The instance form keeps the collection, flags and percent limits in fields, and
 * its ExecuteImpl override forwards them to the static method.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using CaldaVel.Common.Imaging.ImageOperations;
using static CaldaVel.Common.Imaging.Intel.Ipp;
using CaldaVel.Common;

namespace CaldaVel.MiteTia.Devices
{
    public class QualityMetricCalculations : ImageOperationBase
    {
        public QualityMetricCalculations()
        {
        }

        /// <summary>
        /// Keeps the settings that the ExecuteImpl override later passes on; nothing is measured
        /// here.
        /// </summary>
        public QualityMetricCalculations(QualityMetricCollection qualityMetrics,
            QualityMetricSelections metricSelections, double minPercent, double maxPercent)
        {
            m_QualityMetrics = qualityMetrics;
            m_MetricSelections = metricSelections;
            m_MinPercent = minPercent;
            m_MaxPercent = maxPercent;
        }

        /// <summary>
        /// Fills entries of qualityMetrics in place. The collection must hold "bayer", plus "red",
        /// "green" and "blue" when RGB is set and "hue", "saturation" and "value" when HSV is set,
        /// because a missing key yields null from the ListDictionary and the property assignment
        /// then throws. With no flag set, only "bayer" is written.
        /// </summary>
        public static void ExecuteImpl(BitmapData source1, BitmapData source2, Size sourceSize,
            Point source1Offset, Point source2Offset, BitmapData result, Point resultOffset,
            QualityMetricCollection qualityMetrics, QualityMetricSelections metricSelections,
            double minPercent, double maxPercent, string filePath)
        {
            // - Split into separate Bayer color planes
            // - Merge Green1 and Green2 into one plane
            // - Setup Red plane and measure
            // - Setup Green plane and measure
            // - Setup Blue plane and mearure
            double[] mean = null, stdDev = null;
            // Statistics of the whole, unsplit image; only index 0 of each returned array is
            // stored below.
            MeanStdDev.ExecuteImpl(source1, source2, sourceSize, source1Offset, source2Offset,
                result, resultOffset, ref mean, ref stdDev);
            byte[] minLevel = null, maxLevel = null;
            // minLevel and maxLevel come back as the levels found for the given lower and upper
            // percent limits.
            MinMaxPercent.ExecuteImpl(source1, source2, sourceSize, source1Offset, source2Offset,
                result, resultOffset, ref minLevel, ref maxLevel, minPercent, maxPercent);

            QualityMetric qualityMetric = qualityMetrics["bayer"];
            qualityMetric.Mean = mean[0];
            qualityMetric.StdDev = stdDev[0];
            qualityMetric.Min = minLevel[0];
            qualityMetric.Max = maxLevel[0];

            // =====Check Red (_red), Blue (_blu), and Green (_grn) Planes=====
            if ((metricSelections & QualityMetricSelections.RGB) > 0 ||
                (metricSelections & QualityMetricSelections.HSV) > 0)
            {
                // Both flags need the split planes, so the split and the green average are done
                // once and shared by the RGB and HSV branches.
                BayerSplit bayerSplit = new BayerSplit();
                bayerSplit.Execute(source1, source2, sourceSize, source1Offset, source2Offset,
                    result, resultOffset);
                Bitmap greenBitmap = null;
                // Averages the two green planes into one so that each colour has a single plane;
                // the source green bitmaps are then no longer needed and are disposed at once.
                Arith2 arith2 = new Arith2(Arith2Oper.Avg, 1);
                arith2.Execute(bayerSplit.Grn1Bmp, bayerSplit.Grn2Bmp, ref greenBitmap);
                bayerSplit.Grn1Bmp.Dispose();
                bayerSplit.Grn2Bmp.Dispose();

                // Measure the red, green, and blue planes
                if ((metricSelections & QualityMetricSelections.RGB) > 0)
                {
                    // The red, green and blue bitmaps stay alive after measuring because the HSV
                    // branch may still use them.
                    SetQualityMetric(bayerSplit.Red1Bmp, qualityMetrics["red"], minPercent, maxPercent);
                    SetQualityMetric(greenBitmap, qualityMetrics["green"], minPercent, maxPercent);
                    SetQualityMetric(bayerSplit.Blu2Bmp, qualityMetrics["blue"], minPercent, maxPercent);
                }

                // Measure the hue, saturation, and value planes
                if ((metricSelections & QualityMetricSelections.HSV) > 0)
                {
                    // Interleaves the red, averaged green and blue planes into one RGB pixel
                    // bitmap for the HSV conversion; only after this step may the three planes be
                    // disposed.
                    Bitmap rgbPixelBitmap = null;
                    ConvertPlanesToPixels convertPlanesToPixels = new ConvertPlanesToPixels();
                    convertPlanesToPixels.Plane1Bmp = bayerSplit.Red1Bmp;
                    convertPlanesToPixels.Plane2Bmp = greenBitmap;
                    convertPlanesToPixels.Plane3Bmp = bayerSplit.Blu2Bmp;
                    convertPlanesToPixels.Execute(ref rgbPixelBitmap);
                    bayerSplit.Red1Bmp.Dispose();
                    greenBitmap.Dispose();
                    bayerSplit.Blu2Bmp.Dispose();
                    Bitmap hsvPixelBitmap = null;
                    RGBToHSV rgbToHSV = new RGBToHSV();
                    rgbToHSV.Execute(rgbPixelBitmap, ref hsvPixelBitmap);
                    rgbPixelBitmap.Dispose();
                    // Splits the HSV pixels back into planes so that hue, saturation and value can
                    // each be measured like the colour planes.
                    ConvertPixelsToPlanes convertPixelsToPlanes = new ConvertPixelsToPlanes();
                    convertPixelsToPlanes.Execute(hsvPixelBitmap);
                    hsvPixelBitmap.Dispose();

                    SetQualityMetric(convertPixelsToPlanes.Plane1Bmp, qualityMetrics["hue"], minPercent, maxPercent);
                    SetQualityMetric(convertPixelsToPlanes.Plane2Bmp, qualityMetrics["saturation"], minPercent, maxPercent);
                    SetQualityMetric(convertPixelsToPlanes.Plane3Bmp, qualityMetrics["value"], minPercent, maxPercent);
                    // This method owns the three HSV planes and releases them after measuring.
                    convertPixelsToPlanes.Plane1Bmp.Dispose();
                    convertPixelsToPlanes.Plane2Bmp.Dispose();
                    convertPixelsToPlanes.Plane3Bmp.Dispose();
                }
                else
                {
                    // Without HSV the planes are released here, so each of the three is disposed
                    // on exactly one path.
                    bayerSplit.Red1Bmp.Dispose();
                    greenBitmap.Dispose();
                    bayerSplit.Blu2Bmp.Dispose();
                }
            }
        }

        /// <summary>
        /// Measures one plane with MeanStdDev and MinMaxPercent and copies the first channel's
        /// mean, standard deviation and limit levels into qualityMetric, replacing earlier values.
        /// The bitmap is not disposed here; the caller keeps ownership.
        /// </summary>
        static private void SetQualityMetric(Bitmap bitmap, QualityMetric qualityMetric, double minPercent, double maxPercent)
        {
            MeanStdDev meanStdDev = new MeanStdDev();
            meanStdDev.Execute(bitmap);
            MinMaxPercent minMaxPercent = new MinMaxPercent(minPercent, maxPercent);
            minMaxPercent.Execute(bitmap);
            qualityMetric.Mean = meanStdDev.Mean[0];
            qualityMetric.StdDev = meanStdDev.StdDev[0];
            qualityMetric.Min = minMaxPercent.MinLevels[0];
            qualityMetric.Max = minMaxPercent.MaxLevels[0];
        }

        public QualityMetricCollection QualityMetrics
        {
            get
            {
                return m_QualityMetrics;
            }
            set
            {
                m_QualityMetrics = value;
            }
        }

        public QualityMetricSelections MetricSelections
        {
            get
            {
                return m_MetricSelections;
            }
            set
            {
                m_MetricSelections = value;
            }
        }

        public double MinPercent
        {
            get
            {
                return m_MinPercent;
            }
            set
            {
                m_MinPercent = value;
            }
        }

        public double MaxPercent
        {
            get
            {
                return m_MaxPercent;
            }
            set
            {
                m_MaxPercent = value;
            }
        }

        public string FilePath
        {
            get
            {
                return m_FilePath;
            }
            set
            {
                m_FilePath = value;
            }
        }

        public override ImageOpOperandsType OperandsType
        {
            get { return ImageOpOperandsType.Any; }
        }

        public override ImageOpResultType ResultType
        {
            get { return ImageOpResultType.Image; }
        }

        public override ImageOpOperationType OperationType
        {
            get { return ImageOpOperationType.Any; }
        }

        /// <summary>
        /// Entry point used through the ImageOperationBase contract. It passes the values held in
        /// the fields, so they must be set first; a null collection makes the static method throw.
        /// </summary>
        public override void ExecuteImpl(BitmapData source1, BitmapData source2, Size sourceSize,
            Point source1Offset, Point source2Offset, BitmapData result, Point resultOffset)
        {
            ExecuteImpl(source1, source2, sourceSize, source1Offset, source2Offset,
                result, resultOffset, m_QualityMetrics, m_MetricSelections,
                m_MinPercent, m_MaxPercent, m_FilePath);
        }

        /// <summary>
        /// Flags may be combined: a value of 3 sets both RGB and HSV, and each branch tests its own
        /// bit with a bitwise AND.
        /// </summary>
        [Flags]
        public enum QualityMetricSelections : uint
        {
            RGB = 1,
            HSV = 2,
        }

        // ==========members==========
        QualityMetricCollection m_QualityMetrics;
        QualityMetricSelections m_MetricSelections;
        double m_MinPercent;
        double m_MaxPercent;
        string m_FilePath;
    }
}
