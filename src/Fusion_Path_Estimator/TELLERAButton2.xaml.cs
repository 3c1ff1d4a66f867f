/*
 * A WPF button control that recolours its bitmaps and tells single clicks apart from double
 * clicks. Recolouring copies an image's raw pixel bytes into an ImageDetails snapshot, then
 * RenderImage overwrites every pixel's colour bytes with one flat colour and keeps the fourth
 * byte, so only the shape survives. BaseImageDetails is static and shared by every instance, so
 * changing it on one button changes what later Colour and HighlightImageColour renders produce on
 * all of them. A left-button release starts a 250 ms timer, and the single-click event is raised
 * only if no double click stops that timer first.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Timers;

namespace Fusion_Path_Estimator
{
    /// <summary>
    /// Interaction logic for TELLERAButton2.xaml
    /// </summary>
    public partial class TELLERAButton2 : UserControl
    {
        #region Stuff for the doubleclick

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, which is why
        /// ClickTimer_Elapsed posts the single-click event through a dispatcher instead of raising
        /// it directly. The 250 ms interval is the window in which a double click cancels the
        /// pending single click.
        /// </summary>
        private readonly System.Timers.Timer ClickTimer;
        public delegate void MouseEventDelegate(object sender, MouseButtonEventArgs e);
        public event MouseEventDelegate OnSingleClick;
        public event MouseEventDelegate OnDoubleClick;

        #endregion

        public TELLERAButton2()
        {
            InitializeComponent();
            ClickTimer = new System.Timers.Timer { Interval = 250 };
            ClickTimer.Elapsed += ClickTimer_Elapsed;

            // Only the first button constructed finds the shared base data empty and loads the
            // default image; later instances reuse whatever base data is current. Setting
            // IconImage to null also sets GreyedOut to false, which clears Icon.Source.
            if (BaseImageDetails.BaseData == null)
            {
                ConvertImagetoBytes(new BitmapImage(new Uri(@"pack://application:,,,/Graphics\Start Buttons\startbutton1.png")), out BaseImageDetails);
                IconImage = null;
            }
            WriteableBitmap TempImage;
            // The constructor renders the highlight layer pure blue (0, 0, 255), not
            // _HighlightImageColour; the Colour assignment below then renders the background red
            // through the Colour setter.
            RenderImage(BaseImageDetails, out TempImage, 0, 0, 255);
            HighlightImage.Source = TempImage;
            Colour = Color.FromRgb(255, 0, 0);
            Overlay1.Source = new BitmapImage(new Uri(@"pack://application:,,,/Graphics\Start Buttons\startbutton_overlay1.png"));
        }

        public Color Colour
        {
            get { return _Colour; }
            set
            {
                _Colour = value;
                WriteableBitmap TempImage;
                // Every assignment re-renders from the shared base data, so the background follows
                // whichever base image was loaded last by any instance.
                RenderImage(BaseImageDetails, out TempImage, value.R, value.G, value.B);
                BackgroundImage.Source = TempImage;
            }
        }

        private Color _Colour;
        private WriteableBitmap GreyedOutIconImage;

        #region Image manipulation stuff

        private static ImageDetails BaseImageDetails;
        private ImageDetails IconImageDetails;
        private BitmapSource _IconImage;
        private WriteableBitmap InvertedIconImage;
        private WriteableBitmap BluedIconImage;
        /// <summary>
        /// Snapshot of a bitmap's pixel bytes plus the size, DPI, format and row stride needed to
        /// rebuild a WriteableBitmap from them.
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
        /// Write-only; starts the Storyboard1 or Storyboard2 resource from the control's XAML
        /// resources.
        /// </summary>
        public bool TriggerHover
        {
            set
            {
                if (value)
                {
                    (FindResource("Storyboard1") as Storyboard).Begin();
                }
                else
                {
                    (FindResource("Storyboard2") as Storyboard).Begin();
                }
            }
        }

        public WriteableBitmap GetInverseImage(BitmapSource Icon)
        {
            // Overwrites the IconImageDetails field as a side effect, so it replaces the snapshot
            // left by the icon setters.
            ConvertImagetoBytes(Icon, out IconImageDetails);

            WriteableBitmap TempInvertedImage;
            RenderImage(IconImageDetails, out TempInvertedImage, 0, 0, 0);
            return TempInvertedImage;
        }

        /// <summary>
        /// Copies the source bytes first so the shared snapshot stays unchanged, then steps four
        /// bytes at a time, writing blue, green and red and leaving the fourth byte alone. Example:
        /// pixel bytes (10, 20, 30, 128) rendered with R=255, G=0, B=0 become (0, 0, 255, 128). For
        /// 32-bit BGRA data, that fourth byte is alpha.
        /// </summary>
        private static void RenderImage(ImageDetails SourceImage, out WriteableBitmap target, byte R, byte G, byte B)
        {
            byte[] newbytes = new byte[SourceImage.BaseData.Length];
            SourceImage.BaseData.CopyTo(newbytes, 0);
            for (int counter = 0; counter < newbytes.Length; counter += 4)
            {
                newbytes[counter] = B;
                newbytes[counter + 1] = G;
                newbytes[counter + 2] = R;
            }
            target = new WriteableBitmap(SourceImage.BasePixelWidth, SourceImage.BasePixelHeight, SourceImage.BaseDpiX, SourceImage.BaseDpiY, SourceImage.BaseFormat, null);
            target.WritePixels(new Int32Rect(0, 0, SourceImage.BasePixelWidth, SourceImage.BasePixelHeight), newbytes, SourceImage.stride, 0);
        }

        public BitmapSource IconImage
        {
            get { return _IconImage; }
            set
            {
                // On null, the icon and its greyed variant are left as they were, and only
                // _IconImage is cleared.
                if (value != null)
                {
                    ConvertImagetoBytes(value, out IconImageDetails);
                    RenderImage(IconImageDetails, out GreyedOutIconImage, 0, 0, 0);
                }
                _IconImage = value;
                // Resetting GreyedOut reassigns Icon.Source, which makes the new icon visible
                // immediately.
                GreyedOut = false;
            }
        }
        public BitmapSource InvertIconImage
        {
            get { return _IconImage; }
            set
            {
                if (value != null)
                {
                    ConvertImagetoBytes(value, out IconImageDetails);
                    // Produces a near-black (20) version for display and a light grey (200)
                    // version for the greyed-out state. The getter then returns the near-black
                    // image, because _IconImage is set to it.
                    RenderImage(IconImageDetails, out InvertedIconImage, 20, 20, 20);
                    RenderImage(IconImageDetails, out GreyedOutIconImage, 200, 200, 200);
                }

                _IconImage = InvertedIconImage;
                GreyedOut = false;
            }
        }

        public BitmapSource BlueIconImage
        {
            get { return BluedIconImage; }
            set
            {
                if (value != null)
                {
                    ConvertImagetoBytes(value, out IconImageDetails);
                    // The blue tint (64, 145, 188) goes to HighlightImage, not to Icon, so it
                    // replaces the highlight layer.
                    RenderImage(IconImageDetails, out BluedIconImage, 64, 145, 188);

                }

                HighlightImage.Source = BluedIconImage;
            }
        }
        /// <summary>
        /// Used by the ButtonImage null path; the constructor, SetBaseImage and the non-null
        /// ButtonImage path render the highlight pure blue instead.
        /// </summary>
        private Color _HighlightImageColour = Color.FromRgb(39, 172, 244);
        public Color HighlightImageColour
        {
            get { return _HighlightImageColour; }
            set
            {
                _HighlightImageColour = value;
                WriteableBitmap TempImage;
                RenderImage(BaseImageDetails, out TempImage, value.R, value.G, value.B);
                HighlightImage.Source = TempImage;
            }

        }

        public void SetBaseImage(string iconpath)
        {
            // Replaces the static base data for every instance. It re-renders only this button's
            // highlight; the background keeps its old image until Colour is set again.
            ConvertImagetoBytes(new BitmapImage(new Uri(iconpath)), out BaseImageDetails);
            WriteableBitmap TempImage;
            RenderImage(BaseImageDetails, out TempImage, 0, 0, 255);
            HighlightImage.Source = TempImage;
        }

        public void SetOverlayImage(string iconpath)
        {
            Overlay1.Source = new BitmapImage(new Uri(iconpath));
        }

        private static void ConvertImagetoBytes(BitmapSource source, out ImageDetails target)
        {
            // Stride is the number of bytes per row. Example: a 100-pixel-wide 32-bit image gives
            // 100 × (32 / 8) = 400 bytes per row and a buffer of 400 × height bytes.
            target.stride = source.PixelWidth * (source.Format.BitsPerPixel / 8);
            target.BaseData = new byte[target.stride * source.PixelHeight];
            source.CopyPixels(target.BaseData, target.stride, 0);
            target.BasePixelWidth = source.PixelWidth;
            target.BasePixelHeight = source.PixelHeight;
            target.BaseDpiX = source.DpiX;
            target.BaseDpiY = source.DpiY;
            target.BaseFormat = source.Format;
        }
        #endregion


        #region flags
        /// <summary>
        /// Public, so writing it directly skips the select and unselect storyboards that the
        /// Selected property starts.
        /// </summary>
        public bool _Selected;
        bool _GreyedOut;
        #endregion
        public EventHandler Click;
        /// <summary>
        /// Opacities on a 0–255 scale; No_Opacity is passed as the icon opacity by the
        /// single-argument CreateImage.
        /// </summary>
        public const byte No_Opacity = 255;
        public const byte GreyedOut_Opacity = 76;



        public Point Location;

        public Size Size;

        public string HelpText;

        /// <summary>
        /// Declared with new, so this field hides the inherited UIElement.MouseDown event under the
        /// same name.
        /// </summary>
        public new MouseEventHandler MouseDown;


        public string text
        {
            set
            {
                TextArea.Text = value;
                // A null or empty text removes the tooltip, so no blank tooltip appears.
                if ((value != null) && (value != ""))
                {
                    TheGrid.ToolTip = value;
                }
                else
                {
                    TheGrid.ToolTip = null;
                }
            }
            get
            {
                return TextArea.Text;
            }
        }

        /// <summary>
        /// The getter reads IsVisible, which in WPF is also false while an ancestor is hidden or
        /// the control isn't displayed. Setting true can therefore still read back false.
        /// </summary>
        public bool Active
        {
            get { return IsVisible; }
            set { Visible = value; }
        }

        public bool Selected
        {
            get { return _Selected; }
            set
            {
                _Selected = value;

                if (value)
                { (FindResource("SelectStoryboard") as Storyboard).Begin(); }
                else
                {
                    (FindResource("UnselectStoryboard") as Storyboard).Begin();
                }
            }
        }

        public bool GreyedOut
        {
            get { return _GreyedOut; }
            set
            {
                if (value)
                {
                    // Only the image is swapped; the control's opacity and hit testing stay
                    // unchanged.
                    Icon.Source = GreyedOutIconImage;
                }
                else
                {
                    Icon.Source = IconImage;
                }
                _GreyedOut = value;
            }
        }

        private bool _TextMode = true;
        public bool TextMode
        {
            get { return _TextMode; }
            set
            {
                _TextMode = value;
                if (value)
                {
                    TextArea.Visibility = Visibility.Visible;
                }
                else
                {
                    // Hidden rather than Collapsed, so the text keeps its layout space.
                    TextArea.Visibility = Visibility.Hidden;
                }
            }
        }



        #region static

        public BitmapImage ButtonImage
        {
            set
            {
                // A null value restores the default background. The default image and its byte
                // snapshot are loaded once into statics, then copied into the shared base data,
                // and the highlight is rendered with _HighlightImageColour.
                if (value == null)
                {
                    if (DefaultBGImage == null)
                    {
                        DefaultBGImage = new BitmapImage(new Uri(@"pack://application:,,,/Graphics\Start Buttons\startbutton1.png"));
                        ConvertImagetoBytes(DefaultBGImage, out DefaultBaseImageDetails);
                    }
                    BackgroundImage.Source = DefaultBGImage;
                    BaseImageDetails = DefaultBaseImageDetails;
                    WriteableBitmap Temp;
                    RenderImage(BaseImageDetails, out Temp, _HighlightImageColour.R, _HighlightImageColour.G, _HighlightImageColour.B);

                    HighlightImage.Source = Temp;

                }
                else
                {
                    // A supplied image is shown untinted until Colour is next set, and it becomes
                    // the shared base data for all instances.
                    BackgroundImage.Source = value;
                    ConvertImagetoBytes(value, out BaseImageDetails);
                    WriteableBitmap Temp;
                    RenderImage(BaseImageDetails, out Temp, 0, 0, 255);
                    HighlightImage.Source = Temp;
                }

            }
            get
            {
                // The getter returns a new, empty BitmapImage, not the image that was set.
                return new BitmapImage();
            }
        }

        public bool Visible
        {
            get
            {
                if (Visibility == Visibility.Visible)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            set
            {
                if (value)
                {
                    Visibility = Visibility.Visible;
                }
                else
                {
                    // Hidden rather than Collapsed, so the button keeps its place in layout.
                    Visibility = Visibility.Hidden;
                }
            }
        }
        private static BitmapImage DefaultBGImage;
        private static ImageDetails DefaultBaseImageDetails;

        public BitmapImage SelectedImage;
        public BitmapImage DepressedImage;
        public BitmapImage HighLiteImage;
        public BitmapImage HighLitedSelectedImage;
        public BitmapImage GreyedOutImage;


        public static BitmapImage CreateImage(Color TheColour)
        {
            try
            {
                BitmapImage _BackgroundImage = new BitmapImage(new Uri("pack://application:,,,/Graphics\\Start Buttons\\startbutton.png"));
                BitmapImage _ShineImage = new BitmapImage(new Uri("pack://application:,,,/Graphics\\Start Buttons\\startbutton_overlay1.png"));
                // Passes no icon, a default Color as the override, and full opacity.
                return CreateImage(TheColour, _BackgroundImage, _ShineImage, null, new Color(), No_Opacity);
            }
            catch
            {
                // Any failure while loading or composing falls back to the plain startbutton1
                // image.
                return new BitmapImage(new Uri("pack://application:,,,/Graphics\\Start Buttons\\startbutton1.png"));
            }
        }

        public static BitmapImage CreateImage(Color TheColour, BitmapImage _BackgroundImage, BitmapImage _ShineImage, BitmapImage _IconImage, Color IconColourOverride, byte IconOpacity)
        {
            // Forwards all arguments unchanged to TELLERAButton.CreateImage.
            return TELLERAButton.CreateImage(TheColour, _BackgroundImage, _ShineImage, _IconImage, IconColourOverride, IconOpacity);
        }

        #endregion

        private void BackgroundImage_MouseEnter(object sender, MouseEventArgs e)
        {
        }

        private void BackgroundImage_MouseLeave(object sender, MouseEventArgs e)
        {
        }

        private void BackgroundImage_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
        }

        private bool _doubleclick = false;
        /// <summary>
        /// Keeps the arguments of the latest button release so the deferred single click can pass
        /// them on when the timer fires.
        /// </summary>
        MouseButtonEventArgs SingleClickEventArgs;

        private void ClickTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Stopping the timer makes each started interval raise at most one single click.
            ClickTimer.Stop();
            if (_doubleclick)
            { _doubleclick = false; }
            else
            {
                // Marshals onto the dispatcher of MainWindow.TheMainWindow, because handlers will
                // usually touch UI objects that belong to that thread.
                MainWindow.TheMainWindow.Dispatcher.BeginInvoke(new Action(delegate ()
                {
                    OnSingleClick?.Invoke(this, SingleClickEventArgs);
                }));
            }
        }
        /// <summary>
        /// Trace: first release starts the timer; the second press raises MouseDoubleClick, which
        /// stops the timer and sets the flag; the second release then finds the flag set and clears
        /// it without starting the timer again. The result is one double-click event and no
        /// single-click event.
        /// </summary>
        private void UserControl_MouseDoubleClick(object sender, MouseButtonEventArgs e)// double-click
        {
            e.Handled = true;
            ClickTimer.Stop();
            _doubleclick = true;
            OnDoubleClick?.Invoke(this, e);
        }
        private void UserControl_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_doubleclick)
            {
                e.Handled = true;
                _doubleclick = false;
            }
            else
            {
                // Every release that isn't part of a double click restarts the 250 ms window.
                SingleClickEventArgs = e;
                ClickTimer.Start();
                e.Handled = true;
            }
            return;
        }
    }
}
