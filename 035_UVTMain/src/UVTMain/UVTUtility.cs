/*
 * Provides report colours, address formatting, a cached administrator check and date-cutoff
 * arithmetic, plus a PictureBox subclass that zooms into its image. The admin check finds the
 * current Windows user in the domain or on the local machine and tests its authorization groups
 * against administrator SIDs. ZoomablePictureBox keeps a zoom level from 1 to 20 and a zoom
 * centre. The mouse wheel, ZoomIn and ZoomOut change the level, and assigning an image resets
 * both. OnPaint draws a chosen source rectangle of the image stretched over the whole control.
 */
using CaldaVel.MiteTia.SDK.TransactionDocument;
using NLog.Targets;
using System;
using System.DirectoryServices.AccountManagement;
using System.DirectoryServices.ActiveDirectory;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Security.Principal;
using System.Text;
using System.Windows.Forms;
using Telerik.Windows.Documents.Fixed.Model.ColorSpaces;
using Color = System.Drawing.Color;
using SD = System.Drawing;

using UVTMain.Properties;//access to application level settings

namespace UVTMain
{
    public static class UVTUtility
    {
        //used in reports
        public static RgbColor
         color_FAILED = new RgbColor(204, 0, 0),
         color_ATTENTION = new RgbColor(129, 186, 90),
         color_SUCCESS = new RgbColor(30, 190, 30),
         color_UNKNOWN = new RgbColor(240, 150, 0),
         color_BlueATTENTION = new RgbColor(7, 160, 225);

        /// <summary>
        /// addr1 always starts the text, and addr2 and city each go on a new line. State, zip and
        /// country follow on the same line, separated by spaces. Example: addr1 "L1", addr2 null,
        /// city "C", state "S", zip "Z" gives "L1", a line break, then "C S Z". With no city, the
        /// state is joined onto the previous line.
        /// </summary>
        public static string FormatAddressWithNewLines(
            string addr1,
            string addr2,
            string city,
            string state,
            string zip,
            string country
            )
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(addr1);
            _addField(sb, addr2, true);
            _addField(sb, city, true);
            _addField(sb, state, false);
            _addField(sb, zip, false);
            _addField(sb, country, false);

            return sb.ToString();

        }
        /// <summary>
        /// Appends a value only when it is non-empty, preceded by a line break or a single space,
        /// so skipped parts leave no stray separator.
        /// </summary>
        private static void _addField(StringBuilder sb, string val, bool newLine)
        {
            if (!string.IsNullOrEmpty(val))
            {
                if (newLine) { sb.AppendLine(); }
                else { sb.Append(" "); }
                sb.Append(val);
            }
        }

        static bool? _isCurrentUserAdmin = null;
        /// <summary>
        /// Computed once with the directory group lookup rather than the token role check, then
        /// cached in a static field for the life of the process.
        /// </summary>
        public static bool IsCurrentUserAdmin
        {
            get
            {
                if (_isCurrentUserAdmin == null)
                {
                    _isCurrentUserAdmin = _IsCurrentUserAdmin(false);
                }
                return _isCurrentUserAdmin.Value;
            }
        }
        /// <summary>
        /// With checkCurrentRole true, the current token is asked whether it is in the
        /// Administrators role. Otherwise the account name goes to the directory group lookup.
        /// </summary>
        private static bool _IsCurrentUserAdmin(bool checkCurrentRole = true)
        {
            bool isAdmin = false;
            using (var curIdentity = WindowsIdentity.GetCurrent())
            {
                if (checkCurrentRole)
                {
                    var current = new WindowsPrincipal(curIdentity);
                    isAdmin = current.IsInRole(WindowsBuiltInRole.Administrator);
                }
                else
                {
                    isAdmin = IsAdministratorNoCache(curIdentity.Name);
                }
            }
            return isAdmin;
        }

        /// <summary>
        /// Picks where to look the user up: the computer's domain when it has one that answers,
        /// otherwise the local machine. The machine is used both when the computer is not in a
        /// domain and when the domain server is unreachable. The user counts as an administrator
        /// when any authorization group carries one of four administrator SIDs; an unknown user
        /// gives false.
        /// </summary>
        private static bool IsAdministratorNoCache(string username)
        {
            PrincipalContext ctx;
            try
            {
                Domain.GetComputerDomain();
                try
                {
                    ctx = new PrincipalContext(ContextType.Domain);
                }
                catch (PrincipalServerDownException)
                {
                    // can't access domain, check local machine instead 
                    ctx = new PrincipalContext(ContextType.Machine);
                }
            }
            catch (ActiveDirectoryObjectNotFoundException)
            {
                // not in a domain 
                ctx = new PrincipalContext(ContextType.Machine);
            }

            var up = UserPrincipal.FindByIdentity(ctx, username);
            if (up != null)
            {
                return up.GetAuthorizationGroups().Any(principal =>
                    principal.Sid.IsWellKnown(WellKnownSidType.BuiltinAdministratorsSid) ||
                    principal.Sid.IsWellKnown(WellKnownSidType.AccountDomainAdminsSid) ||
                    principal.Sid.IsWellKnown(WellKnownSidType.AccountAdministratorSid) ||
                    principal.Sid.IsWellKnown(WellKnownSidType.AccountEnterpriseAdminsSid)
                    );
            }

            return false;
        }

        #region stuff moved from UVGlobals

        /// <summary>
        /// returns date based on time range given
        /// </summary>
        public static DateTime calcCutoffDate(Enums.enumRangeType range, int length)
        {
            // Adds length units to the current local time, and a negative length moves back: Weeks
            // with -2 gives now minus 14 days. AddMonths and AddYears clamp the day to the target
            // month's length. Any other range returns now unchanged.
            DateTime start = DateTime.Now;
            DateTime ret = start;
            switch (range)
            {
                case Enums.enumRangeType.Days:
                    ret = start.AddDays(length);
                    break;
                case Enums.enumRangeType.Weeks:
                    ret = start.AddDays(length * 7);
                    break;
                case Enums.enumRangeType.Months:
                    ret = start.AddMonths(length);
                    break;
                case Enums.enumRangeType.Years:
                    ret = start.AddYears(length);
                    break;
            }
            return ret;
        }
        #endregion

    }

    /// <summary>
    /// Picture box has a couple of hidden properties that i use
    /// that are visible in derived class only
    /// </summary>
    public class ZoomablePictureBox : PictureBox
    {
        /// <summary>
        /// Display box size in pixels, used to work out how far an image must be scaled to fit at
        /// zoom level 1.
        /// </summary>
        const int boxHeight = 426;
        const int boxWidth = 844;

        private Point _zmPt;
        /// <summary>
        /// Setting the zoom centre repaints through _handleZoom(0), which leaves the level
        /// unchanged.
        /// </summary>
        public Point zmPt
        {
            get { return _zmPt; }
            set { _zmPt = value; _handleZoom(0); }
        }
        bool isTall = true;

        #region zoom control stuff that will be used to store stats when user changes items displayed
        int zmLevel = 1;
        double ratio = 1;
        #endregion

        public ZoomablePictureBox()
        {
            this.MouseWheel += new MouseEventHandler(MyPictureBox_MouseWheel);

        }

        #region zoom
        public void ZoomIn()
        {
            _handleZoom(1);
        }
        public void ZoomOut()
        {
            _handleZoom(-1);
        }

        /// <summary>
        /// Only the sign of delta matters, so each wheel event changes the level by one, bounded to
        /// 1..20. At level 1 a supplied point becomes the new zoom centre; once zoomed in, the
        /// centre stays where it is.
        /// </summary>
        private void _handleZoom(int delta, Point? P = null)
        {
            if (zmLevel == 1 && P != null) { zmPt = P.Value; }

            if (delta > 0)
            {
                if (zmLevel < 20)
                {
                    zmLevel++;
                }
            }
            else if (delta < 0)
            {
                if (zmLevel > 1)
                {
                    zmLevel--;
                }
            }
            Invalidate();
        }
        private void MyPictureBox_MouseWheel(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            _handleZoom(e.Delta, new System.Drawing.Point(e.X, e.Y));
        }
        #endregion

        #region overrides
        /// <summary>
        /// Hides PictureBox.Image, so the reset below runs only when the image is assigned through
        /// a ZoomablePictureBox reference. Assigning returns to level 1 and centres the zoom point.
        /// ratio is the box size over the image's longer side: a 1000x2000 image gives 426/2000 =
        /// 0.213, and a 2000x1000 one gives 844/2000 = 0.422. Square images count as tall.
        /// </summary>
        public new Image Image
        {
            get { return base.Image; }
            set
            {

                zmLevel = 1;
                base.Image = value;
                int H = (value != null) ? value.Width / 2 : 0;
                int V = (value != null) ? value.Height / 2 : 0;
                _zmPt = new Point(H, V);

                if (value == null) { return; }

                if (value.Height >= value.Width)//vertical photo class V-score 4
                {
                    //determine the ratio of the visible height of the image to the
                    //  box it will be displayed in
                    this.ratio = boxHeight / (double)value.Height;//< 1
                }
                else
                {
                    //determine the ratio of the visible width of the image to the 
                    //  box it will be displayed in
                    ratio = boxWidth / (double)value.Width;//< 1
                }
                isTall = value.Height >= value.Width;
            }
        }
        /// <summary>
        /// At level 1, or with no image, the normal PictureBox painting is used.
        /// </summary>
        protected override void OnPaint(PaintEventArgs pe)
        {
            if (this.Image == null ||
                  zmLevel == 1)
            {
                base.OnPaint(pe);
                return;
            }
            if (Image != null)
            {
                //set the scaling so that the visible part of the image 
                //will fit the enlarged "window"
                Point pt = new Point(this.zmPt.X, this.zmPt.Y);
                Size rectSz;

                if (this.zmLevel != 1)
                {
                    // Each level doubles the scale. Trace for a 1000x2000 tall image centred at
                    // (500,1000) at level 3: newRatio = 0.213*4 = 0.852. The width 852 is at least
                    // 844, so HCorner = 500-422 = 78. The visible height is 2000/4 = 500, so
                    // VCorner = 1000-250 = 750. The source size is (min(852,844), max(2000/3,426))
                    // = (844,666).
                    double newRatio = ratio * Math.Pow(2, zmLevel - 1);
                    if (isTall)
                    {
                        double scaledHeighInPx = (boxHeight / newRatio);
                        int newImgWidthInPx = (int)(Image.Width * newRatio);

                        //for wide photos adjust the starting x-value when near the extreme right
                        int HCorner = newImgWidthInPx < boxWidth ? 0 : zmPt.X - boxWidth / 2;

                        #region adjust y value when near extreme bottom
                        double scaledVisibleImgHeighInPx = Image.Height / Math.Pow(2, zmLevel - 1);
                        int VCorner = (int)(this.zmPt.Y - (scaledVisibleImgHeighInPx / 2));
                        #endregion

                        pt = new Point(HCorner, VCorner);
                        rectSz = new Size(
                            Math.Min(newImgWidthInPx, boxWidth),
                            Math.Max(Image.Height / this.zmLevel, boxHeight)
                            );
                    }
                    else rectSz = new Size(
                    Math.Max(Image.Width / this.zmLevel, boxWidth),
                   Math.Max(Image.Height / this.zmLevel, boxHeight)
                    );
                }
                else
                {
                    pt = new Point(0, 0);
                    rectSz = Image.Size;
                }


                Rectangle zoomedRectangle = new Rectangle(pt, rectSz);
                this.SizeMode = PictureBoxSizeMode.CenterImage;
                // The source rectangle, in image pixels, is stretched over the whole client area,
                // which produces the zoomed view.
                pe.Graphics.DrawImage(
                    Image, this.ClientRectangle,
                    zoomedRectangle, GraphicsUnit.Pixel
                    );
            }
        }

        #endregion
    }
}
