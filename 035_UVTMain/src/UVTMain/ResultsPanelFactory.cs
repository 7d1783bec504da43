/*
 * Builds the WinForms controls that show one authentication result. CreateBaseContentPanel makes a
 * top-docked panel holding a three-column table named "__UVTable", with a title box in column 0
 * spanning every row. AddPrimaryValue, AddContentValue and AddContentImage then fill columns 1 and
 * 2 row by row. AddContentValue finds the table again by its name, so it needs a panel made by
 * CreateBaseContentPanel. Displayed text goes through _clean, and values equal to a bitmap's
 * type-name string are skipped as text.
 */
using CaldaVel.MiteTia.SDK.TransactionDocument;
using System;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Telerik.WinControls;
using Telerik.WinControls.Primitives;
using Telerik.WinControls.UI;

namespace UVTMain
{
    public static class ResultsPanelFactory
    {
        /// <summary>
        /// Used as the base panel's top and bottom padding, truncated to an int.
        /// </summary>
        public static float BorderWidth = 1;

        public static int PanelRowMargin = 14;

        /// <summary>
        /// Each read builds a new 8-pixel-high, top-docked panel, so no instance is ever shared
        /// between two reads.
        /// </summary>
        public static Control seperatorPanel { get
            {
                Control separator = _basePanel();
                separator.Height = 8;
                return separator;
            }
        }



        /// <summary>
        /// sourceCount sizes the table at sourceCount + 2 rows, which the title box spans; the
        /// caller then adds content by row index.
        /// </summary>
        public static RadPanel CreateBaseContentPanel(string title, AuthenticationResult result, ElementShape _shape, int sourceCount, string subTitle = "", Color? subTitleColor = null)
        {
            var panel = _basePanel();
            panel.Padding = new Padding(0, (int)BorderWidth, 0, (int)BorderWidth);
            _mapStatusColor(result);

            var tl = _createTablelayout(sourceCount);
            var titleBox = _titleBox( title, subTitle, subTitleColor);
            tl.Controls.Add(titleBox, 0, 0);
            tl.AutoSize = false;
            tl.AutoSize = true;
            // Spanning every row keeps column 0 for the title, so content added later goes in
            // columns 1 and 2.
            tl.SetRowSpan(titleBox, tl.RowCount);
            panel.Controls.Add(tl);
            return panel;

        }

        private static RadPanel _basePanel()
        {
            return new RadPanel
            {
                BackColor = Color.BlanchedAlmond,
                Dock = DockStyle.Top,

            };
        }

        /// <summary>
        /// Row 0 is a fixed 60-pixel row for the primary value, and the loop adds numSources + 1
        /// auto-size rows, so the styles match RowCount; e.g. 3 sources give rows 0 to 4. Columns
        /// split 25/25/50 percent.
        /// </summary>
        private static TableLayoutPanel _createTablelayout(int numSources)
        {

            int rowCount = numSources + 2;

            var layout = new TableLayoutPanel();
            layout.TabIndex = 0;
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 25F));
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 25F));
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            layout.ColumnCount = 3;
            layout.RowStyles.Add(new RowStyle(SizeType.Absolute, 60F));
            for (int j = 0; j <= numSources; j++)
            {
                layout.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            }
            layout.RowCount = rowCount;
            // AddContentValue finds the table by this exact name, so renaming it breaks that
            // lookup.
            layout.Name = "__UVTable";
            layout.Location = new Point(0, 0);
            layout.AutoSize = true;
            return layout;
        }

        /// <summary>
        /// The title box is pinned at 229 pixels wide and is at least 120 high. The optional
        /// subtitle label is added first, docked to the top, and the title label follows.
        /// </summary>
        private static RadPanel _titleBox( string title, string subTitle = "", Color? subTitleColor = null )
        {
            var rPanel = new RadPanel
            {

                AutoSize = true,
           
                BackColor = SystemColors.ActiveCaption,
                Location = new Point(0, 0),
                Dock = DockStyle.Left,
                Padding = new Padding(10),
                MinimumSize = new Size(229, 120),
                MaximumSize = new Size(229, 0),
                TabIndex = 0,
                Text = string.Empty
            };
           
            
            if (!string.IsNullOrEmpty(subTitle)) {
                var subLabel = new RadLabel
                {
                    AutoSize = true,
                    BorderVisible = true,
                    Dock = DockStyle.Top,             
                    Text = subTitle,
                    TextAlignment = ContentAlignment.MiddleRight,
                    Font = new Font("Verdana", 12F, FontStyle.Bold),
                    Padding = new Padding(12),
                    MinimumSize = new Size(216, 0)
                };
                ((BorderPrimitive)subLabel.GetChildAt(0).GetChildAt(1)).FitToSizeMode = RadFitToSizeMode.FitToParentBounds;
                ((BorderPrimitive)subLabel.GetChildAt(0).GetChildAt(1)).BorderDashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                ((BorderPrimitive)subLabel.GetChildAt(0).GetChildAt(1)).SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.Default;
                ((BorderPrimitive)subLabel.GetChildAt(0).GetChildAt(1)).AutoSize = true;
                ((BorderPrimitive)subLabel.GetChildAt(0).GetChildAt(1)).Padding = new Padding(0);
                ((BorderPrimitive)subLabel.GetChildAt(0).GetChildAt(1)).Margin = new Padding(-4);

                if (subTitleColor != null)
                {
                    subLabel.ForeColor = subTitleColor.Value;
                    // Only the red channel is compared with the failure color, so any color
                    // sharing that red value gets the light grey background and all others get
                    // dark grey.
                    if (subTitleColor.Value.R == UVTUtility.color_FAILED.R)
                    {
                        subLabel.BackColor = Color.FromArgb(224, 224, 224);
                    }
                    else
                    {
                        subLabel.BackColor = Color.FromArgb(64, 64, 64);
                    }
                }
                    
                rPanel.Controls.Add(subLabel );

            }


            var RLabel = new RadLabel
            {
                AutoSize = true,
                TextWrap = true,
                Dock = DockStyle.Top,
                Text = _clean(title),
                TextAlignment = ContentAlignment.MiddleRight,
                Font = new Font("Segoe UI", 14F),
                Margin = new Padding(4, 4, 4, 4),
                MaximumSize = new Size(229, 0),
                MinimumSize = new Size(229, 25),
                
            };
            ((BorderPrimitive)rPanel.GetChildAt(0).GetChildAt(1)).Width = 0;
            rPanel.Controls.Add(RLabel);
            return rPanel;
        }

        /// <summary>
        /// Round-trips the text through ASCII: the encoder turns each non-ASCII character into '?',
        /// and then every '?' becomes a space, including any that were in the input; e.g. "Café?"
        /// becomes "Caf  ".
        /// </summary>
        private static string _clean(string v)
        {

            byte[] bytes = System.Text.Encoding.Unicode.GetBytes(v);
            byte[] asciiBytes = System.Text.Encoding.Convert(
                System.Text.Encoding.Unicode,
                System.Text.Encoding.ASCII,
                bytes);
            char[] asciiChars = new char[
                System.Text.Encoding.ASCII.GetCharCount(
                    asciiBytes, 0, asciiBytes.Length)];
            System.Text.Encoding.ASCII.GetChars(asciiBytes, 0, asciiBytes.Length,
                asciiChars, 0);
            string asciiString = new string(asciiChars)
                .Replace("?", " ");
            return asciiString;
        }

        /// <summary>
        /// Places the value in row 0, column 1, spanning two columns, in a bold font 1.5 times the
        /// label's default size, at most 400 pixels wide and not wrapped. It returns contentTable;
        /// the Panel parameter is not read.
        /// </summary>
        public static Control AddPrimaryValue(RadPanel Panel, string value, TableLayoutPanel contentTable)
        {
            // This text is what a bitmap's ToString yields, so no label is made; images are added
            // through AddContentImage instead.
            if (value == "System.Drawing.Bitmap")
            {
                return contentTable;
            }

            value = _clean(value)
                ;
            // A value that is empty after cleaning is shown as a placeholder, so the row is never
            // blank.
            value = value == String.Empty
                ? "(no text value available)"
                : value;


            RadLabel valueLabel;
            valueLabel = new RadLabel();
            valueLabel.Margin = new Padding(30, 14, 3, 3);
            valueLabel.Padding = new Padding(4);


            var familyName = valueLabel.Font.Name;
            var size = valueLabel.Font.Size;
            valueLabel.Font = new Font(familyName, size * 1.5f, FontStyle.Bold);
            valueLabel.AutoSize = true;
            valueLabel.MaximumSize = new Size(400, 0);
            valueLabel.TextWrap = false;
            valueLabel.Text = value;
            valueLabel.Dock = DockStyle.Fill;
            valueLabel.TabIndex = 0;
            
            

            

            contentTable.Controls.Add(valueLabel, 1, 0);
           
            contentTable.SetColumnSpan(valueLabel, 2);


            return contentTable;

        }

        /// <summary>
        /// Adds one header/value pair at row idx, with the header in column 1 and the value in
        /// column 2. First throws if the panel has no direct child named "__UVTable", because the
        /// search does not look into nested controls.
        /// </summary>
        public static Control AddContentValue(RadPanel Panel, string header, string value, int idx)
        {
            var contentTable = (TableLayoutPanel)Panel.Controls.Find("__UVTable", false).First();
            if (header == "System.Drawing.Bitmap" || value == "System.Drawing.Bitmap")
            {
                return contentTable;
            }

            // Drops the midnight time that a date-only value carries in its string form; e.g.
            // "1/2/2020 12:00:00 AM" becomes "1/2/2020 ".
            value = value.Replace("12:00:00 AM", string.Empty);
            // A byte array's string form is its type name, so that text is replaced with a
            // readable note.
            value = value.Replace("System.Byte[]", "Field contains binary data.");

            value = _clean(value)
                ;
            var sourceName = _sourceHeader(header);
            
            var sourceValue = _sourceValue(value);

            contentTable.Controls.Add(sourceName, 1, idx);
            contentTable.Controls.Add(sourceValue, 2, idx);
            return contentTable;
        }

        /// <summary>
        /// Scales the image to fit within 400×100 while keeping its aspect ratio, draws it into a
        /// new bitmap of that size, and places it at row idx, column 1, spanning two columns. The
        /// bitmap read from image.Bmp in the using statement is disposed once it has been drawn.
        /// </summary>
        public static Control AddContentImage(RadPanel Panel, BasicImage image, int idx, TableLayoutPanel contentTable)
        {
            Size newSize = ScaleImage(image.Bmp.Width, image.Bmp.Height, 400, 100);
            var pictureBox = new PictureBox
            {
                Name = "image",
                BorderStyle = BorderStyle.FixedSingle,
                Size = newSize
            };
            using (var bmp = image.Bmp)
            {
                var bitmap = new Bitmap(newSize.Width, newSize.Height, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
                using (var graph = Graphics.FromImage(bitmap))
                {
                    graph.DrawImage(bmp,
                        new Rectangle(Point.Empty, bitmap.Size));
                }


                if (pictureBox.Image != null)
                    pictureBox.Image.Dispose();
                pictureBox.Image = bitmap;
            }

            contentTable.Controls.Add(pictureBox, 1, idx);
            contentTable.SetColumnSpan(pictureBox, 2);
            return pictureBox;
        }

        /// <summary>
        /// The header label is italic, 1.25 times the default font size, at most 180 pixels wide,
        /// and anchored right so it sits against the value column.
        /// </summary>
        private static RadLabel _sourceHeader(string value )
        {
            var sourceName = new RadLabel();
            sourceName.AutoSize = false;
            sourceName.MaximumSize = new Size(180, 0);
            sourceName.Font = new Font(sourceName.Font.Name, sourceName.Font.Size * 1.25f, FontStyle.Italic);
            sourceName.Text = value == "System.Drawing.Bitmap"
                ? "(Image data)"
                : value;
            sourceName.AutoSize = true;
            sourceName.Anchor = AnchorStyles.Right;


            return sourceName;
        }

        /// <summary>
        /// The value label uses 1.25 times the default font size, is left-aligned, and wraps within
        /// 350 pixels.
        /// </summary>
        private static RadLabel _sourceValue(string value)
        {
            var sourceValue = new RadLabel();
            
            sourceValue.AutoSize = false;
            sourceValue.Font = new Font(sourceValue.Font.Name, sourceValue.Font.Size * 1.25f);
            sourceValue.MaximumSize = new Size(350, 0);
            sourceValue.TextWrap = true;
            sourceValue.Text = value == "System.Drawing.Bitmap"
                ? "(Image data)"
                : value;
            sourceValue.TextAlignment = ContentAlignment.MiddleLeft;
            sourceValue.AutoSize = true;
            return sourceValue;
        }

        /// <summary>
        /// Authenticated maps to the success color and NotAuthenticated to the failed color.
        /// Unknown, AuthenticatedManually and AttentionRequired all map to the unknown color, and
        /// any other value to the blue attention color. Only RGB is copied, so alpha is always 255.
        /// </summary>
        public static Color _mapStatusColor(AuthenticationResult result)
        {
            
            Telerik.Windows.Documents.Fixed.Model.ColorSpaces.RgbColor borderColor;
            switch (result)
            {
                case AuthenticationResult.Authenticated:
                    borderColor = UVTUtility.color_SUCCESS;
                    break;
                case AuthenticationResult.NotAuthenticated:
                    borderColor = UVTUtility.color_FAILED;
                    break;
                case AuthenticationResult.Unknown :
                    borderColor = UVTUtility.color_UNKNOWN;
                    break;
                case AuthenticationResult.AuthenticatedManually :
                    borderColor = UVTUtility.color_UNKNOWN;
                    break;
                case AuthenticationResult.AttentionRequired:
                    borderColor = UVTUtility.color_UNKNOWN;
                    break;
                default:
                    borderColor = UVTUtility.color_BlueATTENTION;
                    break;
            }

            return Color.FromArgb(borderColor.R,borderColor.G, borderColor.B);

        }

        private static Panel _contentBox()
        {


            var rPanel = new Panel
            {

                AutoSize = true,
                BorderStyle = BorderStyle.None,
                Dock = DockStyle.Fill,
                Padding = new System.Windows.Forms.Padding(10),
                Name = "__UVTarget"
            };

            return rPanel;

        }

        /// <summary>
        /// Appends one row whose style copies the last row's style, and puts a plain Label in each
        /// column. It throws when the array length differs from ColumnCount.
        /// </summary>
        private static void AddRowToPanel(TableLayoutPanel panel, string[] rowElements)
        {
            // Check number of columns matches number of elements in rowElements
            if (panel.ColumnCount != rowElements.Length)
            {
                throw new Exception("Elements number doesn't match!");
            }

            // Create new row styles based on the existing last row
            RowStyle rowStyle = panel.RowStyles[panel.RowCount - 1];
            panel.RowCount++;
            panel.RowStyles.Add(new RowStyle(rowStyle.SizeType, rowStyle.Height));

            for (int i = 0; i < rowElements.Length; i++)
            {
                panel.Controls.Add(new System.Windows.Forms.Label() { Text = rowElements[i] }, i, panel.RowCount - 1);


            }
        }

        /// <summary>
        /// Uses the smaller ratio so that both sides fit. For example, 1000×100 into 400×100 gives
        /// ratios 0.4 and 1, so the result is 400×40. Small images are scaled up: 200×50 gives
        /// ratios 2 and 2, so the result is 400×100. Results are truncated toward zero.
        /// </summary>
        public static Size ScaleImage(int imageWidth, int imageHeight, int maxWidth, int maxHeight)
        {
            double ratioX = (double)maxWidth / imageWidth;
            double ratioY = (double)maxHeight / imageHeight;
            double ratio = Math.Min(ratioX, ratioY);

            var newWidth = (int)(imageWidth * ratio);
            var newHeight = (int)(imageHeight * ratio);

            return new Size(newWidth, newHeight);
        }

    }
}
