/*
 * A WPF button control that builds its look from tinted copies of a base image. RenderImage
 * replaces the colour channels of every pixel with one colour and keeps alpha. Its results feed
 * the background, highlight and greyed-out icon layers. The base pixels are held in a static
 * ImageDetails shared by every instance, so replacing them through SetBaseImage or ButtonImage
 * changes what later renders on any button produce. A left button-up starts a 250 ms timer, and
 * the single-click events fire only if no double-click arrives first; touch releases enter the
 * same path.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using Fusion_Path_Estimator;

namespace Fusion_Path_Estimator
{
    public partial class TELLERAButton : UserControl
    {
        /// <summary>
        /// AutoReset stays at its default, so the Elapsed handler stops the timer itself.
        /// </summary>
        private System.Timers.Timer ClickTimer;

        /// <summary>
        /// Static: pixels of the base button image, shared by every instance; BaseData stays null
        /// until the first constructor loads button1.png.
        /// </summary>
        static ImageDetails BaseImageDetails;
        /// <summary>
        /// Per-instance scratch holding the pixels of the most recent icon passed through
        /// IconImage, InvertIconImage, CropImage or GetInverseImage; each of them overwrites it.
        /// </summary>
        ImageDetails IconImageDetails;

        private MenuStructure.MenuEvents _ClickedEvent;
        private Color _Colour;

        /// <summary>
        /// Silhouette of the icon shown in place of _IconImage while GreyedOut is true; null until
        /// an icon has been set.
        /// </summary>
        private WriteableBitmap GreyedOutIconImage;
        private BitmapSource _IconImage;
        Color _HighlightImageColour = Color.FromRgb(39, 172, 244);
        WriteableBitmap InvertedIconImage;
        public bool _Selected = false;
        private bool _GreyedOut;
        private bool _TextMode = true;
        /// <summary>
        /// Default background image and its pixels, loaded once and reused by ButtonImage when it
        /// is given null; SetBaseImage replaces both.
        /// </summary>
        static BitmapImage DefaultBGImage = null;
        static ImageDetails DefaultBaseImageDetails;
        public BitmapImage SelectedImage; //Alternate button image to show when control is selected
        public BitmapImage DepressedImage; //Alternate button image to show when control is depressed
        public BitmapImage HighLiteImage; //Alternate button image to show when cursor is over but mouse button is not depressed
        public BitmapImage HighLitedSelectedImage; //Alternate button image to show when control is selected and cursor is over but mouse button is not depressed
        public BitmapImage GreyedOutImage; //Alternate button image to show when control is greyed out

        /// <summary>
        /// 255, so as IconOpacity in CreateImage the icon is drawn at 255/255.0 = 1.0.
        /// </summary>
        public const byte No_Opacity = 0xFF;
        /// <summary>
        /// 0x4C is 76, so as IconOpacity the icon is drawn at 76/255.0, about 0.30.
        /// </summary>
        public const byte GreyedOut_Opacity = 0x4C;

        public Point Location;
        public Size Size;

        public string HelpText = null;
        public delegate void MouseEventDelegate(object sender, MouseButtonEventArgs e);
        public event MouseEventDelegate OnDoubleClick;
        public event MouseEventDelegate OnSingleClick;
        public event MouseEventDelegate OnClick;
        public event MouseEventDelegate OnRightClick;
        /// <summary>
        /// Set by a double-click and consumed by whichever of the next button-up or the timer sees
        /// it first, so the pending single click is dropped.
        /// </summary>
        private bool _doubleclick = false;
        /// <summary>
        /// Arguments of the last left button-up, kept so the deferred single-click events can be
        /// raised with them after the timer fires.
        /// </summary>
        private MouseButtonEventArgs SingleClickEventArgs;

        public TELLERAButton()
        {
            InitializeComponent();

            // 250 ms is the window in which a double-click can still cancel a pending single
            // click.
            ClickTimer = new System.Timers.Timer()
            {
                Interval = 250
            };
            ClickTimer.Elapsed += ClickTimer_Elapsed;


            // Only the first button constructed loads the shared base image; later ones reuse it.
            if (BaseImageDetails.BaseData == null)
            {
                ConvertImagetoBytes(new BitmapImage(new Uri("pack://application:,,,/Graphics\\Buttons\\button1.png")), out BaseImageDetails);
                IconImage = null;
            }

            // The highlight layer starts as a pure blue silhouette (0,0,255) of the base image;
            // the background becomes red through the Colour setter below.
            RenderImage(BaseImageDetails, out WriteableBitmap wb, 0, 0, 255);
            HighlightImage.Source = wb;
            Colour = Color.FromRgb(255, 0, 0);
            Overlay1.Source = new BitmapImage(new Uri("pack://application:,,,/Graphics\\Buttons\\button1_overlay1.png"));
        }

        public MenuStructure.MenuEvents ClickedEvent
        {
            get
            {
                return _ClickedEvent;
            }
            set
            {
                _ClickedEvent = value;
            }
        }


        public Color Colour
        {
            get
            {
                return _Colour;
            }
            set
            {
                _Colour = value;
                // Every set re-renders the background from the shared base pixels, so a base image
                // changed by SetBaseImage shows up here.
                RenderImage(BaseImageDetails, out WriteableBitmap wb, value.R, value.G, value.B);
                BackgroundImage.Source = wb;
            }
        }

        /// <summary>
        /// Write-only: true plays Storyboard1 and false plays Storyboard2. FindResource throws if
        /// the key is missing, so the type test only guards against a resource of another type.
        /// </summary>
        public bool TriggerHover
        {
            set
            {
                if (value == true)
                {
                    if (FindResource("Storyboard1") is Storyboard storyboard)
                        storyboard.Begin();
                }
                else
                {
                    if (FindResource("Storyboard2") is Storyboard storyboard)
                        storyboard.Begin();
                }
            }
        }

        /// <summary>
        /// Raw pixels of an image plus what is needed to rebuild a WriteableBitmap of the same
        /// size, resolution and format; stride is bytes per row.
        /// </summary>
        private struct ImageDetails
        {
            public byte[] BaseData;
            public int BasePixelWidth;
            public int BasePixelHeight;
            public double BaseDpiX;
            public double BaseDpiY;
            public PixelFormat BaseFormat;
            public int stride;
        }

        /// <summary>
        /// Renders the icon as a black silhouette (colour channels 0,0,0, alpha kept) and also
        /// overwrites IconImageDetails.
        /// </summary>
        public WriteableBitmap GetInverseImage(BitmapSource Icon)
        {
            ConvertImagetoBytes(Icon, out IconImageDetails);
            RenderImage(IconImageDetails, out WriteableBitmap wb, 0, 0, 0);
            return wb;
        }

        /// <summary>
        /// Makes a flat-colour copy: each pixel's colour bytes become the given B, G, R and its
        /// alpha is kept, so shape and soft edges come only from alpha. The source buffer is copied
        /// first so the shared base pixels stay unchanged.
        /// </summary>
        static private void RenderImage(ImageDetails SourceImage, out WriteableBitmap target, byte R, byte G, byte B)
        {
            byte[] newbytes = new byte[SourceImage.BaseData.Length];
            SourceImage.BaseData.CopyTo(newbytes, 0);

            // Steps 4 bytes at a time and writes blue, green, red in that order. This assumes a
            // 32-bit format laid out B, G, R, A, such as Bgra32, and rows line up only when stride
            // equals width times 4.
            for (int loop = 0; loop < newbytes.Length; loop += 4) //PIXELCOPY
            {
                newbytes[loop + 0] = B; //B
                newbytes[loop + 1] = G; //G
                newbytes[loop + 2] = R; //R
                // Ignore Alpha
            }

            try
            {
                target = new WriteableBitmap(SourceImage.BasePixelWidth, SourceImage.BasePixelHeight, SourceImage.BaseDpiX, SourceImage.BaseDpiY, SourceImage.BaseFormat, null);

                target.WritePixels(new Int32Rect(0, 0, SourceImage.BasePixelWidth, SourceImage.BasePixelHeight), newbytes, SourceImage.stride, 0);
            }
            catch (Exception E)
            {
                // Failures are logged, then rethrown to the caller.
                Helpers.WriteErrorLog(E, "(RenderImage)");
                target = null;
                throw;
            }

        }




        public BitmapSource IconImage
        {
            get
            {
                return _IconImage;
            }
            set
            {
                // A null icon skips the silhouette, leaving GreyedOutIconImage as it was.
                if (value != null)
                {
                    ConvertImagetoBytes(value, out IconImageDetails);
                    RenderImage(IconImageDetails, out GreyedOutIconImage, 0, 0, 0);
                }
                // _IconImage is assigned before GreyedOut is set so that the GreyedOut setter puts
                // the new icon into Icon.Source; setting an icon always ends in the not-greyed
                // state.
                _IconImage = value;
                GreyedOut = false;
            }
        }

        public BitmapSource InvertIconImage
        {
            get
            {
                return _IconImage;
            }
            set
            {
                // Builds two silhouettes: dark grey (20,20,20) shown normally and light grey
                // (200,200,200) shown when greyed out; the given image itself is not displayed.
                if (value != null)
                {
                    ConvertImagetoBytes(value, out IconImageDetails);
                    RenderImage(IconImageDetails, out InvertedIconImage, 20, 20, 20);
                    RenderImage(IconImageDetails, out GreyedOutIconImage, 200, 200, 200);
                }
                // With null this assigns whatever InvertedIconImage already held, which is null if
                // no icon was set before.
                _IconImage = InvertedIconImage;
                GreyedOut = false;
            }
        }

        public BitmapSource CropImage
        {
            get
            {
                return _IconImage;
            }
            set
            {
                if (value != null)
                {
                    ConvertImagetoBytes(value, out IconImageDetails);

                    // Drops the left 40 pixel columns and keeps the full height; the image must be
                    // wider than 40 pixels for the rectangle to have a positive width. Example: a
                    // 120x40 image becomes 80x40 starting at x=40.
                    CroppedBitmap NewIconImage = new CroppedBitmap(value, new Int32Rect(40, 0, value.PixelWidth - 40, value.PixelHeight));

                    // Icon.Source is not touched here; the cropped image appears once GreyedOut is
                    // next set to false.
                    _IconImage = NewIconImage;
                }
            }
        }

        public Color HighlightImageColour
        {
            get
            {
                return _HighlightImageColour;
            }
            set
            {
                _HighlightImageColour = value;
                // Re-renders the highlight layer as a silhouette of the current base image in the
                // new colour.
                RenderImage(BaseImageDetails, out WriteableBitmap wb, value.R, value.G, value.B);
                HighlightImage.Source = wb;
            }
        }

        public void SetBaseImage(string iconpath)
        {
            // The Uri constructor accepts only an absolute URI here, such as a pack URI.
            DefaultBGImage = new BitmapImage(new Uri(iconpath));
            // Replaces the static base pixels shared by every button and the default used by
            // ButtonImage. Only this button's highlight is re-rendered now; backgrounds follow on
            // the next Colour set.
            ConvertImagetoBytes(DefaultBGImage, out BaseImageDetails);
            DefaultBaseImageDetails = BaseImageDetails;
            RenderImage(BaseImageDetails, out WriteableBitmap wb, _HighlightImageColour.R, _HighlightImageColour.G, _HighlightImageColour.B);
            HighlightImage.Source = wb;
        }

        public void SetOverlayImage(string iconpath)
        {
            Overlay1.Source = new BitmapImage(new Uri(iconpath));
        }



        static private void ConvertImagetoBytes(BitmapSource source, out ImageDetails target)
        {
            // Integer division of bits per pixel: a 32-bit image 100 pixels wide gives stride 400
            // and a buffer of 400 times the height.
            target.stride = source.PixelWidth * (source.Format.BitsPerPixel / 8);
            target.BaseData = new byte[target.stride * source.PixelHeight];
            source.CopyPixels(target.BaseData, target.stride, 0);
            target.BasePixelWidth = source.PixelWidth;
            target.BasePixelHeight = source.PixelHeight;
            target.BaseDpiX = source.DpiX;
            target.BaseDpiY = source.DpiY;
            target.BaseFormat = source.Format;
        }


        public string ButtonText
        {
            get
            {
                return TextArea.Text;
            }
            set
            {
                TextArea.Text = value;
                // The tooltip mirrors the text; null or empty text removes it.
                if (value != null && value != "")
                    TheGrid.ToolTip = value;
                else
                    TheGrid.ToolTip = null;
            }
        }

        public bool Active
        {
            get
            {
                // IsVisible is also false when an ancestor is hidden or the control is not shown
                // in a visible tree, so it can read false after Active was set to true.
                return IsVisible;
            }
            set
            {
                Visible = value;
            }
        }

        public bool Selected
        {
            get
            {
                return _Selected;
            }
            set
            {
                _Selected = value;
                // False plays UnselectStoryboard and true plays Storyboard3; writing the public
                // _Selected field directly skips both.
                if (value == false)
                {
                    Storyboard? storyboard = FindResource("UnselectStoryboard") as Storyboard;
                    if (storyboard != null)
                        storyboard.Begin();
                }
                else
                {
                    Storyboard? storyboard = FindResource("Storyboard3") as Storyboard;
                    if (storyboard != null)
                        storyboard.Begin();
                }
            }
        }

        /// <summary>
        /// Plays the unselect animation without changing Selected.
        /// </summary>
        public void HideSelection()
        {
            Storyboard? storyboard = FindResource("UnselectStoryboard") as Storyboard;
            if (storyboard != null)
                storyboard.Begin();
        }

        public bool GreyedOut
        {
            get
            {
                return _GreyedOut;
            }
            set
            {
                // Swaps which icon is shown rather than its opacity. The greyed image is the
                // silhouette made by IconImage or InvertIconImage, or null if none was made.
                if (value)
                {
                    Icon.Source = GreyedOutIconImage;
                }
                else
                {
                    Icon.Source = _IconImage;
                }


                _GreyedOut = value;
            }
        }

        public bool TextMode
        {
            get
            {
                return _TextMode;
            }
            set
            {
                _TextMode = value;
                if (value == true)
                    TextArea.Visibility = Visibility.Visible;
                else
                    TextArea.Visibility = Visibility.Hidden;
            }
        }


        public BitmapImage ButtonImage
        {
            get
            {
                return new BitmapImage();
            }
            set
            {
                // Null restores the default button image, loading it into the static fields on
                // first use, and renders the highlight in HighlightImageColour.
                if (value == null)
                {
                    if (DefaultBGImage == null)
                    {
                        DefaultBGImage = new BitmapImage(new Uri("pack://application:,,,/Graphics\\Buttons\\button1.png"));
                        ConvertImagetoBytes(DefaultBGImage, out DefaultBaseImageDetails);
                    }
                    BackgroundImage.Source = DefaultBGImage;
                    BaseImageDetails = DefaultBaseImageDetails;
                    RenderImage(BaseImageDetails, out WriteableBitmap wb, _HighlightImageColour.R, _HighlightImageColour.G, _HighlightImageColour.B);
                    HighlightImage.Source = wb;
                }
                else
                {
                    // A custom image is shown untinted as the background, and its pixels become
                    // the shared base for later renders; the highlight is reset to pure blue.
                    BackgroundImage.Source = value;
                    ConvertImagetoBytes(value, out BaseImageDetails);
                    RenderImage(BaseImageDetails, out WriteableBitmap wb, 0, 0, 255);
                    HighlightImage.Source = wb;
                }
            }
        }


        public bool Visible
        {
            get
            {
                if (Visibility == Visibility.Visible)
                    return true;
                else
                    return false;
            }
            set
            {
                if (value)
                    Visibility = Visibility.Visible;
                else
                    Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Builds the standard button in the given colour with the shine overlay and no icon;
        /// default Color has alpha 0, so no override applies. Any failure returns a fixed
        /// start-button image instead.
        /// </summary>
        public static BitmapImage CreateImage(Color TheColour)
        {
            try
            {
                BitmapImage BackgroundImage = new BitmapImage(new Uri("pack://application:,,,/Graphics\\Buttons\\button1.png"));
                BitmapImage ShineImage = new BitmapImage(new Uri("pack://application:,,,/Graphics\\Buttons\\button1_overlay1.png"));

                return CreateImage(TheColour, BackgroundImage, ShineImage, null, new Color(), No_Opacity);
            }
            catch
            {
                return new BitmapImage(new Uri("pack://application:,,,/Graphics\\Start Buttons\\startbutton1.png"));
            }
        }



        /// <summary>
        /// Composes a button image: the background in TheColour, the shine over it and the icon (if
        /// any) on top, drawn in IconColourOverride when that colour's alpha is not 0, at
        /// IconOpacity (255 is opaque). The render is encoded as PNG into the returned image.
        /// </summary>
        public static BitmapImage CreateImage(Color TheColour, BitmapImage _BackgroundImage, BitmapImage _ShineImage, BitmapImage _IconImage, Color IconColourOverride, byte IconOpacity)
        {
            ConvertImagetoBytes(_BackgroundImage, out ImageDetails background);
            RenderImage(background, out WriteableBitmap tinted, TheColour.R, TheColour.G, TheColour.B);
            // The output takes the tinted background's pixel size; the shine and the icon are
            // stretched to fill the same rectangle.
            Rect area = new Rect(0, 0, tinted.PixelWidth, tinted.PixelHeight);

            DrawingVisual visual = new DrawingVisual();
            using (DrawingContext dc = visual.RenderOpen())
            {
                dc.DrawImage(tinted, area);
                dc.DrawImage(_ShineImage, area);
                if (_IconImage != null)
                {
                    BitmapSource icon = _IconImage;
                    // An override with alpha 0, such as default(Color), leaves the icon in its own
                    // colours.
                    if (IconColourOverride.A != 0)
                    {
                        ConvertImagetoBytes(_IconImage, out ImageDetails iconDetails);
                        RenderImage(iconDetails, out WriteableBitmap recoloured, IconColourOverride.R, IconColourOverride.G, IconColourOverride.B);
                        icon = recoloured;
                    }
                    // The opacity applies to the icon only and is undone by Pop before the context
                    // closes.
                    dc.PushOpacity(IconOpacity / 255.0);
                    dc.DrawImage(icon, area);
                    dc.Pop();
                }
            }

            // Rendered at 96 dpi, so one device-independent unit equals one pixel whatever the
            // background's dpi.
            RenderTargetBitmap render = new RenderTargetBitmap(tinted.PixelWidth, tinted.PixelHeight, 96, 96, PixelFormats.Pbgra32);
            render.Render(visual);
            PngBitmapEncoder encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(render));

            BitmapImage result = new BitmapImage();
            using (MemoryStream stream = new MemoryStream())
            {
                encoder.Save(stream);
                stream.Position = 0;
                result.BeginInit();
                // OnLoad decodes the PNG during EndInit, so the stream can be disposed when the
                // using block ends.
                result.CacheOption = BitmapCacheOption.OnLoad;
                result.StreamSource = stream;
                result.EndInit();
            }
            return result;
        }


        private void BackgroundImage_MouseEnter(object sender, MouseEventArgs e)
        {

        }

        private void BackgroundImage_MouseLeave(object sender, MouseEventArgs e)
        {

        }



        private void BackgroundImage_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
        }

        #region Touch Handling
        /// <summary>
        /// Capturing the touch makes the matching touch-up reach this element even if the finger
        /// has moved off it.
        /// </summary>
        protected override void OnTouchDown(TouchEventArgs e)
        {
            if (e.Source is FrameworkElement s)
            {
                s.CaptureTouch(e.TouchDevice);
                e.Handled = true;
            }
        }

        protected override void OnTouchUp(TouchEventArgs e)
        {
            if (e.Source is not FrameworkElement sourceElement)
                return;

            // get the position of the touch point
            TouchPoint touchPoint = e.GetTouchPoint(sourceElement);

            // Create a Rect object representing the control's bounds
            Rect controlBounds = new(new Point(0d, 0d), sourceElement.RenderSize);

            // Check if the touch point is within the control's bounds
            if (controlBounds.Contains(touchPoint.Position))
            {
                // A release inside the bounds is treated as a left button-up and enters the same
                // single or double click path as the mouse; a release outside only ends the
                // capture.
                UserControl_MouseLeftButtonUp(this, new MouseButtonEventArgs(Mouse.PrimaryDevice, e.Timestamp, MouseButton.Left) { RoutedEvent = UIElement.MouseLeftButtonUpEvent });
            }

            sourceElement.ReleaseTouchCapture(e.TouchDevice);
            e.Handled = true;

            base.OnTouchUp(e);
        }
        #endregion


        /// <summary>
        /// Runs on a thread-pool thread and stops the timer so it fires once per click. A set
        /// double-click flag is cleared and swallows the click. Otherwise the single-click events
        /// are raised through the main window's dispatcher, since WPF objects belong to the UI
        /// thread.
        /// </summary>
        private void ClickTimer_Elapsed(object? sender, ElapsedEventArgs e)
        {
            ClickTimer.Stop();
            if (_doubleclick == true)
            {
                _doubleclick = false;
                return;
            }

            MainWindow.TheMainWindow.Dispatcher.BeginInvoke(() =>
            {
                OnSingleClick?.Invoke(this, SingleClickEventArgs);
                OnClick?.Invoke(this, SingleClickEventArgs);

            });

        }

        /// <summary>
        /// Stopping the timer cancels the single click started by the first button-up; the flag
        /// then makes the second button-up return without starting it again. OnClick fires for both
        /// kinds of click.
        /// </summary>
        private void UserControl_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;

            ClickTimer.Stop();
            _doubleclick = true;
            OnDoubleClick?.Invoke(this, e);
            OnClick?.Invoke(this, e);
        }

        private void UserControl_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {

            // Stored before the flag test, so the args are replaced even by the button-up that
            // ends a double-click.
            SingleClickEventArgs = e;

            if (_doubleclick == true)
            {
                e.Handled = true;
                _doubleclick = false;
                return;
            }

            // Nothing is raised here; the single-click events wait for the timer.
            ClickTimer.Start();
            e.Handled = true;

        }

        private void UserControl_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Right button-up is passed straight on with the original sender, without the click
            // delay.
            OnRightClick?.Invoke(sender, e);
        }
    }
}
