using System.Windows;
using System.Windows.Media;
using System.Globalization;

namespace RevealID.Utility
{
    class TextExtent
    {
        /// <summary>
        /// Gets the on-screen size of the text, given a typeface and font size.  Note that this doesn't
        /// calculate the size of anything but text on a horizontal line, and also, the size isn't
        /// always accurate horizontally - the width of the bounding box reported is a bit small compared to
        /// the actual on-screen size you get if you use the same string in a label or textblock.
        /// </summary>
        /// <param name="text">Text for which the size is to be calculated</param>
        /// <param name="typeface">Typeface, e.g. Arial or Microsoft Sans Serif</param>
        /// <param name="fontSize">Text font size, e.g. 12.0 for a label that is 12 points high</param>
        /// <returns>Bounding box if the specified text were to be drawn with the specified typeface and font size</returns>
        public static Size GetTextExtent(string text, Typeface typeface, double fontSize)
        {
            FormattedText formattedText = new FormattedText(text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typeface, fontSize, System.Windows.Media.Brushes.Black);
            return new Size(formattedText.Width, formattedText.Height);
        }

        public static double GetFontSizeToFit(string text, Typeface typeface, double startingFontSize, Size availableSpace, bool fillAvailableSpace, double fillPercentage)
        {
            Size originalSpaceNeeded = GetTextExtent(text, typeface, startingFontSize);

            double heightChange = (availableSpace.Height / originalSpaceNeeded.Height) * fillPercentage;
            // A zero measured width makes this ratio infinite, so the height ratio decides.
            double widthChange = (availableSpace.Width / originalSpaceNeeded.Width) * fillPercentage;
            // Taking the smaller ratio makes the text fit in both dimensions. With 200x50
            // available, 100x20 needed and fill 0.9, the ratios are 2.25 and 1.8, so a 12-point
            // start becomes 21.6.
            double changeFactor = (heightChange < widthChange) ? heightChange : widthChange;
            double fontSize = startingFontSize;

            // Unless fillAvailableSpace is set, text is only shrunk and never enlarged.
            if (fillAvailableSpace || changeFactor < 1.0)
            {
                fontSize = startingFontSize * changeFactor;
            }

            return fontSize;
        }
    }
}
