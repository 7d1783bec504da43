/*
 * Turns scanning-session events for one document at a time into bindable properties and
 * collections for a display. A new-document event clears every value and collection and sets
 * progress to scanning. After that, field events fill the named properties, image events pick the
 * primary and alternate images by lighting and side, and the classification event refreshes the
 * type and how the images are shown. The completion handler, which the error event also uses,
 * builds alerts and merged fields, applies the expired, expiring and underage rules to the
 * authentication result, remaps that result by preference and picks the top alerts. A handler on
 * this object's own PropertyChanged and one on the shared settings keep each Available flag equal
 * to its display setting and whether a value is present.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;

using CaldaVel.MiteTia.SDK.Events;
using CaldaVel.MiteTia.SDK.TransactionDocument;

using RevealID.ViewModel;

namespace RevealID.ViewModel
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    class DocumentViewModel : ViewModelBase
    {
        /// <summary>
        /// Caps TopAlerts at this many entries. They are taken in Alerts order, so alerts that the
        /// expiring and underage checks insert at index 0 are picked first.
        /// </summary>
        private const int topAlertCount = 2;

        private string _address;
        private bool _addressAvailable;
        private int? _age;
        private bool _ageAvailable;
        private bool _alertsAvailable;
        private DocumentImageViewModel _AlternateDocumentImage1;
        private DocumentImageViewModel _AlternateDocumentImage2;
        /// <summary>
        /// Starts as Skipped, the same value a new document resets to, so a fresh instance matches
        /// one that has just been cleared.
        /// </summary>
        private AuthenticationResult _AuthenticationResult = AuthenticationResult.Skipped;
        private DateTime? _birthDate;
        private bool _birthDateAvailable;
        private string _birthPlace;
        private bool _birthPlaceAvailable;
        private string _documentClass;
        /// <summary>
        /// Moves to Scanning on insertion or a new document, to FlipWait when a flip is requested,
        /// and back to Idle when the completion handler runs.
        /// </summary>
        private DocumentViewModel.ProgressState _documentProgressState;
        private string _documentNumber;
        private bool _documentNumberAvailable;
        /// <summary>
        /// Built here so that the handlers can call Update and Clear on it in place rather than
        /// replacing it.
        /// </summary>
        private DocumentTypeViewModel _documentType = new DocumentTypeViewModel();
        private DateTime? _expirationDate;
        private bool _expirationDateAvailable;
        private bool _expired;
        /// <summary>
        /// Whole days from today to the expiration date. It is negative once the date has passed,
        /// and it drives Expired.
        /// </summary>
        private int _expireDays;
        private string _eyeColor;
        private bool _eyeColorAvailable;
        private bool _fieldsAvailable;
        private string _fullName;
        private bool _fullNameAvailable;
        private string _hairColor;
        private bool _hairColorAvailable;
        private string _height;
        private bool _heightAvailable;
        private bool _isPortraitDocument;
        private DateTime? _issueDate;
        private bool _issueDateAvailable;
        private string _issuingState;
        private MRZViewModel _mrz;
        private string _MRZSource = string.Empty;
        private string _nationality;
        private bool _nationalityAvailable;
        private System.Drawing.Bitmap _photo;
        private DocumentImageViewModel _PrimaryDocumentImage;
        private string _sex;
        private bool _sexAvailable;
        private DocumentAlertViewModel _topAlert;
        private string _weight;
        private bool _weightAvailable;

        /// <summary>
        /// Each session event is wired to one handler. DocumentError shares the completion handler,
        /// so a document that errors still returns to Idle and gets its alerts, fields and result
        /// built the same way.
        /// </summary>
        public DocumentViewModel(ApplicationViewModel vm)
        {
            // Register events
            vm.Session.DocumentClassified += Session_DocumentClassified;
            vm.Session.DocumentComplete += Session_DocumentComplete;
            vm.Session.DocumentError += Session_DocumentComplete;
            vm.Session.DocumentFieldChanged += Session_DocumentFieldChanged;
            vm.Session.DocumentFlip += Session_DocumentFlip;
            vm.Session.DocumentImageAdded += Session_DocumentImageAdded;
            vm.Session.DocumentNew += Session_DocumentNew;
            vm.Session.ReaderDocumentInserted += Session_ReaderDocumentInserted;

            // The collections must exist before the CollectionChanged subscriptions below, which
            // attach to these instances.
            this.Alerts = new ObservableCollection<DocumentAlertViewModel>();
            this.ChipDetails = new(vm);
            this.DocumentProgressState = ProgressState.Idle;
            this.Fields = new ObservableCollection<DocumentFieldViewModel>();
            this.Images = new ObservableCollection<DocumentImageViewModel>();
            this.MRZ = new MRZViewModel(vm);
            this.TopAlerts = new ObservableCollection<DocumentAlertViewModel>();

            // Self-subscription: this is how setting a value such as Sex also recomputes
            // SexAvailable, with no extra code in each setter.
            this.PropertyChanged += new PropertyChangedEventHandler(this.DocumentViewModel_PropertyChanged);
            // Toggling a display setting recomputes the matching flags at once for the document
            // already on screen, without waiting for a new scan.
            Settings.Default.PropertyChanged += new PropertyChangedEventHandler(this.Settings_PropertyChanged);
            // AlertsAvailable and FieldsAvailable follow the counts of these collections,
            // including when they are cleared for a new document.
            this.Alerts.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(this.Alerts_CollectionChanged);
            this.Fields.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(this.Fields_CollectionChanged);
        }

        public string Address
        {
            get { return _address; }
            set
            {
                // The equality guard means assigning an unchanged value raises no notification, so
                // the Available recomputation runs only on real changes. The same pattern repeats
                // in every setter below.
                if (value != _address)
                {
                    _address = value;
                    OnPropertyChanged(nameof(Address));
                }
            }
        }

        public bool AddressAvailable
        {
            get { return _addressAvailable; }
            set
            {
                if (value != _addressAvailable)
                {
                    _addressAvailable = value;
                    OnPropertyChanged(nameof(AddressAvailable));
                }
            }
        }

        /// <summary>
        /// Set only by the BirthDate setter and by the reset for a new document. It also notifies
        /// AgeUnknown, because that flag is derived from it.
        /// </summary>
        public int? Age
        {
            get { return _age; }
            private set
            {
                if (value != _age)
                {
                    _age = value;
                    OnPropertyChanged(nameof(Age));
                    OnPropertyChanged(nameof(AgeUnknown));
                }
            }
        }

        public bool AgeAvailable
        {
            get { return _ageAvailable; }
            set
            {
                if (value != _ageAvailable)
                {
                    _ageAvailable = value;
                    OnPropertyChanged(nameof(AgeAvailable));
                }
            }
        }

        public bool AgeUnknown
        {
            get
            {
                // Age null gives true and Age -1 gives true, while Age 0 gives false.
                return this.Age is not int value || value < 0;
            }
        }

        /// <summary>
        /// Filled by the completion handler. The expiring and underage checks insert at index 0, so
        /// the position of the first alert changes as the checks run.
        /// </summary>
        public ObservableCollection<DocumentAlertViewModel> Alerts { get; private set; }

        public bool AlertsAvailable
        {
            get { return _alertsAvailable; }
            private set
            {
                if (value != _alertsAvailable)
                {
                    _alertsAvailable = value;
                    OnPropertyChanged("AlertsAvailable");
                }
            }
        }

        public DocumentImageViewModel AlternateDocumentImage1
        {
            get { return _AlternateDocumentImage1; }
            private set
            {
                if (value != _AlternateDocumentImage1)
                {
                    _AlternateDocumentImage1 = value;
                    OnPropertyChanged("AlternateDocumentImage1");
                }
            }
        }

        public DocumentImageViewModel AlternateDocumentImage2
        {
            get { return _AlternateDocumentImage2; }
            private set
            {
                if (value != _AlternateDocumentImage2)
                {
                    _AlternateDocumentImage2 = value;
                    OnPropertyChanged("AlternateDocumentImage2");
                }
            }
        }

        public AuthenticationResult AuthenticationResult
        {
            get { return _AuthenticationResult; }
            private set
            {
                if (value != _AuthenticationResult)
                {
                    _AuthenticationResult = value;
                    OnPropertyChanged("AuthenticationResult");
                }
            }
        }

        public DateTime? BirthDate
        {
            get { return _birthDate; }
            private set
            {
                if (value != _birthDate)
                {
                    _birthDate = value;
                    OnPropertyChanged("BirthDate");
                    // Age is recomputed on every birth date change, so its notification, and
                    // through it AgeAvailable, follows each birth date field event. A null birth
                    // date clears the age.
                    this.Age = (_birthDate == null) ? null : RevealID.Utility.Utility.CalculateAge(_birthDate.Value);
                }
            }
        }

        public bool BirthDateAvailable
        {
            get { return _birthDateAvailable; }
            set
            {
                if (value != _birthDateAvailable)
                {
                    _birthDateAvailable = value;
                    OnPropertyChanged(nameof(BirthDateAvailable));
                }
            }
        }

        public string BirthPlace
        {
            get { return _birthPlace; }
            set
            {
                if (value != _birthPlace)
                {
                    _birthPlace = value;
                    OnPropertyChanged(nameof(BirthPlace));
                }
            }
        }

        public bool BirthPlaceAvailable
        {
            get { return _birthPlaceAvailable; }
            set
            {
                if (value != _birthPlaceAvailable)
                {
                    _birthPlaceAvailable = value;
                    OnPropertyChanged(nameof(BirthPlaceAvailable));
                }
            }
        }

        /// <summary>
        /// Updated from the document on completion and cleared for a new document. The same
        /// instance is kept throughout.
        /// </summary>
        public ChipDetails ChipDetails { get; private set; }

        public string DocumentClass
        {
            get { return _documentClass; }
            set
            {
                if (value != _documentClass)
                {
                    _documentClass = value;
                    OnPropertyChanged("DocumentClass");
                }
            }
        }

        /// <summary>
        /// Has a private setter and is changed only by the session handlers.
        /// </summary>
        public DocumentViewModel.ProgressState DocumentProgressState
        {
            get { return _documentProgressState; }
            private set
            {
                if (value != _documentProgressState)
                {
                    _documentProgressState = value;
                    OnPropertyChanged("DocumentProgressState");
                }
            }
        }

        public string DocumentNumber
        {
            get { return _documentNumber; }
            set
            {
                if (value != _documentNumber)
                {
                    _documentNumber = value;
                    OnPropertyChanged(nameof(DocumentNumber));
                }
            }
        }

        public bool DocumentNumberAvailable
        {
            get { return _documentNumberAvailable; }
            set
            {
                if (value != _documentNumberAvailable)
                {
                    _documentNumberAvailable = value;
                    OnPropertyChanged(nameof(DocumentNumberAvailable));
                }
            }
        }

        public DocumentTypeViewModel DocumentType
        {
            get { return _documentType; }
            private set
            {
                if (value != _documentType)
                {
                    _documentType = value;
                    OnPropertyChanged("DocumentType");
                }
            }
        }

        public DateTime? ExpirationDate
        {
            get { return _expirationDate; }
            private set
            {
                if (value != _expirationDate)
                {
                    _expirationDate = value;
                    OnPropertyChanged("ExpirationDate");

                    if (_expirationDate != null)
                    {
                        // Measured against today's date at the moment of assignment, so the value
                        // is not refreshed later if the view stays open past midnight.
                        TimeSpan diff = _expirationDate.Value - System.DateTime.Today;
                        // The cast truncates toward zero. An expiration three days before today
                        // gives -3, so Expired becomes true; an expiration of today gives 0, which
                        // is not expired.
                        this.ExpireDays = (int)diff.TotalDays;
                    }
                    else
                    {
                        // A cleared expiration date reads as 0 days, which sets Expired back to
                        // false.
                        this.ExpireDays = 0;
                    }
                }
            }
        }

        public bool ExpirationDateAvailable
        {
            get { return _expirationDateAvailable; }
            set
            {
                if (value != _expirationDateAvailable)
                {
                    _expirationDateAvailable = value;
                    OnPropertyChanged(nameof(ExpirationDateAvailable));
                }
            }
        }

        public bool Expired
        {
            get { return _expired; }
            private set
            {
                if (value != _expired)
                {
                    _expired = value;
                    OnPropertyChanged("Expired");
                }
            }
        }

        public int ExpireDays
        {
            get { return _expireDays; }
            private set
            {
                if (value != _expireDays)
                {
                    _expireDays = value;
                    OnPropertyChanged("ExpireDays");
                    // Expired is set only here, so it tracks ExpireDays: any negative day count
                    // means expired.
                    this.Expired = _expireDays < 0;
                }
            }
        }

        public string EyeColor
        {
            get { return _eyeColor; }
            set
            {
                if (value != _eyeColor)
                {
                    _eyeColor = value;
                    OnPropertyChanged("EyeColor");
                }
            }
        }

        public bool EyeColorAvailable
        {
            get { return _eyeColorAvailable; }
            set
            {
                if (value != _eyeColorAvailable)
                {
                    _eyeColorAvailable = value;
                    OnPropertyChanged(nameof(EyeColorAvailable));
                }
            }
        }

        /// <summary>
        /// Each entry groups the sources that share one root field name. It is filled on completion
        /// and cleared for a new document.
        /// </summary>
        public ObservableCollection<DocumentFieldViewModel> Fields { get; private set; }

        public bool FieldsAvailable
        {
            get { return _fieldsAvailable; }
            private set
            {
                if (value != _fieldsAvailable)
                {
                    _fieldsAvailable = value;
                    OnPropertyChanged("FieldsAvailable");
                }
            }
        }

        public string FullName
        {
            get { return _fullName; }
            private set
            {
                if (value != _fullName)
                {
                    _fullName = value;
                    OnPropertyChanged("FullName");
                }
            }
        }

        public bool FullNameAvailable
        {
            get { return _fullNameAvailable; }
            set
            {
                if (value != _fullNameAvailable)
                {
                    _fullNameAvailable = value;
                    OnPropertyChanged(nameof(FullNameAvailable));
                }
            }
        }

        public string HairColor
        {
            get { return _hairColor; }
            set
            {
                if (value != _hairColor)
                {
                    _hairColor = value;
                    OnPropertyChanged("HairColor");
                }
            }
        }

        public bool HairColorAvailable
        {
            get { return _hairColorAvailable; }
            set
            {
                if (value != _hairColorAvailable)
                {
                    _hairColorAvailable = value;
                    OnPropertyChanged(nameof(HairColorAvailable));
                }
            }
        }

        public string Height
        {
            get { return _height; }
            set
            {
                if (value != _height)
                {
                    _height = value;
                    OnPropertyChanged(nameof(Height));
                }
            }
        }

        public bool HeightAvailable
        {
            get { return _heightAvailable; }
            set
            {
                if (value != _heightAvailable)
                {
                    _heightAvailable = value;
                    OnPropertyChanged(nameof(HeightAvailable));
                }
            }
        }

        /// <summary>
        /// Holds every added image in arrival order, including those also exposed as the primary or
        /// alternate images.
        /// </summary>
        public ObservableCollection<DocumentImageViewModel> Images { get; private set; }

        public bool IsPortraitDocument
        {
            get { return _isPortraitDocument; }
            private set
            {
                if (value != _isPortraitDocument)
                {
                    _isPortraitDocument = value;
                    OnPropertyChanged(nameof(IsPortraitDocument));
                }
            }
        }

        public DateTime? IssueDate
        {
            get { return _issueDate; }
            private set
            {
                if (value != _issueDate)
                {
                    _issueDate = value;
                    OnPropertyChanged(nameof(IssueDate));
                }
            }
        }

        public bool IssueDateAvailable
        {
            get { return _issueDateAvailable; }
            set
            {
                if (value != _issueDateAvailable)
                {
                    _issueDateAvailable = value;
                    OnPropertyChanged(nameof(IssueDateAvailable));
                }
            }
        }

        public string IssuingState
        {
            get { return _issuingState; }
            set
            {
                if (value != _issuingState)
                {
                    _issuingState = value;
                    OnPropertyChanged(nameof(IssuingState));
                }
            }
        }

        /// <summary>
        /// Created in the constructor and updated on completion. A new document clears its MRZ text
        /// rather than replacing the instance.
        /// </summary>
        public MRZViewModel MRZ
        {
            get { return _mrz; }
            set
            {
                if (value != _mrz)
                {
                    _mrz = value;
                    OnPropertyChanged(nameof(MRZ));
                }
            }
        }

        public string Nationality
        {
            get { return _nationality; }
            private set
            {
                if (value != _nationality)
                {
                    _nationality = value;
                    OnPropertyChanged(nameof(Nationality));
                }
            }
        }

        public bool NationalityAvailable
        {
            get { return _nationalityAvailable; }
            set
            {
                if (value != _nationalityAvailable)
                {
                    _nationalityAvailable = value;
                    OnPropertyChanged(nameof(NationalityAvailable));
                }
            }
        }

        /// <summary>
        /// Compared by reference, so a new Bitmap instance always raises a notification even if its
        /// pixels are the same.
        /// </summary>
        public System.Drawing.Bitmap Photo
        {
            get { return _photo; }
            set
            {
                if (value != _photo)
                {
                    _photo = value;
                    OnPropertyChanged("Photo");
                }
            }
        }

        /// <summary>
        /// The white-light front image. It is set when that image arrives and reassigned after
        /// classification changes its presentation or orientation.
        /// </summary>
        public DocumentImageViewModel PrimaryDocumentImage
        {
            get { return _PrimaryDocumentImage; }
            private set
            {
                if (value != _PrimaryDocumentImage)
                {
                    _PrimaryDocumentImage = value;
                    OnPropertyChanged("PrimaryDocumentImage");
                }
            }
        }

        public string Sex
        {
            get { return _sex; }
            private set
            {
                if (value != _sex)
                {
                    _sex = value;
                    OnPropertyChanged(nameof(Sex));
                }
            }
        }

        public bool SexAvailable
        {
            get { return _sexAvailable; }
            set
            {
                if (value != _sexAvailable)
                {
                    _sexAvailable = value;
                    OnPropertyChanged(nameof(SexAvailable));
                }
            }
        }

        /// <summary>
        /// The first of TopAlerts, chosen only when the final overall result is not Passed.
        /// Otherwise it stays null.
        /// </summary>
        public DocumentAlertViewModel TopAlert
        {
            get { return _topAlert; }
            private set
            {
                if (value != _topAlert)
                {
                    _topAlert = value; 
                    OnPropertyChanged("TopAlert");
                }
            }
        }

        /// <summary>
        /// Appended to on completion and emptied only for a new document. It relies on a
        /// new-document event coming before each completion.
        /// </summary>
        public ObservableCollection<DocumentAlertViewModel> TopAlerts { get; private set; }

        public string Weight
        {
            get { return _weight; }
            set
            {
                if (value != _weight)
                {
                    _weight = value;
                    OnPropertyChanged(nameof(Weight));
                }
            }
        }

        public bool WeightAvailable
        {
            get { return _weightAvailable; }
            set
            {
                if (value != _weightAvailable)
                {
                    _weightAvailable = value;
                    OnPropertyChanged(nameof(WeightAvailable));
                }
            }
        }

        /// <summary>
        /// Progress values exposed to the view. The handlers set Idle, Scanning and FlipWait.
        /// </summary>
        public enum ProgressState
        {
            Idle,
            Scanning,
            FlipWait,
            Authenticating
        }

        // The document has been classified, and we have an updated type.
        private void Session_DocumentClassified(DocumentEventArgs e)
        {
            try
            {
                // Classification refreshes the type early; the completion handler refreshes it
                // again with the final document.
                this.DocumentType.Update(e.Document);

                // Check to see if we need to update the Presentation of any images
                if (e.Document.DocumentInfo.PresentationChanged)
                {
                    // Each shown image is matched to the document's image by Id. Images the
                    // document no longer lists are left as they were.
                    foreach (DocumentImageViewModel divm in this.Images)
                    {
                        // SingleOrDefault expects at most one image per Id. Any exception ends
                        // this handler through the empty catch.
                        DocumentImage image = e.Document.Images.OfType<DocumentImage>().SingleOrDefault(i => i.Id == divm.Id);
                        if (image is not null)
                            divm.UpdatePresentation(image);
                    }
                }

                // Check to see if any images have new orientations
                if (e.Document.DocumentInfo.OrientationChanged)
                {
                    foreach (DocumentImageViewModel divm in this.Images)
                    {
                        DocumentImage image = e.Document.Images.OfType<DocumentImage>().SingleOrDefault(i => i.Id == divm.Id);
                        if (image is not null)
                            divm.UpdateOrientation(image);
                    }
                }

                // Either of the above could trigger an update to the primary document image.
                if (e.Document.DocumentInfo.OrientationChanged || e.Document.DocumentInfo.PresentationChanged)
                {
                    // Re-selects the white front image, because presentation and orientation
                    // updates change the image objects in place.
                    DocumentImageViewModel prim = this.Images.SingleOrDefault(i => i.Lighting == "White" && i.Side == DocumentSide.Front);
                    if (prim is not null)
                    {
                        // Assigning null first forces two notifications. The setter ignores the
                        // same reference, so without this step a binding would not re-read an
                        // image that was changed in place.
                        this.PrimaryDocumentImage = null;
                        this.PrimaryDocumentImage = prim;
                    }
                }
            }
            catch
            {
            }
        }

        // The document is complete.
        private void Session_DocumentComplete(DocumentEventArgs e)
        {
            try
            {
                // Refreshes the MRZ from the final document before any alerts are built.
                this.MRZ.Update(e.Document);

                // Scanning ends here for both normal completion and errors, since both events
                // reach this handler.
                this.DocumentProgressState = ProgressState.Idle;
                this.DocumentType.Update(e.Document);
                // The document's own result is the starting point. The checks below may raise an
                // expired Escalate to Passed or make it more severe, and the preference switch may
                // then remap it.
                this.AuthenticationResult = e.Document.DocumentInfo.Result;

                // Authentication alerts
                foreach (DocumentAlert alert in e.Document.Alerts.OfType<DocumentAlert>().Where(a => a.Result != AuthenticationResult.Passed || (a.Result == AuthenticationResult.Passed && Settings.Default.PassedAuthenticationsEnabled)).Where(a => a.Result != AuthenticationResult.Skipped))
                {
                    // An alert reaches this point only if its result is not Skipped, and a Passed
                    // alert only if PassedAuthenticationsEnabled is set.
                    this.Alerts.Add(new DocumentAlertViewModel(e.Document, alert));
                }

                // Document capture fields
                foreach (DocumentField field in e.Document.Fields)
                {
                    // The try is per field, so a field whose source cannot be built is skipped
                    // without losing the others.
                    try
                    {
                        DocumentFieldSourceViewModel source = new(e.Document, field);
                        bool hasSource = false;

                        foreach (DocumentFieldViewModel existing in this.Fields)
                        {
                            // Every existing field whose Name equals the source's root name
                            // receives it. Two sources with the same root end up as one field
                            // holding two sources.
                            if (existing.Name == source.RootFieldName)
                            {
                                existing.AddSource(source);
                                hasSource = true;
                            }
                        }

                        if (!hasSource)
                        {
                            // The first source for a root name creates the field, and
                            // Fields_CollectionChanged then sets FieldsAvailable.
                            this.Fields.Add(new DocumentFieldViewModel(source));
                        }
                    }
                    catch
                    {

                    }
                }

                // The order matters. The expired check reads the first alert before the other
                // checks insert their own at index 0, and the expiring check runs before the
                // underage check so that the underage check can see an expiring alert at the head.
                this.CheckDocumentExpired();
                this.CheckDocumentExpiring();
                this.CheckUnderage();

                // Update according to preferences
                switch (this.AuthenticationResult)
                {
                    case AuthenticationResult.Unknown:
                        if (Settings.Default.ReportUnknownAsEnabled)
                            this.AuthenticationResult = Settings.Default.ReportUnknownAs;
                        break;
                    case AuthenticationResult.Warning:
                        if (Settings.Default.ReportCautionAsEnabled)
                            this.AuthenticationResult = Settings.Default.ReportCautionAs;
                        break;
                    case AuthenticationResult.Escalate:
                        if (Settings.Default.ReportAttentionAsEnabled)
                            this.AuthenticationResult = Settings.Default.ReportAttentionAs;
                        break;
                }

                // Chip details are filled from the completed document.
                this.ChipDetails.Update(e.Document);

                // Keeps the first alerts whose own result is neither Passed nor Skipped. With
                // alerts A (Warning), B (Passed), C (Failed) and D (Escalate), TopAlerts receives
                // A and C.
                foreach (DocumentAlertViewModel alert in this.Alerts.Where(alert => alert.AuthenticationResult != AuthenticationResult.Passed).Where(alert => alert.AuthenticationResult != AuthenticationResult.Skipped).Take(topAlertCount))
                {
                    this.TopAlerts.Add(alert);

                    // A document whose final result is Passed gets no headline alert even when
                    // TopAlerts is not empty.
                    if (this.TopAlert == null && this.AuthenticationResult != AuthenticationResult.Passed)
                        this.TopAlert = alert;
                }
            }
            catch
            {
            }
        }

        // The fields of the document have been updated.
        private void Session_DocumentFieldChanged(DocumentFieldEventArgs e)
        {
            try
            {
                // Field names are matched exactly; other names are ignored here, though they still
                // reach Fields on completion.
                switch (e.Field.Name)
                {
                    case "Address":
                        // A null address becomes a newline rather than an empty string.
                        // IsNullOrWhiteSpace treats the newline as blank, so AddressAvailable
                        // stays false, the same as after a reset.
                        this.Address = e.Field.Value == null ? System.Environment.NewLine : e.Field.Value?.ToString();
                        break;
                    case "Birth Date":
                        // Any value that is not a DateTime, null included, clears the date.
                        // Through the setter this also clears or recomputes Age.
                        this.BirthDate = e.Field.Value is System.DateTime ? (DateTime?)e.Field.Value : null;
                        break;
                    case "Birth Place":
                        this.BirthPlace = e.Field.Value == null ? string.Empty : e.Field.Value?.ToString();
                        break;
                    case "Document Class Name":
                        this.DocumentClass = e.Field.Value == null ? string.Empty : e.Field.Value?.ToString();
                        break;
                    case "Document Number":
                        this.DocumentNumber = e.Field.Value == null ? string.Empty : e.Field.Value?.ToString();
                        break;
                    case "Expiration Date":
                        // A cleared date sets ExpireDays to 0, and Expired to false.
                        this.ExpirationDate = e.Field.Value is System.DateTime ? (DateTime?)e.Field.Value : null;
                        break;
                    case "Eye Color":
                        this.EyeColor = e.Field.Value == null ? string.Empty : e.Field.Value?.ToString();
                        break;
                    case "Full Name":
                        this.FullName = e.Field.Value == null ? string.Empty : e.Field.Value?.ToString();
                        break;
                    case "Hair Color":
                        this.HairColor = e.Field.Value == null ? string.Empty : e.Field.Value?.ToString();
                        break;
                    case "Height":
                        this.Height = e.Field.Value == null ? string.Empty : e.Field.Value?.ToString();
                        break;
                    case "Issue Date":
                        this.IssueDate = e.Field.Value is System.DateTime ? (DateTime?)e.Field.Value : null;
                        break;
                    case "Issuing State Name":
                        this.IssuingState = e.Field.Value == null ? string.Empty : e.Field.Value?.ToString();
                        break;
                    case "Nationality Name":
                        this.Nationality = e.Field.Value == null ? string.Empty : e.Field.Value?.ToString();
                        break;
                    case "Photo":
                        // Any value that is not a Bitmap clears the photo.
                        this.Photo = e.Field.Value is System.Drawing.Bitmap ? e.Field.Value as System.Drawing.Bitmap : null;
                        break;
                    case "Sex":
                        this.Sex = e.Field.Value == null ? string.Empty : e.Field.Value?.ToString();
                        break;
                    case "Weight":
                        this.Weight = e.Field.Value == null ? string.Empty : e.Field.Value?.ToString();
                        break;
                }
            }
            catch
            {
            }
        }

        // The document needs to be flipped.
        private void Session_DocumentFlip(MiteTiaSessionEventArgs e)
        {
            // The progress stays in this state until a later insertion or completion event changes
            // it.
            this.DocumentProgressState = ProgressState.FlipWait;
        }

        // An image has been added to the document.
        private void Session_DocumentImageAdded(DocumentImageEventArgs e)
        {
            try
            {
                // Each image is wrapped once here. Classification later finds these wrappers again
                // by Id.
                DocumentImageViewModel image = new DocumentImageViewModel(e.Image);
                // A white front image becomes the primary and a NearInfrared front image the first
                // alternate. A white back or UltravioletA front image becomes the second
                // alternate, and whichever of those arrives later replaces the other. Other images
                // appear only in Images.
                if (e.Image.Lighting == "White" && e.Image.Side == DocumentSide.Front)
                {
                    this.PrimaryDocumentImage = image;
                }
                else if (e.Image.Lighting == "NearInfrared" && e.Image.Side == DocumentSide.Front)
                {
                    this.AlternateDocumentImage1 = image;
                }
                else if ((e.Image.Lighting == "White" &&
                    e.Image.Side == DocumentSide.Back) ||
                    (e.Image.Lighting == "UltravioletA" &&
                    e.Image.Side == DocumentSide.Front))
                {
                    this.AlternateDocumentImage2 = image;
                }

                // Added to Images whatever slot, if any, it filled above.
                this.Images.Add(image);
            }
            catch
            {
            }
        }

        // A new document is being scanned.
        private void Session_DocumentNew(DocumentEventArgs e)
        {
            try
            {
                // Resets to a newline, the same value a null address field produces, so
                // AddressAvailable is false for both.
                this.Address = System.Environment.NewLine;
                this.Age = null;
                this.AlternateDocumentImage1 = null;
                this.AlternateDocumentImage2 = null;
                // Skipped lets UpdateAuthenticationResult overwrite the result with anything the
                // next document produces.
                this.AuthenticationResult = AuthenticationResult.Skipped;
                // A null birth date also clears Age through the setter, so AgeAvailable updates
                // even if Age was already null.
                this.BirthDate = null;
                this.BirthPlace = string.Empty;
                this.ChipDetails.Clear();
                this.DocumentClass = string.Empty;
                this.DocumentNumber = string.Empty;
                this.DocumentProgressState = ProgressState.Scanning;
                this.DocumentType.Clear();
                // Sets ExpireDays to 0 and Expired to false through the setter chain.
                this.ExpirationDate = null;
                this.EyeColor = string.Empty;
                this.FullName = string.Empty;
                this.HairColor = string.Empty;
                this.Height = string.Empty;
                this.IssueDate = null;
                this.IssuingState = string.Empty;
                // Clears the MRZ text while keeping the MRZ instance.
                this.MRZ.MRZ = string.Empty;
                this.Nationality = string.Empty;
                this.Photo = null;
                this.PrimaryDocumentImage = null;
                this.Sex = string.Empty;
                this.TopAlert = null;
                this.Weight = string.Empty;
                // This field has no property, so it is reset directly.
                _MRZSource = string.Empty;

                // Clearing the collections raises CollectionChanged, which sets AlertsAvailable
                // and FieldsAvailable back to false.
                this.Images.Clear();
                this.Fields.Clear();
                this.Alerts.Clear();
                this.TopAlerts.Clear();
            }
            catch
            {
            }
        }

        // A document has been inserted into the reader.
        private void Session_ReaderDocumentInserted(MiteTiaSessionEventArgs e)
        {
            // Shows Scanning as soon as a document is inserted, before any new-document event
            // arrives.
            this.DocumentProgressState = ProgressState.Scanning;
        }

        private void Alerts_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Fires on every add, insert and clear, so the flag is false exactly when the list is
            // empty.
            this.AlertsAvailable = this.Alerts.Count() > 0;
        }

        private void Fields_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            this.FieldsAvailable = this.Fields.Count() > 0;
        }

        /// <summary>
        /// Runs only when the result is Escalate and the first alert is the document's own expired
        /// alert. If expiry is accepted, it lowers the result to Passed.
        /// </summary>
        private void CheckDocumentExpired()
        {
            if (this.AuthenticationResult == AuthenticationResult.Escalate)
            {
                // Only the first alert is examined, which is why this check runs before any
                // inserted alert can take index 0.
                var alerts = Alerts.Take(1);
                if (alerts.Count() > 0)
                {
                    var alert = alerts.FirstOrDefault();
                    if (alert is not null && alert.Name == "Document Expired")
                    {
                        if (this.ExpirationDate != null)
                        {
                            DateTime expiration = (DateTime)this.ExpirationDate;
                            DateTime dateAccept = DateTime.Today;

                            // The expiration must lie strictly before today, so a document that
                            // expires today is not handled here, and MinValue is excluded as an
                            // unset date.
                            if (expiration > DateTime.MinValue && expiration < dateAccept && Settings.Default.AcceptExpiredEnabled)
                            {
                                // Accepting every expired document skips the grace calculation
                                // entirely.
                                bool accepted = Settings.Default.AcceptExpiredAlways;

                                if (!accepted) // This is a N grace period; not an After N grace period!
                                {
                                    // A unit that matches no case leaves MaxValue, which always
                                    // passes the comparison below.
                                    DateTime dateGrace = DateTime.MaxValue;

                                    switch (Settings.Default.AcceptExpiredGraceUnit)
                                    {
                                        case TimePeriodUnits.Days:
                                            // Grace is counted forward from the expiration date. A
                                            // document that expired 5 days ago with a 7-day grace
                                            // reaches expiration plus 7, two days from now, so it
                                            // is accepted; one that expired 10 days ago does not.
                                            dateGrace = ExpirationDate.Value.AddDays(Settings.Default.AcceptExpiredGracePeriod);
                                            break;
                                        case TimePeriodUnits.Weeks:
                                            // Each week counts as 7 days.
                                            dateGrace = ExpirationDate.Value.AddDays(Settings.Default.AcceptExpiredGracePeriod * 7);
                                            break;
                                        case TimePeriodUnits.Months:
                                            // AddMonths clamps to the end of a shorter month, so
                                            // the 31st plus one month can land on the 30th or
                                            // earlier.
                                            dateGrace = ExpirationDate.Value.AddMonths(Settings.Default.AcceptExpiredGracePeriod);
                                            break;
                                        case TimePeriodUnits.Years:
                                            dateGrace = ExpirationDate.Value.AddYears(Settings.Default.AcceptExpiredGracePeriod);
                                            break;
                                    }

                                    // The comparison uses >=, so a grace period that ends today
                                    // still accepts the document.
                                    if (dateGrace >= dateAccept)
                                        accepted = true;
                                }

                                // Assigned directly, because UpdateAuthenticationResult keeps the
                                // current value when asked to go from Escalate to Passed.
                                if (accepted && AuthenticationResult == AuthenticationResult.Escalate)
                                {
                                    AuthenticationResult = AuthenticationResult.Passed;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For a Passed document that expires after today, adds an alert when the expiration falls
        /// within a grace window counted forward from today.
        /// </summary>
        private void CheckDocumentExpiring()
        {
            if (this.AuthenticationResult == AuthenticationResult.Passed)
            {
                if (this.ExpirationDate != null)
                {
                    DateTime expirationDate = (DateTime)this.ExpirationDate;
                    DateTime dateAccept = DateTime.Today;

                    // The expiration must be strictly after today, so a document that expires
                    // today gets no expiring alert.
                    if (Settings.Default.AcceptExpiringEnabled && expirationDate > dateAccept)
                    {
                        // A unit that matches no case leaves MaxValue, so any future expiration
                        // raises the alert.
                        DateTime dateGrace = DateTime.MaxValue;

                        switch (Settings.Default.AcceptExpiringGraceUnit)
                        {
                            case TimePeriodUnits.Days:
                                // With a 30-day grace, a document that expires in 20 days gets the
                                // alert, while one that expires in 45 days does not.
                                dateGrace = dateAccept.AddDays(Settings.Default.AcceptExpiringGracePeriod);
                                break;
                            case TimePeriodUnits.Weeks:
                                dateGrace = dateAccept.AddDays(Settings.Default.AcceptExpiringGracePeriod * 7);
                                break;
                            case TimePeriodUnits.Months:
                                dateGrace = dateAccept.AddMonths(Settings.Default.AcceptExpiringGracePeriod);
                                break;
                            case TimePeriodUnits.Years:
                                dateGrace = dateAccept.AddYears(Settings.Default.AcceptExpiringGracePeriod);
                                break;
                        }

                        if (this.ExpirationDate.Value <= dateGrace)
                        {
                            DocumentAlertViewModel expiring = DocumentAlertViewModel.CreateDocumentExpiringAlert();
                            // Inserting at index 0 puts this alert first in TopAlerts and lets
                            // CheckUnderage detect it.
                            this.Alerts.Insert(0, expiring);
                            // The result is Passed at this point, so UpdateAuthenticationResult
                            // adopts the alert's result whatever it is.
                            this.UpdateAuthenticationResult(expiring.AuthenticationResult);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds an underage alert and raises the result when the age is below the configured limit.
        /// </summary>
        private void CheckUnderage()
        {
            // A passed document stays subject to this check when the expiring check (which inserts its alert first) changed its result
            if (Settings.Default.UnderageEnabled && (this.AuthenticationResult == AuthenticationResult.Passed || this.Alerts.FirstOrDefault()?.Name == "Document Expiring"))
            {
                // A missing age skips the check, and the comparison is strict: with a limit of 21,
                // age 20 raises the alert while age 21 does not.
                if (this.Age.HasValue && this.Age.Value < Settings.Default.UnderageYears)
                {
                    // Inserted at index 0, ahead of any expiring alert, so it becomes the first
                    // top alert.
                    this.Alerts.Insert(0, DocumentAlertViewModel.CreateUnderageAlert());
                    // The configured underage result is applied under UpdateAuthenticationResult's
                    // rules; from Passed it is always adopted.
                    this.UpdateAuthenticationResult(Settings.Default.UnderageAs);
                }
            }
        }

        /// <summary>
        /// Each flag is the display setting AND a present value. Settings_PropertyChanged repeats
        /// the same formulas, so the two handlers must be changed together. Properties with no case
        /// here, such as IssuingState or Photo, have no flag.
        /// </summary>
        private void DocumentViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(Address):
                    // Whitespace-only text, such as the newline used on reset, counts as absent.
                    this.AddressAvailable = Settings.Default.DisplayAddressEnabled && !string.IsNullOrWhiteSpace(this.Address);
                    break;
                case nameof(Age):
                    // Needs only Age to have a value, so a negative age is still available here
                    // while AgeUnknown reports true.
                    this.AgeAvailable = Settings.Default.DisplayAgeBirthDateEnabled && this.Age.HasValue;
                    break;
                case nameof(BirthDate):
                    this.BirthDateAvailable = Settings.Default.DisplayAgeBirthDateEnabled && this.BirthDate.HasValue;
                    break;
                case nameof(BirthPlace):
                    this.BirthPlaceAvailable = Settings.Default.DisplayNationalityBirthPlaceEnabled && !string.IsNullOrWhiteSpace(this.BirthPlace);
                    break;
                case nameof(DocumentNumber):
                    this.DocumentNumberAvailable = Settings.Default.DisplayDocumentNumberEnabled && !string.IsNullOrWhiteSpace(this.DocumentNumber);
                    break;
                case nameof(ExpirationDate):
                    this.ExpirationDateAvailable = Settings.Default.DisplayExpiresIssuedEnabled && this.ExpirationDate.HasValue;
                    break;
                case nameof(EyeColor):
                    this.EyeColorAvailable = Settings.Default.DisplayHairEyeColorEnabled && !string.IsNullOrWhiteSpace(this.EyeColor);
                    break;
                case nameof(FullName):
                    this.FullNameAvailable = Settings.Default.DisplayFullNameEnabled && !string.IsNullOrWhiteSpace(this.FullName);
                    break;
                case nameof(HairColor):
                    this.HairColorAvailable = Settings.Default.DisplayHairEyeColorEnabled && !string.IsNullOrWhiteSpace(this.HairColor);
                    break;
                case nameof(Height):
                    this.HeightAvailable = Settings.Default.DisplayHeightWeightEnabled && !string.IsNullOrWhiteSpace(this.Height);
                    break;
                case nameof(IssueDate):
                    this.IssueDateAvailable = Settings.Default.DisplayExpiresIssuedEnabled && this.IssueDate.HasValue;
                    break;
                case nameof(Nationality):
                    this.NationalityAvailable = Settings.Default.DisplayNationalityBirthPlaceEnabled && !string.IsNullOrWhiteSpace(this.Nationality);
                    break;
                case nameof(Sex):
                    this.SexAvailable = Settings.Default.DisplaySexEnabled && !string.IsNullOrWhiteSpace(this.Sex);
                    break;
                case nameof(Weight):
                    this.WeightAvailable = Settings.Default.DisplayHeightWeightEnabled && !string.IsNullOrWhiteSpace(this.Weight);
                    break;
            }
        }

        /// <summary>
        /// Recomputes every flag tied to the setting that changed. When one setting covers two
        /// values, as for hair and eye color, both flags are updated.
        /// </summary>
        private void Settings_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(Settings.DisplayAddressEnabled):
                    this.AddressAvailable = Settings.Default.DisplayAddressEnabled && !string.IsNullOrWhiteSpace(this.Address);
                    break;
                case nameof(Settings.DisplayAgeBirthDateEnabled):
                    this.AgeAvailable = Settings.Default.DisplayAgeBirthDateEnabled && this.Age.HasValue;
                    this.BirthDateAvailable = Settings.Default.DisplayAgeBirthDateEnabled && this.BirthDate.HasValue;
                    break;
                case nameof(Settings.DisplayDocumentNumberEnabled):
                    this.DocumentNumberAvailable = Settings.Default.DisplayDocumentNumberEnabled && !string.IsNullOrWhiteSpace(this.DocumentNumber);
                    break;
                case nameof(Settings.DisplayExpiresIssuedEnabled):
                    this.ExpirationDateAvailable = Settings.Default.DisplayExpiresIssuedEnabled && this.ExpirationDate.HasValue;
                    this.IssueDateAvailable = Settings.Default.DisplayExpiresIssuedEnabled && this.IssueDate.HasValue;
                    break;
                case nameof(Settings.DisplayFullNameEnabled):
                    this.FullNameAvailable = Settings.Default.DisplayFullNameEnabled && !string.IsNullOrWhiteSpace(this.FullName);
                    break;
                case nameof(Settings.DisplayHairEyeColorEnabled):
                    this.HairColorAvailable = Settings.Default.DisplayHairEyeColorEnabled && !string.IsNullOrWhiteSpace(this.HairColor);
                    this.EyeColorAvailable = Settings.Default.DisplayHairEyeColorEnabled && !string.IsNullOrWhiteSpace(this.EyeColor);
                    break;
                case nameof(Settings.DisplayHeightWeightEnabled):
                    this.HeightAvailable = Settings.Default.DisplayHeightWeightEnabled && !string.IsNullOrWhiteSpace(this.Height);
                    this.WeightAvailable = Settings.Default.DisplayHeightWeightEnabled && !string.IsNullOrWhiteSpace(this.Weight);
                    break;
                case nameof(Settings.DisplayNationalityBirthPlaceEnabled):
                    this.NationalityAvailable = Settings.Default.DisplayNationalityBirthPlaceEnabled && !string.IsNullOrWhiteSpace(this.Nationality);
                    this.BirthPlaceAvailable = Settings.Default.DisplayNationalityBirthPlaceEnabled && !string.IsNullOrWhiteSpace(this.BirthPlace);
                    break;
                case nameof(Settings.DisplaySexEnabled):
                    this.SexAvailable = Settings.Default.DisplaySexEnabled && !string.IsNullOrWhiteSpace(this.Sex);
                    break;
            }
        }

        /// <summary>
        /// Updates the document ResultAuthentication only for the more severe result 
        /// because only updating with a more severe one makes sense.
        /// </summary>
        private void UpdateAuthenticationResult(AuthenticationResult result)
        {
            // From Passed or Skipped, any result is adopted. From Warning, anything except Passed,
            // Skipped or Escalate is adopted. From Escalate, anything except Passed or Skipped is
            // adopted, and from Unknown only Failed. Any other current value, such as Failed, is
            // kept. For example, Warning stays Warning when given Escalate.
            switch (this.AuthenticationResult)
            {
                case AuthenticationResult.Unknown:
                    if (result == AuthenticationResult.Failed)
                        this.AuthenticationResult = result;
                    break;
                case AuthenticationResult.Warning:
                    if (result != AuthenticationResult.Passed &&
                        result != AuthenticationResult.Skipped &&
                        result != AuthenticationResult.Escalate)
                        this.AuthenticationResult = result;
                    break;
                case AuthenticationResult.Escalate:
                    if (result != AuthenticationResult.Passed &&
                        result != AuthenticationResult.Skipped)
                        this.AuthenticationResult = result;
                    break;
                case AuthenticationResult.Passed:
                case AuthenticationResult.Skipped:
                    this.AuthenticationResult = result;
                    break;
            }
        }
    }
}
