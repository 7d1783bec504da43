/*
 * Bit flags choosing basic or advanced brightness and contrast adjustment, combinable with OR.
 */
namespace Pr22.Extension.RawImgExt
{
    using System;

    [Flags]
    internal enum ColorAdjustFlags
    {
        BrightnessAdvanced = 2,
        BrightnessBasic = 1,
        ContrastAdvanced = 8,
        ContrastBasic = 4,
        None = 0
    }
}
