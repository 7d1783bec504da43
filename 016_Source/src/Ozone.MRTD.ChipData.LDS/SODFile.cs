/*
 * Checks only that the EF.SOD bytes start with tag 0x77 and reads the length that follows. The
 * content override is empty, so the signed data inside is left unparsed.
 */
using Ozone.MRTD.ChipData.LDS.TLV;
using Ozone.MRTD.ChipData.LDS.Utils;
using CaldaVel.MiteTia.Common;

namespace Ozone.MRTD.ChipData.LDS 
{    
    public class SODFile : ElementaryFile
    {
        //EF.SOD Initializer
        public SODFile(byte[] input) : base(EF_SOD_TAG)
        {
            this.FileData = input;

            ReadFile(new TLVMemoryStream(input));
            
        }


      protected override void ReadDataGroupContent(TLVMemoryStream dataGroup)
        {           
           
        }
    }  
}
