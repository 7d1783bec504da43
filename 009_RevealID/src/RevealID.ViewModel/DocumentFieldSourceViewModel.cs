/*
 * Represents one SDK DocumentField as a single reading of a field from one source. The constructor
 * splits the field name into a source prefix and a root name using the static prefix table, with a
 * special case for Data_MRZ. It then copies id, names, value and data source, takes side and
 * lighting from the first referenced DocumentImage, and builds region images.
 * DocumentFieldViewModel takes its Name from RootFieldName and uses Source to decide which reading
 * fills its properties. Setters raise PropertyChanged only on change, and a bitmap value is
 * converted to a BitmapSource lazily.
 */
using System;
using System.Reflection;
using System.Windows.Media.Imaging;
using CaldaVel.MiteTia.SDK.TransactionDocument;
using RevealID.Utility;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace RevealID.ViewModel
{
    #region Class DocumentFieldSourceViewModel

    /// <summary>
    /// Summary description for DocumentFieldSourceViewModel.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class DocumentFieldSourceViewModel : ViewModelBase
    {
        #region Variables
        /// <summary>
        /// Keys are the text before the first space in a field name, so "2D Address" maps to
        /// Barcode2D; the default comparer makes lookups case-sensitive.
        /// </summary>
        private static readonly Dictionary<string, FieldSource> _FieldSourceTable = new Dictionary<string, FieldSource>
        {
            { "SC", FieldSource.SmartChip },
            { "2D", FieldSource.Barcode2D },
            { "MS", FieldSource.Magstripe },
            { "VI", FieldSource.PrimaryOCR },
            { "VIZ", FieldSource.SecondaryOCR }
        };
        #region 'Source' property ('FieldSource' type)

        /// <summary>
        /// Primary is the first member and so the default value, which is what TryGetValue writes
        /// when a prefix is not in the table.
        /// </summary>
        public enum FieldSource
        {
            Primary,
            SmartChip,
            Barcode2D,
            Magstripe,
            PrimaryOCR,
            SecondaryOCR
        }
        #endregion 'Sources' property

        private string _Id;
        private FieldSource _Source;
        private string _RootFieldName;
        private string _Name;
        private string _DisplayName;
        private object _Value;
        private BitmapSource _ImageValue;
        private DocumentDataSource _DataSource;
        private DocumentSide _Side;
        private string _Lighting;

        #endregion Variables
        public DocumentFieldSourceViewModel(Document doc, DocumentField field)
        {
            // Stays Primary unless a known prefix or the Data_MRZ name is found.
            FieldSource source = FieldSource.Primary;
            var rootFieldName = field.Name;
            var spaceIndex = field.Name.IndexOf(' ');
            // The index must be greater than zero, so a name that starts with a space is treated
            // as having no prefix.
            if (spaceIndex > 0)
            {
                var name = field.Name.Substring(0, spaceIndex);
                // On a miss, TryGetValue sets source to default, which is Primary. So "XX Name"
                // stays Primary with the full name as root, while "SC Name" becomes SmartChip with
                // root "Name".
                _FieldSourceTable.TryGetValue(name, out source);

                if (source != FieldSource.Primary)
                {
                    // Root is everything after the first space, so "VIZ Given Names" gives "Given
                    // Names".
                    rootFieldName = field.Name.Substring(spaceIndex + 1);
                }
            }
            else if(field.Name == "Data_MRZ")
            {
                // Data_MRZ has no prefix but is filed as a PrimaryOCR reading with root MRZ.
                source = FieldSource.PrimaryOCR;
                rootFieldName = "MRZ";
            }

            Id = field.Id;
            Source = source;
            RootFieldName = rootFieldName;
            Name = field.Name;
            DisplayName = field.DisplayName;
            Value = field.Value;
            DataSource = field.DataSource;

            // Only DocumentImage references count. With several, the first supplies both Side and
            // Lighting, and with none, both keep their defaults.
            var sides = field.GetReferences(typeof(DocumentImage)).OfType<DocumentImage>().ToArray();
            if (sides.Any())
            {
                Side = sides.FirstOrDefault().Side;
                Lighting = sides.FirstOrDefault().Lighting;
            }
            RegionBitmap = RevealID.Utility.Utility.MergeImageRegionsAndBuildSingleImageIffExisted(doc,field);
        }

        #region Properties

        #region 'Id'

        public string Id
        {
            get { return _Id; }
            private set
            {
                if (value == _Id) { return; }

                _Id = value;
                OnPropertyChanged("Id");
            }
        }
        #endregion 'Id' property

        #region 'Source' property

        public FieldSource Source
        {
            get { return _Source; }
            private set
            {
                if (value == _Source) { return; }

                _Source = value;
                OnPropertyChanged("Source");
            }
        }
        #endregion 'Source' property

        #region 'RootFieldName' property ('string' type)

        public string RootFieldName
        {
            get { return _RootFieldName; }
            private set
            {
                if (value == _RootFieldName) { return; }

                _RootFieldName = value;
                OnPropertyChanged("RootFieldName");
            }
        }
        #endregion 'RootFieldName' property ('string' type)

        #region 'Name' property

        public string Name
        {
            get { return _Name; }
            private set
            {
                if (value == _Name) { return; }

                _Name = value;
                OnPropertyChanged("Name");
            }
        }
        #endregion 'Name' property

        #region 'DisplayName' property

        public string DisplayName
        {
            get { return _DisplayName; }
            private set
            {
                if (value == _DisplayName) { return; }

                _DisplayName = value;
                OnPropertyChanged("DisplayName");
            }
        }
        #endregion 'DisplayName' property

        #region 'Value' property

        public object Value
        {
            get { return _Value; }
            private set
            {
                // Both sides are typed object, so this compares references; a reboxed but equal
                // value type still counts as a change.
                if (value == _Value) { return; }

                _Value = value;
                OnPropertyChanged("Value");
                // IsImageValue is computed from _Value, so its change is announced together with
                // Value's.
                OnPropertyChanged("IsImageValue");
            }
        }
        #endregion 'Value' property

        #region 'ImageValue' property

        public bool IsImageValue
        {
            get { return _Value is System.Drawing.Bitmap; }
        }

        public BitmapSource ImageValue
        {
            get
            {
                // Converted once on first read and cached; Value's setter is private and assigned
                // only in the constructor, so the cached image matches the value.
                if (_ImageValue == null && _Value is System.Drawing.Bitmap)
                {
                    _ImageValue = BitmapToBitmapSource.Convert((System.Drawing.Bitmap)_Value);
                }
                return _ImageValue;
            }
        }
        #endregion 'ImageValue' property
        
        /// <summary>
        /// Regions Image if Region exists otherwise complete Image
        /// </summary>
        public ObservableCollection<BitmapSource> RegionBitmap { get; private set; }
        #region 'DataSource' property

        public DocumentDataSource DataSource
        {
            get { return _DataSource; }
            // DataSource, Side and Lighting have public setters, unlike the other properties,
            // which are filled only in the constructor.
            set
            {
                if (value == _DataSource) { return; }

                _DataSource = value;
                OnPropertyChanged("DataSource");
            }
        }
        #endregion 'DataSource' property

        #region 'Side' property

        public DocumentSide Side
        {
            get { return _Side; }
            set
            {
                if (_Side == value)
                {
                    return;
                }

                _Side = value;
                OnPropertyChanged("Side");
            }
        }
        #endregion 'Side' property

        /// <summary>
        /// Property representing the Lighting for image object.
        /// </summary>
        public string Lighting
        {
            get
            {
                return _Lighting;
            }
            set
            {
                if (_Lighting == value)
                {
                    return;
                }

                _Lighting = value;
                OnPropertyChanged("Lighting");
            }
        }
        #endregion Properties
    }

    #endregion Class DocumentFieldSourceViewModel
}
