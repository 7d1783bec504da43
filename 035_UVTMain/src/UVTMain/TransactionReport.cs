/*
 * Builds a one- or two-page PDF report for a single authenticated identity document using
 * Telerik's fixed-document model. The constructor takes the document, its overridden
 * authentication result and an empty first page. GeneratePDF then fills that page from top to
 * bottom: a title bar with document info, the image grid, the biographic table and the alert list.
 * Each helper takes a starting row or y offset and returns where the next section should begin. VP
 * turns a row count and a pixel offset into a y coordinate, and all text passes through _drawBlock
 * at ROW_WIDTH. Alerts that would run past MAX_PAGE_HEIGHT move to a second page, and flags in
 * Program.SETTINGS.selectedReportFields decide which fields and images are printed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;
using Telerik.Windows.Documents.Fixed.FormatProviders.Pdf.Export;
using Telerik.Windows.Documents.Fixed.Model;
using Telerik.Windows.Documents.Fixed.Model.Editing;
using Telerik.Windows.Documents.Fixed.Model.Editing.Flow;
using Telerik.Windows.Documents.Fixed.Model.Resources;
using Telerik.Windows.Documents.Fixed.Model.ColorSpaces;

using CaldaVel.MiteTia.SDK.TransactionDocument;
using System.Security.Principal;
using System.Runtime.InteropServices;
using HorizontalAlignment = Telerik.Windows.Documents.Fixed.Model.Editing.Flow.HorizontalAlignment;
using TransactionDocument = CaldaVel.MiteTia.SDK.TransactionDocument;

namespace UVTMain
{
    /// <summary>
    /// The report is laid out on the document and first page created in the constructor and kept in
    /// fields. A second GeneratePDF call would therefore draw again on that same first page and
    /// could append another page.
    /// </summary>
    public class TransactionReport
    {
        /// <summary>
        /// The source document; every field, image and alert printed in the report is read from it.
        /// </summary>
        TransactionDocument.Document DOC { get; set; }
        /// <summary>
        /// The overridden result rather than the raw one; it picks the title bar color and is
        /// printed on the Result line.
        /// </summary>
        TransactionDocument.AuthenticationResult RESULT { get; set; }

        /// <summary>
        /// Default box for scaleImage. These stay zero until addImages sets them from the image
        /// count, so scaleImage must not run with default arguments before that.
        /// </summary>
        int IMG_WIDTH;
        int IMG_HEIGHT;
        /// <summary>
        /// Left and right margin for full-width bars; ROW_WIDTH subtracts it twice.
        /// </summary>
        readonly int defaultLeftIndentBar = 50;
        readonly int defaultLineHeightBar = 25;
        /// <summary>
        /// Row pitch and indent for ordinary text lines. VP multiplies rows by defaultLineHeight,
        /// so changing it moves every section.
        /// </summary>
        readonly int defaultLeftIndent = 75;
        readonly int defaultLineHeight = 18;
        readonly int textSizeHeader = 28;
        readonly int textSizeSectionTitle = 20;
        readonly int textSizeBody = 16;
        /// <summary>
        /// The thin box is used when five or more images will print; otherwise the base box is
        /// used.
        /// </summary>
        readonly int IMG_WIDTH_THIN = 230;
        readonly int IMG_HEIGHT_THIN = 230;
        readonly int IMG_WIDTH_BASE = 300;
        readonly int IMG_HEIGHT_BASE = 230;
        /// <summary>
        /// This y limit is checked only when deciding how many alerts fit on page 1.
        /// </summary>
        int MAX_PAGE_HEIGHT = 964;

        /// <summary>
        /// Width given to every drawn block and used to wrap and center image rows.
        /// </summary>
        double ROW_WIDTH;
        /// <summary>
        /// Item1 is the status color used as the title bar background, and Item2 is the text color
        /// drawn on it. The Result line uses Item1 as its text color.
        /// </summary>
        Tuple<RgbColor, RgbColor> colors_FAILED = new Tuple<RgbColor, RgbColor>(UVTUtility.color_FAILED, RgbColors.White);
        Tuple<RgbColor, RgbColor> colors_ATTENTION = new Tuple<RgbColor, RgbColor>(UVTUtility.color_ATTENTION, RgbColors.White);
        Tuple<RgbColor, RgbColor> colors_SUCCESS = new Tuple<RgbColor, RgbColor>(UVTUtility.color_SUCCESS, RgbColors.White);
        Tuple<RgbColor, RgbColor> colors_UNKNOWN = new Tuple<RgbColor, RgbColor>(UVTUtility.color_UNKNOWN, RgbColors.White);
        /// <summary>
        /// Background of the section title bars (Images, Biographic Information, Alerts).
        /// </summary>
        RgbColor color_DIVIDER = new RgbColor(244, 194, 66);

        RadFixedDocument document;
        RadFixedPage page;

        public TransactionReport(TransactionDocument.Document _DOC)
        {
            DOC = _DOC;
            // The result is read once here, so the title bar and Result line agree even if the
            // document's override changes later.
            RESULT = ValridexExtensions.OverriddenResult(DOC).OverrideResult;
            document = new RadFixedDocument();
            page = document.Pages.AddPage();
            // For example, a page 816 wide gives a ROW_WIDTH of 816 - 2*50 = 716.
            ROW_WIDTH = page.Size.Width - defaultLeftIndentBar * 2;
        }

        /// <summary>
        /// Draws the status-colored title bar, then the document info rows, and returns the next
        /// free row. Starting at row 1, the bar sits at y 18, the info begins at row 3, and the
        /// method returns 10. The pageno argument is not read here.
        /// </summary>
        private int addHeadersToPage(RadFixedPage currPage, FixedContentEditor currEditor, int secrow, int pageno)
        {
            currEditor.Position.Translate(defaultLeftIndentBar, VP(secrow, 0));

            // The bar is two bar-lines (50) tall, but the row only advances by 2 text rows (36).
            _drawBlock(currPage, currEditor, statusColor(RESULT).Item1, statusColor(RESULT).Item2, "Document Transaction Report", true,
                textSizeHeader, defaultLineHeightBar * 2, true, FontWeights.Bold);
            secrow += 2;

            currEditor.Position.Translate(defaultLeftIndentBar, VP(secrow, 0));
            secrow = addDocumentInfo(currPage, currEditor, secrow);
            return secrow;
        }

        /// <summary>
        /// The footer text holds the generation time, not the capture time. It is drawn at y 999,
        /// below MAX_PAGE_HEIGHT. The editor decides which page gets the footer, because drawing
        /// goes through currEditor and the page argument passed on is not used for placement.
        /// </summary>
        private void setPageFooter(RadFixedPage currPage, FixedContentEditor currEditor, int pageno, int maxPageno)
        {
            string tempFooterText = string.Format("PALIDIN Transaction Report - {0} {1}  page {2} of {3}",
                DateTime.Now.ToShortDateString(), DateTime.Now.ToShortTimeString(), pageno, maxPageno);
            // The header is empty, so only the footer text is drawn, starting at the text indent
            // with no gap.
            _placeTextWithHeader(page, currEditor, "", tempFooterText, defaultLeftIndent, 999, 0, false, null, null, true);
        }

        /// <summary>
        /// Lays out page 1 section by section. row counts text lines and row_offset is an absolute
        /// y base, so a position is row_offset + row*18. After each section the returned y becomes
        /// the new row_offset and row restarts near 0.
        /// </summary>
        public RadFixedDocument GeneratePDF()
        {
            int row_offset = 0;
            int row = 1;

            FixedContentEditor E = new FixedContentEditor(page);
            // Headers and document info fill the first rows; row comes back as 10 when starting
            // from 1.
            row = addHeadersToPage(page, E, row, 1);
            //document information header


            E.Position.Translate(defaultLeftIndentBar, VP(row, row_offset));

            //images header
            _drawBlock(page, E, color_DIVIDER, RgbColors.Black, "Images", true, textSizeSectionTitle, defaultLineHeightBar, true, FontWeights.Bold);
            // Two text rows (36) clear the 25-high title bar before the images start.
            row++;
            row++;


            // addImages returns an absolute y, so row is reset to 0 and later positions are
            // measured from this offset.
            row_offset = addImages(page, E, row);

            row = 0;

            E.Position.Translate(defaultLeftIndentBar, VP(row, row_offset));

            //biographic Info header
            _drawBlock(page, E, color_DIVIDER, RgbColors.Black, "Biographic Information", true, textSizeSectionTitle,
                defaultLineHeightBar, true, FontWeights.Bold);
            row++;
            row++;

            // addBiographicInfo also returns an absolute y: the lower of the portrait bottom and
            // the last field line.
            row_offset = addBiographicInfo(page, E, row, row_offset);

            row = 0;
            // Starting at row 1 and subtracting half a line places the Alerts bar 9 below the end
            // of the biographic block.
            row++;
            //alerts header
            E.Position.Translate(defaultLeftIndentBar, VP(row, row_offset) - defaultLineHeight / 2);
            _drawBlock(page, E, color_DIVIDER, RgbColors.Black, "Alerts", true, textSizeSectionTitle,
                defaultLineHeightBar, true, FontWeights.Bold);
            row++;
            // Column captions, drawn bold, with Disposition 350 to the right of Name.
            _placeTextWithHeader(page, E, "Name", "Disposition", defaultLeftIndent, VP(row, row_offset), 350, true, null, null, true);
            row++;

            // This controls the "of N" in both footers, so it must be final before setPageFooter
            // runs.
            int maxPageno = 1;

            var alerts = ValridexExtensions.OverriddenResult(DOC).OVERRIDE_ATTENTIONS;

            if (alerts.Any())
            {
                List<ResultOverrideDescriptor> thisPageAlerts = new List<ResultOverrideDescriptor>();
                List<ResultOverrideDescriptor> restAlerts = new List<ResultOverrideDescriptor>();

                // The y coordinate where the first alert line would go.
                int curY = VP(row, row_offset);

                //adding alert description on multiple pages
                if (curY + alerts.Count * defaultLineHeight > MAX_PAGE_HEIGHT)
                {
                    // Keeps roughly half of the rows that would fit below curY. For example, with
                    // curY 700 and 20 alerts, 700+360 > 964, so (964-700)/2/18 = 7 alerts stay
                    // here and 13 move on. If curY is already past 964 the count is negative; LINQ
                    // Take then yields nothing and Skip yields every alert.
                    int sectionparts = (MAX_PAGE_HEIGHT - curY) / 2 / defaultLineHeight;

                    thisPageAlerts.AddRange(alerts.Take(sectionparts));
                    restAlerts.AddRange(alerts.Skip(sectionparts));
                }
                else
                {
                    thisPageAlerts.AddRange(alerts);
                }

                foreach (ResultOverrideDescriptor item in thisPageAlerts)
                {
                    // headerBold is false, so alert names print in normal weight beside their
                    // disposition.
                    _placeTextWithHeader(page, E, item.Name, item.Disposition, defaultLeftIndent, VP(row, row_offset), 350, false, null, null, false);
                    row++;
                }

                if (restAlerts.Any())
                {
                    // Only two pages are ever produced; every remaining alert goes to page 2
                    // whatever its count.
                    maxPageno = 2;

                    // A blank row before the continuation note.
                    row++;
                    E.Position.Translate(defaultLeftIndentBar, VP(row, row_offset));

                    // A centered, unfilled line telling the reader the list continues.
                    _drawBlock(page, E, RgbColors.Transparent, RgbColors.Black, "Alerts continued on page 2", false, textSizeBody, defaultLineHeight, true, FontWeights.Normal);


                    //creating new page
                    RadFixedPage page2 = document.Pages.AddPage();

                    // Page 2 needs its own editor, because an editor draws only onto the page it
                    // was created with.
                    FixedContentEditor E2 = new FixedContentEditor(page2);

                    row = 1;

                    // Page 2 repeats the title bar and document info before its alerts.
                    row = addHeadersToPage(page2, E2, row, 2);

                    // Page 2 positions are based only on rows, so later VP calls there pass 0
                    // directly.
                    row_offset = 0;
                    row++;
                    E2.Position.Translate(defaultLeftIndentBar, VP(row, row_offset) - defaultLineHeight / 2);
                    _drawBlock(page2, E2, color_DIVIDER, RgbColors.Black, "Alerts", true, textSizeSectionTitle,
                        defaultLineHeightBar, true, FontWeights.Bold);
                    row++;
                    _placeTextWithHeader(page2, E2, "Name", "Disposition", defaultLeftIndent, VP(row, 0), 350, true, null, null, true);
                    row++;

                    foreach (ResultOverrideDescriptor item in restAlerts)
                    {
                        _placeTextWithHeader(page2, E2, item.Name, item.Disposition, defaultLeftIndent, VP(row, 0), 350, false, null, null, false);
                        row++;
                    }

                    // The page 2 footer goes on through E2, so it lands on page2.
                    setPageFooter(page2, E2, 2, maxPageno);
                }

            }

            // The page 1 footer is drawn last so it can show the final page count.
            setPageFooter(page, E, 1, maxPageno);

            return document;

        }

        /// <summary>
        /// Only the file name part of CalculatedFileName, without directories.
        /// </summary>
        public string CalculatedFileNameShort
        {
            get
            {
                return (new FileInfo(CalculatedFileName)).Name;
            }
        }

        /// <summary>
        /// Builds the report path from the configured naming elements with a .pdf extension. It
        /// throws ApplicationException when no naming elements are configured.
        /// </summary>
        public string CalculatedFileName
        {
            get
            {
                if (Program.SETTINGS.reportNamingElements.Count == 0)
                {
                    throw new ApplicationException("No Transaction Report naming convention defined.");
                }

                return ValridexExtensions.ApplyNamingConvention(DOC, Program.SETTINGS.reportNamingElements, ".pdf");
            }
        }

        /// <summary>
        /// Fits the image's longer side to the box and scales the other side by the same ratio,
        /// truncating to int. For example, 1000x600 in a 300x230 box gives ratio 3.33 and size
        /// 300x180. 600x900 gives ratio 3.91 and size 153x230. Square images take the height
        /// branch. In the width branch the height stays below the width but is not capped at hOvd1;
        /// 1000x900 gives 300x270.
        /// </summary>
        Tuple<int, int> scaleImage(BasicImage img, int? wOvd = null, int? hOvd = null)
        {
            int scaledW = 0;
            int scaledH = 0;
            int hOvd1 = (hOvd.HasValue) ? (hOvd.Value) : (IMG_HEIGHT);
            int wOvd1 = (wOvd.HasValue) ? (wOvd.Value) : (IMG_WIDTH);

            if (img.Bmp.Size.Width > img.Bmp.Size.Height)
            {
                double ratio = (double)img.Bmp.Size.Width / wOvd1;

                scaledW = wOvd1;
                scaledH = (int)(img.Bmp.Size.Height / ratio);
            }
            else
            {
                double ratio = (double)img.Bmp.Size.Height / hOvd1;

                scaledW = (int)(img.Bmp.Size.Width / ratio);
                scaledH = hOvd1;
            }

            return new Tuple<int, int>(scaledW, scaledH);
        }

        /// <summary>
        /// Draws the portrait at the left margin and the biographic fields in two columns beside
        /// it. It returns the absolute y below whichever is taller, the portrait block or the field
        /// lines.
        /// </summary>
        int addBiographicInfo(RadFixedPage page, FixedContentEditor E, int row, int offsetBase)
        {
            // Remembers the first row so the height of both the fields and the portrait can be
            // measured from it.
            int INDENT_BIOMETRIC_TABLE = row;

            // The portrait is drawn at this position; the fields below set their own positions.
            E.Position.Translate(defaultLeftIndentBar, VP(row, offsetBase));

            //portrait
            if (Program.SETTINGS.selectedReportFields.HasFlag(enumUVFields.PortraitImage))
            {
                BasicImage portrait = DOC.PortraitImage(true);
                System.Drawing.Bitmap bmp = portrait.Bmp;

                // Any failure while converting or drawing the portrait is swallowed, so the report
                // continues without it.
                try
                {
                    ImageSource source1;
                    _img(bmp, out source1);

                    // The portrait fits a 140x140 box, matching the 140 used for the column offset
                    // and the top padding.
                    Tuple<int, int> dims = scaleImage(portrait, 140, 140);

                    E.DrawImage(source1, new Size(dims.Item1, dims.Item2));
                }
                catch (Exception)
                {
                    //nuthing's gonna crash because of that
                }
            }

            // The left column starts at 75+140 = 215, and the right column is drawn 400 further,
            // at 615.
            int col2offset = defaultLeftIndent + 140;

            //row1
            _placeTextWithHeader(page, E, "Name:", (Program.SETTINGS.selectedReportFields.HasFlag(enumUVFields.Fullname)) ?
                DOCGetFieldValue("Full Name", enumUVFields.Fullname) : string.Empty, col2offset, VP(row, offsetBase), 100, false, null, null, true);
            //
            _placeTextWithHeader(page, E, "Height:", (Program.SETTINGS.selectedReportFields.HasFlag(enumUVFields.HeightAndWeight)) ?
                DOCGetFieldValue("Height", enumUVFields.HeightAndWeight) : string.Empty, col2offset + 400, VP(row, offsetBase), 100, false, null, null, true);
            //
            row++;
            // Each line pairs a left and a right field on the same row before row advances.
            _placeTextWithHeader(page, E, "Birth Date:", (Program.SETTINGS.selectedReportFields.HasFlag(enumUVFields.DateOfBirth)) ?
                DOCGetFieldValueDateString("Birth Date", enumUVFields.DateOfBirth) : string.Empty, col2offset, VP(row, offsetBase), 100, false, null, null, true);

            // Height and Weight share one flag, as do Hair Color and Eye Color.
            _placeTextWithHeader(page, E, "Weight:", (Program.SETTINGS.selectedReportFields.HasFlag(enumUVFields.HeightAndWeight)) ?

                DOCGetFieldValue("Weight", enumUVFields.HeightAndWeight) : string.Empty, col2offset + 400, VP(row, offsetBase), 100, false, null, null, true);
            row++;

            // Age is derived from the birth date, so it shares the DateOfBirth flag.
            _placeTextWithHeader(page, E, "Age:", (Program.SETTINGS.selectedReportFields.HasFlag(enumUVFields.DateOfBirth)) ?

                DOCGetAgeString() : string.Empty, col2offset, VP(row, offsetBase), 100, false, null, null, true);

            _placeTextWithHeader(page, E, "Hair Color:", (Program.SETTINGS.selectedReportFields.HasFlag(enumUVFields.HairAndEye)) ?
                DOCGetFieldValue("Hair Color", enumUVFields.HairAndEye) : string.Empty, col2offset + 400, VP(row, offsetBase), 100, false, null, null, true);
            row++;

            _placeTextWithHeader(page, E, "Gender:", (Program.SETTINGS.selectedReportFields.HasFlag(enumUVFields.Sex)) ?
                DOCGetFieldValue("Sex", enumUVFields.Sex) : string.Empty, col2offset, VP(row, offsetBase), 100, false, null, null, true);

            _placeTextWithHeader(page, E, "Eye Color:", (Program.SETTINGS.selectedReportFields.HasFlag(enumUVFields.HairAndEye)) ?
                DOCGetFieldValue("Eye Color", enumUVFields.HairAndEye) : string.Empty, col2offset + 400, VP(row, offsetBase), 100, false, null, null, true);

            // The address adds rows only when the flag is set and the value is not empty.
            if (Program.SETTINGS.selectedReportFields.HasFlag(enumUVFields.Address))
            {
                row++;
                string add = DOC.GetFieldValue("Address", "d");
                if (!string.IsNullOrEmpty(add))
                {
                    // Splits at the first U+2028 line separator. Text after a second separator
                    // stays on the second line.
                    int firstLineBreak = add.IndexOf("\u2028");

                    string add1 = firstLineBreak < 0 ? add : add.Substring(0, firstLineBreak);
                    // The separator is one char, so +1 skips exactly it. Without a separator the
                    // second line is empty but still takes a row.
                    string add2 = firstLineBreak < 0 ? string.Empty : add.Substring(firstLineBreak + 1);

                    _placeTextWithHeader(page, E, "Address:", add1, col2offset, VP(row, offsetBase), 100, false, null, null, true);
                    row++;
                    // The second address line has an empty header, so it sits under the first
                    // line's value column.
                    _placeTextWithHeader(page, E, "", add2, col2offset, VP(row, offsetBase), 100, false, null, null, true);
                    row++;
                }

            }

            //padding top
            int padimging = offsetBase + 140 + (INDENT_BIOMETRIC_TABLE * defaultLineHeight);

            //padding bottom
            int padOnFields = offsetBase + (row - INDENT_BIOMETRIC_TABLE + 1) * defaultLineHeight;

            return Math.Max(padimging, padOnFields);

        }

        /// <summary>
        /// Returns the field's "d" value, or an empty string when the given flag is not selected.
        /// </summary>
        private string DOCGetFieldValue(string n, enumUVFields f)
        {
            if (!Program.SETTINGS.selectedReportFields.HasFlag(f))
            {
                return string.Empty;
            }

            return DOC.GetFieldValue(n, "d");
        }

        /// <summary>
        /// Same flag gate, but reads the value formatted as a date string.
        /// </summary>
        private string DOCGetFieldValueDateString(string n, enumUVFields f)
        {
            if (!Program.SETTINGS.selectedReportFields.HasFlag(f))
            {
                return string.Empty;
            }

            return DOC.GetFieldValueDateString(n, "d");
        }

        /// <summary>
        /// Gives the age from the birth date as "N years", or empty when the flag is off or the
        /// date is missing.
        /// </summary>
        private string DOCGetAgeString()
        {
            if (Program.SETTINGS.selectedReportFields.HasFlag(enumUVFields.DateOfBirth))
            {
                DateTime? dob = DOC.GetFieldValueDate("Birth Date");

                if (dob.HasValue)
                {
                    return $"{dob.Value.Age()} years";
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Writes the document info rows and returns the row after the Result line plus one blank
        /// row. It uses defaultLineHeight*row with no offset, so positions are absolute from the
        /// top of the page. Callers must pass a row already past the title bar.
        /// </summary>
        int addDocumentInfo(RadFixedPage page, FixedContentEditor E, int row)
        {
            string loggedinUser = "<windows user>";
            // The operator is the current Windows account name; the identity is disposed once its
            // name is read.
            using (WindowsIdentity wi = WindowsIdentity.GetCurrent())
            {
                loggedinUser = wi.Name;
            }
            //row 1
            _placeTextWithHeader(page, E, "Capture Date / Operator:", DOC.DocumentInfo.Timestamp.ToShortDateString() + "  " +
                DOC.DocumentInfo.Timestamp.ToShortTimeString() + "   " + loggedinUser, defaultLeftIndent, defaultLineHeight * row, 200, false, null, null, true);

            row++;

            //rwo 2
            _placeTextWithHeader(page, E, "Document Type:", DOC.DocumentInfo.DocumentType.Name + " (" + DOC.DocumentInfo.DocumentType.Issue +
                ")", defaultLeftIndent, defaultLineHeight * row, 200, false, null, null, true);

            row++;

            //mutable = false --> no need to go to the OverridenResult. taking output from input

            //row 3
            if (Program.SETTINGS.selectedReportFields.HasFlag(enumUVFields.DocumentNumber))
            {
                // With the flag off, the label is still printed with an empty value, so the row
                // count stays the same.
                _placeTextWithHeader(page, E, "Document Number:", DOC.GetFieldValue("Document Number", "d"), defaultLeftIndent,
                    defaultLineHeight * row, 200, false, null, null, true);
            }
            else
            {
                _placeTextWithHeader(page, E, "Document Number:", string.Empty, defaultLeftIndent,
                    defaultLineHeight * row, 200, false, null, null, true);
            }

            row++;

            //row 4.1
            if (Program.SETTINGS.selectedReportFields.HasFlag(enumUVFields.ExpirationDate))
            {
                // Issue Date is governed by the ExpirationDate flag; no flag of its own is
                // checked.
                _placeTextWithHeader(page, E, "Issue Date:",
                DOC.GetFieldValueDateString("Issue Date", "d"),
                defaultLeftIndent, defaultLineHeight * row, 200, false, null, null, true);
            }
            else
            {
                _placeTextWithHeader(page, E, "Issue Date:", string.Empty,
                defaultLeftIndent, defaultLineHeight * row, 200, false, null, null, true);
            }

            row++;

            //row 4.2
            if (Program.SETTINGS.selectedReportFields.HasFlag(enumUVFields.ExpirationDate))
            {
                _placeTextWithHeader(page, E, "Expiration Date:",
                    DOC.GetFieldValueDateString("Expiration Date", "d"), defaultLeftIndent, defaultLineHeight * row, 200, false, null, null, true);
            }

            _placeTextWithHeader(page, E, "Expiration Date:", string.Empty, defaultLeftIndent,
                defaultLineHeight * row, 200, false, null, null, true);

            row++;

            //result
            _placeTextWithHeader(page, E, "Result:", RESULT.ToString(), defaultLeftIndent, defaultLineHeight * row, 200, true,
                (RESULT == TransactionDocument.AuthenticationResult.PartialReview) ? (RgbColors.Black) : (statusColor(RESULT).Item1), textSizeHeader);

            // Leaves one blank row after Result before the next section.
            row++;
            row++;

            return row;
        }

        /// <summary>
        /// Records each image's scaled size and provisional position during the flow pass, so a
        /// second pass can center each row before drawing.
        /// </summary>
        private class ImagePlot
        {
            public ImageSource image { get; set; }
            public int row { get; set; }
            public int x_orig { get; set; }
            public int y_orig { get; set; }
            public int x_fin { get; set; }
            public int y_fin { get; set; }
            public int height { get; set; }
            public int width { get; set; }
        }

        /// <summary>
        /// First counts the printable images to choose the thin or base box. Next it flows the
        /// images left to right in SortOrder, wrapping when a row would exceed ROW_WIDTH. Last it
        /// centers and draws each row. It returns the absolute y just below the last row.
        /// </summary>
        int addImages(RadFixedPage page, FixedContentEditor E, int row)
        {
            // Converts the caller's row into an absolute y where the first image row starts.
            int y_coord = defaultLineHeight * row;
            // This 10-unit gap is used between images in a row and between rows.
            int GAP_LEFT_RIGHT = 10;

            int current_row = 0;
            int accumulated_sum_of_widths_in_row = 0;

            var images = DOC.AllImages(false);
            List<ImagePlot> images_details = new List<ImagePlot>();

            int max_height_in_this_row = 0;
            int images_currently_considered = 0;
            int total_rows_created = 0;

            int countOfImages = 0;

            // This count includes images whose Bmp is null, which the drawing pass below skips.
            foreach (BasicImage img in images)
            {
                if (img.IsFrontWhite)
                {
                    if (Program.SETTINGS.selectedReportFields.HasFlag(enumUVFields.IDFrontImage))
                    {
                        countOfImages++;
                    }
                }
                else
                {
                    if (Program.SETTINGS.selectedReportFields.HasFlag(enumUVFields.OtherImages))
                    {
                        countOfImages++;
                    }
                }
            }

            // Five or more images switch to the 230x230 box so more fit per row.
            if (countOfImages > 4)
            {
                IMG_HEIGHT = IMG_HEIGHT_THIN;
                IMG_WIDTH = IMG_WIDTH_THIN;
            }
            else
            {
                IMG_HEIGHT = IMG_HEIGHT_BASE;
                IMG_WIDTH = IMG_WIDTH_BASE;
            }

            // Only images with a bitmap are laid out, in ascending SortOrder.
            foreach (BasicImage img in images.Where(i => i.Bmp != null).OrderBy(i => (i.SortOrder)))
            {
                bool shouldIPrint = false;
                if (img.IsFrontWhite)
                {
                    shouldIPrint = Program.SETTINGS.selectedReportFields.HasFlag(enumUVFields.IDFrontImage);
                }
                else
                {
                    shouldIPrint = Program.SETTINGS.selectedReportFields.HasFlag(enumUVFields.OtherImages);
                }

                if (!shouldIPrint)
                    continue;

                ImageSource source1;
                // The drawn bitmap is BitmapWithCaption, but scaleImage takes the size from
                // img.Bmp.
                _img(img.BitmapWithCaption, out source1);

                Tuple<int, int> dims = scaleImage(img);
                int scaledW = dims.Item1;
                int scaledH = dims.Item2;

                // Wraps when the next image would overflow. With ROW_WIDTH 716 and 300-wide
                // images, the first two sit at x 50 and 360; for the third, 620+300 > 716, so it
                // starts a new row.
                if ((accumulated_sum_of_widths_in_row + scaledW) > ROW_WIDTH)
                {
                    // The next row starts below the tallest image of the finished row plus the
                    // gap. That height is then reset to the image opening the new row.
                    y_coord += max_height_in_this_row + GAP_LEFT_RIGHT;
                    max_height_in_this_row = scaledH;

                    //begin with add rows
                    current_row = ++total_rows_created;
                    accumulated_sum_of_widths_in_row = 0;
                }
                else if (max_height_in_this_row < scaledH)
                {
                    max_height_in_this_row = scaledH;
                }

                images_details.Add(new ImagePlot()
                {
                    image = source1,
                    row = current_row,
                    x_orig = defaultLeftIndentBar + accumulated_sum_of_widths_in_row,
                    y_orig = y_coord,
                    height = scaledH,
                    width = scaledW

                });

                // The running width includes a trailing gap after every image.
                accumulated_sum_of_widths_in_row += scaledW + GAP_LEFT_RIGHT;
                images_currently_considered++;
            }

            //centering the images per row.

            int r_center = 0;

            // Rows are numbered from 0 without gaps, so the loop stops at the first row number
            // that has no images.
            var row_images = images_details.Where(ip => ip.row == r_center);

            while (row_images.Any())
            {
                // The total width counts gaps only between images. For example, two 300-wide
                // images give 610, so row_start_x = (716-610)/2 = 53 and they draw at x 103 and
                // 413, leaving equal margins on a page 816 wide.
                int total_width_of_row = row_images.Sum(i => (i.width)) + (row_images.Count() - 1) * GAP_LEFT_RIGHT;
                double row_start_x = (ROW_WIDTH - total_width_of_row) / 2;

                foreach (var ip in row_images)
                {
                    E.Position.Translate(ip.x_orig + row_start_x, ip.y_orig);
                    E.DrawImage(ip.image, new Size(ip.width, ip.height));
                }

                r_center++;
                row_images = images_details.Where(ip => ip.row == r_center);
            }

            // With no images this is just the starting y plus the gap.
            return y_coord + max_height_in_this_row + GAP_LEFT_RIGHT;
        }

        /// <summary>
        /// Frees the GDI bitmap handle returned by GetHbitmap on Windows.
        /// </summary>
        [DllImport("gdi32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool DeleteObject(IntPtr hObject);

        // Under Mono, GetHbitmap returns a copy of the bitmap made by libgdiplus, not a GDI handle.
        [DllImport("gdiplus.dll")]
        private static extern int GdipDisposeImage(IntPtr image);

        /// <summary>
        /// Converts a GDI+ bitmap into a Telerik ImageSource through an HBITMAP and WPF interop.
        /// The handle is released in finally, whether or not the conversion throws. The release
        /// call is chosen by platform.
        /// </summary>
        private void _img(System.Drawing.Bitmap bitmap, out ImageSource S)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                IntPtr hBitmap = bitmap.GetHbitmap();
                try
                {
                    BitmapSource source = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
                        hBitmap,
                        IntPtr.Zero,
                        Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                    // Low image quality is requested for every image embedded in the report.
                    S = new ImageSource(source, ImageQuality.Low);
                }
                finally
                {
                    if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                    { DeleteObject(hBitmap); }
                    else
                    { GdipDisposeImage(hBitmap); }
                }
            }
        }

        /// <summary>
        /// Draws a bold or normal header at offsetX, then the value overRideGap further right on
        /// the same y. The header always uses body size, while the value uses textSizeOverride (16
        /// by default) and textColor (black when null).
        /// </summary>
        private void _placeTextWithHeader(RadFixedPage page, FixedContentEditor E, string header, string value, int offsetX, int offsetY,
            int overRideGap = 200, bool allBold = false, ColorBase textColor = null, int? textSizeOverride = null, bool headerBold = true)
        {
            if (!textSizeOverride.HasValue)
            {
                textSizeOverride = textSizeBody;
            }

            E.Position.Translate(offsetX, offsetY);

            if (headerBold)
            {
                // Header blocks are uncentered and ROW_WIDTH wide, so they can extend past the
                // right margin when offsetX is large.
                _drawBlock(page, E, RgbColors.Transparent, RgbColors.Black, header, false, textSizeBody, defaultLineHeight, false, FontWeights.Bold);
            }
            else
            {
                _drawBlock(page, E, RgbColors.Transparent, RgbColors.Black, header, false, textSizeBody, defaultLineHeight, false, FontWeights.Normal);
            }

            // The value column starts at offsetX + overRideGap, for example 75+200 = 275 in the
            // document info rows.
            E.Position.Translate(offsetX + overRideGap, offsetY);
            var color = textColor == null ? RgbColors.Black : textColor;

            if (allBold)
            {
                _drawBlock(page, E, RgbColors.Transparent, color, value, false, (int)textSizeOverride, defaultLineHeight, false, FontWeights.Bold);
            }
            else
            {
                _drawBlock(page, E, RgbColors.Transparent, color, value, false, (int)textSizeOverride, defaultLineHeight, false, FontWeights.Normal);

            }

        }

        /// <summary>
        /// Converts a row to a y coordinate: offset + row*18, so VP(3, 100) = 154.
        /// </summary>
        int VP(int currRow, int offset)
        {
            return offset + currRow * defaultLineHeight;
        }

        /// <summary>
        /// Draws one block at the editor's current position, ROW_WIDTH wide and the given height,
        /// in Calibri with optional italics and centering. The page argument is not used; the
        /// editor decides the page. An empty title still draws the background fill with no text.
        /// </summary>
        Block _drawBlock(RadFixedPage page, FixedContentEditor E, ColorBase fillColor, ColorBase textColor, string title, bool italics, int size, double height, bool center, FontWeight weight)
        {
            FontStyle _italics = italics ? FontStyles.Italic : FontStyles.Normal;

            Block header = new Block();
            // In a Block, GraphicProperties.FillColor sets the glyph color; the background is set
            // separately below.
            header.GraphicProperties.FillColor = textColor;
            header.HorizontalAlignment = HorizontalAlignment.Left;

            header.TextProperties.FontSize = size;
            header.TextProperties.TrySetFont(new System.Windows.Media.FontFamily("Calibri"), _italics, weight);

            if (center)
            {
                header.HorizontalAlignment = HorizontalAlignment.Center;
            }

            header.BackgroundColor = fillColor;
            if (!string.IsNullOrEmpty(title))
            {
                header.InsertText(title);
            }

            E.DrawBlock(header, new Size(ROW_WIDTH, height));
            return header;

        }

        //a lil tupling magic
        Tuple<RgbColor, RgbColor> statusColor(TransactionDocument.AuthenticationResult status)
        {
            // Passed, Attention and Failed get their own colors. Skipped, PartialReview, Unknown
            // and any other value share colors_UNKNOWN.
            switch (status)
            {
                case TransactionDocument.AuthenticationResult.Attention:
                    return colors_ATTENTION;
                case TransactionDocument.AuthenticationResult.Failed:
                    return colors_FAILED;
                case TransactionDocument.AuthenticationResult.Skipped:
                    return colors_UNKNOWN;
                case TransactionDocument.AuthenticationResult.PartialReview:
                    return colors_UNKNOWN;
                case TransactionDocument.AuthenticationResult.Passed:
                    return colors_SUCCESS;
                case TransactionDocument.AuthenticationResult.Unknown:
                    return colors_UNKNOWN;

                default:
                    return colors_UNKNOWN;
            }
        }
    }
}
