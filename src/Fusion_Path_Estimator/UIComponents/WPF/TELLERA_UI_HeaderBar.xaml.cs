/*
 * Code-behind for a header bar that shows a title in the HeaderBar label, copies its font size
 * onto that label, and offers a close control that raises OnClose and can be dimmed.
 */
namespace Fusion_Path_Estimator.UIComponents.WPF;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

// ReSharper disable once RedundantExtendsListEntry
public partial class TELLERA_UI_HeaderBar : UserControl
    {
    /// <summary>
    /// The change callback updates the label when TheTitle is set through the dependency system,
    /// such as by binding or style, and prefixes two spaces.
    /// </summary>
    public static readonly DependencyProperty TheTitleProperty = DependencyProperty.Register("TheTitle", typeof(string),
        typeof(TELLERA_UI_HeaderBar), new PropertyMetadata("", (d, e) => ((TELLERA_UI_HeaderBar)d).HeaderBar.Content = "  " + e.NewValue));

    /// <summary>
    /// Hides the inherited FontSize so that setting it also sizes the header label. Only code typed
    /// as TELLERA_UI_HeaderBar reaches this setter.
    /// </summary>
    public new double FontSize
        {
        set
            {
            base.SetValue(FontSizeProperty, value);
            HeaderBar.FontSize = value;
            }
        get => (double)base.GetValue(FontSizeProperty);
        }

    public string TheTitle
        {
        set
            {
            base.SetValue(TheTitleProperty, value);

            // Writes the label even when the same value is set again, a case where the change
            // callback does not fire.
            HeaderBar.Content = "  " + value;
            }
        get => (string)base.GetValue(TheTitleProperty);
        }

    public TELLERA_UI_HeaderBar()
        {
        InitializeComponent();
        }

    public delegate void CloseDialogDelegate();

    public event CloseDialogDelegate OnClose;

    private void CloseDialog(object sender, MouseButtonEventArgs e)
        {
        OnClose?.Invoke();
        }

    public void CloseEnable(bool enabled)
        {
        CloseBar.IsEnabled = enabled;
        // A disabled close control is shown at half opacity, and IsEnabled also stops it from
        // taking input.
        if (enabled)
            CloseBar.Opacity = 1.0;
        else
            CloseBar.Opacity = 0.5;
        }
    }
