/*
 * Converts enum values and identifier strings from the document-reader SDK's extension types into
 * this library's Common and reader types. Each method is a stateless switch over its input. Most
 * of them throw InvalidCastException for a value they do not list. The document-side and
 * light-source conversions instead fall back to a default result. The string identifiers built by
 * the two ToDataIdentifier methods are the same set that FromDataIdentifierToChipDataGroup parses,
 * so a data group can be turned into a string and back.
 */
namespace CaldaVel.MiteTia.Devices2.DWReader
{
    using DWReader;
    using System;

    /// <summary>
    /// Static mapping helpers with no state, so any method can be called from any thread in any
    /// order.
    /// </summary>
    public class DocumentWriterHelper
    {
        /// <summary>
        /// Maps the SDK's chip authentication outcome one-to-one onto Common.ChipResult; an outcome
        /// outside Valid, Failed and Unsupported ends in the exception below.
        /// </summary>
        internal static Common.ChipResult FromChipAuthenticationResultToChipResult(SDK.Extensions.ChipAuthenticationResult value)
        {
            switch (value)
            {
                case SDK.Extensions.ChipAuthenticationResult.Valid:
                    return Common.ChipResult.Valid;

                case SDK.Extensions.ChipAuthenticationResult.Failed:
                    return Common.ChipResult.Failed;

                case SDK.Extensions.ChipAuthenticationResult.Unsupported:
                    return Common.ChipResult.Unsupported;
            }
            // Reached only when no case returned; the message embeds the enum's ToString, which is
            // the numeric value for an undefined member.
            throw new InvalidCastException(string.Format("No ChipResult for '{0}'", value));
        }

        /// <summary>
        /// Same-named one-to-one mapping of all six authentication types onto
        /// Common.ChipAuthentication.
        /// </summary>
        internal static Common.ChipAuthentication FromChipAuthenticationTypeToChipAuthentication(SDK.Extensions.ChipAuthenticationType value)
        {
            switch (value)
            {
                case SDK.Extensions.ChipAuthenticationType.Data_DG15:
                    return Common.ChipAuthentication.Data_DG15;

                case SDK.Extensions.ChipAuthenticationType.EAC:
                    return Common.ChipAuthentication.EAC;

                case SDK.Extensions.ChipAuthenticationType.AA:
                    return Common.ChipAuthentication.AA;

                case SDK.Extensions.ChipAuthenticationType.BAC:
                    return Common.ChipAuthentication.BAC;

                case SDK.Extensions.ChipAuthenticationType.PACE:
                    return Common.ChipAuthentication.PACE;

                case SDK.Extensions.ChipAuthenticationType.CA:
                    return Common.ChipAuthentication.CA;
            }
            throw new InvalidCastException(string.Format("No ChipAuthentication for '{0}'", value));
        }

        /// <summary>
        /// Gives, for each authentication type, the identifier string of a chip file: for example
        /// AA yields "ContactlessChip_DG14" and PACE yields "ContactlessChip_CardAccess". Passing
        /// that string to FromDataIdentifierToChipDataGroup gives DG14 or EF_CardAccess.
        /// </summary>
        internal static string FromChipAuthenticationTypeToDataIdentifier(SDK.Extensions.ChipAuthenticationType value)
        {
            switch (value)
            {
                // Data_DG15 shares its identifier with the DG15 data group, so the two cannot be
                // told apart once they are turned into a string.
                case SDK.Extensions.ChipAuthenticationType.Data_DG15:
                    return "ContactlessChip_DG15";

                case SDK.Extensions.ChipAuthenticationType.EAC:
                    return "ContactlessChip_COM";

                case SDK.Extensions.ChipAuthenticationType.AA:
                    return "ContactlessChip_DG14";

                case SDK.Extensions.ChipAuthenticationType.BAC:
                    return "ContactlessChip_SOD";

                case SDK.Extensions.ChipAuthenticationType.PACE:
                    return "ContactlessChip_CardAccess";

                case SDK.Extensions.ChipAuthenticationType.CA:
                    return "ContactlessChip_CVCA";
            }
            throw new InvalidCastException(string.Format("No DataIdentifier for '{0}'", value));
        }

        /// <summary>
        /// Builds the "ContactlessChip_" identifier for every SDK data group. The suffix is the
        /// data group name with any "EF_" prefix dropped, for example EF_SOD becomes
        /// "ContactlessChip_SOD". Any new data group must also be added to
        /// FromDataIdentifierToChipDataGroup, or the round trip throws.
        /// </summary>
        internal static string FromChipDataGroupToDataIdentifier(SDK.Extensions.ChipDataGroup value)
        {
            switch (value)
            {
                case SDK.Extensions.ChipDataGroup.EF_CardAccess:
                    return "ContactlessChip_CardAccess";

                case SDK.Extensions.ChipDataGroup.EF_COM:
                    return "ContactlessChip_COM";

                case SDK.Extensions.ChipDataGroup.EF_CVCA:
                    return "ContactlessChip_CVCA";

                case SDK.Extensions.ChipDataGroup.DG1:
                    return "ContactlessChip_DG1";

                case SDK.Extensions.ChipDataGroup.DG10:
                    return "ContactlessChip_DG10";

                case SDK.Extensions.ChipDataGroup.DG11:
                    return "ContactlessChip_DG11";

                case SDK.Extensions.ChipDataGroup.DG12:
                    return "ContactlessChip_DG12";

                case SDK.Extensions.ChipDataGroup.DG13:
                    return "ContactlessChip_DG13";

                case SDK.Extensions.ChipDataGroup.DG14:
                    return "ContactlessChip_DG14";

                case SDK.Extensions.ChipDataGroup.DG15:
                    return "ContactlessChip_DG15";

                case SDK.Extensions.ChipDataGroup.DG16:
                    return "ContactlessChip_DG16";

                case SDK.Extensions.ChipDataGroup.DG2:
                    return "ContactlessChip_DG2";

                case SDK.Extensions.ChipDataGroup.DG3:
                    return "ContactlessChip_DG3";

                case SDK.Extensions.ChipDataGroup.DG4:
                    return "ContactlessChip_DG4";

                case SDK.Extensions.ChipDataGroup.DG5:
                    return "ContactlessChip_DG5";

                case SDK.Extensions.ChipDataGroup.DG6:
                    return "ContactlessChip_DG6";

                case SDK.Extensions.ChipDataGroup.DG7:
                    return "ContactlessChip_DG7";

                case SDK.Extensions.ChipDataGroup.DG8:
                    return "ContactlessChip_DG8";

                case SDK.Extensions.ChipDataGroup.DG9:
                    return "ContactlessChip_DG9";

                case SDK.Extensions.ChipDataGroup.EF_SOD:
                    return "ContactlessChip_SOD";
            }
            throw new InvalidCastException(string.Format("No DataIdentifier for '{0}'", value));
        }

        /// <summary>
        /// Inverse of the identifier builders, returning the Common enum rather than the SDK one.
        /// The string switch is exact and case-sensitive, so "contactlesschip_dg1" throws. A null
        /// value matches no case and also throws, with an empty name in the message.
        /// </summary>
        internal static Common.ChipDataGroup FromDataIdentifierToChipDataGroup(string value)
        {
            switch (value)
            {
                case "ContactlessChip_COM":
                    return Common.ChipDataGroup.EF_COM;

                case "ContactlessChip_DG1":
                    return Common.ChipDataGroup.DG1;

                case "ContactlessChip_DG2":
                    return Common.ChipDataGroup.DG2;

                case "ContactlessChip_DG3":
                    return Common.ChipDataGroup.DG3;

                case "ContactlessChip_DG4":
                    return Common.ChipDataGroup.DG4;

                case "ContactlessChip_DG5":
                    return Common.ChipDataGroup.DG5;

                case "ContactlessChip_DG6":
                    return Common.ChipDataGroup.DG6;

                case "ContactlessChip_DG7":
                    return Common.ChipDataGroup.DG7;

                case "ContactlessChip_DG8":
                    return Common.ChipDataGroup.DG8;

                case "ContactlessChip_DG9":
                    return Common.ChipDataGroup.DG9;

                case "ContactlessChip_DG10":
                    return Common.ChipDataGroup.DG10;

                case "ContactlessChip_DG11":
                    return Common.ChipDataGroup.DG11;

                case "ContactlessChip_DG12":
                    return Common.ChipDataGroup.DG12;

                case "ContactlessChip_DG13":
                    return Common.ChipDataGroup.DG13;

                case "ContactlessChip_DG14":
                    return Common.ChipDataGroup.DG14;

                case "ContactlessChip_DG15":
                    return Common.ChipDataGroup.DG15;

                case "ContactlessChip_DG16":
                    return Common.ChipDataGroup.DG16;

                case "ContactlessChip_CardAccess":
                    return Common.ChipDataGroup.EF_CardAccess;

                case "ContactlessChip_CVCA":
                    return Common.ChipDataGroup.EF_CVCA;

                case "ContactlessChip_SOD":
                    return Common.ChipDataGroup.EF_SOD;
            }
            throw new InvalidCastException(string.Format("No ChipDataGroup for '{0}'", value));
        }

        /// <summary>
        /// The only public converter. It covers three data types, and any other SDK data type
        /// throws.
        /// </summary>
        public static ReaderDataType FromDocumentDataTypeToReaderDataType(SDK.Extensions.DocumentDataType value)
        {
            switch (value)
            {
                case SDK.Extensions.DocumentDataType.Barcode:
                    return ReaderDataType.Barcode;

                case SDK.Extensions.DocumentDataType.MRZ:
                    return ReaderDataType.MRZ;

                case SDK.Extensions.DocumentDataType.Magstripe:
                    return ReaderDataType.Magstripe;
            }
            throw new InvalidCastException(string.Format("No ReaderDataType for '{0}'", value));
        }

        /// <summary>
        /// Not a full switch: every value other than Front, including any undefined value, maps to
        /// Back instead of throwing.
        /// </summary>
        internal static Common.DocumentSide FromDocumentSideToDocumentSide(SDK.Extensions.DocumentSide value)
        {
            if (value != SDK.Extensions.DocumentSide.Front)
            {
                return Common.DocumentSide.Back;
            }
            return Common.DocumentSide.Front;
        }

        /// <summary>
        /// Infrared and ultraviolet sources are given a coaxial axis explicitly. The three visible
        /// colours pass only a spectrum and leave the axis to that constructor.
        /// </summary>
        internal static Common.DocumentLighting FromLightSourceToDocumentLighting(SDK.Extensions.LightSource value)
        {
            switch (value)
            {
                case SDK.Extensions.LightSource.Infrared:
                    return new Common.DocumentLighting(Common.DocumentLighting.LightSpectrum.Infrared, Common.DocumentLighting.LightAxis.Coaxial);

                case SDK.Extensions.LightSource.Ultraviolet:
                    return new Common.DocumentLighting(Common.DocumentLighting.LightSpectrum.Ultraviolet, Common.DocumentLighting.LightAxis.Coaxial);

                case SDK.Extensions.LightSource.VisibleWhite:
                    return new Common.DocumentLighting(Common.DocumentLighting.LightSpectrum.Visible);

                case SDK.Extensions.LightSource.VisibleRed:
                    return new Common.DocumentLighting(Common.DocumentLighting.LightSpectrum.Red);

                case SDK.Extensions.LightSource.VisibleGreen:
                    return new Common.DocumentLighting(Common.DocumentLighting.LightSpectrum.Green);
            }
            // Light sources not listed above return the parameterless DocumentLighting instead of
            // throwing, so callers get a value for every input.
            return new Common.DocumentLighting();
        }
    }
}
