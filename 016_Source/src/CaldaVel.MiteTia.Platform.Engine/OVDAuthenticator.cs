/*
 * Runs a native Kinegram OVD check over the current side's UV, IR and white images and turns its
 * outcome into a raw score and z-scores. The module type from OVDAuthenticatorInfo decides which
 * licensed feature option must be enabled. setImage copies each image into unmanaged memory as BMP
 * bytes, and OVDCheckerInterface.OVDK_CheckKinegram receives them along with the reader name and
 * resolution. A missing license, a missing image, a non-success result or an exception marks the
 * authentication as skipped. The native results and unmanaged buffers are released after the score
 * is set.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

using CaldaVel.MiteTia.Common;
using CaldaVel.MiteTia.DocumentLibrary;
using CaldaVel.MiteTia.DocumentAudit;
using CaldaVel.MiteTia.SDK.TransactionDocument;
using CaldaVel.Common;

namespace CaldaVel.MiteTia.Platform.Engine
{
    using Common = global::CaldaVel.Common;
    [Obfuscation(Exclude = true)]
    internal sealed class OVDAuthenticator : Authenticator
    {
        public OVDAuthenticator(ISettingCollection settings)
            : base(settings)
        {
        }

        public override void Authenticate(IDocument document, DocumentAuthentication docAuth, IAuditEntry audit)
        {
            OVDAuthenticatorInfo info = new OVDAuthenticatorInfo(docAuth.LibraryAuthentication.Processor.Settings);

            string ovdModuleType = info.OVDModuleType;
            //remove front and back from the module, if the OVD type is of that.
            if (ovdModuleType.EndsWith(".FRONT") || ovdModuleType.EndsWith(".BACK"))
                ovdModuleType = ovdModuleType.Substring(0, ovdModuleType.LastIndexOf("."));


            // With a module type of "ABC.DEF.FRONT", the suffix removal gives "ABC.DEF". The cut
            // at the last '.' then turns "Feature_OVDKinegram_ABC.DEF" into
            // "Feature_OVDKinegram_ABC". The prefix contains no '.', so the module type needs one
            // after the side suffix is removed. Otherwise Substring receives -1 and throws outside
            // the try block.
            string featureOption = "Feature_OVDKinegram_" + ovdModuleType;
            featureOption = featureOption.Substring(0, featureOption.LastIndexOf("."));

            if (!SoftwareLicense.GetIsFeatureOptionEnabled(featureOption))
            {
                Common.Log.Info("Failed to run OVD Kinegram authentication. Not licensed for {0} documents", featureOption);
                docAuth.Skipped = true;
                return;
            }

            Common.Log.Debug("OVDAuthenticator: running authentication for OVDModule {0})", info.OVDModuleType);

            OVDK_READER_DATA readerData = new OVDK_READER_DATA();
            OVDK_CHECKER_RESULTS checkResults = new OVDK_CHECKER_RESULTS();

            OVDK_RESULT result = OVDK_RESULT.OVDK_SUCCESS;

            try
            {
                checkResults.Image.Size = 0;
                checkResults.Percent = 0.0f;

                // All three lightings are taken from document.CurrentSide only.
                DocumentImage uvImage = document.GetImage(document.CurrentSide, new DocumentLighting(DocumentLighting.LightSpectrum.UV));
                DocumentImage irImage = document.GetImage(document.CurrentSide, new DocumentLighting(DocumentLighting.LightSpectrum.IR));
                DocumentImage whiteImage = document.GetImage(document.CurrentSide, new DocumentLighting(DocumentLighting.LightSpectrum.White));

                if (uvImage == null || irImage == null || whiteImage == null)
                {
                    Common.Log.Info("Can not run OVD authenticator if not all images present");
                    docAuth.Skipped = true;
                    return;
                }

                // Each call allocates an unmanaged buffer that the FreeHGlobal calls further down
                // release.
                setImage(irImage, out readerData.IRImage);
                setImage(uvImage, out readerData.UVImage);
                setImage(whiteImage, out readerData.WhiteImage);
                
                // The white image's horizontal resolution serves both as the reader's PPI override
                // and as the resolution for both z-scores.
                float horizontalResolution = whiteImage.Bitmap.HorizontalResolution;
                readerData.PPIOverride = horizontalResolution;
                readerData.ReaderName = Marshal.StringToHGlobalAnsi(document.DeviceInfo.DeviceName);

                // The native check receives the module type exactly as configured, including any
                // .FRONT or .BACK suffix, not the shortened form used for licensing.
                IntPtr ovdModuleType_v = Marshal.StringToHGlobalAnsi(info.OVDModuleType);
                result = OVDCheckerInterface.OVDK_CheckKinegram(ovdModuleType_v, ref readerData, out checkResults);

                Common.Log.Debug("OVDAuthenticator: OVD authenticator returned with result {0},  failures {1}", result, checkResults.FailedChecksCount);

                // FailedChecks points to an array of FailedChecksCount ANSI string pointers. The
                // pointers are copied out first, and each one is then converted to a managed
                // string for the debug log.
                if (checkResults.FailedChecksCount > 0)
                {
                    IntPtr[] strptrs = new IntPtr[checkResults.FailedChecksCount];
                    string[] managedStrings = new string[checkResults.FailedChecksCount];
                    Marshal.Copy(checkResults.FailedChecks, strptrs, 0, (int)checkResults.FailedChecksCount);
                    Marshal.PtrToStringAnsi(checkResults.FailedChecks);
                    for (int i = 0; i < (int)checkResults.FailedChecksCount; i++)
                    {
                        managedStrings[i] = Marshal.PtrToStringAnsi(strptrs[i]);
                        Common.Log.Debug("OVDAuthenticator: OVD authenticator returned failure, {0}.", managedStrings[i]);
                    }
                }

                // A non-success result skips the authentication even when the native call filled
                // in failure details.
                if (result != OVDK_RESULT.OVDK_SUCCESS)
                {
                    docAuth.Skipped = true;
                    Common.Log.Debug("OVDAuthenticator: OVD authenticator returned error, result {0}.", result);
                }
                else
                {

                    float score = 0.0f;
                    //// we need to get 1 if there are no failed checks
                    if (checkResults.FailedChecksCount == 0)
                    {
                        score = 1.0f;
                    }
                    else
                    {
                        // Percent from the native results is divided by 100, so 75 becomes a score
                        // of 0.75.
                        score = checkResults.Percent / 100.0f; ;
                    }
                    
                    docAuth.Reliability = Reliability;
                    docAuth.RawResult = score;
                    docAuth.ZScore = info.Scorer.CalculateZScore(score, horizontalResolution, document.DeviceInfo, false);
                    docAuth.NormalizedZScore = info.Scorer.CalculateZScore(score, horizontalResolution, document.DeviceInfo, true);

                    Common.Log.Debug("OVDAuthenticator: OVD authenticator succeeded, rawScore={0}", score);

                    audit.SetPropertyValue(Audit.RawScore, score);
                }

                // The native results are released through the checker interface. The strings and
                // image buffers allocated here with StringToHGlobalAnsi and AllocHGlobal are freed
                // with FreeHGlobal.
                OVDCheckerInterface.releaseCheckerResultsData(ref checkResults);

                Marshal.FreeHGlobal(ovdModuleType_v);
                Marshal.FreeHGlobal(readerData.ReaderName);
                Marshal.FreeHGlobal(readerData.IRImage.pData);
                Marshal.FreeHGlobal(readerData.UVImage.pData);
                Marshal.FreeHGlobal(readerData.WhiteImage.pData);

                IntPtr sVersion = OVDCheckerInterface.getVersion();
                string ver1 = Marshal.PtrToStringAnsi(sVersion);
                IntPtr sBuildVersion = OVDCheckerInterface.getBuildVersion();
                string ver2 = Marshal.PtrToStringAnsi(sVersion);

            }
            catch (Exception ex)
            {
                // An exception from image conversion, the native call or marshaling skips this
                // authentication instead of propagating to the caller.
                docAuth.Skipped = true;
                Common.Log.Warning(ex, "OVDAuthenticator: Failed to run OVD authenticator.");
            }
        }

        /// <summary>
        /// Saves the bitmap as a complete BMP file into memory and copies those bytes into a new
        /// AllocHGlobal buffer; Size is the byte count. The caller owns pData and must free it with
        /// FreeHGlobal.
        /// </summary>
        void setImage(DocumentImage docImage, out OVDK_IMAGE image)
        {
            MemoryStream ms = new MemoryStream();
            docImage.Bitmap.Save(ms, System.Drawing.Imaging.ImageFormat.Bmp);

            byte[] data = new byte[ms.Length];
            data = ms.ToArray();

            IntPtr unmanagedPointer = Marshal.AllocHGlobal(data.Length * Marshal.SizeOf(data[0]));
            Marshal.Copy(data, 0, unmanagedPointer, data.Length);
            
            image.pData = unmanagedPointer;
            image.Size = data.Length;
        }

    }
}
