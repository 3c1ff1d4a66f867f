/*
 * Wraps one button labelled "-" in a user control and forwards its clicks to subscribers of
 * OnButtonClick, passing the button as sender; with no subscribers a click does nothing.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Fusion_Path_Estimator.UIComponents.WPF;

/// <summary>
/// Interaction logic for PathLossControl.xaml
/// </summary>
public partial class PathLossControl : UserControl
{
  public delegate void ButtonClickDelegate(object sender, RoutedEventArgs e);
  public event ButtonClickDelegate OnButtonClick;

  public PathLossControl()
  {
    InitializeComponent();
    TheButton.Content = "-";
  }

  private void TheButton_Click(object sender, RoutedEventArgs e)
  {
    OnButtonClick?.Invoke(sender, e);
  }
}
