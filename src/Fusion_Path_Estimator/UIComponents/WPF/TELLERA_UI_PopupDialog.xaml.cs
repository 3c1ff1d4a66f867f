using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Fusion_Path_Estimator.UIComponents.WPF;

/// <summary>
/// Interaction logic for TELLERA_UI_PopupDialog.xaml: the information shown while the mouse rests
/// on a device of the link-budget view.
/// </summary>
public partial class TELLERA_UI_PopupDialog : UserControl
{
    public enum PopupDialogType
    {
        Info
    }

    /// <summary>
    /// The dialog shown last; Dispose takes it off its popup.
    /// </summary>
    private static TELLERA_UI_PopupDialog _current;

    /// <summary>
    /// A snapshot of the device when the popup opens. An RLM has no path of its own, so its path
    /// length, margin and signal state are not shown.
    /// </summary>
    public TELLERA_UI_PopupDialog(CaldaTia.TELLERABasicDevice device, PopupDialogType type)
    {
        InitializeComponent();
        _current = this;

        TypeText.Text = device.DeviceType.Description;
        AddressText.Text = Fusion_Path_Estimator.Properties.Resources.Device_Loop + " " + device.Loop + ", " +
            Fusion_Path_Estimator.Properties.Resources.Device_Address + " " + device.DeviceAddress;
        LocationText.Text = device.Location;
        ZoneText.Text = device.InZoneID.ZoneName;
        if (device.IsAParentDeviceType)
        {
            PathDetails.Visibility = Visibility.Collapsed;
            return;
        }

        PathText.Text = "Path = " + device.EstCoords.PathLength + " " + new CaldaTia.DistanceUnitsSetting(MainWindow.TheMainWindow.DistanceUnits).Description;
        MarginText.Text = "Est. " + device.PathLoss.ToString("F1") + "dB";
        StatusText.Text = device.EstPathStatus.Description;
    }

    public static void Dispose()
    {
        if (_current?.Parent is Popup popup)
            popup.Child = null;
        _current = null;
    }
}
