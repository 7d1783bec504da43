/*
 * Scores how well the colors in a document image or region match configured color features.
 * Authenticate loads a ColorPresenceCheckInfo and picks either the full current-side image under
 * the configured lighting or a region. ColorCheck.Execute then builds a histogram, which
 * ColorCheck.Analyze turns into a list of float results and an overall percentage. The raw result
 * is the mean of those results, and the percentage drives the chi-squared z-scores.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Reflection;
using CaldaVel.MiteTia.Common;
using CaldaVel.MiteTia.DocumentAudit;
using CaldaVel.MiteTia.SDK.TransactionDocument;
using CaldaVel.Common;
using CaldaVel.Common.Imaging;
using CaldaVel.Common.Imaging.Intel;
using CaptureProfile = CaldaVel.MiteTia.DocumentLibrary.CaptureProfile;
using Region = CaldaVel.MiteTia.DocumentLibrary.Region;


namespace CaldaVel.MiteTia.Platform.Engine
{
    using Common = global::CaldaVel.Common;
    /// <summary>
    /// Color presence authentication. The raw result is the average of the color feature results.
    /// </summary>
    [System.Reflection.Obfuscation( Exclude = true )]
    internal sealed class ColorPresenceCheck : Authenticator
    {
        public ColorPresenceCheck( ISettingCollection settings )
            : base( settings )
        { }

        public override void Authenticate( IDocument document, DocumentAuthentication docAuth, IAuditEntry/*!*/ audit )
        {
            ColorPresenceCheckInfo info = new ColorPresenceCheckInfo( docAuth.LibraryAuthentication.Processor.Settings );

            // The threshold arrays held by the info object are recorded before any scoring takes
            // place.
            audit.SetPropertyValue( Audit.LowThreshold, info.LowThresholdPercent );
            audit.SetPropertyValue( Audit.HighThreshold, info.HighThresholdPercent );

            DocumentImage image = null;
            DocumentRegion region = null;
            Bitmap bitmap = null;
            string regionName = null;
            if( info.EntireImage )
            {
                CaptureProfile captureProfile = info.CaptureProfile;
                // Unlike the CIE76 check, an inactive capture profile also causes a skip.
                if( captureProfile == null || !captureProfile.Active )
                {
                    docAuth.Skipped = true;
                    return;
                }

                image = document.GetImage(
                      document.CurrentSide
                    , new DocumentLighting( captureProfile.LightSpectrum, captureProfile.LightAxis ) );

                if( image == null )
                {
                    docAuth.Skipped = true;
                    return;
                }

                lock( image )   // .NET's GetHpbitmap() is not thread safe.
                {
                    bitmap = image.Bitmap;
                }
            }
            else
            {
                region = document.GetRegion( info.Region );

                if( region == null )
                {
                    docAuth.Skipped = true;
                    return;
                }

                bitmap = region.Bitmap;
                regionName = region.Name;
            }

            // A null region name marks whole-image scoring.
            audit.SetPropertyValue( Audit.RegionName, region == null ? null : region.Name );

            int[] histogram = null;

            Bitmap convertedBitmap = null;
            // The total pixel count is taken from the source bitmap.
            int totalPixels = bitmap.Width * bitmap.Height;

            // Execute fills convertedBitmap and histogram through ref parameters; only the
            // histogram is read afterwards.
            ColorCheck.Execute( bitmap, ref convertedBitmap, ref histogram, info );

            double percentage = 0;
            // results holds boxed floats, which are converted to a Single array for the audit and
            // averaged below.
            ArrayList results = ColorCheck.Analyze( info, histogram, totalPixels, m_ResultMap, out percentage );

            audit.SetPropertyValue( Audit.ColorNames, info.ColorFeatures.Select( it => it.Description ).ToArray() );
            audit.SetPropertyValue( Audit.ResultValues, results.ToArray( typeof( Single ) ) );

            // The percentage is logged only when there is exactly one color feature.
            if( info.ColorFeatures.Count == 1 )
            {
                foreach( ColorFeature feature in info.ColorFeatures )
                {
                    Common.Log.Debug( "ColorCheck: Performed test on {0}, color='{1}', percentage={2}",
                        regionName == null ? "full image" : "region '" + regionName + "'", feature.Description, percentage );
                }
            }

            float totalValue = 0;
            float rawResult= 0;

            for( int j = 0; j < results.Count; j++ )
            {
                totalValue += ( float )results[ j ];
            }

            // Example: results 1.0, 0.5 and 0.0 average to 0.5, and with no results the raw result
            // is 1.
            if( results.Count > 0 )
            {
                rawResult = totalValue / results.Count;
            }
            else
            {
                rawResult = 1;
            }

            docAuth.RawResult = rawResult;
            docAuth.Reliability = Reliability;

            double? resolution = null;
            if( image != null )
            {
                docAuth.References.Add( image );
                // The resolution is read from the same source whose bitmap was scored.
                resolution = image.Bitmap.HorizontalResolution;
            }
            else if( region != null )
            {
                docAuth.References.Add( region );
                resolution = region.Bitmap.HorizontalResolution;
            }

            // Z-scores are set only when a source was found and at least one result exists;
            // otherwise they are left unset.
            if( resolution.HasValue && results.Count > 0 )
            {
                docAuth.ZScore = info.Scorer.CalculateZScore(
                     percentage
                    , resolution.Value
                    , document.DeviceInfo
                    , false );

                docAuth.NormalizedZScore = info.Scorer.CalculateZScore(
                     percentage
                    , resolution.Value
                    , document.DeviceInfo
                    , isNormalized: true );
            }
        }
    }
}
