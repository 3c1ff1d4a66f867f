/*
 * Shows a recycle-bin tile built from three images, plays Storyboard1 when a drag enters it and
 * Storyboard2 when the drag leaves, and lets any thread change its visibility.
 */
using System;
using System.Windows.Media.Imaging;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Fusion_Path_Estimator.UIComponents.WPF;

/// <summary>
/// Interaction logic for TELLERA_UI_RecycleBin.xaml
/// </summary>
public partial class TELLERA_UI_RecycleBin : UserControl
{

  public TELLERA_UI_RecycleBin()
  {
    InitializeComponent();

    BackgroundImage.Source = new BitmapImage(new Uri("pack://application:,,,/Graphics\\Start Buttons\\empty_startbutton1.png"));
    HoverOverlay.Source = new BitmapImage(new Uri("pack://application:,,,/Graphics\\Images\\Dustbin2_open.png"));
    Icon.Source = new BitmapImage(new Uri("pack://application:,,,/Graphics\\Images\\Dustbin2.png"));

  }



  private void BackgroundImage_Drop(object sender, DragEventArgs e)
  {
  }

  private void BackgroundImage_DragEnter(object sender, DragEventArgs e)
  {
    // FindResource throws when the key is missing, so the null check only covers a resource that
    // is not a Storyboard.
    Storyboard? storyBoard1 = FindResource("Storyboard1") as Storyboard;
    if (storyBoard1 != null)
    {
      storyBoard1.Begin();
    }
  }
  private void BackgroundImage_DragLeave(object sender, DragEventArgs e)
  {
    var Board2 = FindResource("Storyboard2") as Storyboard;
    if (Board2 != null)
    {
      Board2.Begin();
    }
  }

  public delegate void UpdateVisibilityDelegate(Visibility Visible);
  public void SetVisibility(Visibility Visible)
  {
    // BeginInvoke queues the change on the control's dispatcher and returns at once. It can be
    // called from any thread, but the visibility changes later, not when this method returns.
    this.Dispatcher.BeginInvoke(new UpdateVisibilityDelegate(UpdateVisibility), Visible);
  }

  // Den egentlige jobben gjøres her
  void UpdateVisibility(Visibility Visible)
  {
    this.Visibility = Visible;
  }

}
