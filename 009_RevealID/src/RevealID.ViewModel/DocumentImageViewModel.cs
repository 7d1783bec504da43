/*
 * Wraps one document image for WPF binding: it copies the image's id, lighting, side and bitmap,
 * and raises property-change notices through ViewModelBase when they change. The System.Drawing
 * bitmap is turned into a WPF BitmapSource lazily, on first read, and cached until the bitmap is
 * replaced or the cache is dropped. UpdateOrientation and UpdatePresentation refresh an existing
 * instance from a newer DocumentImage, and SelectCommand lets the view raise the Selected event.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using CaldaVel.MiteTia.SDK.TransactionDocument;
using System.Drawing.Imaging;
using System.Drawing;

namespace RevealID.ViewModel
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class DocumentImageViewModel : ViewModelBase
    {
        /// <summary>
        /// Values go through the setters, so the Bitmap setter also derives IsPortraitMode here;
        /// DisplayName is built once from the lighting and side as they are at construction.
        /// </summary>
        public DocumentImageViewModel(DocumentImage image)
        {
            Id = image.Id;
            Lighting = image.Lighting;
            Side = image.Side;
            Bitmap = image.Bitmap;

            DisplayName = Lighting + " " + Side.ToString();

            // The command raises Selected with this instance as sender, so a listener holding
            // several of these can tell which one was picked; with no subscriber it does nothing.
            _SelectCommand = new DelegateCommand(() =>
            {
                if (Selected != null)
                    Selected(this, EventArgs.Empty);
            });
        }

        private string _Id;
        public string Id
        {
            get
            {
                return _Id;
            }
            private set
            {
                if (value != _Id)
                {
                    _Id = value;
                    this.OnPropertyChanged("Id");
                }
            }
        }

        private string _Lighting;
        public string Lighting
        {
            get
            {
                return _Lighting;
            }
            private set
            {
                if (value == _Lighting)
                    return;

                _Lighting = value;
                this.OnPropertyChanged("Lighting");
            }
        }

        private DocumentSide _Side;
        public DocumentSide Side
        {
            get
            {
                return _Side;
            }
            private set
            {
                if (value == _Side)
                    return;

                _Side = value;
                this.OnPropertyChanged("Side");
            }
        }
        /// <summary>
        /// Builds the same text as DisplayName, but from the current Lighting and Side on every
        /// call.
        /// </summary>
        public override string ToString()
        {
            return Lighting + " " + Side.ToString();
        }

        private string _DisplayName;
        public string DisplayName
        {
            get
            {
                return _DisplayName;
            }
            private set
            {
                if (value == _DisplayName)
                    return;

                _DisplayName = value;
                this.OnPropertyChanged("DisplayName");
            }
        }

        private System.Drawing.Bitmap _Bitmap;
        public System.Drawing.Bitmap Bitmap
        {
            get
            {
                return _Bitmap;
            }
            // Equality here is by reference, so assigning the same bitmap object does nothing, and
            // the cached BitmapSource is kept.
            set
            {
                if (value == _Bitmap)
                    return;
                _Bitmap = value;
                this.OnPropertyChanged("Bitmap");
                // Portrait means strictly taller than wide: a bitmap 600 wide and 800 high gives
                // true, while a square or null bitmap gives false.
                IsPortraitMode = _Bitmap != null && _Bitmap.Height > _Bitmap.Width;
                // Dropping the cache and announcing BitmapSource makes bindings read it again,
                // which converts the new bitmap.
                _BitmapSource = null;
                this.OnPropertyChanged("BitmapSource");
            }
        }

        private BitmapSource _BitmapSource;
        public BitmapSource BitmapSource
        {
            get
            {
                // Conversion runs on the first read after each reset and the result is reused;
                // with no bitmap the getter returns null.
                if (_BitmapSource == null && _Bitmap != null)
                {
                    _BitmapSource = Utility.BitmapToBitmapSource.Convert(_Bitmap);
                }
                return _BitmapSource;
            }
        }

        private bool _IsPortraitMode;
        public bool IsPortraitMode
        {
            get
            {
                return _IsPortraitMode;
            }
            private set
            {
                if (value == _IsPortraitMode)
                    return;

                _IsPortraitMode = value;
                this.OnPropertyChanged("IsPortraitMode");
            }
        }
        /// <summary>
        /// Reads the size of image.Bitmap directly, so the incoming image must carry a bitmap.
        /// </summary>
        public void UpdateOrientation(DocumentImage image)
        {
            if (Name != image.Name)
               Name = image.Name;
            if (IsPortraitMode != (image.Bitmap.Width < image.Bitmap.Height))
                IsPortraitMode = image.Bitmap.Width < image.Bitmap.Height;
            if (Lighting != image.Lighting)
                Lighting = image.Lighting;
            if (Side != image.Side)
                Side = image.Side;
            // With the same bitmap object the setter would return early, so the cache is dropped
            // by hand; the next read converts that bitmap again and picks up any change to its
            // pixels.
            if (Bitmap != (Image)image.Bitmap)
                Bitmap = image.Bitmap;
            else
            {
                _BitmapSource = null;
            }
            // Raised in both branches, so the view always re-reads the image.
            this.OnPropertyChanged("BitmapSource");
        }

        /// <summary>
        /// Differs from UpdateOrientation only in that an unchanged bitmap reference keeps its
        /// cached BitmapSource, so the notice below makes the view re-read the existing conversion.
        /// </summary>
        public void UpdatePresentation(DocumentImage image)
        {
            if (Name != image.Name)
                Name = image.Name;
            if (IsPortraitMode != (image.Bitmap.Width < image.Bitmap.Height))
                IsPortraitMode = image.Bitmap.Width < image.Bitmap.Height;
            if (Lighting != image.Lighting)
                Lighting = image.Lighting;
            if (Side != image.Side)
                Side = image.Side;
            Bitmap = image.Bitmap;
            this.OnPropertyChanged("BitmapSource");
        }

        private ICommand _SelectCommand;
        public ICommand SelectCommand
        {
            get { return _SelectCommand; }
        }
        public event EventHandler<EventArgs> Selected;
        /// <summary>
        /// Plain property with no change notice; the constructor leaves it null, and only the two
        /// update methods fill it.
        /// </summary>
        public string Name { get; set; }
    }

}
