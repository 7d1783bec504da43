/*
 * Reads the dataGroup setting into DataGroup, the chip data group that the data-group
 * authenticator validates.
 */
using CaldaVel.MiteTia.Common;
using CaldaVel.MiteTia.DocumentLibrary;
using CaldaVel.MiteTia.SDK;
using CaldaVel.Common;
using CaldaVel.MiteTia.SDK.TransactionDocument;

namespace CaldaVel.MiteTia.Platform.Engine
{
    internal sealed class OzoneValidateDataGroupAuthenticatorInfo
    {
        public OzoneValidateDataGroupAuthenticatorInfo(ISettingCollection settings)
        {
            DataGroup = settings.Get<ChipDataGroup>("dataGroup");
        }

        public ChipDataGroup DataGroup { get; set; }
    }
}
