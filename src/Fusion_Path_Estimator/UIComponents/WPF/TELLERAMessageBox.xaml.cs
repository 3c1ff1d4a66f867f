/*
 * Builds an in-app message box that places itself in the main window's notification area instead
 * of opening a separate window. The constructor splits the message on '|' into lines and grows the
 * text area, grid and VB1 by each line's measured height. It then picks which of three buttons
 * show and what they say, scales VB1 to the main window and asks the main window to open the
 * notification. A button click asks the main window to close the notification and then raises
 * OnClick with that button's stored result. Closing through the header bar raises OnClose with
 * Close instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Fusion_Path_Estimator.UIComponents.WPF;

/// <summary>
/// Interaction logic for TELLERAMessageBox.xaml
/// </summary>
public partial class TELLERAMessageBox : UserControl
{
  public delegate void ResultDelegate(DialogResult Result);
  public delegate void MessageBoxCallBack();
  /// <summary>
  /// Results reported by each button. They start as Button_1 to Button_3 and are replaced by named
  /// results only when the default texts are used, so callers passing their own texts must map
  /// results by button position.
  /// </summary>
  private readonly DialogResult Button1Result;
  private readonly DialogResult Button2Result;
  private readonly DialogResult Button3Result;

  public System.Windows.Media.Brush BackgroundColour { get { return _BackgroundColour; } }
  private readonly System.Windows.Media.Brush _BackgroundColour = System.Windows.Media.Brushes.Transparent;

  public event ResultDelegate OnClick;

  public event ResultDelegate OnClose;

  /// <summary>
  /// Shortcut for a single OK button with no checkbox, open callback or custom texts.
  /// </summary>
  public TELLERAMessageBox(string Message, string Header = "")
      : this(Message, MessageBoxButtons.OK, Header, false, null, null)
  {

  }

  public TELLERAMessageBox(string Message, MessageBoxButtons Buttons = MessageBoxButtons.OK, string Header = "", bool ShowCheckbox = false,
      MainWindow.OpenDialogDoneDelegate OnOpen = null, List<string> ButtonTexts = null, bool ShowOnTop = false)
  {
    InitializeComponent();

    // Each '|'-separated part becomes one line, so a message without '|' gives one line.
    string[] Lines = Message.Split('|');

    if (ShowCheckbox)
    {
      DontShowCheckBox.Visibility = Visibility.Visible;
    }
    else
    {
      // Hidden rather than Collapsed keeps the checkbox's layout space, so the dialog's layout
      // does not change with it.
      DontShowCheckBox.Visibility = Visibility.Hidden;
    }

    // The heights start from fixed bases and grow by each line's measured height. For two lines
    // measuring 19 each, TextArea ends at 43 and DialogGrid and VB1 at 133.
    TextArea.FontSize = 14;
    TextArea.Height = 5.0;
    DialogGrid.Height = 95;
    VB1.Height = 95;

    for (int i = 0; i < Lines.Count(); i++)
    {
      Size sz1 = MeasureString(Lines[i]);
      TextArea.Height += sz1.Height;
      DialogGrid.Height += sz1.Height;
      VB1.Height += sz1.Height;
      // Separators go only between lines, so the text has no trailing new line.
      if (i > 0)
      {
        TextArea.Text += System.Environment.NewLine;
      }
      TextArea.Text += Lines[i];
    }

    HeaderBar.TheTitle = Header;
    HeaderBar.OnClose += HeaderBar_OnClose;

    // Positional results are the defaults; a case below overwrites them only when ButtonTexts is
    // null.
    Button3Result = DialogResult.Button_3;
    Button2Result = DialogResult.Button_2;
    Button1Result = DialogResult.Button_1;
    switch (Buttons)
    {
      case (MessageBoxButtons.None):
        {
          Button1.Visibility = Visibility.Hidden;
          Button2.Visibility = Visibility.Hidden;
          Button3.Visibility = Visibility.Hidden;
          break;
        }
      case (MessageBoxButtons.OK):
        {
          Button1.Visibility = Visibility.Visible;
          Button2.Visibility = Visibility.Hidden;
          Button3.Visibility = Visibility.Hidden;
          // Supplied texts are applied only when the list has at least as many entries as visible
          // buttons. A shorter list leaves the button content as it was and the results
          // positional.
          if (ButtonTexts != null)
          {
            if (ButtonTexts.Count >= 1)
            {
              Button1.Content = ButtonTexts[0];
            }
          }
          else
          {
            Button1.Content = Fusion_Path_Estimator.Properties.Resources.MessageBox_Ok;
            Button1Result = DialogResult.OK;
          }
          // IsDefault makes the Enter key trigger this button.
          Button1.IsDefault = true;
          break;
        }

      case (MessageBoxButtons.OKCancel):
        {
          Button1.Visibility = Visibility.Visible;
          Button2.Visibility = Visibility.Visible;
          Button3.Visibility = Visibility.Hidden;
          if (ButtonTexts != null)
          {
            // List entries go from the highest-numbered visible button down, matching the word
            // order of the enum name. With ["Save","Discard"], Button2 shows Save and reports
            // Button_2, and Button1 shows Discard and reports Button_1.
            if (ButtonTexts.Count >= 2)
            {
              Button2.Content = ButtonTexts[0];
              Button1.Content = ButtonTexts[1];
            }
          }
          else
          {
            Button2.Content = Fusion_Path_Estimator.Properties.Resources.MessageBox_Ok;
            Button1.Content = Fusion_Path_Estimator.Properties.Resources.MessageBox_Cancel;
            Button2Result = DialogResult.OK;
            Button1Result = DialogResult.Cancel;
          }
          Button2.IsDefault = true;
          break;
        }
      case (MessageBoxButtons.AbortRetryIgnore):
        {
          Button1.Visibility = Visibility.Visible;
          Button2.Visibility = Visibility.Visible;
          Button3.Visibility = Visibility.Visible;
          if (ButtonTexts != null)
          {
            if (ButtonTexts.Count >= 3)
            {
              Button3.Content = ButtonTexts[0];
              Button2.Content = ButtonTexts[1];
              Button1.Content = ButtonTexts[2];
            }
          }
          else
          {
            Button3.Content = Fusion_Path_Estimator.Properties.Resources.MessageBox_Abort;
            Button2.Content = Fusion_Path_Estimator.Properties.Resources.MessageBox_Retry;
            Button1.Content = Fusion_Path_Estimator.Properties.Resources.MessageBox_Ignore;
            Button3Result = DialogResult.Abort;
            Button2Result = DialogResult.Retry;
            Button1Result = DialogResult.Ignore;
          }
          break;
        }
      case (MessageBoxButtons.YesNoCancel):
        {
          Button1.Visibility = Visibility.Visible;
          Button2.Visibility = Visibility.Visible;
          Button3.Visibility = Visibility.Visible;
          if (ButtonTexts != null)
          {
            if (ButtonTexts.Count >= 3)
            {
              Button3.Content = ButtonTexts[0];
              Button2.Content = ButtonTexts[1];
              Button1.Content = ButtonTexts[2];
            }
          }
          else
          {
            Button3.Content = Fusion_Path_Estimator.Properties.Resources.MessageBox_Yes;
            Button2.Content = Fusion_Path_Estimator.Properties.Resources.MessageBox_No;
            Button1.Content = Fusion_Path_Estimator.Properties.Resources.MessageBox_Cancel;
            Button3Result = DialogResult.Yes;
            Button2Result = DialogResult.No;
            Button1Result = DialogResult.Cancel;
          }
          // Button3, which holds the first choice (Yes or ButtonTexts[0]), becomes the Enter
          // default.
          Button3.IsDefault = true;
          break;
        }
      case (MessageBoxButtons.YesNo):
        {
          Button1.Visibility = Visibility.Visible;
          Button2.Visibility = Visibility.Visible;
          Button3.Visibility = Visibility.Hidden;
          if (ButtonTexts != null)
          {
            if (ButtonTexts.Count >= 2)
            {
              Button2.Content = ButtonTexts[0];
              Button1.Content = ButtonTexts[1];
            }
          }
          else
          {
            Button2.Content = Fusion_Path_Estimator.Properties.Resources.MessageBox_Yes;
            Button1.Content = Fusion_Path_Estimator.Properties.Resources.MessageBox_No;
            Button2Result = DialogResult.Yes;
            Button1Result = DialogResult.No;
          }
          Button2.IsDefault = true;
          break;
        }

      case (MessageBoxButtons.RetryCancel):
        {
          Button1.Visibility = Visibility.Visible;
          Button2.Visibility = Visibility.Visible;
          Button3.Visibility = Visibility.Hidden;
          if (ButtonTexts != null)
          {
            if (ButtonTexts.Count >= 2)
            {
              Button2.Content = ButtonTexts[0];
              Button1.Content = ButtonTexts[1];
            }
          }
          else
          {
            Button2.Content = Fusion_Path_Estimator.Properties.Resources.MessageBox_Retry;
            Button1.Content = Fusion_Path_Estimator.Properties.Resources.MessageBox_Cancel;
            Button2Result = DialogResult.Retry;
            Button1Result = DialogResult.Cancel;
          }
          break;
        }
      case (MessageBoxButtons.Cancel):
        {
          Button1.Visibility = Visibility.Visible;
          Button2.Visibility = Visibility.Hidden;
          Button3.Visibility = Visibility.Hidden;
          if (ButtonTexts != null)
          {
            if (ButtonTexts.Count >= 1)
            {
              Button1.Content = ButtonTexts[0];
            }
          }
          else
          {
            Button1.Content = Fusion_Path_Estimator.Properties.Resources.MessageBox_Cancel;
            Button1Result = DialogResult.Cancel;
          }
          break;
        }
    }

    // Both ratios default to 1.5. Without a main window, VB1 keeps its measured shape and is only
    // multiplied by 1.5.
    double AspectRatio = 1.5;
    double NotificationAreaAspectRatio = 1.5;
    if (MainWindow.TheMainWindow != null)
    {
      AspectRatio = MainWindow.TheMainWindow.ActualWidth / MainWindow.TheMainWindow.ActualHeight;
    }
    // The shape of VB1 is taken before resizing so the new width can be turned back into a
    // matching height.
    double ratio = VB1.Width / VB1.Height;
    if (MainWindow.TheMainWindow != null)
    {
      // A 1920 by 1080 window has a ratio of about 1.78, above 1.5, so VB1 becomes 1920 / 4.5 ≈
      // 426.7 wide. If VB1 was 400 by 190, its height becomes about 202.7.
      VB1.Width = MainWindow.TheMainWindow.ActualWidth / (AspectRatio > 1.5 ? 4.5 : 3.5);
      VB1.Height = VB1.Width / ratio;
      NotificationAreaAspectRatio = MainWindow.TheMainWindow.ActualWidth / MainWindow.TheMainWindow.NotificationArea.ActualWidth;
    }
    // Both sides are scaled by how many times wider the main window is than its notification area.
    // A 960-wide area gives a factor of 2 and a size of about 853.3 by 405.3.
    VB1.Height *= NotificationAreaAspectRatio;
    VB1.Width *= NotificationAreaAspectRatio;

    // Constructing the box is what shows it. OnOpen and ShowOnTop are passed through to the main
    // window unchanged.
    MainWindow.TheMainWindow?.RequestOpenNotification(this, OnOpen, ShowOnTop);

  }

  /// <summary>
  /// A close from the header bar reports Close through OnClose, not OnClick, and then removes the
  /// notification.
  /// </summary>
  private void HeaderBar_OnClose()
  {
    OnClose?.Invoke(DialogResult.Close);
    Close();
  }

  private void Button1_Click(object sender, RoutedEventArgs e)
  {
    // The close request comes before the result is raised, so OnClick handlers run after the
    // notification was asked to close.
    MainWindow.TheMainWindow.RequestCloseNotification(this, null);
    OnClick?.Invoke(Button1Result);
  }

  private void Button2_Click(object sender, RoutedEventArgs e)
  {
    MainWindow.TheMainWindow.RequestCloseNotification(this, null);
    OnClick?.Invoke(Button2Result);
  }

  private void Button3_Click(object sender, RoutedEventArgs e)
  {
    MainWindow.TheMainWindow.RequestCloseNotification(this, null);
    OnClick?.Invoke(Button3Result);
  }

  public enum MessageBoxButtons { None, OK, OKCancel, AbortRetryIgnore, YesNoCancel, YesNo, RetryCancel, Cancel, Close }
  /// <summary>
  /// Button_1 to Button_3 are reported when custom texts are shown; Close is what the header bar
  /// reports.
  /// </summary>
  public enum DialogResult { None, OK, Cancel, Abort, Retry, Ignore, Yes, No, Close, Button_1, Button_2, Button_3 }

  /// <summary>
  /// Lets callers dismiss the box from code without raising OnClick or OnClose.
  /// </summary>
  public void Close()
  {
    MainWindow.TheMainWindow.RequestCloseNotification(this, null);
  }

  private Size MeasureString(string candidate)
  {
    // Blank lines are measured as sample text so they still add one line's height.
    if (candidate.Length == 0)
    {
      candidate = "Hello World";
    }
    // Measuring with the text area's own font and a width 15 below it lets long lines wrap, so a
    // wrapped line adds the height of all its rows.
    var formattedText = new FormattedText(
        candidate,
        System.Globalization.CultureInfo.CurrentUICulture,
        FlowDirection.LeftToRight,
        new Typeface(TextArea.FontFamily, TextArea.FontStyle, TextArea.FontWeight, TextArea.FontStretch),
        TextArea.FontSize,
        System.Windows.Media.Brushes.Black,
        1)
    {
      MaxTextWidth = TextArea.Width - 15,
      Trimming = TextTrimming.None
    };

    // Rounding up keeps fractional heights from making the summed height fall short of the
    // rendered text.
    return new Size(Math.Ceiling(formattedText.Width), Math.Ceiling(formattedText.Height));
  }

}
