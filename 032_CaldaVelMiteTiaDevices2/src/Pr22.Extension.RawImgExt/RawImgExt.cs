namespace Pr22.Extension.RawImgExt
{
    using System;
    using Pr22.Imaging;

    /// <summary>
    /// Colour adjustment of a Pr22 raw image (brightness, contrast, saturation, gamma), as the
    /// ARH reader settings give them.
    /// </summary>
    internal static class RawImgExt
    {
        /// <summary>
        /// Returns a new image with the adjustments applied; contrast and saturation are factors
        /// around 1, brightness an offset in grey levels, gamma an exponent (1 = none).
        /// </summary>
        public static RawImage AdjustColor(this RawImage image, float contrast, float brightness, float saturation, float gamma, ColorAdjustFlags flags)
        {
            // Gray uses 1 byte per pixel and bgra32 uses 4. Every other format is treated as 3
            // bytes.
            int bytesPerPixel = image.Format == RawImage.PixelFormat.gray ? 1 : image.Format == RawImage.PixelFormat.bgra32 ? 4 : 3;
            // Rows lie SLine bytes apart. Copying and cloning the whole buffer keeps row padding
            // and alpha bytes unchanged in the output.
            byte[] source = new byte[image.SLine * image.Size.Height];
            System.Runtime.InteropServices.Marshal.Copy(image.RawData, source, 0, source.Length);
            byte[] target = (byte[])source.Clone();

            for (int y = 0; y < image.Size.Height; y++)
            {
                for (int x = 0; x < image.Size.Width; x++)
                {
                    int offset = y * image.SLine + x * bytesPerPixel;
                    // The fourth (alpha) byte is left out of the grey mean and is never adjusted.
                    int channels = Math.Min(bytesPerPixel, 3);
                    double grey = 0;
                    for (int c = 0; c < channels; c++)
                        grey += source[offset + c];
                    grey /= channels;

                    for (int c = 0; c < channels; c++)
                    {
                        double v = source[offset + c];
                        // The steps run in the order saturation, contrast, brightness, gamma. A
                        // saturation, contrast or gamma of 0 or below skips that step. For
                        // example, contrast 1.5 on 200 gives 236, and brightness 30 then gives
                        // 266, which is clamped to 255.
                        if (channels > 1 && saturation > 0)
                            v = grey + (v - grey) * saturation;
                        if ((flags & (ColorAdjustFlags.ContrastBasic | ColorAdjustFlags.ContrastAdvanced)) != 0 && contrast > 0)
                            v = 128 + (v - 128) * contrast;
                        if ((flags & (ColorAdjustFlags.BrightnessBasic | ColorAdjustFlags.BrightnessAdvanced)) != 0)
                            v += brightness;
                        if (gamma > 0 && gamma != 1)
                            v = 255 * Math.Pow(Math.Max(0, Math.Min(255, v)) / 255, 1 / gamma);
                        target[offset + c] = (byte)Math.Max(0, Math.Min(255, Math.Round(v)));
                    }
                }
            }

            return new RawImage(image.Size, image.Format, image.SLine, target, image.HRes, image.VRes);
        }
    }
}
