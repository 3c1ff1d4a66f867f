/*
 * A WPF user control that shows and edits the estimated radio path from one device, and turns its
 * path length and up to fifteen obstruction materials into a link margin and a signal rating. The
 * constructor loads a material table from resource strings, sorted by name. Obstruction entries
 * are indices into that sorted table. Changing the path length, from the text box or a binding,
 * writes it to the device and queues InvokeRecalculateLoss on the dispatcher. That method
 * recolours the box and pushes PathLoss, ObscurationLoss and SignalStatus back onto the device.
 * Two popups are shared across instances: the obstruction-loss editor here and the main window's
 * details view, so opening one replaces any that is already open.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Fusion_Path_Estimator.Properties;
using Timer = System.Timers.Timer;

namespace Fusion_Path_Estimator.UIComponents.WPF;

/// <summary>
/// Interaction logic for TELLERA_UI_PathView2.xaml
/// </summary>
public partial class TELLERA_UI_PathView2 : UserControl
{
    #region Dependency Properties

    /// <summary>
    /// Changes to PathEnd run OnPathEndChanged. The start, end and length properties also mark
    /// measure as dirty, so a new value triggers a fresh layout pass as well as their callbacks.
    /// </summary>
    public static readonly DependencyProperty PathEndProperty =
        DependencyProperty.Register("PathEnd", typeof(Point), typeof(TELLERA_UI_PathView2),
            new FrameworkPropertyMetadata(new Point(0, 0), OnPathEndChanged));

    public static readonly DependencyProperty PathViewStartPointProperty =
        DependencyProperty.Register("PathViewStartPoint", typeof(Point), typeof(TELLERA_UI_PathView2),
            new FrameworkPropertyMetadata(new Point(), FrameworkPropertyMetadataOptions.AffectsMeasure, OnStartPointChanged));

    public static readonly DependencyProperty PathViewEndPointProperty =
        DependencyProperty.Register("PathViewEndPoint", typeof(Point), typeof(TELLERA_UI_PathView2),
            new FrameworkPropertyMetadata(new Point(), FrameworkPropertyMetadataOptions.AffectsMeasure, OnEndPointChanged));

    public static readonly DependencyProperty PV2PathLengthProperty =
        DependencyProperty.Register("PV2PathLength", typeof(uint), typeof(TELLERA_UI_PathView2),
            new FrameworkPropertyMetadata((uint)0, FrameworkPropertyMetadataOptions.AffectsMeasure, OnPathLengthChanged));

    /// <summary>
    /// These three properties have no change callbacks. Their text and device updates happen only
    /// in the CLR setters below, so a binding or direct SetValue changes the stored value without
    /// touching the screen or the device.
    /// </summary>
    public static readonly DependencyProperty PathLossProperty =
        DependencyProperty.Register("PathLoss", typeof(double), typeof(TELLERA_UI_PathView2),
            new FrameworkPropertyMetadata((double)0));

    public static readonly DependencyProperty ObstructionLossProperty =
        DependencyProperty.Register("ObstructionLoss", typeof(double), typeof(TELLERA_UI_PathView2),
            new FrameworkPropertyMetadata((double)0));

    public static readonly DependencyProperty EstSignalStatusProperty =
        DependencyProperty.Register("EstSignalStatus", typeof(CaldaTia.SignalSetting), typeof(TELLERA_UI_PathView2),
            new FrameworkPropertyMetadata(CaldaTia.SignalSetting.Unknown));

    public static readonly DependencyProperty IsDirtyProperty =
        DependencyProperty.Register("IsDirty", typeof(bool), typeof(TELLERA_UI_PathView2),
            new FrameworkPropertyMetadata(false));

    #endregion

    /// <summary>
    /// Canvas.GetLeft and Canvas.GetTop return NaN when the control has never been positioned on a
    /// Canvas, so this point can hold NaN until DrawMe has run.
    /// </summary>
    public Point Location => new(Canvas.GetLeft(this), Canvas.GetTop(this));

    private CaldaTia.TELLERABasicDevice _thedevice;

    public CaldaTia.TELLERABasicDevice TheDevice
    {
        get => _thedevice;
        set => _thedevice = value;
    }

    private readonly TELLERAEstViewDeviceNew _theEvDev;

    private int[] _materials;

    /// <summary>
    /// Gets/Sets the list of integers representing material indices.
    /// </summary>
    public int[] Materials
    {
        get => _materials;
        set => _materials = value;
    }

    /// <summary>
    /// Captured once at construction from the main window's current units. The path label in
    /// InvokeRecalculateLoss uses this stored description, while the metre/feet conversion reads
    /// the main window's live setting.
    /// </summary>
    public CaldaTia.DistanceUnitsSetting DistanceUnit = new(MainWindow.TheMainWindow.DistanceUnits);

    public List<CaldaTia.MaterialLoss> MaterialsList = [];

    public ObservableCollection<string> MaterialTypesList = [];

    public SignalPathLossSettings PathLossSettings;

    /// <summary>
    /// Static and shared by every TELLERA_UI_PathView2 instance.
    /// </summary>
    private static Popup PathLossPopup = new();
    public TELLERA_UI_ObstructionLossWidget? PathLossWidget;
    /// <summary>
    /// Replaced on every ScheduleOpenDetails call. Each timer stops and disposes itself on its
    /// first tick.
    /// </summary>
    private Timer OpenDetailsTimer;
    private TELLERA_UI_DeviceDetailsView? DetailsView;

    /// <summary>
    /// TELLERA_UI_PathView2 Constructor
    /// </summary>
    /// <param name="TheDevice">TELLERABasicDevice instance</param>
    /// <param name="EvDev">TELLERAEstViewDeviceNew instance</param>
    public TELLERA_UI_PathView2(CaldaTia.TELLERABasicDevice TheDevice, TELLERAEstViewDeviceNew EvDev)
    {
        // InitializeComponent must run first, because PlusRing, Ellipses and the other named
        // elements used below only exist after it.
        InitializeComponent();
        _thedevice = TheDevice;
        _theEvDev = EvDev;
        PathLossSettings = EvDev.PathLossSettings;

        TheDevice.GetParentIndex();

        const string prefix = "PathMaterial_";

        // Probes the resource keys PathMaterial_0 through PathMaterial_18 and skips any that are
        // absent, so the table holds between 0 and 19 materials.
        for (var i = 0; i <= 18; i++)
        {
            var theval = Fusion_Path_Estimator.Properties.Resources.ResourceManager.GetString(prefix + i);
            if (theval == null) continue;

            var ml = new CaldaTia.MaterialLoss(theval);

            MaterialsList.Add(ml);
        }

        // Sorting by name fixes the index order. Obstruction indices stored on the device refer to
        // positions in this sorted list, and MaterialTypesList is filled in the same order so a
        // list position maps straight to a material.
        MaterialsList.Sort(SortByName);

        foreach (var material in MaterialsList)
        {
            MaterialTypesList.Add(material.Name);
        }

        this.PlusRing.Source = new BitmapImage(new Uri("pack://application:,,,/Graphics\\Images\\plus_ring.png"));
        this.PlusRing.ToolTip = new ToolTip
        {
            Content = Fusion_Path_Estimator.Properties.Resources.PathEstimateHint
        };
        // Clicking the ellipsis element opens the device details popup. Ellipses_OnClick is also
        // reached through the delayed path started by ScheduleOpenDetails.
        Ellipses.OnClick += Ellipses_OnClick;
    }

    /// <summary>
    /// Sort comparison function for sorting list of MaterialLoss class instances by loss.
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <returns>Integer value representing which is greater. (-1 less than, 0 same, 1 greater than)</returns>
    int SortByLoss(CaldaTia.MaterialLoss? x, CaldaTia.MaterialLoss? y)
    {
        // Null entries sort before any material, and two nulls compare equal. Non-null materials
        // are ordered by their numeric Loss, smallest first.
        if (x == null && y == null)
        {
            return 0;
        }

        if (x == null)
        {
            return -1;
        }

        if (y == null)
        {
            return 1;
        }

        return x.Loss.CompareTo(y.Loss);
    }

    /// <summary>
    /// Sort comparison function for sorting list of MaterialLoss class instances by material name.
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <returns>Integer value representing which is greater. (-1 less than, 0 same, 1 greater than)</returns>
    int SortByName(CaldaTia.MaterialLoss? x, CaldaTia.MaterialLoss? y)
    {
        // Same null ordering as SortByLoss. Names are compared with string.CompareTo, which is
        // culture-sensitive rather than ordinal.
        if (x == null && y == null)
        {
            return 0;
        }

        if (x == null)
        {
            return -1;
        }

        if (y == null)
        {
            return 1;
        }

        return x.Name.CompareTo(y.Name);
    }


    /// <summary>
    /// Exposes the PathEnd dependency property. Fires when the end of the PathView control changes.
    /// </summary>
    /// <param name="sender">Object that triggered the event.</param>
    /// <param name="e">Event arguments from dependency property changed event.</param>
    private static void OnPathEndChanged(DependencyObject sender,
        DependencyPropertyChangedEventArgs e)
    {
        var thisControl = (TELLERA_UI_PathView2)sender;
        var scaleOffsetCorrected = thisControl.PathLossSettings.SCALE_OFFSET - thisControl.PathLossSettings.DEVICE_OFFSET;
        var temp = Math.Floor(
            ((Point)e.NewValue).X - scaleOffsetCorrected / thisControl.PathLossSettings.SCALE_FACTOR);
    }

    /// <summary>
    /// Event fires when the PathViewStartPoint dependency property changed. Instigates a redraw operation for this instance.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private static void OnStartPointChanged(DependencyObject sender,
        DependencyPropertyChangedEventArgs e)
    {
        var thisControl = sender as TELLERA_UI_PathView2;

        // The cast with as plus the null check means a sender of any other type is ignored.
        thisControl?.DrawMe();
    }

    private Point StartPoint
    {
        get => (Point)GetValue(PathViewStartPointProperty);
        set => SetValue(PathViewStartPointProperty, value);
    }

    /// <summary>
    /// Event fires when the PathViewEndPoint dependency property changes. Instigates a redraw operation for this instance.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private static void OnEndPointChanged(DependencyObject sender,
        DependencyPropertyChangedEventArgs e)
    {
        var thisControl = sender as TELLERA_UI_PathView2;

        thisControl?.DrawMe();
    }

    private Point EndPoint
    {
        get => (Point)GetValue(PathViewEndPointProperty);
        set => SetValue(PathViewEndPointProperty, value);
    }

    /// <summary>
    /// Delegate definition for a function added to the path change event.
    /// </summary>
    public delegate void PathLengthChange(TELLERA_UI_PathView2 pv);

    /// <summary>
    /// Gets/Sets the distance representing this control's path length.
    /// </summary>
    public uint PathLength
    {
        get => (uint)GetValue(PV2PathLengthProperty);
        set => SetValue(PV2PathLengthProperty, value);
    }

    /// <summary>
    /// Event fires when the PV2PathLength dependency property changes. 
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private static void OnPathLengthChanged(DependencyObject sender,
        DependencyPropertyChangedEventArgs e)
    {
        var thisControl = (TELLERA_UI_PathView2)sender;
        // Runs for every change, whether it came from the text box, a binding such as the one set
        // on the obstruction-loss widget, or InvokeRecalculateLoss itself.
        thisControl.EstPath.Text = thisControl.PathLength.ToString();
        thisControl.TheDevice.EstCoords.PathLength = thisControl.PathLength;
        // Queued, not immediate. A value equal to the current one does not reach this callback,
        // which keeps the final assignment in InvokeRecalculateLoss from looping.
        thisControl.RecalculateLoss();
    }

    /// <summary>
    /// Event fires when the textbox focus changes. When the textbox loses focus, verify the value in the control before accepting it.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void EstPath_LostFocus(object sender, RoutedEventArgs e)
    {
        if (sender is TextBox { Name: "EstPath" } tb)
        {
            // Text that does not parse as an unsigned integer, for example an empty box or a value
            // with a period, is left in place without changing PathLength.
            var isvalid = uint.TryParse(tb.Text, out var tempval);
            if (isvalid)
            {
                // Out-of-range values show the invalid-path dialog and restore the last length
                // stored on the device, so the box never keeps a value outside
                // MIN_DISTANCE..MAX_DISTANCE.
                if (tempval < PathLossSettings.MIN_DISTANCE || tempval > PathLossSettings.MAX_DISTANCE)
                {
                    new ModalDialog(Fusion_Path_Estimator.Properties.Resources.InvalidPathLength, Fusion_Path_Estimator.Properties.Resources.InvalidPath);
                    tb.Text = TheDevice.EstCoords.PathLength.ToString();
                    return;
                }

                // Setting the dependency property runs OnPathLengthChanged, which also refreshes
                // the text and queues a loss recalculation.
                PathLength = tempval;
                TheDevice.EstCoords.PathLength = PathLength;
            }
        }
    }

    /// <summary>
    /// Gets/Sets the path loss value. Shows on the screen and is used for estimated device loss.
    /// </summary>
    public double PathLoss
    {
        get => (double)GetValue(PathLossProperty);
        set
        {
            // The displayed text uses one decimal place; for example, 12.345 shows as "Est.
            // 12.3dB".
            SetValue(PathLossProperty, value);
            EstLoss.Text = "Est. " + value.ToString("F1") + "dB";
            TheDevice.PathLoss = value;
        }
    }

    /// <summary>
    /// Gets/Sets the obscuration loss. Shows on the screen.
    /// </summary>
    public double ObscurationLoss
    {
        get => (double)GetValue(ObstructionLossProperty);
        set
        {
            SetValue(ObstructionLossProperty, value);
            ObsLoss.Text = "Obs. " + value.ToString("F1") + "dB";
            // The device is written only when the value actually differs.
            if (TheDevice.ObstructionLoss != value)
            {
                TheDevice.ObstructionLoss = value;
            }
        }
    }

    /// <summary>
    /// Gets/Sets the signal status.
    /// </summary>
    public CaldaTia.SignalSetting SignalStatus
    {
        get => (CaldaTia.SignalSetting)GetValue(EstSignalStatusProperty);
        set
        {
            SetValue(EstSignalStatusProperty, value);
            // The cast converts between two enum types by underlying numeric value, so the members
            // of SignalSetting and SignalState must line up value for value.
            TheDevice.EstPathStatus = (CaldaTia.SignalState)value;
        }
    }

    public bool IsDirty
    {
        get => (bool)GetValue(IsDirtyProperty);
        set => SetValue(IsDirtyProperty, value);
    }

    /// <summary>
    /// Utility function used by the DrawMe function to make sure that the beginning and ending points are valid.
    /// </summary>
    /// <returns>Boolean value indicating the end points are both valid.</returns>
    private bool TestEndPoints()
    {
        // A point counts as unset only when both coordinates are exactly zero. Start (0,5) is
        // valid, and end (3,0) is valid.
        if (StartPoint.X == 0.0)
        {
            if (StartPoint.Y == 0.0)
            {
                return false;
            }
        }

        if (EndPoint.X != 0.0) return true;
        return EndPoint.Y != 0.0;
    }

    /// <summary>
    /// This redraw function updates the graphic on the screen
    /// </summary>
    public void DrawMe()
    {
        if (!TestEndPoints())
        {
            return;
        }

        // The horizontal position is fixed: the control is centred on x = 175. Vertically it is
        // centred on EndPoint.Y and raised 2 pixels. For example, with ActualWidth 100,
        // ActualHeight 40 and EndPoint.Y 300, the control lands at left 125 and top 278.
        var adjustedLeft = 175 - (ActualWidth / 2);
        var adjustedTop = EndPoint.Y - (ActualHeight / 2) - 2;

        Canvas.SetLeft(this, adjustedLeft);
        Canvas.SetTop(this, adjustedTop);
    }

    /// <summary>
    /// Fires when the user clicks on the large plus symbol. Creates a new obstruction loss popup and shows it.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void Control_MouseDown(object sender, MouseButtonEventArgs e)
    {
        // The popup is built after the current mouse event has finished being handled, not inside
        // the handler.
        Dispatcher.BeginInvoke(new UpdatePopupDelegate(InvokeUpdatePopup), System.Array.Empty<object?>());
    }

    public delegate void UpdatePopupDelegate();

    private void InvokeUpdatePopup()
    {
        PathLossWidget = new TELLERA_UI_ObstructionLossWidget(this);
        PathLossWidget.OnCloseRequest += ClosePopup;
        PathLossWidget.SetBinding(TELLERA_UI_ObstructionLossWidget.PathLengthProperty, new Binding
            {
                Source = this,
                Path = new PropertyPath(PV2PathLengthProperty)
            }
        );

        // PathLossPopup is static, so this closes whichever instance's popup is open before
        // replacing it. At most one obstruction-loss editor is shown at a time.
        PathLossPopup.IsOpen = false;
        PathLossPopup = new Popup
        {
            AllowsTransparency = true,
            Child = PathLossWidget,
            Placement = PlacementMode.Right,
            HorizontalOffset = 15,
            VerticalOffset = 15,
            PlacementTarget = this,
            IsOpen = true
        };
    }

    public static void ClosePopup()
    {
        // Static, so it closes the shared popup no matter which instance's widget requested it.
        // Clearing Child detaches the widget from the popup.
        PathLossPopup.IsOpen = false;
        PathLossPopup.Child = null;
    }

    public delegate void RecalculateDelegate();

    public void ScheduleOpenDetails()
    {
        // A 100 ms System.Timers timer that fires on a thread-pool thread, not the UI thread.
        OpenDetailsTimer = new Timer(100);
        OpenDetailsTimer.Elapsed += OpenDetailsTimer_Elapsed;
        OpenDetailsTimer.Start();
    }

    private void OpenDetailsTimer_Elapsed(object? sender, ElapsedEventArgs e)
    {
        // Stopping, unsubscribing and disposing on the first tick makes the timer one-shot.
        var timer = (Timer)sender!;
        timer.Stop();
        timer.Elapsed -= OpenDetailsTimer_Elapsed;
        timer.Dispose();

        // Marshals back to the UI thread, because the details view and popup are WPF objects that
        // must be created there.
        Dispatcher.BeginInvoke(() => { Ellipses_OnClick(null, null); });
    }

    private void Ellipses_OnClick(object? sender, MouseButtonEventArgs? e)
    {
        // The device is the DataContext, so the path-only bindings below resolve against
        // TheDevice's properties.
        DetailsView = new TELLERA_UI_DeviceDetailsView(_theEvDev)
        {
            DataContext = _thedevice
        };
        DetailsView.OnCloseRequest += CloseEditPopup;
        DetailsView.SetBinding(TELLERA_UI_DeviceDetailsView.DeviceTypeProperty, new Binding("DeviceType"));
        DetailsView.SetBinding(TELLERA_UI_DeviceDetailsView.LoopNumberProperty, new Binding("Loop"));
        DetailsView.SetBinding(TELLERA_UI_DeviceDetailsView.LocationProperty, new Binding("Location"));
        DetailsView.SetBinding(TELLERA_UI_DeviceDetailsView.ValidLoopsProperty, new Binding("ValidLoops"));
        DetailsView.SetBinding(TELLERA_UI_DeviceDetailsView.SelectedZoneProperty, new Binding("InZoneID"));
        DetailsView.SetBinding(TELLERA_UI_DeviceDetailsView.ValidZonesProperty, new Binding("ValidZones"));
        DetailsView.SetBinding(TELLERA_UI_DeviceDetailsView.SelectedAddressProperty, new Binding("BaseAddress"));
        DetailsView.SetBinding(TELLERA_UI_DeviceDetailsView.ValidAddressesProperty, new Binding("ValidAddresses"));
        DetailsView.SetBinding(TELLERA_UI_DeviceDetailsView.DeviceAddressProperty, new Binding("DeviceAddress"));

        // Calling SetBinding again on the same property replaces the earlier binding. Loop number,
        // selected address and selected zone therefore end up bound to the estimate-view device's
        // dependency properties, not to the DataContext.
        DetailsView.SetBinding(TELLERA_UI_DeviceDetailsView.LoopNumberProperty, new Binding
        {
            Source = _theEvDev,
            Path = new PropertyPath(TELLERAEstViewDeviceNew.DeviceLoopProperty)
        });
        DetailsView.SetBinding(TELLERA_UI_DeviceDetailsView.SelectedAddressProperty, new Binding
        {
            Source = _theEvDev,
            Path = new PropertyPath(TELLERAEstViewDeviceNew.DeviceAddressProperty)
        });
        DetailsView.SetBinding(TELLERA_UI_DeviceDetailsView.SelectedZoneProperty, new Binding
        {
            Source = _theEvDev,
            Path = new PropertyPath(TELLERAEstViewDeviceNew.DeviceZoneProperty)
        });

        // DetailsViewPopup is a shared static on MainWindow. Opening details here closes any
        // details popup opened elsewhere before the new one is shown.
        MainWindow.DetailsViewPopup.IsOpen = false;
        MainWindow.DetailsViewPopup = new Popup
        {
            AllowsTransparency = true,
            Child = DetailsView,
            Placement = PlacementMode.Bottom,
            HorizontalOffset = -100,
            VerticalOffset = 28,
            PlacementTarget = this.Ellipses,
            IsOpen = true
        };
    }

    public void CloseEditPopup(string deviceaddress, bool reopen)
    {
        MainWindow.DetailsViewPopup.IsOpen = false;
        MainWindow.DetailsViewPopup.Child = null;
        // DetailsView is non-null only after Ellipses_OnClick has run, so this handler must only
        // be reached through the subscription made there.
        DetailsView!.OnCloseRequest -= CloseEditPopup;
    }


    public void RecalculateLoss()
    {
        // Queued on the dispatcher, so the work runs later on the UI thread after the calling
        // handler returns.
        Dispatcher.BeginInvoke(new RecalculateDelegate(InvokeRecalculateLoss), System.Array.Empty<object?>());
    }

    private void InvokeRecalculateLoss()
    {
        // Called first, before any of the device's path data is read.
        TheDevice.GetParentIndex();

        var thePath = TheDevice.EstCoords.PathLength;

        // The stored length is in the display unit. With feet selected it is converted to whole
        // metres before any loss formula runs; for example, 328 ft becomes 328 / 3.2808 = 99.98,
        // which rounds to 100.
        switch (MainWindow.TheMainWindow.DistanceUnits)
        {
            case CaldaTia.DistanceUnits.Meters:
                break;
            case CaldaTia.DistanceUnits.Feet:
                thePath = (uint)Math.Round(thePath / 3.2808, 0);
                break;
        }

        // The result starts at the link budget. If the path is shorter than 1 m, or no calculation
        // below applies, the margin stays at the full budget before obstructions are subtracted.
        var thelinkbudget = _theEvDev.PathLossSettings.LINK_BUDGET;
        double loss = thelinkbudget;

        ObscurationLoss = 0;

        if (thePath >= 1)
        {
            if (_theEvDev.TheOwner is TELLERAEstimateViewLinkBudget evlb)
            {
                // Free-space mode applies to owners of type TELLERAEstimateViewLinkBudget.
                if (evlb.UseFSPL)
                {
                    const double frequency = 868000000;
                    // This is free-space path loss at 868 MHz with the distance in metres and c =
                    // 3e8 m/s, minus both antenna gains. For 100 m the terms are 40 + 178.77 -
                    // 147.56 = 71.21 dB before gains, and the next line turns that into the margin
                    // left over from the link budget.
                    loss = 20 * Math.Log10(thePath) + 20 * Math.Log10(frequency) + 20 * Math.Log10(4 * Math.PI / 300000000) - _theEvDev.PathLossSettings.TX_ANT_GAIN - _theEvDev.PathLossSettings.RX_ANT_GAIN;
                    loss = thelinkbudget - loss;
                }
                else
                {
                    if (evlb.Ranges != null)
                    {
                        // The range table is searched in order and the first matching range wins.
                        // Each range excludes its start distance and includes its end. If no range
                        // matches, the value stays at the link budget.
                        foreach (var ranges in evlb.Ranges.SettingsList)
                        {
                            if (thePath > ranges.StartDistance && thePath <= ranges.EndDistance)
                            {
                                var distance = ranges.EndDistance - ranges.StartDistance;
                                // Linear interpolation across the matched range. For example, with
                                // a range from 10 to 30 running from 80 dB to 60 dB and a path of
                                // 20, the result is (60 - 80) / 20 * (20 - 10) + 80 = 70.
                                loss = (ranges.EndDb - ranges.StartDb) / distance *
                                       (thePath - ranges.StartDistance) + ranges.StartDb;
                                break;
                            }
                        }
                    }
                }
            }
        }


        // Reads exactly fifteen slots, so the device's material array must hold at least fifteen
        // entries, each a valid index into the name-sorted MaterialsList.
        var count = 15;
        var tmp = ObscurationLoss;
        for (var i = 0; i < count; i++)
        {
            if (MaterialsList[TheDevice.ObstructionLosses._materials[i]].Loss != 0)
            {
                tmp -= MaterialsList[TheDevice.ObstructionLosses._materials[i]].Loss;
            }
        }

        ObscurationLoss = tmp;
        loss += ObscurationLoss;
        // Each material's loss is subtracted from the margin; for example, losses of 3 and 12 give
        // an obscuration value of -15. The combined result is then clamped so it never goes below
        // zero.
        if (loss < 0)
        {
            loss = 0;
        }

        PathLoss = loss;
        // Higher values mean more margin. At or above GOOD_LIMIT the box turns yellow-green, at or
        // above LOW_LIMIT it turns orange, and below that it turns red and the signal is rated
        // offline.
        if (PathLoss >= _theEvDev.PathLossSettings.GOOD_LIMIT)
        {
            BoundBox.Fill = Brushes.YellowGreen;
            SignalStatus = CaldaTia.SignalSetting.GoodSignal;
        }
        else if (PathLoss >= _theEvDev.PathLossSettings.LOW_LIMIT)
        {
            BoundBox.Fill = Brushes.Orange;
            SignalStatus = CaldaTia.SignalSetting.LowSignal;
        }
        else
        {
            BoundBox.Fill = Brushes.Red;
            SignalStatus = CaldaTia.SignalSetting.Offline;
        }

        EstPath.Text = TheDevice.EstCoords.PathLength.ToString();
        Pathlabel.Text = "Path =            " + DistanceUnit.Description;
        // Re-asserts the device's length on the dependency property. OnPathLengthChanged only runs
        // again if the value actually changes.
        PathLength = TheDevice.EstCoords.PathLength;
    }

    private void EstPath_PreviewKeyDown(object sender, KeyEventArgs e)
    {
        if (sender is TextBox { Name: "EstPath" } tb)
        {
            switch (e.Key)
            {
                case Key.Tab:
                case Key.Enter:
                {
                    // Tab and Enter walk up from the text box to the nearest focusable ancestor
                    // and make it the focused element of the box's focus scope. The walk stops
                    // early if it reaches a null parent.
                    FrameworkElement? parent = (FrameworkElement)tb.Parent;
                    while (!(parent?.Focusable ?? true))
                    {
                        parent = (FrameworkElement)parent.Parent;
                    }

                    FocusManager.SetFocusedElement(FocusManager.GetFocusScope(tb), parent);
                    tb.Focus();
                    e.Handled = true;
                    break;
                }
                case Key.Back:
                case Key.Delete:
                case Key.Left:
                case Key.Right:
                    e.Handled = false;
                    break;
                case Key.D0:
                case Key.D1:
                case Key.D2:
                case Key.D3:
                case Key.D4:
                case Key.D5:
                case Key.D6:
                case Key.D7:
                case Key.D8:
                case Key.D9:
                case Key.NumPad0:
                case Key.NumPad1:
                case Key.NumPad2:
                case Key.NumPad3:
                case Key.NumPad4:
                case Key.NumPad5:
                case Key.NumPad6:
                case Key.NumPad7:
                case Key.NumPad8:
                case Key.NumPad9:
                case Key.Decimal:
                case Key.OemPeriod:
                    // Digits and periods are blocked once the box already holds four or more
                    // characters, so typing stops at four characters. This check also applies when
                    // text is selected and would be replaced.
                    if (EstPath.Text.Length > 3)
                    {
                        e.Handled = true;
                        break;
                    }

                    e.Handled = false;
                    break;
                // Any other key, including letters and symbols, is swallowed before it reaches the
                // text box.
                default:
                    e.Handled = true;
                    break;
            }
        }
    }

    private void UserControl_MouseDown(object sender, MouseButtonEventArgs e)
    {
    }
}
