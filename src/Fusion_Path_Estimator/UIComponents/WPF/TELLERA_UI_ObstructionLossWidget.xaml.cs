using System.Windows;
using System.Windows.Controls;

namespace Fusion_Path_Estimator.UIComponents.WPF;

/// <summary>
/// Interaction logic for TELLERA_UI_ObstructionLossWidget.xaml. One PathLossControl row per
/// obstruction slot of the owner's device; a row's choice is stored as an index into the owner's
/// name-sorted MaterialsList, 0 being no obstruction.
/// </summary>
public partial class TELLERA_UI_ObstructionLossWidget : UserControl
{
    public delegate void CloseRequestDelegate();

    public event CloseRequestDelegate OnCloseRequest;

    /// <summary>
    /// Bound to the owner's PV2PathLength and shown in the header.
    /// </summary>
    public static readonly DependencyProperty PathLengthProperty =
        DependencyProperty.Register("PathLength", typeof(uint), typeof(TELLERA_UI_ObstructionLossWidget),
            new FrameworkPropertyMetadata((uint)0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnPathLengthChanged));

    private const int SLOTS = 15;

    private readonly TELLERA_UI_PathView2 _owner;

    public TELLERA_UI_ObstructionLossWidget(TELLERA_UI_PathView2 owner)
    {
        InitializeComponent();
        _owner = owner;
        CloseButton.Content = Fusion_Path_Estimator.Properties.Resources.MessageBox_Close;

        for (var i = 0; i < SLOTS; i++)
        {
            var slot = i;
            var row = new PathLossControl();
            row.Number.Content = (slot + 1).ToString();
            row.SelectBox.ItemsSource = owner.MaterialTypesList;
            row.SelectBox.SelectedIndex = owner.TheDevice.ObstructionLosses._materials[slot];
            // The array is shared with the device, so writing an element stores the choice.
            row.SelectBox.SelectionChanged += (sender, e) =>
            {
                if (row.SelectBox.SelectedIndex < 0) return;
                _owner.TheDevice.ObstructionLosses._materials[slot] = row.SelectBox.SelectedIndex;
                _owner.RecalculateLoss();
            };
            // "-" clears the slot through the selection handler above.
            row.OnButtonClick += (sender, e) =>
            {
                row.TheButton.IsChecked = false;
                row.SelectBox.SelectedIndex = 0;
            };
            Rows.Children.Add(row);
        }
    }

    public uint PathLength
    {
        get => (uint)GetValue(PathLengthProperty);
        set => SetValue(PathLengthProperty, value);
    }

    private static void OnPathLengthChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
    {
        var widget = (TELLERA_UI_ObstructionLossWidget)sender;
        widget.PathText.Text = "Path = " + widget.PathLength + " " + widget._owner.DistanceUnit.Description;
    }

    public void CloseRequest()
    {
        OnCloseRequest?.Invoke();
    }

    private void CloseButton_Click(object sender, RoutedEventArgs e)
    {
        CloseRequest();
    }
}
