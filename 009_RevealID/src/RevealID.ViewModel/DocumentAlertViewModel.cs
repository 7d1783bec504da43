/*
 * Wraps one SDK DocumentAlert for display. The constructor copies the alert's texts, result and
 * disposition into change-notifying properties and builds region images from the document. Two
 * factories build alerts that have no SDK counterpart from resource strings and user settings.
 * Each setter raises PropertyChanged only when the value differs, and a static counter gives each
 * alert built from an SDK alert a rising Ordinal.
 */
using System.Windows.Media.Imaging;
using System.Reflection;
using System.Collections.ObjectModel;
using System.Dynamic;

using RevealID.Utility;

using CaldaVel.MiteTia.SDK;
using CaldaVel.MiteTia.SDK.TransactionDocument;

namespace RevealID.ViewModel
{
    #region Class DocumentAlertViewModel

    /// <summary>
    /// Summary description for DocumentAlertViewModel.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class DocumentAlertViewModel : ViewModelBase
    {
        /// <summary>
        /// IsDocumentExpiredAlert compares Name against this text, so the match is exact and
        /// case-sensitive.
        /// </summary>
        const string documentExpiredAlertName = "Document Expired";
        const string documentExpiringAlertName = "Document Expiring";

        /// <summary>
        /// Shared by all instances and incremented only by the public constructor, so alerts made
        /// by the factories keep Ordinal 0.
        /// </summary>
        static int ordinal = 0;
        #region Variables

        private string _name;
        private string _displayName;
        private string _description;
        private string _information;
        private string _actions;
        private AuthenticationResult _authenticationResult;
        private string _disposition;

        #endregion Variables
        public DocumentAlertViewModel(Document doc, DocumentAlert alert)
        {
            // Post-increment, so the first alert built gets 0, the next 1, and so on for the life
            // of the process.
            Ordinal = ordinal++;
            Name = alert.Name;
            DisplayName = alert.DisplayName;
            Description = alert.Description;
            Information = alert.Information;
            Actions = alert.Actions;
            AuthenticationResult = alert.Result;
            Disposition = alert.Disposition;
            // Region images come from
            // Utility.Utility.MergeImageRegionsAndBuildSingleImageIffExisted for this alert; the
            // factories never set RegionBitmap, so it stays null for their alerts.
            RegionBitmap = Utility.Utility.MergeImageRegionsAndBuildSingleImageIffExisted(doc, alert);
        }
        /// <summary>
        /// Used only by the two factories, whose object initializers can reach the private setters.
        /// </summary>
        private DocumentAlertViewModel()
        {
        }

        #region Properties
        public int Ordinal { get; private set; }

        public string Name
        {
            get { return _name; }

            private set
            {
                if (value != _name)
                {
                    _name = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        public string DisplayName
        {
            get { return _displayName; }

            private set
            {
                if (value != _displayName)
                {
                    _displayName = value;
                    OnPropertyChanged("DisplayName");
                }
            }
        }

        public string Description
        {
            get { return _description; }

            private set
            {
                if (value != _description)
                {
                    _description = value;
                    OnPropertyChanged("Description");
                }
            }
        }

        public string Information
        {
            get { return _information; }

            private set
            {
                if (value != _information)
                {
                    _information = value;
                    OnPropertyChanged("Information");
                }
            }
        }

        public string Actions
        {
            get { return _actions; }

            private set
            {
                if (value != _actions)
                {
                    _actions = value;
                    OnPropertyChanged("Actions");
                }
            }
        }

        public AuthenticationResult AuthenticationResult
        {
            get { return _authenticationResult; }

            // Internal rather than private, unlike every other setter here, so code elsewhere in
            // the assembly can change the result after creation.
            internal set
            {
                if (value != _authenticationResult)
                {
                    _authenticationResult = value;
                    OnPropertyChanged("AuthenticationResult");
                }
            }
        }

        public string Disposition
        {
            get { return _disposition; }

            private set
            {
                if (value != _disposition)
                {
                    _disposition = value;
                    OnPropertyChanged("Disposition");
                }
            }
        }
        /// <summary>
        /// True only when Name equals documentExpiredAlertName; both factories set
        /// documentExpiringAlertName, so their alerts return false.
        /// </summary>
        public bool IsDocumentExpiredAlert
        {
            get
            {
                return Name == documentExpiredAlertName;
            }
        }

        public ObservableCollection<BitmapSource> RegionBitmap { get; private set; }

        #endregion Properties
        /// <summary>
        /// Texts come from resources, and the result comes from Settings.Default.AcceptExpiringAs,
        /// so how an expiring document is judged follows the user setting.
        /// </summary>
        public static DocumentAlertViewModel CreateDocumentExpiringAlert()
        {
            return new DocumentAlertViewModel
            {
                Name = documentExpiringAlertName,
                DisplayName = Properties.Resources.StandardAuthentications_DocumentExpiring_DisplayName,
                Description = Properties.Resources.StandardAuthentications_DocumentExpiring_DisplayDescription,
                Information = Properties.Resources.StandardAuthentications_DocumentExpiring_DisplayInformation,
                Actions = Properties.Resources.StandardAuthentications_DocumentExpiring_DisplayActions,
                Disposition = Properties.Resources.AuthenticationDisposition_DocumentExpiring,
                AuthenticationResult = Settings.Default.AcceptExpiringAs
            };
        }
        /// <summary>
        /// Builds an underage alert from resource texts, with its result taken from
        /// Settings.Default.UnderageAs; like the expiring alert, it has no region images and
        /// Ordinal 0.
        /// </summary>
        public static DocumentAlertViewModel CreateUnderageAlert()
        {
            return new DocumentAlertViewModel
            {
                Name = documentExpiringAlertName,
                DisplayName = Properties.Resources.StandardAuthentications_Underage_DisplayName,
                Description = Properties.Resources.StandardAuthentications_Underage_DisplayDescription,
                Information = Properties.Resources.StandardAuthentications_Underage_DisplayInformation,
                Actions = Properties.Resources.StandardAuthentications_Underage_DisplayActions,
                Disposition = Properties.Resources.AuthenticationDisposition_Underage,
                AuthenticationResult = Settings.Default.UnderageAs
            };
        }
    }

    #endregion Class
}
