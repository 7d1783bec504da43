/*
 * Shows a document's images as a row of thumbnail buttons beside one large image, which the user
 * can zoom and pan with toolbar buttons, keys, mouse drag and wheel, or touch. These inputs all
 * change the same shared _ScaleTransform and _TranslateTransform. Each zoom keeps scale within 1
 * to 20 through AdjustScaleToBounds, and the pan and zoom paths other than reset finish with
 * AdjustTranslateToBounds so the picture stays inside or covers _ImageBorder. Key bindings are
 * built on load and added to the hosting window, and the same instances are removed on unload. A
 * new DataContext rebuilds the thumbnails and shows a white-lit front image if there is one.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using RevealID.ViewModel;

namespace RevealID.Pages
{
    public partial class DetailImagesPage : Page
    {
        /// <summary>
        /// Window found in Page_Loaded that receives the page's key bindings; it stays null if no
        /// Window ancestor is found, and Page_Unloaded then does nothing.
        /// </summary>
        private FrameworkElement _parent;
        /// <summary>
        /// The exact KeyBinding instances added to _parent, kept so Page_Unloaded can remove those
        /// same objects and leave the window's other bindings alone.
        /// </summary>
        private readonly ICollection<InputBinding> _inputBindings = new List<InputBinding>();

        /// <summary>
        /// Zoom limits applied by AdjustScaleToBounds; with a minimum of 1 the image can't be
        /// shrunk below its laid-out size.
        /// </summary>
        private const double maxScaleFactor = 20;
        private const double minScaleFactor = 1;

        /// <summary>
        /// Translate offset at the moment a mouse drag began; Image_MouseMove adds the drag
        /// distance to it.
        /// </summary>
        private Point _origin;
        /// <summary>
        /// Mouse position at drag start in _ImageBorder coordinates, so later positions compared
        /// with it share the same frame.
        /// </summary>
        private Point _start;

        public DetailImagesPage()
        {
            InitializeComponent();

            // Commands are created here, before Page_Loaded, because the key bindings made there
            // reference these instances.
            PanDownCommand = new DelegateCommand(PanDownCommandImpl);
            PanLeftCommand = new DelegateCommand(PanLeftCommandImpl);
            PanRightCommand = new DelegateCommand(PanRightCommandImpl);
            PanUpCommand = new DelegateCommand(PanUpCommandImpl);
            ResetCommand = new DelegateCommand(ResetCommandImpl);
            ZoomInCommand = new DelegateCommand(ZoomInCommandImpl);
            ZoomOutCommand = new DelegateCommand(ZoomOutCommandImpl);
        }

        public ICommand PanDownCommand { get; private set; }

        /// <summary>
        /// Pan steps move the image 10 units along one axis and then clamp; a negative Y moves the
        /// picture up within the border.
        /// </summary>
        private void PanDownCommandImpl()
        {
            _TranslateTransform.Y -= 10;

            AdjustTranslateToBounds(_TranslateTransform);
        }

        public ICommand PanLeftCommand { get; private set; }

        private void PanLeftCommandImpl()
        {
            _TranslateTransform.X += 10;

            AdjustTranslateToBounds(_TranslateTransform);
        }

        public ICommand PanRightCommand { get; private set; }

        private void PanRightCommandImpl()
        {
            _TranslateTransform.X -= 10;

            AdjustTranslateToBounds(_TranslateTransform);
        }

        public ICommand PanUpCommand { get; private set; }

        private void PanUpCommandImpl()
        {
            _TranslateTransform.Y += 10;

            AdjustTranslateToBounds(_TranslateTransform);
        }

        public ICommand ResetCommand { get; private set; }

        /// <summary>
        /// Restores scale 1 and zero offset directly, without calling AdjustTranslateToBounds.
        /// </summary>
        private void ResetCommandImpl()
        {
            _ScaleTransform.ScaleX = 1;
            _ScaleTransform.ScaleY = 1;

            _TranslateTransform.X = 0;
            _TranslateTransform.Y = 0;
        }

        public ICommand ZoomInCommand { get; private set; }

        /// <summary>
        /// Zooming multiplies the current scale, so each step is 20 percent of the present size;
        /// e.g. 18 × 1.2 = 21.6 is clamped to 20.
        /// </summary>
        private void ZoomInCommandImpl()
        {
            var scaleFactor = 1.2;
            var newValue = _ScaleTransform.ScaleX * scaleFactor;

            newValue = AdjustScaleToBounds(newValue);

            _ScaleTransform.ScaleX = newValue;
            _ScaleTransform.ScaleY = newValue;

            // Scaling changes the image's rendered bounds, so the offset is clamped again after
            // every zoom step.
            AdjustTranslateToBounds(_TranslateTransform);
        }

        public ICommand ZoomOutCommand { get; private set; }

        /// <summary>
        /// Each step keeps 80 percent of the current scale; e.g. 1.1 × 0.8 = 0.88 is raised to
        /// minScaleFactor, 1.
        /// </summary>
        private void ZoomOutCommandImpl()
        {
            var scaleFactor = 0.8;
            var newValue = 0d;
            newValue = _ScaleTransform.ScaleX * scaleFactor;

            newValue = AdjustScaleToBounds(newValue);

            _ScaleTransform.ScaleX = newValue;
            _ScaleTransform.ScaleY = newValue;

            AdjustTranslateToBounds(_TranslateTransform);
        }

        /// <summary>
        /// The toolbar button handlers call the same implementations as the key bindings and set
        /// Handled so the click is not processed further along its route.
        /// </summary>
        private void Button_PanDown_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            PanDownCommandImpl();

            e.Handled = true;
        }

        private void Button_PanLeft_Click(object sender, RoutedEventArgs e)
        {
            PanLeftCommandImpl();

            e.Handled = true;
        }

        private void Button_PanRight_Click(object sender, RoutedEventArgs e)
        {
            PanRightCommandImpl();

            e.Handled = true;
        }

        private void Button_PanUp_Click(object sender, RoutedEventArgs e)
        {
            PanUpCommandImpl();

            e.Handled = true;
        }

        private void Button_Reset_Click(object sender, RoutedEventArgs e)
        {
            ResetCommandImpl();

            e.Handled = true;
        }

        private void Button_ZoomIn_Click(object sender, RoutedEventArgs e)
        {
            ZoomInCommandImpl();

            e.Handled = true;
        }

        private void Button_ZoomOut_Click(object sender, RoutedEventArgs e)
        {
            ZoomOutCommandImpl();

            e.Handled = true;
        }

        /// <summary>
        /// Has touch deltas reported relative to _ImageBorder, the same frame
        /// AdjustTranslateToBounds measures in, and requests only translation and scaling, not
        /// rotation.
        /// </summary>
        private void Image_ManipulationStarting(object sender, System.Windows.Input.ManipulationStartingEventArgs e)
        {
            e.ManipulationContainer = _ImageBorder;
            e.Mode = ManipulationModes.TranslateX | ManipulationModes.TranslateY | ManipulationModes.Scale;
            e.Handled = true;
        }

        /// <summary>
        /// Applies one touch step: the horizontal scale component is used for both axes to keep the
        /// aspect ratio, the result is clamped, the finger translation is added to the offset, and
        /// the offset is clamped last so it fits the new size.
        /// </summary>
        private void Image_ManipulationDelta(object sender, System.Windows.Input.ManipulationDeltaEventArgs e)
        {
            var newValue = _ScaleTransform.ScaleX * e.DeltaManipulation.Scale.X;

            newValue = AdjustScaleToBounds(newValue);

            _ScaleTransform.ScaleX = newValue;
            _ScaleTransform.ScaleY = newValue;

            _TranslateTransform.X += e.DeltaManipulation.Translation.X;
            _TranslateTransform.Y += e.DeltaManipulation.Translation.Y;

            AdjustTranslateToBounds(_TranslateTransform);

            e.Handled = true;
        }

        /// <summary>
        /// Sets how motion continues after the fingers lift: each kind starts from the release
        /// velocity and slows at a fixed rate, and the resulting inertia steps arrive through
        /// Image_ManipulationDelta, so they are clamped the same way.
        /// </summary>
        private void Image_ManipulationInertiaStarting(object sender, System.Windows.Input.ManipulationInertiaStartingEventArgs
            e)
        {
            e.TranslationBehavior = new InertiaTranslationBehavior();
            e.TranslationBehavior.InitialVelocity = e.InitialVelocities.LinearVelocity;
            // 600 × 0.0016 / 1000 = 0.00096.
            e.TranslationBehavior.DesiredDeceleration = 600.0 * 0.0016 / 1000.0;

            e.ExpansionBehavior = new InertiaExpansionBehavior();
            e.ExpansionBehavior.InitialVelocity = e.InitialVelocities.ExpansionVelocity;
            // 0.1 × 96 / 1,000,000 = 0.0000096.
            e.ExpansionBehavior.DesiredDeceleration = 0.1 * 96.0 / (1000.0 * 1000.0);

            e.RotationBehavior = new InertiaRotationBehavior();
            e.RotationBehavior.InitialVelocity = e.InitialVelocities.AngularVelocity;
            // 720 / 1,000,000 = 0.00072.
            e.RotationBehavior.DesiredDeceleration = 720 / (1000.0 * 1000.0);

            e.Handled = true;
        }

        /// <summary>
        /// Starts a mouse drag by recording where it began and what the offset was at that time.
        /// </summary>
        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Capturing keeps mouse events directed to _Image even when the pointer leaves it, so
            // the drag continues past the image's edge until the button is released.
            _Image.CaptureMouse();
            _start = e.GetPosition(_ImageBorder);
            _origin = new Point(_TranslateTransform.X, _TranslateTransform.Y);

            e.Handled = true;
        }

        private void Image_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            _Image.ReleaseMouseCapture();

            e.Handled = true;
        }

        /// <summary>
        /// Moves only while the image holds capture, that is, between button down and button up, so
        /// plain hovering does nothing.
        /// </summary>
        private void Image_MouseMove(object sender, MouseEventArgs e)
        {
            if (_Image.IsMouseCaptured)
            {
                // The new offset is the origin plus the distance moved; e.g. start (100,50),
                // origin (0,0) and pointer now at (130,40) give v = (-30,10) and an offset of
                // (30,-10) before clamping.
                var v = _start - e.GetPosition(_ImageBorder);
                _TranslateTransform.X = _origin.X - v.X;
                _TranslateTransform.Y = _origin.Y - v.Y;

                AdjustTranslateToBounds(_TranslateTransform);

                e.Handled = true;
            }
        }

        /// <summary>
        /// Any positive wheel delta zooms in by 1.2 and anything else, including zero, zooms out by
        /// 0.8, no matter how far the wheel turned.
        /// </summary>
        private void Image_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            var scaleFactor = e.Delta > 0 ? 1.2 : 0.8;
            var newValue = _ScaleTransform.ScaleX * scaleFactor;

            newValue = AdjustScaleToBounds(newValue);

            _ScaleTransform.ScaleX = newValue;
            _ScaleTransform.ScaleY = newValue;

            AdjustTranslateToBounds(_TranslateTransform);

            e.Handled = true;
        }

        /// <summary>
        /// Rebuilds the thumbnail strip from the sender's DataContext rather than from e.NewValue;
        /// it expects an ApplicationViewModel whose Document is set.
        /// </summary>
        private void Images_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Clearing first keeps thumbnails from an earlier document from staying next to the
            // new ones.
            _Images.Children.Clear();

            var _viewModel = (sender as FrameworkElement).DataContext;

            foreach (var _documentImageViewModel in (_viewModel as ViewModel.ApplicationViewModel).Document.Images)
            {
                // Each thumbnail gets its own converted bitmap; a click converts the bitmap again
                // for the large view.
                var _source = Utility.BitmapToBitmapSource.Convert(_documentImageViewModel.Bitmap);

                var _image = new Image()
                {
                    Source = _source,
                    Style = Application.Current.Resources["style_Image"] as Style
                };

                var _button = new Button()
                {
                    Content = _image,
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                    VerticalAlignment = System.Windows.VerticalAlignment.Center,
                    Margin = new Thickness(10),
                    Style = null,
                    Tag = _documentImageViewModel
                };

                // The handler reads the view model back from Tag rather than from the loop
                // variable, and ignores buttons whose Tag is not a DocumentImageViewModel.
                _button.Click += new RoutedEventHandler((_sender, _e) =>
                {
                    var __documentImageViewModel = (_sender as Button).Tag as ViewModel.DocumentImageViewModel;

                    if (__documentImageViewModel != null)
                    {
                        _Image.Source = Utility.BitmapToBitmapSource.Convert(__documentImageViewModel.Bitmap);
                    }
                });

                _Images.Children.Add(_button);

                // A white-lit front image becomes the initial large view; if several match, the
                // last one wins, and if none does, _Image keeps whatever source it already had.
                if ((_documentImageViewModel.Side == CaldaVel.MiteTia.SDK.TransactionDocument.DocumentSide.Front) &&
                    (_documentImageViewModel.Lighting == "White"))
                {
                    _Image.Source = Utility.BitmapToBitmapSource.Convert(_documentImageViewModel.Bitmap);
                }
            }
        }

        /// <summary>
        /// Key bindings go on the ancestor window rather than the page so they work wherever
        /// keyboard focus is inside that window.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            var _window = Utility.VisualTreeHelperExt.FindAncestor<Window>(this);

            if (_window != null)
            {
                _parent = _window;

                var _applicationViewModel = this.DataContext as ViewModel.ApplicationViewModel;

                if (_applicationViewModel != null)
                {
                    // Backspace returns to the results page through the view model's navigation
                    // command.
                    _inputBindings.Add(new KeyBinding(_applicationViewModel.NavigateCommand, Key.Back, ModifierKeys.None)
                    {
                        CommandParameter = "/Pages/DocumentResultsPage.xaml"
                    });

                    _inputBindings.Add(new KeyBinding(ResetCommand, Key.Escape, ModifierKeys.None));
                    _inputBindings.Add(new KeyBinding(PanDownCommand, Key.Down, ModifierKeys.None));
                    _inputBindings.Add(new KeyBinding(PanLeftCommand, Key.Left, ModifierKeys.None));
                    _inputBindings.Add(new KeyBinding(PanRightCommand, Key.Right, ModifierKeys.None));
                    _inputBindings.Add(new KeyBinding(PanUpCommand, Key.Up, ModifierKeys.None));

                    // Plus is matched both as Shift with the main-keyboard key and as the
                    // numeric-pad key, while minus needs no Shift on the main keyboard.
                    _inputBindings.Add(new KeyBinding(ZoomInCommand, Key.OemPlus, ModifierKeys.Shift));
                    _inputBindings.Add(new KeyBinding(ZoomInCommand, Key.Add, ModifierKeys.None));
                    _inputBindings.Add(new KeyBinding(ZoomOutCommand, Key.OemMinus, ModifierKeys.None));
                    _inputBindings.Add(new KeyBinding(ZoomOutCommand, Key.Subtract, ModifierKeys.None));
                }

                // Adds a copy of the list; if no view model was found, nothing new was put in it.
                _parent.InputBindings.AddRange(_inputBindings.ToList());
            }
        }

        /// <summary>
        /// Removes only the bindings this page added, then clears the list so a later Page_Loaded
        /// starts from an empty set.
        /// </summary>
        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_parent != null)
            {
                foreach (var inputBinding in _inputBindings)
                {
                    _parent.InputBindings.Remove(inputBinding);
                }

                _inputBindings.Clear();
            }
        }

        /// <summary>
        /// A resized border changes the range of allowed offsets, so the current offset is clamped
        /// again.
        /// </summary>
        private void Page_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            AdjustTranslateToBounds(_TranslateTransform);
        }

        /// <summary>
        /// Clamps a proposed scale to the range 1 to 20: Min caps values above 20 at 20 and Max
        /// then raises values below 1 to 1.
        /// </summary>
        private double AdjustScaleToBounds(double scaleFactor)
        {
            scaleFactor = System.Math.Min(scaleFactor, maxScaleFactor);
            scaleFactor = System.Math.Max(scaleFactor, minScaleFactor);

            return scaleFactor;
        }

        /// <summary>
        /// Shifts the given transform so that the image, measured in _ImageBorder's coordinates,
        /// lies fully inside the border when it is smaller and fully covers it when it is larger;
        /// each axis is handled on its own.
        /// </summary>
        private void AdjustTranslateToBounds(System.Windows.Media.TranslateTransform translateTransform)
        {
            // The bounds reflect the image's current size and transforms as seen from the border,
            // so this has to run after a scale or offset change to work with fresh values.
            var _imageBounds = _Image.TransformToVisual(_ImageBorder).TransformBounds(new Rect(0, 0, _Image.ActualWidth, _Image.ActualHeight));

            // Smaller than the border: an edge past either side is pulled back in; e.g. with a
            // border of 400, an image 300 wide at left 150 ends at 450, so X drops by 50.
            if (_imageBounds.Width < _ImageBorder.ActualWidth)
            {
                if (_imageBounds.Left < 0)
                {
                    translateTransform.X -= _imageBounds.Left;
                }
                else if (_imageBounds.Left + _imageBounds.Width > _ImageBorder.ActualWidth)
                {
                    translateTransform.X -= (_imageBounds.Left + _imageBounds.Width - _ImageBorder.ActualWidth);
                }
            }
            else
            {
                // Larger than the border: no gap may show; e.g. with a border of 400, an image 600
                // wide at left 20 moves left by 20, and at left -300 its right edge is at 300, so
                // X rises by 100.
                if (_imageBounds.Left > 0)
                {
                    translateTransform.X -= _imageBounds.Left;
                }
                else if (_imageBounds.Left + _imageBounds.Width < _ImageBorder.ActualWidth)
                {
                    translateTransform.X += (_ImageBorder.ActualWidth - (_imageBounds.Left + _imageBounds.Width));
                }
            }

            // The vertical axis follows the same two cases, using Top, Height and the border's
            // ActualHeight.
            if (_imageBounds.Height < _ImageBorder.ActualHeight)
            {
                if (_imageBounds.Top < 0)
                {
                    translateTransform.Y -= _imageBounds.Top;
                }
                else if (_imageBounds.Top + _imageBounds.Height > _ImageBorder.ActualHeight)
                {
                    translateTransform.Y -= (_imageBounds.Top + _imageBounds.Height - _ImageBorder.ActualHeight);
                }
            }
            else
            {
                if (_imageBounds.Top > 0)
                {
                    translateTransform.Y -= _imageBounds.Top;
                }
                else if (_imageBounds.Top + _imageBounds.Height < _ImageBorder.ActualHeight)
                {
                    translateTransform.Y += (_ImageBorder.ActualHeight - (_imageBounds.Top + _imageBounds.Height));
                }
            }
        }
    }
}
