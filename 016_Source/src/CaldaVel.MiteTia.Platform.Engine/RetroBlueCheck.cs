/*
 * Measures the cyan/blue share of either the whole image for a capture profile or one region. It
 * maps that share through the result map's low and high thresholds and scores it by the source's
 * horizontal resolution. A missing or inactive profile, image or region marks the authentication
 * skipped before any measuring.
 */
using System.Drawing;
using CaldaVel.MiteTia.Common;
using CaldaVel.MiteTia.DocumentLibrary;
using CaldaVel.MiteTia.SDK;
using CaldaVel.Common;
using CaldaVel.Common.Imaging;

namespace CaldaVel.MiteTia.Platform.Engine
{
    [System.Reflection.Obfuscation(Exclude = true)]
    internal sealed class RetroBlueCheck : Authenticator
    {
        public RetroBlueCheck(ISettingCollection settings)
            : base(settings)
        {
        }

        public override void Authenticate(IDocument document, DocumentAuthentication docAuth, CaldaVel.MiteTia.DocumentAudit.IAuditEntry audit)
        {
            var info = new RetroBlueCheckInfo(docAuth.LibraryAuthentication.Processor.Settings);
            // Audit info
            audit.SetPropertyValue(DocumentAudit.Audit.LowThreshold, info.LowThresholdPercent);
            audit.SetPropertyValue(DocumentAudit.Audit.HighThreshold, info.HighThresholdPercent);
            
            // Load the image or region
            DocumentImage docImage = null;
            DocumentRegion docRegion = null;
            Bitmap candidate = null;
            // When EntireImage is true the region setting is ignored; when it is false the capture
            // profile is ignored.
            if (info.EntireImage)
            {
                CaptureProfile p = info.CaptureProfile;
                if (p == null || !p.Active)
                {
                    // No capture profile to use
                    docAuth.Skipped = true;
                    return;
                }

                // Wait for the image to be available
                docImage = document.GetImage(document.CurrentSide, new CaldaVel.MiteTia.Common.DocumentLighting(
                    p.LightSpectrum, p.LightAxis));
                if (docImage == null)
                {
                    docAuth.Skipped = true;
                    return;
                }

                // Only the read of the Bitmap reference is inside the lock. The colour analysis
                // later runs outside it.
                lock (docImage)
                {
                    candidate = docImage.Bitmap;
                }
                Log.Debug("Retro Blue Check: Performing test on image '{0}'", info.CaptureProfile.Name);
            }
            else
            {
                // Check individual region
                docRegion = document.GetRegion(info.Region);
                if (docRegion == null)
                {
                    docAuth.Skipped = true;
                    return;
                }

                // Load the image for this region
                Log.Debug("Retro Blue Check: Performing test on region '{0}'", docRegion.Name);
                candidate = docRegion.Bitmap;
            }
            
            // Only region runs record a region name; whole-image runs log null.
            audit.SetPropertyValue(DocumentAudit.Audit.RegionName, docRegion == null ? (string)null : docRegion.Name);

            // Do the detection on the current image
            var results = new double[6];
            // ColorCheck fills results, and the third and fourth entries are summed as the cyan
            // percentage. For example, 7.5 and 4.25 give 11.75.
            ColorCheck.Execute(candidate, ref results, info.LightnessThreshold, true);
            double percentCyan = results[2] + results[3];
            audit.SetPropertyValue(DocumentAudit.Audit.Percent, percentCyan);

            // Check for percentage of cyan
            m_ResultMap.LowThreshold = info.LowThresholdPercent;
            m_ResultMap.HighThreshold = info.HighThresholdPercent;
            // The cast truncates, so 11.75 is passed as 11, and 9.99 as 9, which is below the
            // default low threshold of 10.
            float result = ConvertResult((int)percentCyan);

            Log.Debug("Retro Blue Check: lightness={0}, percent cyan/blue={1:F3}, threshold=({2},{3}), result={4}",
                info.LightnessThreshold, percentCyan, info.LowThresholdPercent, info.HighThresholdPercent, result);

            // Record the values in the authentication.
            docAuth.Reliability = Reliability;
            docAuth.RawResult = result;
            double? resolution = null;
            // At most one of docImage and docRegion is set, so the resolution comes from whichever
            // source was tested.
            if (docImage != null)
            {
                docAuth.References.Add(docImage);
                resolution = docImage.Bitmap.HorizontalResolution;
            }
            if (docRegion != null)
            {
                docAuth.References.Add(docRegion);
                resolution = docRegion.Bitmap.HorizontalResolution;
            }
            // Both z-scores use the untruncated percentage, once unnormalized and once normalized.
            if (resolution.HasValue)
            {
                docAuth.ZScore = info.Scorer.CalculateZScore(percentCyan, resolution.Value, document.DeviceInfo, false);
                docAuth.NormalizedZScore = info.Scorer.CalculateZScore(percentCyan, resolution.Value, document.DeviceInfo, true);
            }

        }

       
    }
}
