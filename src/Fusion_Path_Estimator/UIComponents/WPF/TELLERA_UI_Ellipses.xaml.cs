/*
 * Code-behind for an ellipsis control that raises OnClick on mouse-down, passing along the
 * original sender and event args; with no subscriber the call does nothing.
 */
namespace Fusion_Path_Estimator.UIComponents.WPF;

using System.Windows.Controls;
using System.Windows.Input;

/// <summary>
/// Interaction logic for TELLERA_UI_Ellipses.xaml
/// </summary>
public partial class TELLERA_UI_Ellipses : UserControl
    {
    public delegate void MouseEventDelegate(object sender, MouseButtonEventArgs e);

    public event MouseEventDelegate OnClick;

    public TELLERA_UI_Ellipses()
        {
        InitializeComponent();
        }

    private void ShowDetails_MouseDown(object sender, MouseButtonEventArgs e)
        {
        OnClick?.Invoke(sender, e);
        }
    }
