/*
 * Builds and shows a modal message box from a markup string: '|' separates lines, '~' becomes a
 * tab, and <red>, <green>, <blue> and <black> tags colour the text that follows them. The main
 * constructor lays out a FlowDocument with one paragraph per line and grows the text area, grid
 * and viewbox heights by each line's measured height. It then configures up to three buttons from
 * a MessageBoxButtons layout, sizes the dialog relative to the main window and, by default, blocks
 * in ShowDialog. Clicking a button or the header close raises OnClick with the mapped result, then
 * RequestClose raises OnClose and closes the window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using Fusion_Path_Estimator.UIComponents.WPF;

namespace Fusion_Path_Estimator
{
    /// <summary>
    /// Interaction logic for ModalDialog.xaml
    /// </summary>
    public partial class ModalDialog : Window
    {
        /// <summary>
        /// Result reported by OnClick and stored in TheDialogResult; None is what any button result
        /// field holds when the chosen layout does not assign it.
        /// </summary>
        public enum DialogResultValue
        {
            None,
            OK,
            Cancel,
            Abort,
            Retry,
            Ignore,
            Yes,
            No,
            Close
        }

        /// <summary>
        /// Layouts for the constructor's switch; each decides how many of Button1..Button3 are
        /// visible and gives their default captions and results.
        /// </summary>
        public enum MessageBoxButtons
        {
            None,
            OK,
            OKCancel,
            AbortRetryIgnore,
            YesNoCancel,
            YesNo,
            RetryCancel,
            Close
        }

        public delegate void OnCloseDelegate();

        /// <summary>
        /// Signature for OnClick handlers; they receive the dialog itself and the result of the
        /// button pressed.
        /// </summary>
        public delegate void ResultDelegate(ModalDialog Owner, DialogResultValue Result);

        /// <summary>
        /// Result each button reports; readonly, so the constructor's switch fixes it for the
        /// dialog's lifetime.
        /// </summary>
        private readonly DialogResultValue Button1Result;
        private readonly DialogResultValue Button2Result;
        private readonly DialogResultValue Button3Result;
        /// <summary>
        /// Set by the button handlers after OnClick has run, so with AutoShow it can be read once
        /// the constructor returns; the header close path leaves it unchanged.
        /// </summary>
        public DialogResultValue TheDialogResult;

        /// <summary>
        /// Only loads the XAML; it sets no owner, message, buttons or results.
        /// </summary>
        public ModalDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows a single OK button with no callback and, through AutoShow's default, blocks until
        /// the dialog closes.
        /// </summary>
        public ModalDialog(string Message, string Header = "")
            : this(Message, MessageBoxButtons.OK, Header, null)
        {
        }

        /// <summary>
        /// ButtonTexts replaces the captions only when its count equals the number of visible
        /// buttons, and index 0 goes to the highest-numbered visible button. For example,
        /// YesNoCancel with texts [a, b, c] gives Button3 = a, Button2 = b and Button1 = c.
        /// </summary>
        public ModalDialog(string Message, MessageBoxButtons Buttons, string Header = "", ResultDelegate On_Click = null,
            bool AutoShow = true, List<string> ButtonTexts = null)
        {
            InitializeComponent();

            // This is null when there is no main window; the scaling code below checks for that
            // case.
            Owner = MainWindow.TheMainWindow;

            var MessageLines = Message.Split('|');

            string[] NoFormattingLines;
            const string Tab = "\t";
            const string Filter = "~";
            var Coloured = new[] { "<red>", "<green>", "<blue>", "<black>" };
            Paragraph WorkingParagraph = null;

            // Base heights before any lines are added. Each line then adds its measured height
            // plus 2, so two 20-unit lines give a text area of 25 + 44 = 69 and a grid and viewbox
            // of 120 + 44 = 164.
            TextArea.Height = 25; // This starts off as the text area height
            DialogGrid.Height = 120;
            VB1.Height = 120;
            var WorkingFlowDoc = new FlowDocument()
            {
                FontFamily = new FontFamily("Segoe UI"),
                FontSize = TextArea.FontSize,
                FontWeight = TextArea.FontWeight,
                FontStretch = TextArea.FontStretch,
                FontStyle = TextArea.FontStyle
            };
            foreach (var L in MessageLines)
            {
                // Measured on the raw line with tags and '~' still in it, wrapped to the text area
                // width.
                var size = MeasureString(L);
                TextArea.Height += size.Height + 2;
                DialogGrid.Height += size.Height + 2;
                VB1.Height += size.Height + 2;
                // Splitting on '~' and rejoining the parts with tabs turns every '~' into a tab,
                // so "a~b~c" becomes "a\tb\tc".
                var Parts = L.Split(Filter);
                var NewLine = Parts[0];
                for (var TabCount = 1; TabCount < Parts.Length; TabCount++)
                    if (Parts.Length > TabCount)
                        NewLine += Tab + Parts[TabCount];
                // Removing the tags leaves one more segment than the number of tags found; a
                // single segment means the line has no tags and gets a plain paragraph.
                NoFormattingLines = NewLine.Split(Coloured, StringSplitOptions.None);
                if (NoFormattingLines.Length > 1)
                {
                    // Builds one colour entry per segment: an implicit black at position 0 for any
                    // text before the first tag, then one entry for each tag occurrence at its
                    // index.
                    var ColorEncoding = new List<ColorPos>();
                    ColorEncoding.Add(new ColorPos(Brushes.Black, 0));
                    foreach (var C in Coloured)
                    {
                        var c = Brushes.Black;
                        switch (C)
                        {
                            case "<red>":
                                c = Brushes.Red;
                                break;
                            case "<green>":
                                c = Brushes.Green;
                                break;
                            case "<blue>":
                                c = Brushes.Blue;
                                break;
                            case "<black>":
                                c = Brushes.Black;
                                break;
                        }
                        var i = 0;
                        while (i >= 0)
                        {
                            // Searches from i onward. After a match, i moves forward by one so the
                            // same occurrence is not found twice, and the loop ends when IndexOf
                            // returns -1.
                            i = NewLine.IndexOf(C, i, NewLine.Length - i);
                            if (i >= 0)
                                ColorEncoding.Add(new ColorPos(c, i++));
                        }
                    }

                    // Sorting by position lines the entries up with the segments Split produced.
                    // For "a<red>b<black>c" the entries black@0, red@1 and black@7 colour a black,
                    // b red and c black. A line that starts with a tag yields an empty first
                    // segment, and OrderBy is stable, so the implicit black@0 is used for it ahead
                    // of the tag at 0.
                    ColorEncoding = ColorEncoding.OrderBy(x => x.pos).ToList();
                    var Cpos = 0;

                    WorkingParagraph = new Paragraph { LineHeight = 1 };
                    foreach (var S in NoFormattingLines)
                    {
                        var C = ColorEncoding[Cpos++];
                        WorkingParagraph.Inlines.Add(new Span(new Run(S)) { Foreground = C.colour });
                    }
                }
                else
                {
                    WorkingParagraph = new Paragraph(new Run(NewLine)) { LineHeight = 2 };
                }

                WorkingFlowDoc.Blocks.Add(WorkingParagraph);
            }


            TextArea.Document = WorkingFlowDoc;


            HeaderBar.TheTitle = Header;
            HeaderBar.FontSize = 16;
            HeaderBar.OnClose += HeaderBar_OnClose;
            // Captions come from the localized resources unless ButtonTexts matches the visible
            // button count. IsDefault marks the button that Enter activates.
            switch (Buttons)
            {
                // No buttons are shown and all results stay None, so the dialog closes only
                // through the header close or RequestClose.
                case MessageBoxButtons.None:
                    Button1.Visibility = Visibility.Collapsed;
                    Button2.Visibility = Visibility.Collapsed;
                    Button3.Visibility = Visibility.Collapsed;

                    break;

                case MessageBoxButtons.OK:
                    Button1.Visibility = Visibility.Visible;
                    Button2.Visibility = Visibility.Collapsed;
                    Button3.Visibility = Visibility.Collapsed;
                    if (ButtonTexts != null && ButtonTexts.Count == 1)
                        Button1.Content = ButtonTexts[0];
                    else
                        Button1.Content = Properties.Resources.MessageBox_Ok;
                    Button1Result = DialogResultValue.OK;
                    Button1.IsDefault = true;
                    Button1.IsEnabled = true;


                    break;

                case MessageBoxButtons.OKCancel:
                    Button1.Visibility = Visibility.Visible;
                    Button2.Visibility = Visibility.Visible;
                    Button3.Visibility = Visibility.Collapsed;
                    if (ButtonTexts != null && ButtonTexts.Count == 2)
                    {
                        Button2.Content = ButtonTexts[0];
                        Button1.Content = ButtonTexts[1];
                    }
                    else
                    {
                        Button2.Content = Properties.Resources.MessageBox_Ok;
                        Button1.Content = Properties.Resources.MessageBox_Cancel;
                    }

                    Button2Result = DialogResultValue.OK;
                    Button1Result = DialogResultValue.Cancel;
                    Button2.IsDefault = true;
                    Button1.IsEnabled = true;
                    Button2.IsEnabled = true;
                    break;

                // This layout makes no button the default, so Enter selects none of them.
                case MessageBoxButtons.AbortRetryIgnore:
                    Button1.Visibility = Visibility.Visible;
                    Button2.Visibility = Visibility.Visible;
                    Button3.Visibility = Visibility.Visible;
                    if (ButtonTexts != null && ButtonTexts.Count == 3)
                    {
                        Button3.Content = ButtonTexts[0];
                        Button2.Content = ButtonTexts[1];
                        Button1.Content = ButtonTexts[2];
                    }
                    else
                    {
                        Button3.Content = Properties.Resources.MessageBox_Abort;
                        Button2.Content = Properties.Resources.MessageBox_Retry;
                        Button1.Content = Properties.Resources.MessageBox_Ignore;
                    }

                    Button3Result = DialogResultValue.Abort;
                    Button2Result = DialogResultValue.Retry;
                    Button1Result = DialogResultValue.Ignore;
                    Button1.IsEnabled = true;
                    Button2.IsEnabled = true;
                    Button3.IsEnabled = true;

                    break;

                case MessageBoxButtons.YesNoCancel:
                    Button3.Visibility = Visibility.Visible;
                    Button2.Visibility = Visibility.Visible;
                    Button1.Visibility = Visibility.Visible;
                    if (ButtonTexts != null && ButtonTexts.Count == 3)
                    {
                        Button3.Content = ButtonTexts[0];
                        Button2.Content = ButtonTexts[1];
                        Button1.Content = ButtonTexts[2];
                    }
                    else
                    {
                        Button3.Content = Properties.Resources.MessageBox_Yes;
                        Button2.Content = Properties.Resources.MessageBox_No;
                        Button1.Content = Properties.Resources.MessageBox_Cancel;
                    }

                    Button3Result = DialogResultValue.Yes;
                    Button2Result = DialogResultValue.No;
                    Button1Result = DialogResultValue.Cancel;
                    Button1.IsEnabled = true;
                    Button2.IsEnabled = true;
                    Button3.IsEnabled = true;
                    Button3.IsDefault = true;
                    break;

                case MessageBoxButtons.YesNo:
                    Button3.Visibility = Visibility.Collapsed;
                    Button2.Visibility = Visibility.Visible;
                    Button1.Visibility = Visibility.Visible;
                    if (ButtonTexts != null && ButtonTexts.Count == 2)
                    {
                        Button2.Content = ButtonTexts[0];
                        Button1.Content = ButtonTexts[1];
                    }
                    else
                    {
                        Button2.Content = Properties.Resources.MessageBox_Yes;
                        Button1.Content = Properties.Resources.MessageBox_No;
                    }

                    Button2Result = DialogResultValue.Yes;
                    Button1Result = DialogResultValue.No;
                    Button2.IsDefault = true;
                    Button1.IsEnabled = true;
                    Button2.IsEnabled = true;


                    break;

                case MessageBoxButtons.RetryCancel:
                    Button3.Visibility = Visibility.Collapsed;
                    Button2.Visibility = Visibility.Visible;
                    Button1.Visibility = Visibility.Visible;
                    if (ButtonTexts != null && ButtonTexts.Count == 2)
                    {
                        Button2.Content = ButtonTexts[0];
                        Button1.Content = ButtonTexts[1];
                    }
                    else
                    {
                        Button2.Content = Properties.Resources.MessageBox_Retry;
                        Button1.Content = Properties.Resources.MessageBox_Cancel;
                    }

                    Button1Result = DialogResultValue.Cancel;
                    Button2Result = DialogResultValue.Retry;
                    Button2.IsDefault = true;
                    Button1.IsEnabled = true;
                    Button2.IsEnabled = true;


                    break;
                case MessageBoxButtons.Close:
                    Button3.Visibility = Visibility.Collapsed;
                    Button2.Visibility = Visibility.Collapsed;
                    Button1.Visibility = Visibility.Visible;
                    if (ButtonTexts != null && ButtonTexts.Count == 1)
                        Button1.Content = ButtonTexts[0];
                    else
                        Button1.Content = Properties.Resources.MessageBox_Close;
                    Button1Result = DialogResultValue.Close;
                    Button1.IsDefault = true;
                    Button1.IsEnabled = true;
                    break;
                default:
                    break;
            }


            // The callback is added to the event, so more handlers can still subscribe after
            // construction when AutoShow is false.
            if (On_Click != null)
                OnClick += On_Click;

            // 1.5 serves as both the aspect fallback and the final scale when there is no main
            // window.
            var HScale = 1.5;
            var ThisScale = 1.5;
            if (MainWindow.TheMainWindow != null)
                HScale = MainWindow.TheMainWindow.ActualWidth / MainWindow.TheMainWindow.ActualHeight;
            // Taken from the viewbox's XAML width and the height grown above, before either is
            // changed, so the resize keeps the content's proportions.
            var AspectRatio = VB1.Width / VB1.Height;
            if (MainWindow.TheMainWindow != null)
            {
                // Main windows wider than 3:2 give the dialog a quarter of their width, others a
                // third; for example, 1920x1080 gives HScale 1.78 and a width of 480.
                VB1.Width = MainWindow.TheMainWindow.ActualWidth / (HScale > 1.5 ? 4 : 3);
                VB1.Height = VB1.Width / AspectRatio;
                // Ratio of the main window width to its notification area width, applied to both
                // dimensions below.
                ThisScale = MainWindow.TheMainWindow.ActualWidth / MainWindow.TheMainWindow.NotificationArea.ActualWidth;
            }

            VB1.Height *= ThisScale;
            VB1.Width *= ThisScale;


            // ShowDialog blocks until the window closes, so with AutoShow the constructor returns
            // only after a button press or close. Pass false to subscribe to events first and show
            // the dialog yourself.
            if (AutoShow)
                ShowDialog();
        }


        /// <summary>
        /// Raises OnClose before Close so subscribers run while the window is still open; all three
        /// button handlers and the header close end here.
        /// </summary>
        public void RequestClose()
        {
            if (OnClose != null)
                OnClose();
            Close();
        }

        /// <summary>
        /// Pairs a brush with the index where its tag starts in the line; it is used only to order
        /// the colours so they match the split segments.
        /// </summary>
        public class ColorPos
        {
            public SolidColorBrush colour;

            public int pos;

            public ColorPos(SolidColorBrush br, int _pos)
            {
                colour = br;
                pos = _pos;
            }
        }

        public event OnCloseDelegate OnClose;


        /// <summary>
        /// Reports Close through OnClick but does not set TheDialogResult.
        /// </summary>
        private void HeaderBar_OnClose()
        {
            OnClick?.Invoke(this, DialogResultValue.Close);
            RequestClose();
        }

        public event ResultDelegate OnClick;

        /// <summary>
        /// Disabling the button first stops a second click from raising OnClick again. Handlers get
        /// the result through their argument, because TheDialogResult is set afterwards.
        /// </summary>
        private void Button1_Click(object sender, RoutedEventArgs e)
        {
            Button1.IsEnabled = false;
            if (OnClick != null)
                OnClick(this, Button1Result);
            TheDialogResult = Button1Result;
            RequestClose();
        }

        /// <summary>
        /// Same sequence as Button1_Click, using Button2Result.
        /// </summary>
        private void Button2_Click(object sender, RoutedEventArgs e)
        {
            Button2.IsEnabled = false;
            if (OnClick != null)
                OnClick(this, Button2Result);
            TheDialogResult = Button2Result;
            RequestClose();
        }

        /// <summary>
        /// Same sequence as Button1_Click, using Button3Result.
        /// </summary>
        private void Button3_Click(object sender, RoutedEventArgs e)
        {
            Button3.IsEnabled = false;
            if (OnClick != null)
                OnClick(this, Button3Result);
            TheDialogResult = Button3Result;
            RequestClose();
        }

        /// <summary>
        /// Returns the size of one line of text in the text area's font, wrapped at the area width
        /// less 15, with both dimensions rounded up.
        /// </summary>
        private Size MeasureString(string candidate)
        {
            // An empty line is measured as placeholder text so that blank lines still add one
            // line's height.
            if (candidate.Length == 0)
                candidate = "Hello World";
            var formattedText = new FormattedText(
                candidate,
                System.Globalization.CultureInfo.CurrentUICulture,
                FlowDirection.LeftToRight,
                new Typeface(TextArea.FontFamily, TextArea.FontStyle, TextArea.FontWeight, TextArea.FontStretch),
                TextArea.FontSize,
                Brushes.Black,
                1);

            // Capping the width makes long lines wrap, so the returned height covers every wrapped
            // line.
            formattedText.MaxTextWidth = TextArea.Width - 15;
            formattedText.Trimming = TextTrimming.None;



            // this is expressed in DIPs (i.e. 1/96 of an inch).
            return new Size(Math.Ceiling(formattedText.Width), Math.Ceiling(formattedText.Height));
        }
    }
}
