/*
 * Merges the readings of one logical field into a single view model. Each
 * DocumentFieldSourceViewModel passed to AddSource is stored under its source kind and fills Id,
 * Name, DisplayName and Value, with a Primary reading overriding whatever came first. ImageValues
 * picks the images to show from those readings the first time it is read.
 * UpdateAuthenticationResult folds alert results into AuthenticationResult through
 * CombineAuthenticationResults whenever an alert references this field's Id or a non-Primary
 * reading's Id. The constructor needs a first reading, and later ones arrive through AddSource.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Media.Imaging;
using System.Collections.ObjectModel;

using RevealID.Utility;

using CaldaVel.MiteTia.SDK.TransactionDocument;

namespace RevealID.ViewModel
{
    #region Class DocumentFieldViewModel

    /// <summary>
    /// Summary description for DocumentFieldViewModel.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class DocumentFieldViewModel : ViewModelBase
    {

        #region Variables

        #region Source View Models

        /// <summary>
        /// One slot per non-Primary kind; a later reading of the same kind replaces the slot, while
        /// both readings stay in Sources.
        /// </summary>
        private DocumentFieldSourceViewModel _SmartChipSource;
        private DocumentFieldSourceViewModel _Barcode2DSource;
        private DocumentFieldSourceViewModel _MagstripeSource;
        private DocumentFieldSourceViewModel _PrimarySource;
        private DocumentFieldSourceViewModel _PrimaryOCRSource;
        private DocumentFieldSourceViewModel _SecondaryOCRSource;

        #endregion Private Variables

        private string _id;
        private string _name;
        private string _displayName;
        private object _value;
        private BitmapSource _imageValue;
        private ObservableCollection<BitmapSource> _imageValues;
        private bool _isImageValue;
        private bool _isBinaryValue;
        private bool _HasSources;
        /// <summary>
        /// Holds every non-Primary reading in the order added; the Primary reading is kept only in
        /// _PrimarySource.
        /// </summary>
        private ObservableCollection<DocumentFieldSourceViewModel> _Sources = new ObservableCollection<DocumentFieldSourceViewModel>();
        /// <summary>
        /// Starts as Authentic, which CombineAuthenticationResults always replaces, so the first
        /// matching alert sets the result outright.
        /// </summary>
        private AuthenticationResult _authenticationResult = AuthenticationResult.Authentic;

        #endregion Variables
        public DocumentFieldViewModel(DocumentFieldSourceViewModel source)
        {
            // The first reading fills Id, Name, DisplayName and Value, because all of them are
            // still empty at this point.
            AddSource(source);
        }

        #region Properties

        #region 'Id' property

        public string Id
        {
            get { return _id; }
            private set
            {
                if (value != _id)
                {
                    _id = value;
                    OnPropertyChanged("Id");
                }
            }
        }
        #endregion 'Id' property

        #region 'Name' property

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
        #endregion 'Name' property

        #region 'DisplayName' property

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
        #endregion 'DisplayName' property

        #region 'Value' property

        public object Value
        {
            get { return _value; }
            private set
            {
                // Compared by reference as object. On a change, IsImageValue and IsBinaryValue are
                // recomputed from the new value's runtime type.
                if (value != _value)
                {
                    _value = value;
                    OnPropertyChanged("Value");

                    IsImageValue = (_value is System.Drawing.Bitmap);
                    if (IsImageValue)
                    {
                        // Clears the cached conversion so ImageValue rebuilds from the new bitmap
                        // on its next read.
                        _imageValue = null;
                        OnPropertyChanged("ImageValue");
                    }

                    IsBinaryValue = (_value is byte[]);
                }
            }
        }
        #endregion 'Value' property

        #region 'ImageValue' property

        public BitmapSource ImageValue
        {
            get
            {
                if (_imageValue == null && _value is System.Drawing.Bitmap)
                {
                    _imageValue = BitmapToBitmapSource.Convert((System.Drawing.Bitmap)_value);
                }
                return _imageValue;
            }
        }
        #endregion 'ImageValue' property

        #region 'ImageValues' property

        public ObservableCollection<BitmapSource> ImageValues
        {
            get
            {
                // Built only on the first read and then cached, so readings added afterwards
                // through AddSource do not change it.
                if (_imageValues == null)
                {
                    _imageValues = new ObservableCollection<BitmapSource>();
                    if (HasSources)
                    {
                        // Works on an array copy of Sources, so the queries below do not enumerate
                        // the observable collection itself.
                        var sourceList = new System.Collections.Generic.List<DocumentFieldSourceViewModel>(Sources).ToArray();
                        // A CroppedImage reading takes priority: with one present, Image readings
                        // are ignored, and without one, only the first Image reading is shown. If
                        // there is neither, the collection stays empty.
                        bool hasCroppedImage = sourceList.Any(df => df.DataSource == DocumentDataSource.CroppedImage);
                        if (sourceList.Any(df => df.DataSource == DocumentDataSource.Image) && !hasCroppedImage)
                        {
                            AddToImageValues(_imageValues, sourceList.Where(df => df.DataSource == DocumentDataSource.Image).FirstOrDefault());
                        }
                        else if (hasCroppedImage)
                        {
                            foreach (var item in sourceList.Where(df => df.DataSource == DocumentDataSource.CroppedImage).ToArray())
                            {
                                // Skips a cropped reading when any of its region bitmaps is
                                // already shown, compared by reference, so two readings sharing
                                // one bitmap add it only once.
                                if (!item.RegionBitmap.Any(bm => _imageValues.Any(innerbm => innerbm == bm)))
                                {
                                    AddToImageValues(_imageValues, item);
                                }
                            }
                        }
                    }
                    else if (PrimarySource != null)
                    {
                        // PrimarySource is consulted only when there are no non-Primary readings;
                        // with neither, the collection stays empty.
                        AddToImageValues(_imageValues, PrimarySource);
                    }
                }
                return _imageValues;
            }
        }

        /// <summary>
        /// A reading whose value is a bitmap adds its converted image without a duplicate check.
        /// Otherwise, each of its region bitmaps not already present (by reference) is added, and a
        /// reading with neither adds nothing. The parameter shadows the field of the same name.
        /// </summary>
        private void AddToImageValues(ObservableCollection<BitmapSource> _imageValues, DocumentFieldSourceViewModel item)
        {
            if (item.IsImageValue)
            {
                _imageValues.Add(item.ImageValue);
            }
            else if (item.RegionBitmap != null && item.RegionBitmap.Any())
            {
                foreach (var img in item.RegionBitmap)
                {
                    if (!_imageValues.Any(image => image == img))
                    {
                        _imageValues.Add(img);
                    }
                }
            }
        }
        #endregion 'ImageValue' property

        #region 'IsImageValue' property

        public bool IsImageValue
        {
            get { return _isImageValue; }
            private set
            {
                if (value != _isImageValue)
                {
                    _isImageValue = value;
                    OnPropertyChanged("IsImageValue");
                }
            }
        }
        #endregion 'IsImageValue' property

        #region 'IsBinaryValue' property

        public bool IsBinaryValue
        {
            get { return _isBinaryValue; }
            private set
            {
                if (value != _isBinaryValue)
                {
                    _isBinaryValue = value;
                    OnPropertyChanged("IsBinaryValue");
                }
            }
        }
        #endregion 'IsBinaryValue' property

        #region 'AuthenticationResult' property

        /// <summary>
        /// Internal setter; within this class, only UpdateAuthenticationResult changes it.
        /// </summary>
        public AuthenticationResult AuthenticationResult
        {
            get { return _authenticationResult; }
            internal set
            {
                if (value != _authenticationResult)
                {
                    _authenticationResult = value;
                    OnPropertyChanged("AuthenticationResult");
                }
            }
        }
        #endregion 'AuthenticationResult' property
        #region 'Sources' property

        /// <summary>
        /// Exposed directly as the live collection, so bindings see each reading as AddSource
        /// appends it.
        /// </summary>
        public ObservableCollection<DocumentFieldSourceViewModel> Sources
        {
            get { return _Sources; }
        }
        #endregion 'Sources' property

        #region 'SmartChipSource' property

        public DocumentFieldSourceViewModel SmartChipSource
        {
            get { return _SmartChipSource; }
            private set
            {
                if (value != _SmartChipSource)
                {
                    _SmartChipSource = value;
                    OnPropertyChanged("SmartChipSource");
                }
            }
        }
        #endregion 'SmartChipSource' property

        #region 'Barcode2DSource' property

        public DocumentFieldSourceViewModel Barcode2DSource
        {
            get { return _Barcode2DSource; }
            private set
            {
                if (value != _Barcode2DSource)
                {
                    _Barcode2DSource = value;
                    OnPropertyChanged("Barcode2DSource");
                }
            }
        }
        #endregion 'Barcode2DSource' property

        #region 'MagstripeSource' property

        public DocumentFieldSourceViewModel MagstripeSource
        {
            get { return _MagstripeSource; }
            private set
            {
                if (value != _MagstripeSource)
                {
                    _MagstripeSource = value;
                    OnPropertyChanged("MagstripeSource");
                }
            }
        }
        #endregion 'MagstripeSource' property

        #region 'PrimarySource' property

        public DocumentFieldSourceViewModel PrimarySource
        {
            get { return _PrimarySource; }
            private set
            {
                if (value != _PrimarySource)
                {
                    _PrimarySource = value;
                    OnPropertyChanged("PrimarySource");
                }
            }
        }
        #endregion 'PrimarySource' property

        #region 'PrimaryOCRSource' property

        public DocumentFieldSourceViewModel PrimaryOCRSource
        {
            get { return _PrimaryOCRSource; }
            private set
            {
                if (value != _PrimaryOCRSource)
                {
                    _PrimaryOCRSource = value;
                    OnPropertyChanged("PrimaryOCRSource");
                }
            }
        }
        #endregion 'PrimaryOCRSource' property

        #region 'SecondaryOCRSource' property

        public DocumentFieldSourceViewModel SecondaryOCRSource
        {
            get { return _SecondaryOCRSource; }
            private set
            {
                if (value != _SecondaryOCRSource)
                {
                    _SecondaryOCRSource = value;
                    OnPropertyChanged("SecondaryOCRSource");
                }
            }
        }
        #endregion 'SecondaryOCRSource' property

        #region 'HasSources' property ('bool' type)

        public bool HasSources
        {
            get { return _HasSources; }
            private set
            {
                // Set to true by the first non-Primary reading and never reset.
                if (value == HasSources) { return; }

                _HasSources = value;
                OnPropertyChanged("HasSources");
            }
        }
        #endregion 'HasSources' property
        #endregion Properties

        /// <summary>
        /// Example: adding "SC Surname" and then "Surname" first fills the fields from the chip
        /// reading, and then the Primary reading overwrites Id, Name, DisplayName and Value. In the
        /// reverse order, the Primary values stay, because the chip reading only fills fields that
        /// are still empty.
        /// </summary>
        public void AddSource(DocumentFieldSourceViewModel source)
        {
            // Non-Primary readings go into Sources and into the slot for their kind.
            if (source.Source != DocumentFieldSourceViewModel.FieldSource.Primary)
            {
                _Sources.Add(source);
                switch (source.Source)
                {
                    case DocumentFieldSourceViewModel.FieldSource.SmartChip:
                        SmartChipSource = source;
                        break;
                    case DocumentFieldSourceViewModel.FieldSource.Barcode2D:
                        Barcode2DSource = source;
                        break;
                    case DocumentFieldSourceViewModel.FieldSource.Magstripe:
                        MagstripeSource = source;
                        break;
                    case DocumentFieldSourceViewModel.FieldSource.PrimaryOCR:
                        PrimaryOCRSource = source;
                        break;
                    case DocumentFieldSourceViewModel.FieldSource.SecondaryOCR:
                        SecondaryOCRSource = source;
                        break;
                }
                HasSources = true;
            }

            // A Primary reading is not added to Sources, so UpdateAuthenticationResult matches it
            // only through Id, which the Primary reading always sets.
            if (source.Source == DocumentFieldSourceViewModel.FieldSource.Primary)
            {
                PrimarySource = source;
            }

            // Each of these four fields is filled by the first reading that reaches it while it is
            // empty, and always by a Primary reading. Name comes from RootFieldName, so the source
            // prefix is dropped.
            if (Id == null || source.Source == DocumentFieldSourceViewModel.FieldSource.Primary)
            {
                Id = source.Id;
            }

            if (string.IsNullOrEmpty(Name) || source.Source == DocumentFieldSourceViewModel.FieldSource.Primary)
            {
                Name = source.RootFieldName;
            }

            if (string.IsNullOrEmpty(DisplayName) || source.Source == DocumentFieldSourceViewModel.FieldSource.Primary)
            {
                DisplayName = source.DisplayName;
            }

            if (Value == null || source.Source == DocumentFieldSourceViewModel.FieldSource.Primary)
            {
                Value = source.Value;
            }

        }

        /// <summary>
        /// Checks every DocumentField the alert references. A match on this field's Id or on any
        /// reading in Sources folds the alert's result in once for that reference.
        /// </summary>
        public void UpdateAuthenticationResult(DocumentAlert alert)
        {
            foreach (DocumentField field in alert.GetReferencesByTypeName(typeof(DocumentField).FullName))
            {
                if (field.Id == Id)
                {
                    AuthenticationResult = CombineAuthenticationResults(AuthenticationResult, alert.Result);
                    // continue keeps the same reference from being combined a second time through
                    // the readings loop.
                    continue;
                }

                foreach (DocumentFieldSourceViewModel source in _Sources)
                {
                    if (field.Id == source.Id)
                    {
                        AuthenticationResult = CombineAuthenticationResults(AuthenticationResult, alert.Result);
                        // break stops after the first matching reading, so several readings
                        // sharing an Id still count only once.
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Takes two Authentication Results and combines them to only return the worst AuthenticationResult
        /// </summary>
        /// <param name="originalResult">The original AuthenticationResult.</param>
        /// <param name="newResult">The new AuthenticationResult.</param>
        /// <returns>The Worst AuthenticationResult.</returns>
        public static AuthenticationResult CombineAuthenticationResults(AuthenticationResult originalResult, AuthenticationResult newResult)
        {
            // Any original value not handled by a case below is returned unchanged.
            var result = originalResult;
            switch (originalResult)
            {
                // NotChecked yields only to Caution or Warning, so NotChecked combined with
                // Suspect stays NotChecked.
                case AuthenticationResult.NotChecked:
                    if (newResult == AuthenticationResult.Caution || newResult == AuthenticationResult.Warning)
                    {
                        result = newResult;
                    }
                    break;
                // Authentic and Suspect are always replaced by the new result, so even Authentic
                // combined with NotChecked becomes NotChecked.
                case AuthenticationResult.Authentic:
                case AuthenticationResult.Suspect:
                    result = newResult;
                    break;
                // Caution is never replaced, whatever the new result.
                case AuthenticationResult.Caution:
                    break;
                // Warning yields only to Caution, so Warning combined with Expired stays Warning.
                case AuthenticationResult.Warning:
                    if (newResult == AuthenticationResult.Caution)
                    {
                        result = newResult;
                    }
                    break;
                // Expired yields to every result except Suspect, so Expired combined with
                // Authentic becomes Authentic.
                case AuthenticationResult.Expired:
                    if (newResult != AuthenticationResult.Suspect)
                    {
                        result = newResult;
                    }
                    break;
            }
            return result;
        }
    }

    #endregion Class DocumentFieldViewModel
}
