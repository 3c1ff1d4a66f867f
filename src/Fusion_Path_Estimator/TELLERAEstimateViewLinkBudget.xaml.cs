/*
 * Draws a link-budget view. One canvas holds a horizontal loss scale over a green-to-red band, and
 * the other holds one tile per configuration device. A child whose parent has a tile is tied to it
 * by a connector and a path view, and the path view's loss moves the child along the scale.
 * RangeSettings reads distance/dB bands from an XML file when the view is built. SetConfiguration
 * must come first: it subscribes to configuration events and to SizeChanged, whose first firing
 * builds, links and positions the tiles once the control has a size. Later changes arrive through
 * UpdateDevices, UpdateLinks and UpdateView, which queue work on the dispatcher, while hover
 * popups use a static timer and a popup shared with the main window.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using CaldaTia;
namespace Fusion_Path_Estimator
{
  public partial class TELLERAEstimateViewLinkBudget : TELLERAWorkArea
  {
    /// <summary>
    /// Loads a list of distance and dB bands from Range Settings.xml; the constructor does all the
    /// work, and the list stays empty or partial when reading fails.
    /// </summary>
    public class RangeSettings
    {
      /// <summary>
      /// One band: an integer start and end distance and the dB values at each end. All four must
      /// parse for a band to be kept.
      /// </summary>
      public struct RangeSetting
      {
        public int StartDistance;
        public int EndDistance;
        public double StartDb;
        public double EndDb;  
      }
      /// <summary>
      /// Bands are kept in the order their elements appear in the file, not sorted by the RANGE_n
      /// number; a missing or invalid element just leaves no entry.
      /// </summary>
      public List<RangeSetting> SettingsList { get; set; } = new List<RangeSetting>();
      public RangeSettings()
      {
        // The folder comes from the executing assembly's location, not the working directory, so
        // the file must sit in a Resources folder next to that assembly.
        var basepath = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        var xmlloc = basepath+"/Resources\\"+"Range Settings.xml";
        const NumberStyles numberStyle = System.Globalization.NumberStyles.Number;
        // dB values are parsed with en-GB rules under NumberStyles.Number (dot decimal, comma
        // thousands), so "-3.5" reads the same on any machine; distances use Int32.TryParse with
        // the current culture.
        var store = System.Globalization.CultureInfo.CreateSpecificCulture("en-GB");
        try
        {
          using var reader = new System.Xml.XmlTextReader(xmlloc);
          // With no resolver, external entities or DTDs named in the file are not fetched.
          reader.XmlResolver = null;
          // Read visits every node; an end tag such as </RANGE_1> has the same Name, but
          // GetAttribute returns null on it, so its count stays 0 and nothing is added.
          while (reader.Read())
          {
            switch (reader.Name)
            {
              // The RANGE_1 to RANGE_7 cases are identical, and count reaches 4 only when all four
              // attributes exist and parse. Example: StartDistance="0" EndDistance="10"
              // StartDb="-40" EndDb="-60.5" is added, but with EndDb missing count is 3 and the
              // band is dropped. A repeated RANGE_1 adds a second entry; any other name, RANGE_8
              // included, is ignored.
              case "RANGE_1":
                var rangesetting = new RangeSetting();
                var count = 0;
                var temp = reader.GetAttribute("StartDistance");
                if (temp != null) { if (Int32.TryParse(temp, out rangesetting.StartDistance)) { count++; } }
                temp = reader.GetAttribute("EndDistance");
                if (temp != null) { if (Int32.TryParse(temp, out rangesetting.EndDistance)) { count++; } }
                temp = reader.GetAttribute("StartDb");
                if (temp != null) { if (double.TryParse(temp, numberStyle, store, out rangesetting.StartDb)) { count++; } }
                temp = reader.GetAttribute("EndDb");
                if (temp != null) { if (double.TryParse(temp, numberStyle, store, out rangesetting.EndDb)) { count++; } }
                if (count == 4)
                {
                  SettingsList.Add(rangesetting);
                }
                break;
              case "RANGE_2":
                var rangesetting2 = new RangeSetting();
                var count2 = 0;
                var temp2 = reader.GetAttribute("StartDistance");
                if (temp2 != null) { if (Int32.TryParse(temp2, out rangesetting2.StartDistance)) { count2++; } }
                temp2 = reader.GetAttribute("EndDistance");
                if (temp2 != null) { if (Int32.TryParse(temp2, out rangesetting2.EndDistance)) { count2++; } }
                temp2 = reader.GetAttribute("StartDb");
                if (temp2 != null) { if (double.TryParse(temp2, numberStyle, store, out rangesetting2.StartDb)) { count2++; } }
                temp2 = reader.GetAttribute("EndDb");
                if (temp2 != null) { if (double.TryParse(temp2, numberStyle, store, out rangesetting2.EndDb)) { count2++; } }
                if (count2 == 4)
                {
                  SettingsList.Add(rangesetting2);
                }
                break;
              case "RANGE_3":
                var rangesetting3 = new RangeSetting();
                var count3 = 0;
                var temp3 = reader.GetAttribute("StartDistance");
                if (temp3 != null) { if (Int32.TryParse(temp3, out rangesetting3.StartDistance)) { count3++; } }
                temp3 = reader.GetAttribute("EndDistance");
                if (temp3 != null) { if (Int32.TryParse(temp3, out rangesetting3.EndDistance)) { count3++; } }
                temp3 = reader.GetAttribute("StartDb");
                if (temp3 != null) { if (double.TryParse(temp3, numberStyle, store, out rangesetting3.StartDb)) { count3++; } }
                temp3 = reader.GetAttribute("EndDb");
                if (temp3 != null) { if (double.TryParse(temp3, numberStyle, store, out rangesetting3.EndDb)) { count3++; } }
                if (count3 == 4)
                {
                  SettingsList.Add(rangesetting3);
                }
                break;
              case "RANGE_4":
                var rangesetting4 = new RangeSetting();
                var count4 = 0;
                var temp4 = reader.GetAttribute("StartDistance");
                if (temp4 != null) { if (Int32.TryParse(temp4, out rangesetting4.StartDistance)) { count4++; } }
                temp4 = reader.GetAttribute("EndDistance");
                if (temp4 != null) { if (Int32.TryParse(temp4, out rangesetting4.EndDistance)) { count4++; } }
                temp4 = reader.GetAttribute("StartDb");
                if (temp4 != null) { if (double.TryParse(temp4, numberStyle, store, out rangesetting4.StartDb)) { count4++; } }
                temp4 = reader.GetAttribute("EndDb");
                if (temp4 != null) { if (double.TryParse(temp4, numberStyle, store, out rangesetting4.EndDb)) { count4++; } }
                if (count4 == 4)
                {
                  SettingsList.Add(rangesetting4);
                }
                break;
              case "RANGE_5":
                var rangesetting5 = new RangeSetting();
                var count5 = 0;
                var temp5 = reader.GetAttribute("StartDistance");
                if (temp5 != null) { if (Int32.TryParse(temp5, out rangesetting5.StartDistance)) { count5++; } }
                temp5 = reader.GetAttribute("EndDistance");
                if (temp5 != null) { if (Int32.TryParse(temp5, out rangesetting5.EndDistance)) { count5++; } }
                temp5 = reader.GetAttribute("StartDb");
                if (temp5 != null) { if (double.TryParse(temp5, numberStyle, store, out rangesetting5.StartDb)) { count5++; } }
                temp5 = reader.GetAttribute("EndDb");
                if (temp5 != null) { if (double.TryParse(temp5, numberStyle, store, out rangesetting5.EndDb)) { count5++; } }
                if (count5 == 4)
                {
                  SettingsList.Add(rangesetting5);
                }
                break;
              case "RANGE_6":
                var rangesetting6 = new RangeSetting();
                var count6 = 0;
                var temp6 = reader.GetAttribute("StartDistance");
                if (temp6 != null) { if (Int32.TryParse(temp6, out rangesetting6.StartDistance)) { count6++; } }
                temp6 = reader.GetAttribute("EndDistance");
                if (temp6 != null) { if (Int32.TryParse(temp6, out rangesetting6.EndDistance)) { count6++; } }
                temp6 = reader.GetAttribute("StartDb");
                if (temp6 != null) { if (double.TryParse(temp6, numberStyle, store, out rangesetting6.StartDb)) { count6++; } }
                temp6 = reader.GetAttribute("EndDb");
                if (temp6 != null) { if (double.TryParse(temp6, numberStyle, store, out rangesetting6.EndDb)) { count6++; } }
                if (count6 == 4)
                {
                  SettingsList.Add(rangesetting6);
                }
                break;
              case "RANGE_7":
                var rangesetting7 = new RangeSetting();
                var count7 = 0;
                var temp7 = reader.GetAttribute("StartDistance");
                if (temp7 != null) { if (Int32.TryParse(temp7, out rangesetting7.StartDistance)) { count7++; } }
                temp7 = reader.GetAttribute("EndDistance");
                if (temp7 != null) { if (Int32.TryParse(temp7, out rangesetting7.EndDistance)) { count7++; } }
                temp7 = reader.GetAttribute("StartDb");
                if (temp7 != null) { if (double.TryParse(temp7, numberStyle, store, out rangesetting7.StartDb)) { count7++; } }
                temp7 = reader.GetAttribute("EndDb");
                if (temp7 != null) { if (double.TryParse(temp7, numberStyle, store, out rangesetting7.EndDb)) { count7++; } }
                if (count7 == 4)
                {
                  SettingsList.Add(rangesetting7);
                }
                break;
            }

          }
          reader.Close();
        }

        catch (Exception e)
        {
          // don't load xml settings
          var modaldialog = new ModalDialog(Properties.Resources.ErrorMessage_000 + "\n" + e.Message, Properties.Resources.ErrorMessage_000);
          // A missing file or malformed XML lands here after the dialog is built. Bands parsed
          // before the error stay in SettingsList, and the constructor still completes, so the
          // view opens with fewer or no bands.
          return;
        }
      }
    }
    /// <summary>
    /// Built at the end of the view's constructor, so the file is read again each time a view is
    /// created.
    /// </summary>
    public RangeSettings Ranges { get; private set; }
    public bool UseFSPL { get; set; }
    /// <summary>
    /// Source of every scale constant used below; the loss-to-x formulas in the constructor,
    /// DragOver, PositionDevice and SetXLoss only line up because they all read these same values.
    /// </summary>
    readonly SignalPathLossSettingsMeters PathLossSettings = new SignalPathLossSettingsMeters();
    /// <summary>
    /// One tile per shown device. RebuildDeviceList and UpdateDeviceList rebuild it, and
    /// RebuildDeviceList sets it to null when there is no configuration.
    /// </summary>
    private List<TELLERAEstViewDeviceNew> _EstimateViewDevices;
    private Configuration _TheConfiguration;
    /// <summary>
    /// Raised by CallEventHandler; the constructor attaches the main window's ProcessEvent.
    /// </summary>
    public event ButtonClickDelegate EventHandler;
    public Configuration TheConfiguration { get { return _TheConfiguration; } }
    /// <summary>
    /// Static, so every instance of this view shares one hover timer; handlers are removed before
    /// being added, so an instance is attached at most once.
    /// </summary>
    static readonly System.Timers.Timer ToolTipTimer = new System.Timers.Timer();
    private Fusion_Path_Estimator.UIComponents.WPF.TELLERAMessageBox mb;

    /// <summary>
    /// Never assigned in this class, so the pan transform in HandleAreaDrag keeps an X translation
    /// of 0 and only YOffset changes.
    /// </summary>
    readonly double XOffset;
    double YOffset;

    /// <summary>
    /// Current vertical pan, accumulated by HandleAreaDrag.
    /// </summary>
    public double YOffsetPosition()
    {
      return YOffset;
    }

    /// <summary>
    /// Refreshed from EstViewArea.ActualHeight each time InvokeUpdateView runs.
    /// </summary>
    public double VisibleHeight;
    /// <summary>
    /// Nudges the scroller by 10 pixels while a point nears an edge, and does nothing when X is
    /// past 1660. Example: with VerticalOffset 200, Y 900 gives 700 &gt; 650 and scrolls to 210,
    /// while Y 240 is under 250 and scrolls to 190.
    /// </summary>
    public void YScroll(double TempYPos, double TempXPos)
    {
      if (TempXPos <= 1660)
      {
        if (TempYPos - this.TheScroller.VerticalOffset > 650)
        {
          this.TheScroller.ScrollToVerticalOffset(this.TheScroller.VerticalOffset + 10);
        }

        if (TempYPos < this.TheScroller.VerticalOffset + 50)
        {
          this.TheScroller.ScrollToVerticalOffset(this.TheScroller.VerticalOffset - 10);
        }
      }
    }
    readonly SolidColorBrush BlackBrush = new SolidColorBrush { Color = Colors.Black };
    readonly SolidColorBrush TransBrush = new SolidColorBrush { Color = Colors.Transparent };
    static Fusion_Path_Estimator.UIComponents.WPF.TELLERA_UI_PopupDialog PopupDialog;
    /// <summary>
    /// Left and Top give the scale's start x and top, while Width is used as the scale's right-edge
    /// x rather than a width (see BG's Width).
    /// </summary>
    Rect Area;
    readonly Rectangle BG;
    /// <summary>
    /// Device to scroll to after positioning, and whether to open its details; null and false by
    /// default.
    /// </summary>
    readonly CaldaTia.TELLERABasicDevice ViewDevice;
    readonly bool OpenDetails;
    /// <summary>
    /// Becomes true on the first SizeChanged, so RebuildDeviceList runs from there only once.
    /// </summary>
    bool Initialised;
    // With the 40-pixel device image a row is 140 high, the height of a path box, so the box of one
    // row does not cover the text box and plus ring of the box above.
    private const int VERTICAL_INCREMENT = 100;
    /// <summary>
    /// Builds the fixed scale before any configuration exists: the gradient band, a line for each
    /// integer loss from 0 to MAX_LOSS and the labels, then sizes the canvases and loads Ranges.
    /// The event hookup needs MainWindow.TheMainWindow to exist already.
    /// </summary>
    public TELLERAEstimateViewLinkBudget(CaldaTia.TELLERABasicDevice viewdevice = null, bool opendetails = false)
    {
      InitializeComponent();
      _EstimateViewDevices = new List<TELLERAEstViewDeviceNew>();
      AllowDrop = true;
      ViewDevice = viewdevice;
      OpenDetails = opendetails;
      // Refresh requests raised through OnRefreshViewEvent run InvokeUpdateView directly, without
      // going through the dispatcher.
      OnRefreshViewEvent += InvokeUpdateView;
      EventHandler += MainWindow.TheMainWindow.ProcessEvent;
      // Left = round(SCALE_OFFSET_LOSS + DEVICE_OFFSET) and Top = 55; the "width" is
      // round(SCALE_OFFSET_LOSS + LINK_BUDGET_LOSS * SCALE_FACTOR_LOSS + DEVICE_OFFSET) and the
      // height is 750. The 0 * SCALE_FACTOR_LOSS term is loss index 0.
      Area = new Rect(Math.Round(PathLossSettings.SCALE_OFFSET_LOSS + 0 * PathLossSettings.SCALE_FACTOR_LOSS + PathLossSettings.DEVICE_OFFSET, 0), 55, Math.Round(PathLossSettings.SCALE_OFFSET_LOSS + PathLossSettings.LINK_BUDGET_LOSS * PathLossSettings.SCALE_FACTOR_LOSS + PathLossSettings.DEVICE_OFFSET, 0), 750);
      LinearGradientBrush TheGradientBrush = new LinearGradientBrush();

      TheGradientBrush.StartPoint = new Point(0, 0);
      TheGradientBrush.EndPoint = new Point(1, 0);

      // Horizontal stops: solid green over the first 55%, blending to orange by 65%, orange up to
      // 90%, then blending to red at the right end.
      GradientStop TheGradientstop1 = new GradientStop(Colors.Green, 0);
      GradientStop TheGradientstop2 = new GradientStop(Colors.Green, 0.55);
      GradientStop TheGradientstop3 = new GradientStop(Colors.Orange, 0.65);
      GradientStop TheGradientstop4 = new GradientStop(Colors.Orange, 0.9);
      GradientStop TheGradientstop5 = new GradientStop(Colors.Red, 1);


      TheGradientBrush.GradientStops.Add(TheGradientstop1);
      TheGradientBrush.GradientStops.Add(TheGradientstop2);
      TheGradientBrush.GradientStops.Add(TheGradientstop3);
      TheGradientBrush.GradientStops.Add(TheGradientstop4);
      TheGradientBrush.GradientStops.Add(TheGradientstop5);


      // Width = Area.Width - Area.Left, so with Left 100 and Area.Width 600 the band runs 500 wide
      // from x 100 to 600. The 0.3 opacity and ZIndex -10 keep it a faint backdrop behind lines
      // and tiles.
      BG = new Rectangle()
      {
        StrokeThickness = 0,
        Fill = TheGradientBrush,
        HorizontalAlignment = HorizontalAlignment.Left,
        VerticalAlignment = VerticalAlignment.Top,
        Height = 800,
        Width = Area.Width - Area.Left,
        Opacity = 0.3,
        Margin = new Thickness(Area.Left, Area.Top, Area.Right, Area.Bottom)
      };

      Panel.SetZIndex(BG, -10);
      ScaleCanvas.Children.Add(BG);

      // Labels are in descending order. The loop walks i upward, so MAX_LOSS - i falls and meets
      // them in this order. Matching starts at 45, so with MAX_LOSS below 45 no label ever matches
      // and only thin grid lines are drawn.
      var areas = new int[] { 45, 40, 35, 30, 25, 20, 15, 10, 5, 0 };

      var j = 0;

      // Example with MAX_LOSS 50: i from 0 to 4 gives grid lines, i = 5 gives the 45dB label, i =
      // 10 gives 40dB, and so on up to i = 50 for 0dB, so higher losses sit further left.
      for (var i = 0; i <= PathLossSettings.MAX_LOSS; i++)
      {
        // After the tenth label (0dB) the loop ends; that label matches at i == MAX_LOSS, which is
        // the last index anyway.
        if (j >= areas.Length)
          break;

        if ((PathLossSettings.MAX_LOSS - i) == areas[j])
        {
          //inserting text here
          var _x = Math.Round(PathLossSettings.SCALE_OFFSET_LOSS + i * PathLossSettings.SCALE_FACTOR_LOSS + PathLossSettings.DEVICE_OFFSET, 0);

          // Labelled lines are 1 thick against 0.2 for grid lines; the 50-wide text box is centred
          // by starting it 25 left of x.
          var L = new Line()
          {
            Stroke = BlackBrush,
            StrokeThickness = 1
          };

          //Label objects dont respond to manipulation events, chine textbox to do this instead
          var t = new TextBox
          {
            FontFamily = new FontFamily("Arial"),
            FontSize = 12,
            HorizontalAlignment = HorizontalAlignment.Center,
            HorizontalContentAlignment = HorizontalAlignment.Center,
            Width = 50,
            BorderThickness = new Thickness(0),
            Text = areas[j++] + "dB",
            Margin = new Thickness(_x - 25, 40, _x + 25, 50),
            Foreground = BlackBrush,
            Background = TransBrush
          };


          L.X1 = _x;
          L.X2 = _x;
          L.Y1 = 55;
          // Lines run from the top of the scale area (55) to the bottom of the 800-high band.
          L.Y2 = BG.Height;

          Panel.SetZIndex(L, -1);

          ScaleCanvas.Children.Add(L);
          ScaleCanvas.Children.Add(t);
        }
        else
        {
          AddGridLine(i);
        }
      }

      // The view box matches the main window's work area; SizeChanged repeats this on every
      // resize.
      VB1.Width = MainWindow.Workarea_Width;
      VB1.Height = MainWindow.Workarea_Height;
      // The scroller clips to its content's width, and a canvas has none of its own: this spans the
      // scale and a device tile at its right end.
      EstCanvas.Width = Area.Width + 80;

      // Built last, after the scale is drawn; a read failure shows a dialog but does not stop
      // construction.
      this.Ranges = new RangeSettings();

    }

    /// <summary>
    /// Returns the scale canvas, not EstCanvas where the tiles are drawn.
    /// </summary>
    public Canvas GetCanvas()
    {
      return ScaleCanvas;

    }
    /// <summary>
    /// Thin line at loss index i, spanning the same vertical range as the labelled lines.
    /// </summary>
    private void AddGridLine(int i)
    {
      var L = new Line()
      {
        Stroke = BlackBrush,
        StrokeThickness = 0.2
      };

      var _x = Math.Round(PathLossSettings.SCALE_OFFSET_LOSS + i * PathLossSettings.SCALE_FACTOR_LOSS + PathLossSettings.DEVICE_OFFSET, 0);

      L.X1 = _x;
      L.X2 = _x;
      L.Y1 = 55;
      L.Y2 = BG.Height;

      Panel.SetZIndex(L, -1);

      ScaleCanvas.Children.Add(L);
    }
    #region Event Handlers
    /// <summary>
    /// Forwards a menu event to subscribers; nothing happens when none are attached.
    /// </summary>
    public void CallEventHandler(MenuStructure.MenuEvents TheEvent)
    {
      if (EventHandler != null)
      {
        EventHandler(TheEvent);
      }
    }
    /// <summary>
    /// Detaches from static and configuration events, then strips all tiles, connectors and path
    /// views from EstCanvas and disposes the tiles. _TheConfiguration is used without a null check,
    /// so SetConfiguration must have run first. The static OnPathLossChange and timer events would
    /// otherwise still reference this instance after the view closes.
    /// </summary>
    public override void Dispose(bool disposing)
    {
      DecoupleFromProject();

      TELLERAEstViewDeviceNew.OnPathLossChange -= SetXLoss;
      _TheConfiguration.onDeleteSelectedDevicesRequested -= DeleteSelectedDevices;
      _TheConfiguration.onDeviceUpdateRequired -= DeviceEditorUpdatedCallback;
      _TheConfiguration.onChangeEvent -= TheProject_onChangeEvent;
      ToolTipTimer.Elapsed -= ToolTipTimer_Elapsed;

      // Iterates a copy, since the list changes inside the loop. Each tile's connector and path
      // view leave the canvas with it, and any open path-loss widget is asked to close.
      foreach (var evd in _EstimateViewDevices.ToList().Select(pvd => pvd))
      {
        EstCanvas.Children.Remove(evd.econnector);
        EstCanvas.Children.Remove(evd.PathViewer);
        if (evd.PathViewer.PathLossWidget != null)
          evd.PathViewer.PathLossWidget.CloseRequest();

        _EstimateViewDevices.Remove(evd);
        EstCanvas.Children.Remove(evd);
        evd.Dispose();
      }

      var tempList = new List<UIElement>();

      // This second pass, by full type name, catches views still on the canvas that the list no
      // longer held. They are gathered first because Children cannot change while it is
      // enumerated; only tiles are disposed, the rest are just removed.
      foreach (var element in EstCanvas.Children)
      {
        var type = element.GetType().ToString();

        if (type == "Fusion_Path_Estimator.TELLERAEstViewDeviceNew" ||
            type == "Fusion_Path_Estimator.EstConnector"|| type == "Fusion_Path_Estimator.UIComponents.WPF.TELLERA_UI_DBView" ||
            type == "Fusion_Path_Estimator.UIComponents.WPF.TELLERA_UI_PathView")
        {
          tempList.Add(element as UIElement);
        }
      }
      foreach (UIElement element in tempList)
      {
        EstCanvas.Children.Remove(element);
        var type = element.GetType().ToString();

        switch (type)
        {
          case "Fusion_Path_Estimator.TELLERAEstViewDeviceNew":
            {
              var TempdeviceDrawing = (TELLERAEstViewDeviceNew)element;
              TempdeviceDrawing.Dispose();
              break;
            }

          case "Fusion_Path_Estimator.EstConnector":
            break;

          case "Fusion_Path_Estimator.UIComponents.WPF.TELLERA_UI_DBView":
            break;
        }
      }
      base.Dispose(disposing);
    }

    #endregion

    #region Update View Methods


    /// <summary>
    /// Queues a relink on the UI thread via the dispatcher and returns before it runs, so it can be
    /// called from other threads.
    /// </summary>
    public void UpdateLinks()
    {
      Dispatcher.BeginInvoke(new UpdateEstLinksDelegate(InvokeUpdateLinks));
    }
    private void InvokeUpdateLinks()
    {
      RefreshLinks(false);
    }



    /// <summary>
    /// Queues InvokeUpdateView the same way UpdateLinks queues a relink.
    /// </summary>
    public void UpdateView()
    {
      Dispatcher.BeginInvoke(new UpdateViewDelegate(InvokeUpdateView));
    }

    //helper function to create new popup window -- need for dev move
    private static void UpdatePopup(TELLERAEstViewDeviceNew _theDevice, Fusion_Path_Estimator.UIComponents.WPF.TELLERA_UI_PopupDialog.PopupDialogType _popuptype)
    {
      // Replaces the static PopupDialog and shows it in the shared MainWindow.HelpPopup at the
      // mouse with zero offsets; the popup object is created once and then reused.
      PopupDialog = new Fusion_Path_Estimator.UIComponents.WPF.TELLERA_UI_PopupDialog(_theDevice.Device, _popuptype);


      if (MainWindow.HelpPopup == null)
      {
        MainWindow.HelpPopup = new System.Windows.Controls.Primitives.Popup();
      }

      MainWindow.HelpPopup.AllowsTransparency = true;
      MainWindow.HelpPopup.Child = PopupDialog;
      MainWindow.HelpPopup.Placement = System.Windows.Controls.Primitives.PlacementMode.Mouse;
      MainWindow.HelpPopup.VerticalOffset = 0;
      MainWindow.HelpPopup.HorizontalOffset = 0;
      MainWindow.HelpPopup.PlacementTarget = _theDevice;
      MainWindow.HelpPopup.IsOpen = true;

    }

    /// <summary>
    /// Runs on the UI thread: refreshes each tile's visuals, then records the visible height.
    /// </summary>
    private void InvokeUpdateView()
    {
      foreach (var devDraw in _EstimateViewDevices)
      {
        devDraw.UpdateVisuals();
      }
      VisibleHeight = EstViewArea.ActualHeight;
    }

    /// <summary>
    /// Queues UpdateDeviceList, which recreates every tile from the configuration.
    /// </summary>
    public void UpdateDevices()
    {
      Dispatcher.BeginInvoke(new UpdateDevicesDelegate(UpdateDeviceList));
    }


    /// <summary>
    /// The live list itself, not a copy.
    /// </summary>
    public IEnumerable<TELLERAEstViewDeviceNew> Devices { get { return _EstimateViewDevices; } }
    #endregion Update View Methods


    #region Setup/Update Project Methods

    /// <summary>
    /// Attaches to the configuration's events and to SizeChanged. The tiles are built not here but
    /// on the first SizeChanged, once the control has a size that PositionDevices accepts. The
    /// range disclaimer is shown while the main window's ShowDisclaimer is set.
    /// </summary>
    public override void SetConfiguration(Project RequiredProject, Configuration RequiredConfiguration)
    {
      DecoupleFromProject();

      _TheConfiguration = RequiredConfiguration;
      _TheConfiguration.onDeviceUpdateRequired += DeviceEditorUpdatedCallback;
      _TheConfiguration.onChangeEvent += TheProject_onChangeEvent;
      _TheConfiguration.onDeleteSelectedDevicesRequested += DeleteSelectedDevices;

      this.SizeChanged += TELLERAEstimateView_SizeChanged;

      if (MainWindow.TheMainWindow.ShowDisclaimer)
      {
        mb = new Fusion_Path_Estimator.UIComponents.WPF.TELLERAMessageBox(Properties.Resources.MessageRangeDisclaimerText, Fusion_Path_Estimator.UIComponents.WPF.TELLERAMessageBox.MessageBoxButtons.OK, Properties.Resources.MessageRangeDisclaimer, true);
        mb.OnClick += Mb_OnClick;
      }
    }

    /// <summary>
    /// Only OK with the don't-show box ticked turns the disclaimer off for later views; any other
    /// result leaves it on.
    /// </summary>
    private void Mb_OnClick(Fusion_Path_Estimator.UIComponents.WPF.TELLERAMessageBox.DialogResult Result)
    {
      if (Result == Fusion_Path_Estimator.UIComponents.WPF.TELLERAMessageBox.DialogResult.OK && mb != null)
      {
        if (mb.DontShowCheckBox.IsChecked.GetValueOrDefault()) //Dont show again
        {
          MainWindow.TheMainWindow.ShowDisclaimer = false;
        }
      }
    }

    /// <summary>
    /// The first firing builds the tiles and sets Initialised, so later resizes skip the rebuild;
    /// every firing resizes VB1.
    /// </summary>
    private void TELLERAEstimateView_SizeChanged(object sender, SizeChangedEventArgs e)
    {
      if (!Initialised)
      {
        RebuildDeviceList();
        Initialised = true;
      }
      VB1.Width = MainWindow.Workarea_Width;
      VB1.Height = MainWindow.Workarea_Height;
    }






    /// <summary>
    /// Tracks a drag over EstCanvas. For a tile it moves only the temporary anchor, clamped along
    /// the loss scale; for an image it records the drop point for the add-devices menu. Other data
    /// is ignored.
    /// </summary>
    private void EstWorkArea_DragOver(object sender, DragEventArgs e)
    {
      object draggedObject = e.Data.GetData("Object"); // item being dragged
      if (draggedObject != null)
      {
        Point ClientPt = e.GetPosition(EstCanvas); // mouse position on client area
        //We should only get to here if the dragged object is a Device - ignore icons etc...
        draggedObject = e.Data.GetData("Object"); // item being dragged
        // Exact type match, so subclasses of the tile type are not handled.
        if (draggedObject.GetType() == typeof(TELLERAEstViewDeviceNew)) // if what we're moving is a device
        {
          TELLERAEstViewDeviceNew aDevice = (TELLERAEstViewDeviceNew)draggedObject; // get Device from the drag data
          // PosOffset is where inside the tile the drag began, and subtracting it keeps that grab
          // point under the mouse. Only X is clamped, between the MIN_LOSS and MAX_LOSS positions
          // (SCALE_OFFSET_LOSS + loss * SCALE_FACTOR_LOSS); Y is free.
          var DropPos = (Point)e.Data.GetData("PosOffset"); // DropPos is point where you clicked on dragged device
          ClientPt.X -= DropPos.X; // take offset into account
          ClientPt.Y -= DropPos.Y;
          ClientPt.X = Math.Max(ClientPt.X, PathLossSettings.SCALE_OFFSET_LOSS + (PathLossSettings.MIN_LOSS * PathLossSettings.SCALE_FACTOR_LOSS));
          ClientPt.X = Math.Min(ClientPt.X, PathLossSettings.SCALE_OFFSET_LOSS + PathLossSettings.MAX_LOSS * PathLossSettings.SCALE_FACTOR_LOSS);
          aDevice.TempAnchorPoint = ClientPt; // update icon position - 
                                              // we dont update the underlying design yet as we havent actually 
                                              // had a DROP action - eg we may pass back over the main design form
        }
        else if (draggedObject.GetType() == typeof(System.Windows.Controls.Image))
        {
          // The unadjusted mouse point on EstCanvas; no PosOffset is read for images.
          MainWindow.TheMainWindow.AddDevicesMenu.DropPositionOnCanvas = ClientPt;
        }
      }
    }

    static void DecoupleFromProject()
    {
    }

    /// <summary>
    /// Tears down every tile and any leftover connector or path view, then recreates tiles for all
    /// devices from GetAllDevices(true), links children to parents and positions them. With no
    /// configuration nothing happens. With no size yet it stops after the teardown, leaving the
    /// list empty.
    /// </summary>
    private void UpdateDeviceList()
    {
      if (_TheConfiguration != null)
      {
        // Copy, so tiles can be removed from the list inside the loop.
        var tempList = _EstimateViewDevices.ToList();

        var children = new List<UIElement>();

        foreach (var evd in tempList)
        {
          EstCanvas.Children.Remove(evd.econnector);
          _EstimateViewDevices.Remove(evd);
          EstCanvas.Children.Remove(evd);
          evd.Dispose();
        }
        // Leftovers are found by full type name and collected first, because Children cannot
        // change during enumeration.
        foreach (var element in EstCanvas.Children)
        {
          var type = element.GetType().ToString();

          if (type == "Fusion_Path_Estimator.TELLERAEstViewDeviceNew" ||
            type == "Fusion_Path_Estimator.EstConnector" ||
            type == "Fusion_Path_Estimator.UIComponents.WPF.TELLERA_UI_PathView" || type == "Fusion_Path_Estimator.UIComponents.WPF.TELLERA_UI_PathView2"
        )
          {
            children.Add(element as UIElement);
          }
        }
        foreach (UIElement element in children)
        {
          EstCanvas.Children.Remove(element);
          var type = element.GetType().ToString();

          switch (type)
          {
            case "Fusion_Path_Estimator.TELLERAEstViewDeviceNew":
              var TempdeviceDrawing = (TELLERAEstViewDeviceNew)element;
              TempdeviceDrawing.Dispose();
              break;

            case "Fusion_Path_Estimator.EstConnector":
              break;

            case "Fusion_Path_Estimator.UIComponents.WPF.TELLERA_UI_PathView":
              break;
          }
        }

        if (RenderSize.Height == 0 || RenderSize.Width == 0)
        {
          return;
        }

        // The list is empty by now, so the filter acts only within this pass. The query is lazy
        // and AddRange adds item by item, so a device returned twice gets only its first tile.
        var newDevices =
            _TheConfiguration.GetAllDevices(true)
            .Where(dev => !_EstimateViewDevices.Any(pvd => pvd.Device == dev));

        _EstimateViewDevices.AddRange(
          newDevices.Select(
            dev => TELLERAEstViewDeviceNew.EstCreateFromDevice(this, EstCanvas, dev, null, EstDevice_OnSelect, EstDevice_OnEnter,
              EstDevice_OnExit, MainWindow.TheMainWindow.ViewSettings)));

        // Removing before adding leaves the static drop event holding the main window's handler
        // once, however often the list is rebuilt.
        TELLERAEstViewDeviceNew.DropEventHandler -= MainWindow.TheMainWindow.ProcessEvent;
        TELLERAEstViewDeviceNew.DropEventHandler += MainWindow.TheMainWindow.ProcessEvent;

        // All tiles must exist before linking, since a child looks up its parent's tile by device.
        foreach (var devDraw in _EstimateViewDevices)
        {
          LinkEVD(devDraw);
        }

        PositionDevices();
      }

    }

    #region Link viewmodels together for visualisations
    /// <summary>
    /// For a device whose parent has a tile, replaces the connector and binds it and the path view
    /// to both anchors, so they follow either tile as it moves. The child's PathLoss is bound from
    /// the path view, which is how loss feeds tile position. Either way the tile is moved to the
    /// end of EstCanvas.Children, and the same tile is returned for use in Select.
    /// </summary>
    private TELLERAEstViewDeviceNew LinkEVD(TELLERAEstViewDeviceNew evd)
    {
      CaldaTia.TELLERABasicDevice parent = evd.Device.GetParentDevice();
      if (parent != null)
      {
        TELLERAEstViewDeviceNew parentEVM = this.GetEVDFromDevice(parent);
        if (parentEVM != null)
        {
          if (evd.econnector != null)
          {
            EstCanvas.Children.Remove(evd.econnector);
            evd.econnector = null;
          }
          // The old connector was taken off the canvas first, so repeated relinks don't stack
          // lines.
          evd.econnector = new EstConnector(this, false);
          //Link to parent
          Binding myStartBinding = new Binding
          {
            Path = new PropertyPath(TELLERAEstViewDeviceNew.AnchorPointProperty),
            Source = evd
          };
          // The connector runs from the parent's anchor (StartPoint, bound below) to this tile's
          // anchor (EndPoint).
          evd.econnector.SetBinding(EstConnector.EndPointProperty, myStartBinding);

          myStartBinding = new Binding
          {
            Path = new PropertyPath(TELLERAEstViewDeviceNew.AnchorPointProperty),
            Source = parentEVM
          };

          //sets the connection power between the two PLOSS values
          evd.econnector.SetBinding(EstConnector.SignalStatusProperty, new Binding
          {
            Path = new PropertyPath(Fusion_Path_Estimator.UIComponents.WPF.TELLERA_UI_PathView2.EstSignalStatusProperty),
            Source = evd.PathViewer
            ,
          });



          evd.econnector.SetBinding(EstConnector.StartPointProperty, myStartBinding);

          evd.PathViewer.Visibility = Visibility.Visible;

          Binding binding2 = new Binding
          {
            Source = evd,
            Path = new PropertyPath(TELLERAEstViewDeviceNew.AnchorPointProperty)
          };
          evd.PathViewer.SetBinding(Fusion_Path_Estimator.UIComponents.WPF.TELLERA_UI_PathView2.PathViewEndPointProperty, binding2);

          binding2 = new Binding
          {
            Source = parentEVM,
            Path = new PropertyPath(TELLERAEstViewDeviceNew.AnchorPointProperty)
          };
          evd.PathViewer.SetBinding(Fusion_Path_Estimator.UIComponents.WPF.TELLERA_UI_PathView2.PathViewStartPointProperty, binding2);

          binding2 = new Binding
          {
            Source = evd,
            Path = new PropertyPath(TELLERAEstViewDeviceNew.LBAnchorPointProperty),
          };
          // PathEnd follows LBAnchorPoint, which PositionDevice sets to the stored X plus
          // DEVICE_OFFSET.
          evd.PathViewer.SetBinding(Fusion_Path_Estimator.UIComponents.WPF.TELLERA_UI_PathView2.PathEndProperty, binding2);

          //Sets the dB value on the EST box

          binding2 = new Binding
          {
            Source = evd.PathViewer,
            Path = new PropertyPath(Fusion_Path_Estimator.UIComponents.WPF.TELLERA_UI_PathView2.PathLossProperty)
          };

          // With this binding the path view is the source of the loss shown on the tile and used
          // by PositionDevice.
          evd.SetBinding(TELLERAEstViewDeviceNew.PathLossProperty, binding2);

          // Removing before adding keeps the path view from being added twice, which Children
          // would reject with an exception; an open path-loss widget is closed because the view is
          // being re-added.
          EstCanvas.Children.Remove(evd.PathViewer);
          if (evd.PathViewer.PathLossWidget != null)
            evd.PathViewer.PathLossWidget.CloseRequest();

          EstCanvas.Children.Add(evd.PathViewer);

          // The thicker stroke and ZIndex -1 keep the connector visible but under the tiles;
          // Initialise runs only once it is on the canvas.
          evd.econnector.StrokeScaleFactor = 2;
          EstCanvas.Children.Add(evd.econnector);
          Panel.SetZIndex(evd.econnector, -1);
          evd.econnector.Initialise();

        }
      }
      // Removing and re-adding puts the tile last in Children, so it draws above elements with the
      // same ZIndex that were added before it.
      EstCanvas.Children.Remove(evd);
      EstCanvas.Children.Add(evd);
      return evd;
    }
    #endregion
    /// <summary>
    /// Full rebuild from the configuration. It disposes the old tiles, creates parents from
    /// GetAllParents(false, true) with children only under expanded parents, links and positions
    /// them, and makes every tile movable. With zero devices it returns after disposing, before the
    /// list is cleared; with no configuration the list becomes null.
    /// </summary>
    private void RebuildDeviceList()
    {
      if (_EstimateViewDevices != null)
      {
        foreach (TELLERAEstViewDeviceNew evd in _EstimateViewDevices)
          evd.Dispose();
      }

      if (_TheConfiguration != null)
      {
        if (_TheConfiguration.AllDevicesCount == 0) return;

        _EstimateViewDevices.Clear();

        foreach (var parentdev in _TheConfiguration.GetAllParents(false, true))
        {
          _EstimateViewDevices.Add(TELLERAEstViewDeviceNew.EstCreateFromDevice(this, EstCanvas, parentdev, null, EstDevice_OnSelect, EstDevice_OnEnter,
            EstDevice_OnExit, MainWindow.TheMainWindow.ViewSettings));
          // Children of a collapsed parent get no tile, so no connector or path view is built for
          // them.
          if (parentdev.IsExpanded)
          {
            _EstimateViewDevices.AddRange(_TheConfiguration.GetDevicesByParent(parentdev, true).Select(
                        dev => TELLERAEstViewDeviceNew.EstCreateFromDevice(this, EstCanvas, dev, null, EstDevice_OnSelect, EstDevice_OnEnter,
                          EstDevice_OnExit, MainWindow.TheMainWindow.ViewSettings)).ToList());
          }

        }

        TELLERAEstViewDeviceNew.DropEventHandler -= MainWindow.TheMainWindow.ProcessEvent;
        TELLERAEstViewDeviceNew.DropEventHandler += MainWindow.TheMainWindow.ProcessEvent;

        // ToList makes LinkEVD run for every tile now. LinkEVD returns its argument, so the list
        // ends up with the same tiles in the same order.
        var temps = _EstimateViewDevices.Select(dev => LinkEVD(dev)).ToList();
        _EstimateViewDevices.Clear();
        _EstimateViewDevices.AddRange(temps);
        foreach (var evd in _EstimateViewDevices)
        {
          evd.ViewSettings.CanMoveDevice = true;
        }
        PositionDevices();
      }
      else
      {
        _EstimateViewDevices = null;
      }
    }
    private void TheProject_onChangeEvent()
    {

    }
    #endregion

    #region Update Device Drawings
    /// <summary>
    /// Swaps the device behind the first tile holding OldDevice (by reference) and relinks; if no
    /// tile matches, only the relink happens.
    /// </summary>
    public void DeviceEditorUpdatedCallback(CaldaTia.TELLERABasicDevice OldDevice, CaldaTia.TELLERABasicDevice NewDevice)
    {
      foreach (var PVD in Devices)
      {
        if (PVD.Device == OldDevice)
        {
          PVD.Device = NewDevice;
          break;
        }
      }
      RefreshLinks(false);
    }

    /// <summary>
    /// Relinks every tile that has a parent device. ChangeY clears y_initialised first, though
    /// PositionDevice sets Y from the layout on every pass regardless.
    /// </summary>
    public void RefreshLinks(bool ChangeY)
    {
      foreach (TELLERAEstViewDeviceNew evd in _EstimateViewDevices)
      {
        if (ChangeY)
        {
          evd.Device.EstCoords.y_initialised = false;
        }
        if (evd.Device.GetParentDevice() != null)
        {
          LinkEVD(evd);
        }
      }
    }

    /// <summary>
    /// Returns the first tile whose device IsEqualTo Dev, or null; LinkEVD and PositionDevice rely
    /// on that null for devices without a tile.
    /// </summary>
    private TELLERAEstViewDeviceNew GetEVDFromDevice(CaldaTia.TELLERABasicDevice Dev)
    {
      List<TELLERAEstViewDeviceNew> TempDevice = _EstimateViewDevices.Where(PlanViewDevice => PlanViewDevice.Device.IsEqualTo(Dev)).ToList();

      if (TempDevice.Count > 0)
        return TempDevice[0];
      return null;
    }

    #region Device Events Handler
    /// <summary>
    /// For an RLM or a plain click, a selected tile toggles off, otherwise the others are cleared
    /// and it is selected. Ctrl-click toggles a non-RLM tile alone, allowing multi-select. Clicking
    /// an RLM clears every selection, while clicking another device clears all but RLMs, so a
    /// chosen RLM stays selected.
    /// </summary>
    private void EstDevice_OnSelect(TELLERAEstViewDeviceNew ClickedDevice)
    {
      if (ClickedDevice.Device.DeviceType.Value == CaldaTia.DeviceTypeSettings.RLM) //Should never be able to multi select RLM's
      {
        if (ClickedDevice.Selected)
        {
          ClickedDevice.Selected = !ClickedDevice.Selected;
        }
        else
        {
          ClearAllSelectedDevices(ClickedDevice.Device.DeviceType.Value);
          ClickedDevice.Selected = true;

        }
      }
      else if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
      {
        ClickedDevice.Selected = !ClickedDevice.Selected;
      }
      else
      {
        if (ClickedDevice.Selected)
        {
          ClickedDevice.Selected = !ClickedDevice.Selected;
        }
        else
        {
          ClearAllSelectedDevices(ClickedDevice.Device.DeviceType.Value);
          ClickedDevice.Selected = true;

        }
      }
    }

    // ***********************************************
    // Mouse Hover event handlers
    // Responds to mouse move into a device icon
    // start the hover period timer going
    // ===============================================
    private void EstDevice_OnEnter(TELLERAEstViewDeviceNew MouseDevice)
    {
      // Static, so the popup shows the last tile hovered in any instance of this view.
      _MouseDevice = MouseDevice;
      ToolTipTimer.Elapsed -= ToolTipTimer_Elapsed;
      ToolTipTimer.Elapsed += ToolTipTimer_Elapsed;
      // Setting Interval on a running timer restarts its count, so the popup appears 1000 ms after
      // the latest entry unless OnExit stops the timer first.
      ToolTipTimer.Interval = 1000;
      ToolTipTimer.Enabled = true;

      if (_MouseDevice.Device.DeviceType.Value == CaldaTia.DeviceTypeSettings.RLM)
      {

        _MouseDevice.ToolTip = "Double-Click here to select/deselect this Radio Loop Monitor as the active RLM for adding devices.";
      }
    }

    private void EstDevice_OnExit(TELLERAEstViewDeviceNew MouseDevice)
    {
      // Stops a pending popup and closes the shared one; _MouseDevice is left pointing at the tile
      // just exited.
      _MouseDevice = MouseDevice;
      ToolTipTimer.Enabled = false;
      if (MainWindow.HelpPopup != null)
        MainWindow.HelpPopup.IsOpen = false;
    }

    // used by timer event to delaying creation of DC popup until  Tooltiptime elapsed
    // ran within main window dispatcher thread
    private static TELLERAEstViewDeviceNew _MouseDevice;
    void ToolTipTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
    {
      // System.Timers.Timer raises Elapsed on a thread-pool thread, so the popup is built through
      // the dispatcher; disabling the timer first makes each hover fire once.
      ToolTipTimer.Enabled = false;

      Dispatcher.BeginInvoke(new UpdatePopupDelegate(InvokeUpdateInfoPopup), _MouseDevice,
          Fusion_Path_Estimator.UIComponents.WPF.TELLERA_UI_PopupDialog.PopupDialogType.Info);
    }
    #endregion
    //Helper function to create new popup window -- need for dev move
    public delegate void UpdatePopupDelegate(TELLERAEstViewDeviceNew _theDevice, Fusion_Path_Estimator.UIComponents.WPF.TELLERA_UI_PopupDialog.PopupDialogType _popuptype);
    public delegate void UpdatePopupDelegateE(TELLERAEstViewDeviceNew _theDevice, Fusion_Path_Estimator.UIComponents.WPF.TELLERA_UI_PopupDialog.PopupDialogType _popuptype, CaldaTia.DeviceTypeSettings configtype);
    public delegate void ButtonClickDelegate(MenuStructure.MenuEvents TheEvent);
    public delegate void UpdateDevicesDelegate();
    public delegate void UpdateEstLinksDelegate();
    public delegate void UpdateViewDelegate();

    /// <summary>
    /// Replaces the static PopupDialog and shows it in the shared HelpPopup, targeting the hovered
    /// tile. Placement and offsets are not set here, so the popup keeps whatever values the shared
    /// HelpPopup last had. A null tile or device does nothing.
    /// </summary>
    void InvokeUpdateInfoPopup(TELLERAEstViewDeviceNew _theEVDevice, Fusion_Path_Estimator.UIComponents.WPF.TELLERA_UI_PopupDialog.PopupDialogType _popuptype)
    {
      if (_theEVDevice != null)
      {
        if (_theEVDevice.Device != null)
        {
          if (PopupDialog != null)
          {
            // The static Dispose on the dialog type is called before the old reference is dropped.
            Fusion_Path_Estimator.UIComponents.WPF.TELLERA_UI_PopupDialog.Dispose();
            PopupDialog = null;
          }
          PopupDialog = new Fusion_Path_Estimator.UIComponents.WPF.TELLERA_UI_PopupDialog(_theEVDevice.Device, _popuptype);


          if (MainWindow.HelpPopup == null)
          {
            MainWindow.HelpPopup = new System.Windows.Controls.Primitives.Popup();
          }

          MainWindow.HelpPopup.AllowsTransparency = true;
          MainWindow.HelpPopup.Child = PopupDialog;
          MainWindow.HelpPopup.PlacementTarget = _theEVDevice;
          MainWindow.HelpPopup.IsOpen = true;
        }
      }
    }


    /// <summary>
    /// Deletes the configuration's selected non-parent devices after a Yes; the model's Selected
    /// flag decides, not the tile's. With none selected no prompt is shown, and every path returns
    /// ERROR_OK.
    /// </summary>
    public TELLERAException DeleteSelectedDevices()
    {
      var selectedDevices = TheConfiguration.GetDevicesExcludingParents().Where(dev => dev.Selected).ToList();
      if (selectedDevices.Count > 0)
      {
        if (MainWindow.TheMainWindow.GetUserResponse(Properties.Resources.DeleteAllDevicesConfirmation, Properties.Resources.MessageBox_Confirmation, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
        {
          UiServices.SetBusyState();
          foreach (var dev in selectedDevices)
          {
            TheConfiguration.DeleteDevice(dev, false);
          }

        }
        else { return ResultCode.ERROR_OK; }
      }

      return ResultCode.ERROR_OK;
    }



    /// <summary>
    /// None or RLM deselects every tile; any other type deselects all tiles except RLMs.
    /// </summary>
    public void ClearAllSelectedDevices(DeviceTypeSettings clicked = CaldaTia.DeviceTypeSettings.None)
    {
      if (clicked == CaldaTia.DeviceTypeSettings.None || clicked == CaldaTia.DeviceTypeSettings.RLM) //Clear All
      {
        foreach (var evd in Devices)
          evd.Selected = false;
      }
      else
      {
        foreach (TELLERAEstViewDeviceNew evd in Devices)
          if (evd.Device.DeviceType.Value != CaldaTia.DeviceTypeSettings.RLM)
            evd.Selected = false;
      }
    }

    #endregion

    /// <summary>
    /// Stacks parents by loop address, each followed by its children. Y grows by image height plus
    /// VERTICAL_INCREMENT, so with 40-pixel images rows fall at 10, 150 and 290. After a non-RLM
    /// parent, X resets to the MIN_LOSS position for its children. An RLM parent leaves X as it
    /// was.
    /// </summary>
    private void PositionDevices()
    {
      // Before layout RenderSize is zero and nothing is placed; the first SizeChanged calls
      // RebuildDeviceList, which reaches this point with a size.
      if (RenderSize.Height == 0 || RenderSize.Width == 0)
      {
        return;
      }
      Point placement = new Point
      {
        X = 10,
        Y = 10
      };

      // Parents are taken in loop-address order. After each parent, a scan of the whole list
      // places its non-parent children in list order, matched by reference to the parent device.
      // Non-parent devices whose parent has no tile are not placed.
      foreach (TELLERAEstViewDeviceNew EVD in _EstimateViewDevices.OrderBy(parent => parent.Device.GetLoopAddressKey()))
      {
        if (EVD.Device.IsAParentDeviceType)
        {
          PositionDevice(EVD, ref placement);
          if (EVD.Device.DeviceType.Value != CaldaTia.DeviceTypeSettings.RLM)
            placement.X = Math.Round(PathLossSettings.SCALE_OFFSET_LOSS + PathLossSettings.MIN_LOSS * PathLossSettings.SCALE_FACTOR_LOSS, 0);

          foreach (TELLERAEstViewDeviceNew EVDchild in _EstimateViewDevices)
          {
            if (!EVDchild.Device.IsAParentDeviceType && EVDchild.Device.GetParentDevice() == EVD.Device)
            {
              PositionDevice(EVDchild, ref placement);
            }
          }
        }
      }

      // Leaves 50 pixels below the last row so the scroller can reach it.
      EstCanvas.Height = placement.Y + 50;

      //if we are viewing a specific device then scroll to it
      if (this.ViewDevice != null)
      {
        var vdevice = this._EstimateViewDevices.
          Where(evd => evd.Device.IsEqualTo(this.ViewDevice)).FirstOrDefault();

        if (vdevice != null)
        {
          // Scrolls so this rectangle of the tile is visible. With OpenDetails, an RLM opens its
          // own details and any other device opens its path view's.
          vdevice.BringIntoView(new Rect(0, 150, 500, 300));
          if (this.OpenDetails)
          {
            if (vdevice.Device.DeviceType.Value == DeviceTypeSettings.RLM)
            {
              vdevice.ScheduleOpenDetails();
            }
            else
            {
              vdevice.PathViewer.ScheduleOpenDetails();
            }
          }
        }
      }


    }

    /// <summary>
    /// Places one tile at the running placement and advances placement.Y by image height plus
    /// VERTICAL_INCREMENT. The first time, X comes from placement and is stored; after that a
    /// non-RLM tile's X follows its PathLoss and an RLM keeps its stored X. Y is always taken from
    /// placement.
    /// </summary>
    private void PositionDevice(TELLERAEstViewDeviceNew EVdevice, ref Point placement)
    {
      Point tempPlacement = new Point(placement.X, placement.Y);
      Size actualSize = EVdevice.DesiredSize;
      CaldaTia.TELLERABasicDevice parent = EVdevice.Device.GetParentDevice();


      TELLERAEstViewDeviceNew PLdevice = this.GetEVDFromDevice(parent);
      // Removing before adding leaves one subscription of this instance on the static event.
      TELLERAEstViewDeviceNew.OnPathLossChange -= SetXLoss;
      TELLERAEstViewDeviceNew.OnPathLossChange += SetXLoss;

      // At the origin the tile is left unplaced, its coordinate flags are cleared and placement.Y
      // does not advance.
      if (tempPlacement.X == 0 && tempPlacement.Y == 0)
      {
        EVdevice.Device.EstCoords.PointInitialized = false;
        EVdevice.Device.EstCoords.x_initialised = false;
        EVdevice.Device.EstCoords.y_initialised = false;
        return;
      }
      else
      {
        if (EVdevice.Device.EstCoords.x_initialised)
        {
          // Built from the stored coordinates, so Y here is the value from before this pass
          // updates it below.
          EVdevice.LBAnchorPoint = new Point(EVdevice.Device.EstCoords.Xposition + PathLossSettings.DEVICE_OFFSET, EVdevice.Device.EstCoords.Yposition);
          if (EVdevice.Device.DeviceType.Value != CaldaTia.DeviceTypeSettings.RLM)
          {
            // Higher loss sits further left. Example with SCALE_OFFSET_LOSS 100, SCALE_FACTOR_LOSS
            // 10 and MAX_LOSS 50: loss 20 gives 100 + 30 * 10 = 400, and loss 60 gives 0, which is
            // raised to 100. Unlike SetXLoss, there is no upper clamp here.
            double posLeft = PathLossSettings.SCALE_OFFSET_LOSS + (PathLossSettings.MAX_LOSS - EVdevice.PathLoss) * PathLossSettings.SCALE_FACTOR_LOSS;

            if (posLeft < PathLossSettings.SCALE_OFFSET_LOSS) posLeft = PathLossSettings.SCALE_OFFSET_LOSS;

            Canvas.SetLeft(EVdevice, posLeft);
          }
          else
            Canvas.SetLeft(EVdevice, EVdevice.Device.EstCoords.Xposition);
        }
        else
        {

          EVdevice.Device.EstCoords.Xposition = tempPlacement.X;
          Canvas.SetLeft(EVdevice, EVdevice.Device.EstCoords.Xposition);
          EVdevice.Device.EstCoords.x_initialised = true;
        }

        EVdevice.Device.EstCoords.Yposition = tempPlacement.Y;
        Canvas.SetTop(EVdevice, EVdevice.Device.EstCoords.Yposition);
        EVdevice.Device.EstCoords.y_initialised = true;
      }

      placement.Y += EVdevice.DeviceImage.Height + VERTICAL_INCREMENT;
    }

    /// <summary>
    /// Handler for the static OnPathLossChange: moves a tile to the x for its loss, clamped at both
    /// ends. With the numbers above, loss -5 gives 650 and is cut to 100 + 50 * 10 = 600. Only the
    /// canvas position changes; EstCoords are not touched.
    /// </summary>
    public void SetXLoss(TELLERAEstViewDeviceNew dev, double loss)
    {
      double posLeft = PathLossSettings.SCALE_OFFSET_LOSS + (PathLossSettings.MAX_LOSS - loss) * PathLossSettings.SCALE_FACTOR_LOSS;

      if (posLeft < PathLossSettings.SCALE_OFFSET_LOSS) posLeft = PathLossSettings.SCALE_OFFSET_LOSS;
      if (posLeft > PathLossSettings.SCALE_OFFSET_LOSS + PathLossSettings.MAX_LOSS * PathLossSettings.SCALE_FACTOR_LOSS) posLeft = PathLossSettings.SCALE_OFFSET_LOSS + PathLossSettings.MAX_LOSS * PathLossSettings.SCALE_FACTOR_LOSS;

      Canvas.SetLeft(dev, posLeft);

    }

    /// <summary>
    /// RebuildDeviceList disposes and recreates the tiles. UpdateDeviceList, called directly rather
    /// than queued, then removes those and recreates tiles for all devices.
    /// </summary>
    public void DeviceParentChanged()
    {
      RebuildDeviceList();
      this.UpdateDeviceList();
    }

    /// <summary>
    /// Pans EstCanvas vertically by Y; X is not used, and the translation accumulates across calls.
    /// </summary>
    public override void HandleAreaDrag(int X, int Y)
    {
      YOffset += Y;
      EstCanvas.RenderTransform = new MatrixTransform(1, 0, 0, 1, XOffset, YOffset);
    }

    private void EstViewArea_ManipulationDelta(object sender, ManipulationDeltaEventArgs e)
    {
      var MyPos = Mouse.GetPosition(EstViewArea);
      double MyScale = e.DeltaManipulation.Scale.X;
      if (Math.Abs(e.DeltaManipulation.Scale.Y) > Math.Abs(MyScale))
      {
        MyScale = e.DeltaManipulation.Scale.Y;
      }
      // The int cast truncates toward zero, so a delta of 0.8 moves nothing, and fractions are
      // lost on each event.
      HandleAreaDrag((int)e.DeltaManipulation.Translation.X, (int)e.DeltaManipulation.Translation.Y);
      e.Handled = true;
    }

    private void EstViewArea_ManipulationStarting(object sender, ManipulationStartingEventArgs e)
    {
      // Deltas are then reported in this control's coordinates.
      e.ManipulationContainer = this;
    }

    private void TheScroller_ScrollChanged(object sender, ScrollChangedEventArgs e)
    {

    }
  }
}
