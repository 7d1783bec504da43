/*
 * Turns one authentication result, with its images, personal data fields and alerts, into a
 * printable report. The constructor first calls InitializeReport, which loads the layout and binds
 * every control field by section and position. It then fills the header, sizes and positions the
 * four document images and the photo through DisplayDocumentImage and BestFit, and formats the
 * demographic fields. It reads each field through GetFieldValue and GetValueAsString, which turn a
 * missing or failing field into an empty string. Failing alerts become a one-table DataSet that
 * drives the detail section, and the page footer gets the print time, version and workstation.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Reflection;
using System.Text;
using CaldaVel.MiteTia.SDK.TransactionDocument;
using DataDynamics.ActiveReports;

namespace RevealID.Utility
{
	/// <summary>
	/// The report's sections and controls come from a layout resource, not from designer code; the
	/// constructor only fills, resizes and moves them.
	/// </summary>
	[ Obfuscation( Exclude = true ) ]
	sealed internal class DocumentReport : ActiveReport
	{
		/// <summary>
		/// InitializeReport assigns each of these fields by looking up a section by name and a
		/// control by its index, so the types here must match the order of controls in the layout.
		/// </summary>
		private ReportHeader ReportHeader;
		private Label TitleLabel;
		private Label Label1;
		private TextBox CaptureDateTime;
		private Label Label2;
		private TextBox DocumentType;
		private Label Label3;
		private TextBox DocumentNumber;
		private Label Label4;
		private TextBox IssueDate;
		private Label Label5;
		private TextBox ExpirationDate;
		private Label Label6;
		private TextBox Result;
		private PageHeader PageHeader;
		private GroupHeader GroupHeader1;
		private Label Label7;
		private Picture FrontVisibleImage;
		private Label FrontVisibleImageLabel;
		private Picture FrontInfraredImage;
		private Label FrontInfraredImageLabel;
		private Picture BackVisibleImage;
		private Label BackVisibleImageLabel;
		private Picture FrontUltravioletImage;
		private Label FrontUltravioletImageLabel;
		private GroupHeader GroupHeader2;
		private Label Label8;
		private Picture Photo;
		private Label Label9;
		private TextBox Name;
		private Label Label10;
		private TextBox BirthDate;
		private Label Label11;
		private TextBox Age;
		private Label Label12;
		private TextBox Gender;
		private Label Label13;
		private TextBox Height;
		private Label Label14;
		private TextBox Weight;
		private Label Label15;
		private TextBox HairColor;
		private Label Label16;
		private TextBox EyeColor;
		private Label Label17;
		private TextBox Address;
		private Label AlertNameLabel;
		private Label AlertDescriptionLabel;
		private Label AlertsLabel;
		private Line AlertLine;
		private Detail Detail;
		private TextBox AlertName;
		private TextBox AlertDescription;
		private GroupFooter GroupFooter2;
		private GroupFooter GroupFooter1;
		private PageFooter PageFooter;
		private Line Line1;
		private Label Label18;
		private Label Label19;
		private TextBox Page;
		private Label Label20;
		private TextBox PageCount;
		private TextBox PrintDateTime;
		private TextBox MiteTiaVersion;
		private TextBox WorkstationUserName;
		private ReportFooter ReportFooter;

		/// <summary>
		/// Initializes a new instance of DocumentReport.
		/// </summary>
		/// <param name="document">A <see cref="Document"/> object which contains the
		/// MiteTia Transaction Document Object Model (TDOM) to be presented.</param>
		public DocumentReport( Document document, Version softwareVersion )
		{
			// This must run first, because every control field below stays null until the layout
			// is loaded and bound.
			this.InitializeReport();

			// Any result not listed here keeps the title and result colors set in the layout.
			switch ( document.DocumentInfo.Result )
			{
				case AuthenticationResult.Fail:
				case AuthenticationResult.FullMatchFail:
				case AuthenticationResult.PartialMatch:
					this.TitleLabel.BackColor = Color.Red;
					this.Result.ForeColor = Color.Red;
					break;

				case AuthenticationResult.Pass:
					this.TitleLabel.BackColor = Color.Green;
					this.Result.ForeColor = Color.Green;
					break;
			}

			// "F" is the full date and long time pattern of the current culture.
			this.CaptureDateTime.Text = document.DocumentInfo.Timestamp.ToString( "F" );

			if ( !String.IsNullOrEmpty( document.DocumentInfo.Issue ) )
			{
				// A document with both a name and an issue shows "Name (Issue)"; with no issue,
				// only the name is shown.
				this.DocumentType.Text = string.Format( "{0} ({1})", document.DocumentInfo.Name, document.DocumentInfo.Issue );
			}
			else
			{
				this.DocumentType.Text = document.DocumentInfo.Name;
			}

			this.DocumentNumber.Text = DocumentReport.GetFieldValue( document, "Document Number" );
			this.IssueDate.Text = DocumentReport.GetFieldValue( document, "Issue Date" );
			this.ExpirationDate.Text = DocumentReport.GetFieldValue( document, "Expiration Date" );

			// Shows the enum member name of the result, such as Pass or Fail.
			this.Result.Text = string.Format( "{0}", document.DocumentInfo.Result );

			// Display visible and infrared images

			var frontVisibleImage = document.Images.OfType<DocumentImage>().FirstOrDefault( it => it.Side == DocumentSide.Front && it.Lighting == "White" );

			// DisplayDocumentImage resizes the picture or hides it, so the widths read in the
			// centering below are already the fitted ones.
			DocumentReport.DisplayDocumentImage( frontVisibleImage, this.FrontVisibleImage, this.FrontVisibleImageLabel );

			var frontInfraredImage = document.Images.OfType<DocumentImage>().FirstOrDefault( it => it.Side == DocumentSide.Front && it.Lighting == "NearInfrared" );

			DocumentReport.DisplayDocumentImage( frontInfraredImage, this.FrontInfraredImage, this.FrontInfraredImageLabel );

			// Example for one image: a print width of 7.5 and an image width of 3 give a left edge
			// of (7.5 - 3) / 2 = 2.25.
			if ( frontVisibleImage != null && frontInfraredImage == null )
			{
				// only center visible image

				this.FrontVisibleImage.Left = ( this.PrintWidth - this.FrontVisibleImage.Width ) / 2;

				this.FrontVisibleImageLabel.Left = this.FrontVisibleImage.Left;
			}
			else if ( frontVisibleImage == null && frontInfraredImage != null )
			{
				// only center infrared image

				this.FrontInfraredImage.Left = ( this.PrintWidth - this.FrontInfraredImage.Width ) / 2;

				this.FrontInfraredImageLabel.Left = this.FrontInfraredImage.Left;
			}
			else if ( frontVisibleImage != null && frontInfraredImage != null )
			{
				// center side-by-side visible and infrared images

				var delta = ( this.PrintWidth - ( this.FrontInfraredImage.Left + this.FrontInfraredImage.Width ) ) / 2;

				this.FrontVisibleImage.Left += delta;
				this.FrontVisibleImageLabel.Left = this.FrontVisibleImage.Left;

				this.FrontInfraredImage.Left += delta;
				this.FrontInfraredImageLabel.Left = this.FrontInfraredImage.Left;
			}
			else
			{
				// move back image group and front image group vertically up

				this.BackVisibleImage.Top = this.FrontVisibleImage.Top;
				this.BackVisibleImageLabel.Top = this.FrontVisibleImageLabel.Top;

				this.FrontUltravioletImage.Top = this.FrontInfraredImage.Top;
				this.FrontUltravioletImageLabel.Top = this.FrontInfraredImageLabel.Top;
			}

			// Display back image and front ultraviolet image

			var backVisibleImage = document.Images.OfType<DocumentImage>().FirstOrDefault( it => it.Side == DocumentSide.Back && it.Lighting == "White" );

			DocumentReport.DisplayDocumentImage( backVisibleImage, this.BackVisibleImage, this.BackVisibleImageLabel );

			var frontUltravioletImage = document.Images.OfType<DocumentImage>().FirstOrDefault( it => it.Side == DocumentSide.Front && it.Lighting == "UltravioletA" );

			DocumentReport.DisplayDocumentImage( frontUltravioletImage, this.FrontUltravioletImage, this.FrontUltravioletImageLabel );

			if ( backVisibleImage != null && frontUltravioletImage == null )
			{
				// only center back visible image

				this.BackVisibleImage.Left = ( this.PrintWidth - this.BackVisibleImage.Width ) / 2;

				this.BackVisibleImageLabel.Left = this.BackVisibleImage.Left;
			}
			else if ( backVisibleImage == null && frontUltravioletImage != null )
			{
				// only center front ultraviolet image

				this.FrontUltravioletImage.Left = ( this.PrintWidth - this.FrontUltravioletImage.Width ) / 2;

				this.FrontUltravioletImageLabel.Left = this.FrontUltravioletImage.Left;
			}
			else if ( backVisibleImage != null && frontUltravioletImage != null )
			{
				// center side-by-side front ultraviolet and back visible images

				var delta = ( this.PrintWidth - ( this.FrontUltravioletImage.Left + this.FrontUltravioletImage.Width ) ) / 2;

				this.BackVisibleImage.Left += delta;
				this.BackVisibleImageLabel.Left = this.BackVisibleImage.Left;

				this.FrontUltravioletImage.Left += delta;
				this.FrontUltravioletImageLabel.Left = this.FrontUltravioletImage.Left;
			}

			// Display photo

			var photoField = document.Fields[ "Photo" ];

			// The photo field is read directly rather than through GetFieldValue, because its
			// value must stay a bitmap. A value of any other type makes the cast below throw.
			if ( photoField != null && photoField.Value != null )
			{
				var bitmap = ( Bitmap) photoField.Value;
				// The control size multiplied by the bitmap's resolution gives a frame in pixels.
				// BestFit shrinks that frame to the photo's aspect ratio, and dividing again
				// returns it to control units.
				var frame = new Rectangle( 0, 0, (int)( bitmap.HorizontalResolution * this.Photo.Width ), (int)( bitmap.VerticalResolution * this.Photo.Height ) );

				var bestFit = DocumentReport.BestFit( bitmap, frame );

				this.Photo.Height = bestFit.Height / bitmap.VerticalResolution;
				this.Photo.Width = bestFit.Width / bitmap.HorizontalResolution;

				this.Photo.Image = bitmap;
			}

			// Display demographic fields

			this.Name.Text = DocumentReport.GetFieldValue( document, "Full Name" );

			this.BirthDate.Text = DocumentReport.GetFieldValue( document, "Birth Date" );

			var birthDateField = document.Fields[ "Birth Date" ];

			// Age is only filled when the raw birth date value is a DateTime; for any other type
			// the Age box keeps its layout text.
			if ( birthDateField != null && birthDateField.Value != null && ( birthDateField.Value is DateTime ) )
			{
				this.Age.Text = Utility.CalculateAge( (DateTime) birthDateField.Value ).ToString();
			}

			var genderCode = DocumentReport.GetFieldValue( document, "Sex" );

			// GetFieldValue never returns null, so the upper-casing is safe. Codes other than F or
			// M, including an empty one, leave the Gender box unchanged.
			switch ( genderCode.ToUpperInvariant() )
			{
				case "F":
					this.Gender.Text = "Female";
					break;

				case "M":
					this.Gender.Text = "Male";
					break;
			}
			this.Height.Text = DocumentReport.GetFieldValue( document, "Height" );

			this.Weight.Text = DocumentReport.GetFieldValue( document, "Weight" );

			var eyeColor = DocumentReport.GetFieldValue( document, "Eye Color" );

			// The lookups expect a non-null code; GetFieldValue guarantees this, and a code not in
			// a table is shown as read.
			this.EyeColor.Text = DocumentReport.LookupEyeColor( eyeColor );

			var hairColor = DocumentReport.GetFieldValue( document, "Hair Color" );

			this.HairColor.Text = DocumentReport.LookupHairColor( hairColor );

			// Joins the address as street lines, then "City, State Postal" on one line. Separators
			// are added only between parts that are present, so city C, no state and postal P
			// gives "C P".
			var addressBuilder = new StringBuilder();

			var addressLine1 = DocumentReport.GetFieldValue( document, "Address Line 1" );
			addressBuilder.Append( addressLine1 );
			if ( addressLine1.Length > 0 ) addressBuilder.AppendLine();

			var addressLine2 = DocumentReport.GetFieldValue( document, "Address Line 2" );
			addressBuilder.Append( addressLine2 );
			if ( addressLine2.Length > 0 ) addressBuilder.AppendLine();

			var city = DocumentReport.GetFieldValue( document, "Address City" );
			addressBuilder.Append( city );

			var state = DocumentReport.GetFieldValue( document, "Address State" );

			if ( state.Length > 0 )
			{
				if ( city.Length > 0 ) addressBuilder.Append( ", " );

				addressBuilder.Append( state );
			}

			var postalCode = DocumentReport.GetFieldValue( document, "Address Postal Code" );

			if ( postalCode.Length > 0 )
			{
				if ( city.Length > 0 || state.Length > 0 ) addressBuilder.Append( " " );
				
				addressBuilder.Append( postalCode );
			}

			// Trim removes the line break left after the street lines when city, state and postal
			// code are all empty.
			this.Address.Text = addressBuilder.ToString().Trim();

			// Display alerts

			var alerts = document.Alerts.OfType<DocumentAlert>().Where( it => it.Result == AuthenticationResult.PartialMatch || it.Result == AuthenticationResult.FullMatchFail || it.Result == AuthenticationResult.Fail );

			if ( alerts.Count() > 0 )
			{
				// The matching alerts become rows of an "Alerts" table with display name and
				// disposition, and setting it as the data source makes the detail section repeat
				// once per row.
				var dataSet = new DataSet();

				var alertTable = new DataTable( "Alerts" );

				dataSet.Tables.Add( alertTable );

				alertTable.Columns.Add( "Name", typeof( string ) );
				alertTable.Columns.Add( "Disposition", typeof( string ) );

				foreach ( var alert in alerts )
				{
					alertTable.Rows.Add( new object[]
					{
						alert.DisplayName,
						alert.Disposition
					} );
				}

				this.DataSource = dataSet;

				this.DataMember = "Alerts";
			}
			else
			{
				// Without alerts the heading, column labels and rule line are hidden, so the
				// report shows no empty alert table.
				this.AlertsLabel.Visible = false;
				this.AlertNameLabel.Visible = false;
				this.AlertDescriptionLabel.Visible = false;
				this.AlertLine.Visible = false;
			}

			// Display print timestamp and software version

			this.PrintDateTime.Text = DateTime.Now.ToString( "G" );

			// ToString(3) gives major.minor.build and throws if the version does not define a
			// build component.
			this.MiteTiaVersion.Text = string.Format("MiteTia V{0}", softwareVersion.ToString(3));

			this.WorkstationUserName.Text = string.Format( "{0} ({1})", Environment.MachineName, Environment.UserName );
        }

		public void InitializeReport()
		{
			// Loads the layout from a resource found by this type and the given name. The sections
			// and controls are created by this call, not by code.
			this.LoadLayout( this.GetType(), "RevealID.Utility.DocumentReport.rpx" );

			this.ReportHeader = (ReportHeader) this.Sections[ "ReportHeader" ];
			// The index of each control is its position in the section's Controls list. Adding,
			// removing or reordering controls in the layout moves these indexes and makes the
			// casts throw or bind the wrong control.
			this.TitleLabel = (Label) this.ReportHeader.Controls[ 0 ];
			this.Label1 = (Label) this.ReportHeader.Controls[ 1 ];
			this.CaptureDateTime = (TextBox) this.ReportHeader.Controls[ 2 ];
			this.Label2 = (Label) this.ReportHeader.Controls[ 3 ];
			this.DocumentType = (TextBox) this.ReportHeader.Controls[ 4 ];
			this.Label3 = (Label) this.ReportHeader.Controls[ 5 ];
			this.DocumentNumber = (TextBox) this.ReportHeader.Controls[ 6 ];
			this.Label4 = (Label) this.ReportHeader.Controls[ 7 ];
			this.IssueDate = (TextBox) this.ReportHeader.Controls[ 8 ];
			this.Label5 = (Label) this.ReportHeader.Controls[ 9 ];
			this.ExpirationDate = (TextBox) this.ReportHeader.Controls[ 10 ];
			this.Label6 = (Label) this.ReportHeader.Controls[ 11 ];
			this.Result = (TextBox) this.ReportHeader.Controls[ 12 ];

			this.PageHeader = (PageHeader) this.Sections[ "PageHeader" ];

			this.GroupHeader1 = (GroupHeader) this.Sections[ "GroupHeader1" ];
			this.Label7 = (Label) this.GroupHeader1.Controls[ 0 ];
			this.FrontVisibleImage = (Picture) this.GroupHeader1.Controls[ 1 ];
			this.FrontVisibleImageLabel = (Label) this.GroupHeader1.Controls[ 2 ];
			this.FrontInfraredImage = (Picture) this.GroupHeader1.Controls[ 3 ];
			this.FrontInfraredImageLabel = (Label) this.GroupHeader1.Controls[ 4 ];
			this.BackVisibleImage = (Picture) this.GroupHeader1.Controls[ 5 ];
			this.BackVisibleImageLabel = (Label) this.GroupHeader1.Controls[ 6 ];
			this.FrontUltravioletImage = (Picture) this.GroupHeader1.Controls[ 7 ];
			this.FrontUltravioletImageLabel = (Label) this.GroupHeader1.Controls[ 8 ];

			this.GroupHeader2 = (GroupHeader) this.Sections[ "GroupHeader2" ];
			this.Label8 = (Label) this.GroupHeader2.Controls[ 0 ];
			this.Photo = (Picture) this.GroupHeader2.Controls[ 1 ];
			this.Label9 = (Label) this.GroupHeader2.Controls[ 2 ];
			this.Name = (TextBox) this.GroupHeader2.Controls[ 3 ];
			this.Label10 = (Label) this.GroupHeader2.Controls[ 4 ];
			this.BirthDate = (TextBox) this.GroupHeader2.Controls[ 5 ];
			this.Label11 = (Label) this.GroupHeader2.Controls[ 6 ];
			this.Age = (TextBox) this.GroupHeader2.Controls[ 7 ];
			this.Label12 = (Label) this.GroupHeader2.Controls[ 8 ];
			this.Gender = (TextBox) this.GroupHeader2.Controls[ 9 ];
			this.Label13 = (Label) this.GroupHeader2.Controls[ 10 ];
			this.Height = (TextBox) this.GroupHeader2.Controls[ 11 ];
			this.Label14 = (Label) this.GroupHeader2.Controls[ 12 ];
			this.Weight = (TextBox) this.GroupHeader2.Controls[ 13 ];
			this.Label15 = (Label) this.GroupHeader2.Controls[ 14 ];
			this.HairColor = (TextBox) this.GroupHeader2.Controls[ 15 ];
			this.Label16 = (Label) this.GroupHeader2.Controls[ 16 ];
			this.EyeColor = (TextBox) this.GroupHeader2.Controls[ 17 ];
			this.Label17 = (Label) this.GroupHeader2.Controls[ 18 ];
			this.Address = (TextBox) this.GroupHeader2.Controls[ 19 ];
			this.AlertNameLabel = (Label) this.GroupHeader2.Controls[ 20 ];
			this.AlertDescriptionLabel = (Label) this.GroupHeader2.Controls[ 21 ];
			this.AlertsLabel = (Label) this.GroupHeader2.Controls[ 22 ];
			this.AlertLine = (Line) this.GroupHeader2.Controls[ 23 ];

			// The detail section holds the two boxes that repeat once per alert row.
			this.Detail =(Detail) this.Sections[ "Detail" ];
			this.AlertName = (TextBox) this.Detail.Controls[ 0 ];
			this.AlertDescription = (TextBox) this.Detail.Controls[ 1 ];
			
			this.GroupFooter2 = (GroupFooter) this.Sections[ "GroupFooter2" ];

			this.GroupFooter1 = (GroupFooter) this.Sections[ "GroupFooter1" ];

			this.PageFooter = (PageFooter) this.Sections[ "PageFooter" ];
			this.Line1 = (Line) this.PageFooter.Controls[ 0 ];
			this.Label18 = (Label) this.PageFooter.Controls[ 1 ];
			this.Label19 = (Label) this.PageFooter.Controls[ 2 ];
			this.Page = (TextBox) this.PageFooter.Controls[ 3 ];
			this.Label20 = (Label) this.PageFooter.Controls[ 4 ];
			this.PageCount = (TextBox) this.PageFooter.Controls[ 5 ];
			this.PrintDateTime = (TextBox) this.PageFooter.Controls[ 6 ];
			this.MiteTiaVersion = (TextBox) this.PageFooter.Controls[ 7 ];
			this.WorkstationUserName = (TextBox) this.PageFooter.Controls[ 8 ];

			this.ReportFooter = (ReportFooter) this.Sections[ "ReportFooter" ];

			return;
		}

		/// <summary>
		/// Fits the image inside the container, keeping its aspect ratio and the container's
		/// position. The container's width is tried first; if the height then overflows, the height
		/// is fixed instead. Example: for a 300x200 container, a 600x300 image gives 300x150, and a
		/// 400x400 image gives 300x300. That is too tall, so it becomes 200x200. A null image gives
		/// an empty rectangle.
		/// </summary>
		private static Rectangle BestFit( Image image, Rectangle container )
		{
			if ( image == null )
			{
				return Rectangle.Empty;
			}

			var result = container;

			var widthRatio = (float) container.Width / image.Width;
			var heightRatio = (float) container.Height / image.Height;

			// Adding 0.5 before the cast to int rounds to the nearest pixel instead of cutting
			// off.
			result.Height = (int) ( image.Height * widthRatio + 0.5 );

			if ( result.Height > container.Height )
			{
				result.Height = container.Height;
				result.Width = (int) ( image.Width * heightRatio + 0.5 );
			}

			return result;
		}

		/// <summary>
		/// Shows an image or hides its picture and label. The picture is resized to the image's
		/// fitted aspect ratio, and its label is matched to the new width and moved to sit just
		/// below it. Only the height and width change; the left edge is set later by the
		/// constructor's centering.
		/// </summary>
		private static void DisplayDocumentImage( DocumentImage image, Picture picture, Label label )
		{
			if ( image != null )
			{
				var bitmap = image.Bitmap;
				var frame = new Rectangle( 0, 0, (int)( bitmap.HorizontalResolution * picture.Width ), (int)( bitmap.VerticalResolution * picture.Height ) );
				
				var bestFit = BestFit( bitmap, frame );

				picture.Height = bestFit.Height / bitmap.VerticalResolution;
				picture.Width = bestFit.Width / bitmap.HorizontalResolution;

				label.Width = picture.Width;
				label.Location = new PointF( label.Location.X, picture.Location.Y + picture.Height );

				picture.Image = bitmap;
			}
			else
			{
				picture.Visible = false;
				label.Visible = false;
			}
		}

		/// <summary>
		/// Always returns a non-null string: a missing field, a null value or a failing lookup all
		/// give an empty string, which callers rely on when they read Length or change case.
		/// </summary>
		private static string GetFieldValue( Document document, string name )
		{
			try
			{
				var field = document.Fields[ name ];

				if ( field != null && field.Value != null )
				{
					return GetValueAsString( field.Value );
				}
			}
			catch
			{
				// ignore exceptions looking up document field, return string.Empty as default
			}

			return string.Empty;
		}

		/// <summary>
		/// Converts a field value to display text by matching its exact runtime type name, so
		/// subclasses and types not listed give an empty string. The value must not be null;
		/// GetFieldValue checks for this before calling.
		/// </summary>
		public static string GetValueAsString( object fieldValue )
		{
			string result = string.Empty;

			switch ( fieldValue.GetType().FullName )
			{
				case "System.Boolean":
					result = ( (bool) fieldValue ).ToString();
					break;
				case "System.Byte[]":
					// Byte arrays are decoded with the system's default code page.
					result = System.Text.Encoding.Default.GetString( (byte[])fieldValue );
					break;
				case "System.DateTime":
					// Dates show only the short date pattern of the current culture, with no time.
					result = ( (DateTime) fieldValue ).ToShortDateString();
					break;
				case "System.Decimal":
					result = fieldValue.ToString();
					break;
				case "System.Drawing.Bitmap":
					// Bitmaps are shown as a fixed placeholder instead of text.
					result = "[image]";
					break;
				case "System.Int32":
					result = ( (int) fieldValue ).ToString();
					break;
				case "System.String":
					result = (string) fieldValue;
					break;
			}

			return result;
		}

		/// <summary>
		/// Maps a three-letter eye color code, in any case, to a full name; BRN and BRO both map to
		/// BROWN. Unknown codes, including an empty one, come back unchanged with their first
		/// casing.
		/// </summary>
		public static string LookupEyeColor( string colorAbbreviation )
		{
			switch ( colorAbbreviation.ToUpper() )
			{
				case "BLK":
					return "BLACK";
				case "BLU":
					return "BLUE";
				case "BRN":
					return "BROWN";
				case "BRO":
					return "BROWN";
				case "GRY":
					return "GRAY";
				case "GRN":
					return "GREEN";
				case "HAZ":
					return "HAZEL";
				case "MAR":
					return "MAROON";
				case "PNK":
					return "PINK";
				case "DIC":
					return "DICHROMATIC";
				case "UNK":
					return "UNKNOWN";
				default:
					return colorAbbreviation;
			}
		}

		/// <summary>
		/// Maps a three-letter hair color code in the same way as LookupEyeColor. GRY is spelled
		/// GREY here but GRAY for eyes, and RED becomes RED/AUBURN.
		/// </summary>
		public static string LookupHairColor( string colorAbbreviation )
		{
			switch ( colorAbbreviation.ToUpper() )
			{
				case "BAL":
					return "BALD";
				case "BLK":
					return "BLACK";
				case "BLN":
					return "BLONDE";
				case "BRN":
					return "BROWN";
				case "BRO":
					return "BROWN";
				case "GRY":
					return "GREY";
				case "RED":
					return "RED/AUBURN";
				case "SDY":
					return "SANDY";
				case "WHI":
					return "WHITE";
				case "UNK":
					return "UNKNOWN";
				default:
					return colorAbbreviation;
			}
		}
	}
}
