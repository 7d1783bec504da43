/*
 * Backs a popup that shows and edits the MRZ text lines of a document together with their cropped
 * images, and hands the joined text to the reader session as an access key. The lines come either
 * from Update, which reads named fields and their regions from a document, or from the MRZ setter,
 * which splits a single string by carriage returns or by known total lengths. Every property
 * change runs the MRZ parser again over the three lines to refresh IsMrzValid.
 */
using CaldaVel.MiteTia.SDK.TransactionDocument;
using System;
using System.Linq;
using System.Text;

namespace RevealID.ViewModel
{
    /// <summary>
    /// ViewModel class for MRZ popup on UI.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    class MRZViewModel : ViewModelBase
    {
        /// <summary>
        /// The owning application view model, which supplies the session and page navigation used
        /// by the commands.
        /// </summary>
        private ApplicationViewModel _vm;

        public MRZViewModel(ApplicationViewModel vm)
        {
            _vm = vm;
            OkCommand = new DelegateCommand(OkCommandImpl);
            CancelCommand = new DelegateCommand(CancelCommandImpl);
            // Subscribing to its own change event makes validation follow any line edit, whichever
            // path set the line.
            PropertyChanged += MRZViewModel_PropertyChanged;
        }

        /// <summary>
        /// Raised for every property, including IsMrzValid and the bitmaps. Setting IsMrzValid to
        /// the same result raises nothing, so the new parse does not loop.
        /// </summary>
        private void MRZViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            Utility.MRZParser p = new Utility.MRZParser(new string[] { Line1, Line2, Line3 });
            IsMrzValid = p.Parse();
        }

        /// <summary>
        /// Fields are matched by exact name. A null document clears all three lines and all three
        /// images.
        /// </summary>
        public void Update(Document document)
        {
            var fields = (document == null) ? null : document.Fields.OfType<DocumentField>();

            if (fields == null)
            {
                Line1 = null;
                Line1Bitmap = null;
                Line2 = null;
                Line2Bitmap = null;
                Line3 = null;
                Line3Bitmap = null;
            }
            else
            {
                {
                    var f = fields.Where(x => x.Name == "VI MRZ1").FirstOrDefault();
                    if (f != null)
                    {
                        // A byte array value is read as ASCII; a value that is neither a byte
                        // array nor a string leaves the line null.
                        Line1 = (f.Value as byte[]) != null ? Encoding.ASCII.GetString(f.Value as byte[]) : f.Value as string;
                        var region = f.GetReferences(typeof(DocumentRegion)).OfType<DocumentRegion>().FirstOrDefault();
                        Line1Bitmap = (region == null) ? null : region.Bitmap;
                    }
                }
                {
                    var f = fields.Where(x => x.Name == "VI MRZ2").FirstOrDefault();
                    if (f != null)
                    {
                        Line2 = (f.Value as byte[]) != null ? Encoding.ASCII.GetString(f.Value as byte[]) : f.Value as string;
                        var region = f.GetReferences(typeof(DocumentRegion)).OfType<DocumentRegion>().FirstOrDefault();
                        Line2Bitmap = (region == null) ? null : region.Bitmap;
                    }
                }
                {
                    var f = fields.Where(x => x.Name == "VI MRZ3").FirstOrDefault();
                    if (f != null)
                    {
                        Line3 = (f.Value as byte[]) != null ? Encoding.ASCII.GetString(f.Value as byte[]) : f.Value as string;
                        var region = f.GetReferences(typeof(DocumentRegion)).OfType<DocumentRegion>().FirstOrDefault();
                        Line3Bitmap = (region == null) ? null : region.Bitmap;
                    }
                    else
                    {
                        // Only the third line is reset when its field is absent, so a two-line
                        // document ends with Line3 and its image set to null.
                        Line3 = null;
                        Line3Bitmap = null;
                    }
                }
            }

            // Parsed again here because, when no line actually changed, no change event fired to
            // refresh IsMrzValid.
            Utility.MRZParser mp = new Utility.MRZParser(new string[] { Line1, Line2, Line3 });
            IsMrzValid = mp.Parse();
        }

        #region Properties
        private bool _isMrzValid;

        public bool IsMrzValid
        {
            get { return _isMrzValid; }
            set
            {
                // Equal values raise no notification, and this is what ends the validate-on-change
                // cycle.
                if (value != _isMrzValid)
                {
                    _isMrzValid = value;
                    OnPropertyChanged("IsMrzValid");
                }
            }
        }

        private string _MRZ = string.Empty;
        /// <summary>
        /// Setting this string replaces the lines and drops the images. A string separated by
        /// carriage returns supplies the lines directly; otherwise the total length decides the
        /// layout.
        /// </summary>
        public string MRZ
        {
            get
            {
                return _MRZ;
            }
            set
            {
                if (value != _MRZ)
                {
                    _MRZ = value;
                    base.OnPropertyChanged("MRZ");

                    // no longer have corresponding bitmap images ...
                    this.Line1Bitmap = null;
                    this.Line2Bitmap = null;
                    this.Line3Bitmap = null;

                    // A null or empty string leaves empty lines rather than null ones.
                    if (string.IsNullOrEmpty(_MRZ))
                    {
                        this.Line1 = string.Empty;
                        this.Line2 = string.Empty;
                        this.Line3 = string.Empty;
                        return;
                    }

                    // Only '\r' separates lines, so a CRLF string leaves a leading '\n' on the
                    // second and third lines.
                    string[] mrzLines = _MRZ.Split(new char[] { '\r' });

                    if (mrzLines.Length > 1)
                    {
                        this.Line1 = mrzLines[0];
                        this.Line2 = mrzLines[1];
                        // With two parts the third line is empty; any parts beyond the third are
                        // ignored.
                        this.Line3 = (mrzLines.Length >= 3) ? mrzLines[2] : string.Empty;
                    }
                    else
                    {
                        switch (_MRZ?.Length)
                        {
                            // A single string of 72 or 88 characters is halved, so 88 characters
                            // give two lines of 44.
                            case 72:
                            case 88:
                                {
                                    var length = (_MRZ?.Length ?? 0) / 2;
                                    this.Line1 = _MRZ.Substring(0, length);
                                    this.Line2 = _MRZ.Substring(length);
                                    this.Line3 = string.Empty;
                                }
                                break;

                            // A string of 90 characters is cut into three lines of 30.
                            case 90:
                                {
                                    var length = (_MRZ?.Length ?? 0) / 3;
                                    this.Line1 = _MRZ.Substring(0, length);
                                    this.Line2 = _MRZ.Substring(length, length);
                                    this.Line3 = _MRZ.Substring(length * 2, length);
                                }
                                break;

                            // Any other length cannot be split and gives three empty lines.
                            default:
                                {
                                    this.Line1 = string.Empty;
                                    this.Line2 = string.Empty;
                                    this.Line3 = string.Empty;
                                }
                                break;
                        }
                    }
                }
            }
        }

        private System.Drawing.Bitmap _line1Bitmap = null;
        /// <summary>
        /// The image of the first line's region as taken from the document; it is null when the
        /// lines were set through MRZ.
        /// </summary>
        public System.Drawing.Bitmap Line1Bitmap
        {
            get
            {
                return _line1Bitmap;
            }
            set
            {
                if (value != _line1Bitmap)
                {
                    _line1Bitmap = value;
                    OnPropertyChanged("Line1Bitmap");
                }
            }
        }

        private string _line1;
        public string Line1
        {
            get
            {
                return _line1;
            }
            set
            {
                if (value != _line1)
                {
                    _line1 = value;
                    OnPropertyChanged("Line1");
                }
            }
        }

        private System.Drawing.Bitmap _line2Bitmap = null;
        public System.Drawing.Bitmap Line2Bitmap
        {
            get
            {
                return _line2Bitmap;
            }
            set
            {
                if (value != _line2Bitmap)
                {
                    _line2Bitmap = value;
                    OnPropertyChanged("Line2Bitmap");
                }
            }
        }


        private string _line2;
        public string Line2
        {
            get
            {
                return _line2;
            }
            set
            {
                if (value != _line2)
                {
                    _line2 = value;
                    OnPropertyChanged("Line2");
                }
            }
        }

        private System.Drawing.Bitmap _line3Bitmap = null;
        public System.Drawing.Bitmap Line3Bitmap
        {
            get
            {
                return _line3Bitmap;
            }
            set
            {
                if (value != _line3Bitmap)
                {
                    _line3Bitmap = value;
                    OnPropertyChanged("Line3Bitmap");
                }
            }
        }


        private string _line3;
        public string Line3
        {
            get
            {
                return _line3;
            }
            set
            {
                if (value != _line3)
                {
                    _line3 = value;
                    OnPropertyChanged("Line3");
                }
            }
        }
        #endregion Properties

        #region Commands

        public System.Windows.Input.ICommand OkCommand { get; private set; }

        private void OkCommandImpl()
        {
            // Null lines concatenate as empty, so a missing third line simply drops out of the
            // key.
            string mrz = Line1 + Line2 + Line3;
            // The joined text goes to the session as the reader access key before the view returns
            // to the home page and closes the popup.
            _vm.Session.SetReaderAccessKey(mrz);
            _vm.CurrentMainPage = ApplicationViewModel.HomePageUri;

            //Close popup
            PopupWindow.ClosePopup();
        }

        public System.Windows.Input.ICommand CancelCommand { get; private set; }
        private void CancelCommandImpl()
        {
            // Cancel leaves the key unchanged and moves the main page and the popup back to their
            // results pages.
            _vm.CurrentMainPage = ApplicationViewModel.DocumentResultsPageUri;
            _vm.CurrentPopupPage = ApplicationViewModel.PopupResultsPageUri;
        }

        #endregion Commands

    }
}
