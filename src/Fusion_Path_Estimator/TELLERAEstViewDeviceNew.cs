/*
 * Draws one device on an estimate canvas as a WPF control, showing its icon, a loop.address label,
 * a zone label and a selection highlight, and holding the path length and loss used by link-budget
 * estimates. EstCreateFromDevice builds an instance by asking the owner for path-loss settings
 * through reflection, attaching the caller's handlers and binding the loop, address and zone
 * properties to the device's Loop, BaseAddress and InZoneID. Property changes and setters call
 * UpdateVisuals, which queues the actual redraw on the dispatcher. Layout passes recompute
 * AnchorPoint in canvas coordinates. Dragging starts from a mouse move with a DataObject holding
 * this control, and a drop onto an RLM either swaps two devices' parents or raises a static
 * menu-event handler.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml.Linq;
using TELLERA_System;
using TELLERA_System.TELLERA_System_Structure;
using CaldaTia;
using Fusion_Path_Estimator.UIComponents.WPF;
using static UiComponentLib.UIUtilityRoutines;

namespace Fusion_Path_Estimator
{
	public partial class TELLERAEstViewDeviceNew : UserControl
	{
		public delegate void UpdateVisualsDelegate();

		/// <summary>
		/// Set from the constructor's settings argument; ADJUST_FACTOR scales the anchor X in
		/// Node_LayoutUpdated, and LINK_BUDGET may be overridden from resources.
		/// </summary>
		public SignalPathLossSettings PathLossSettings;

		public EstConnector econnector;
		/// <summary>
		/// Created in the constructor for this device and control; RecalculateLoss delegates to it
		/// and does nothing while it is null.
		/// </summary>
		public TELLERA_UI_PathView2 PathViewer;

		public object TheOwner
		{
			get { return _theOwner; }
			set { _theOwner = value; }
		}

		/// <summary>
		/// Loop, address and zone bind two-way by default, and their change callbacks queue a
		/// redraw so the labels follow the bound device.
		/// </summary>
		public static readonly DependencyProperty DeviceLoopProperty = DependencyProperty.Register("DeviceLoop", typeof(uint), typeof(TELLERAEstViewDeviceNew), new FrameworkPropertyMetadata((uint)0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnDeviceLoopChanged));
		public static readonly DependencyProperty DeviceAddressProperty = DependencyProperty.Register("DeviceAddress", typeof(uint), typeof(TELLERAEstViewDeviceNew), new FrameworkPropertyMetadata((uint)0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnDeviceAddressChanged));
		public static readonly DependencyProperty DeviceZoneProperty = DependencyProperty.Register("DeviceZone", typeof(Zone), typeof(TELLERAEstViewDeviceNew), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnDeviceZoneChanged));
		public static readonly DependencyProperty AnchorPointProperty = DependencyProperty.Register("AnchorPoint", typeof(Point), typeof(TELLERAEstViewDeviceNew), new FrameworkPropertyMetadata(new Point(0, 0), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
		public static readonly DependencyProperty LBAnchorPointProperty = DependencyProperty.Register("LBAnchorPoint", typeof(Point), typeof(TELLERAEstViewDeviceNew), new FrameworkPropertyMetadata(new Point(0, 0), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
		public static readonly DependencyProperty PathLengthProperty = DependencyProperty.Register("PathLength", typeof(Double), typeof(TELLERAEstViewDeviceNew), new FrameworkPropertyMetadata((Double)0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnPathLengthChanged));
		public static readonly DependencyProperty PathLossProperty = DependencyProperty.Register("PathLoss", typeof(Double), typeof(TELLERAEstViewDeviceNew), new FrameworkPropertyMetadata((Double)0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnPathLossChanged));
		/// <summary>
		/// Static, so one subscriber hears PathLoss changes from every instance and tells them
		/// apart by the control passed as the first argument.
		/// </summary>
		public static event PathLossChange OnPathLossChange;

		public delegate void EstDeviceClickDelegate(TELLERAEstViewDeviceNew ClickedDevice);

		public delegate void EstDeviceMouseDelegate(TELLERAEstViewDeviceNew TheDevice);

		public delegate void DropEventDelegate(MenuStructure.MenuEvents TheEvent);

		public event EstDeviceClickDelegate OnSelected;

		public event EstDeviceMouseDelegate OnMouseEnter;

		public event EstDeviceMouseDelegate OnMouseExit;

		public delegate void PathLossChange(TELLERAEstViewDeviceNew evd, double value);

		/// <summary>
		/// Raised by RLM_Drop on the main window's dispatcher when a menu event, rather than a
		/// device, is dropped on an RLM.
		/// </summary>
		public static event DropEventDelegate DropEventHandler;

		private object _theOwner;

		private TELLERABasicDevice dev;

		/// <summary>
		/// The setter accepts null and queues a redraw; InvokeUpdateVisuals skips its work when
		/// Device is null.
		/// </summary>
		public TELLERABasicDevice Device
		{
			get
			{
				return dev;
			}
			set
			{
				dev = value;
                UpdateVisuals();
            }
		}

		/// <summary>
		/// Returns an empty string rather than null when no device is attached.
		/// </summary>
		public string DeviceTypeName
		{
			get
			{
				if (Device != null)
					return Device.DeviceType.Description;
				else
					return "";
			}
		}

		bool _Selected;

		/// <summary>
		/// Mirrors the flag onto Device.Selected when a device is attached, then queues a redraw
		/// for the highlight.
		/// </summary>
		public bool Selected
		{
			get { return _Selected; }
			set
			{
				_Selected = value;
				if (Device != null)
					Device.Selected = _Selected;
				UpdateVisuals();
			}
		}

		public static Size DefaultSize { get { return new Size(154, 68); } }

		public System.Windows.Controls.Canvas TheCanvas;
		public GenericViewSettings ViewSettings;

		/// <summary>
		/// Only loads the XAML; settings, canvas, view settings and the layout handler stay unset,
		/// so Node_LayoutUpdated and dragging need the other constructor.
		/// </summary>
		public TELLERAEstViewDeviceNew()
		{
			// Required to initialize variables
			InitializeComponent();

		}

		/// <summary>
		/// Order matters: Device is assigned before PathViewer is built from TheDevice, and the
		/// DataContext is set before the bindings, which resolve their paths against the device.
		/// </summary>
		public TELLERAEstViewDeviceNew(object TheOwner, System.Windows.Controls.Canvas TheOwnerCanvas, GenericViewSettings TheViewSettings, ref TELLERABasicDevice TheDevice, SignalPathLossSettingsMeters _pathlosssettings)
		{

			// Required to initialize variables
			InitializeComponent();
			PathLossSettings = _pathlosssettings;

			double res;
			// When the resource text parses as a number (current culture), it replaces LINK_BUDGET
			// on the supplied settings; otherwise the supplied value stays.
			if (double.TryParse(Fusion_Path_Estimator.Properties.Resources.PathLossLinkBudget, out res))
			{
				PathLossSettings.LINK_BUDGET = res;
			}

			ViewSettings = TheViewSettings;
			TheCanvas = TheOwnerCanvas;
			Device = TheDevice;
			_theOwner = TheOwner;
			this.DataContext = Device;

			this.LayoutUpdated += Node_LayoutUpdated;
			PathViewer = new TELLERA_UI_PathView2(TheDevice, this);
			if (PathViewer != null)
				PathViewer.RecalculateLoss();

			this.DataContext = Device;

			// These bindings feed DeviceAddress, DeviceLoop and DeviceZone from the device; each
			// change callback refreshes the labels.
			SetBinding(DeviceAddressProperty, new Binding("BaseAddress"));
			SetBinding(DeviceLoopProperty, new Binding("Loop"));
			SetBinding(DeviceZoneProperty, new Binding("InZoneID"));
			// Only RLM devices show the details button and accept drops on their image.
			if (TheDevice.DeviceType.Value == DeviceTypeSettings.RLM)
				ShowDetails.Visibility = Visibility.Visible;
			else
				ShowDetails.Visibility = Visibility.Collapsed;
            if (Device.DeviceType.Value == DeviceTypeSettings.RLM)
                DeviceImage.AllowDrop = true;
            // Shows "-" when the device is expanded and "+" when collapsed; ShrinkExpand_Click
            // toggles the state.
            ShrinkExpand.Content = Device.IsExpanded ? "-" : "+";
            Ellipses.OnClick += Ellipses_OnClick;
        }

        /// <summary>
        /// Only detaches the layout handler so AnchorPoint stops updating; the other event
        /// subscriptions stay.
        /// </summary>
        public void Dispose()
        {
            LayoutUpdated -= Node_LayoutUpdated;
        }

		public void UpdateVisuals()
        {
            // Queues the redraw with BeginInvoke instead of running it now, so it can be called
            // from any thread and runs on the control's UI thread.
            Dispatcher.BeginInvoke(new UpdateVisualsDelegate(InvokeUpdateVisuals));
		}

        private static void PathLengthUpdated(TELLERA_UI_PathView2 pathviewer)
		{
			if (pathviewer != null)
				pathviewer.RecalculateLoss();
		}

		/// <summary>
		/// RLMs show selection with a light-blue SelectBox, other devices with DeviceShadow; labels
		/// are rebuilt on every call.
		/// </summary>
		private void InvokeUpdateVisuals()
		{
            if (Device != null)
            {
                DeviceImage.Source = Device.DeviceIcon;
                if (Device.DeviceType.Value == DeviceTypeSettings.RLM)
                {
                    SelectBox.Visibility = Selected ? Visibility.Visible : Visibility.Collapsed;
                    SelectBox.Fill = Selected ? Brushes.LightBlue : Brushes.Transparent;
                }
                else
                {
                    DeviceShadow.Visibility = Selected ? Visibility.Visible : Visibility.Collapsed;
                }

                // For example loop 2 and address 15 give "2.15".
                string dnumber = DeviceLoop.ToString() + "." + DeviceAddress.ToString();

                DeviceOverlay.Visibility = Visibility.Collapsed;
                TypeColour.Fill = Brushes.Red;
                TypeColour.Visibility = Visibility.Visible;
                AddressNumberText.Content = dnumber;
                String zonenumber = "Z";
                // The bound DeviceZone wins; while it is null the device's own InZoneID is used,
                // so a zone with ID 3 shows "Z3" either way.
                if (DeviceZone != null)
                    zonenumber += DeviceZone.ID.ToString();
                else
                    zonenumber += Device.InZoneID.ID.ToString();
                ZoneNumberText.Content = zonenumber;
                ZoneNumberText.Visibility = Visibility.Visible;


            }
		}

		/// <summary>
		/// Grab offset inside the control, recorded at drag start and later used as the custom
		/// cursor's hotspot.
		/// </summary>
		Point DragPoint;
		/// <summary>
		/// Holds an RLM's selection while a drag clears it, so it can be restored afterwards.
		/// </summary>
		bool WasSelected;
		/// <summary>
		/// Reset to null at each drag start so OnGiveFeedback builds one cursor per drag.
		/// </summary>
		private System.Windows.Input.Cursor customCursor;
		#region Mouse Event Handlers
		/// <summary>
		/// Each mouse move with the left button held starts a drag, unless ViewSettings forbids
		/// moving devices.
		/// </summary>
		private void TheGrid_MouseMove(object sender, MouseEventArgs e)
		{
			base.OnMouseMove(e);
			// Check left mouse button for drag opertion
			if (e.LeftButton == MouseButtonState.Pressed)
			{

				if (ViewSettings.CanMoveDevice == false)
					return;
				// An RLM is deselected, loses its select box and details button and narrows to 80
				// before dragging.
				if (Device.DeviceType.Value == DeviceTypeSettings.RLM)
				{
					WasSelected = Selected;
					Selected = false;
					Device.Selected = false;

					SelectBox.Visibility = Visibility.Hidden;
					ShowDetails.Visibility = Visibility.Hidden;
					TheGrid.Width = 80;
				}

				customCursor = null;

				DataObject data = new DataObject();
				DragPoint = e.GetPosition(this);

				// RLM_Drop reads the "Object" entry to find which control was dragged.
				data.SetData("PosOffset", DragPoint);
				data.SetData("Object", this);
				DragDropEffects dd;
				// DoDragDrop blocks until the drop finishes and returns the effect the target
				// chose.
				dd = DragDrop.DoDragDrop(this, data, DragDropEffects.Copy | DragDropEffects.Move);

				if (dd.HasFlag(DragDropEffects.None))
				{
					// An RLM gets back the selection saved in WasSelected, its 275 width and its
					// details button.
					if (Device.DeviceType.Value == DeviceTypeSettings.RLM)
					{
						Selected = WasSelected;
						Device.Selected = Selected;
						TheGrid.Width = 275;
						if (Selected)
							SelectBox.Visibility = Visibility.Visible;
						ShowDetails.Visibility = Visibility.Visible;
					}
				}

			}

		}

		/// <summary>
		/// Copy shows a hand and effects with neither Copy nor Move show the no-entry cursor.
		/// </summary>
		protected override void OnGiveFeedback(GiveFeedbackEventArgs e)
		{

			if (e.Effects.HasFlag(DragDropEffects.Copy))
			{
				Mouse.SetCursor(Cursors.Hand);
			}
			else if (e.Effects.HasFlag(DragDropEffects.Move))
			{
				if (customCursor == null)
				{
					// M11 of the canvas transform is its horizontal scale, so the cursor image is
					// drawn at the canvas's zoom.
					var sv = this.TheCanvas.RenderTransform.Value.M11;
					customCursor = CursorHelper.CreateCursor(e.Source as UIElement, DragPoint.X, DragPoint.Y, sv);
				}

				if (customCursor != null)
				{
					e.UseDefaultCursors = false;
					Mouse.SetCursor(customCursor);
				}

				// The owner must expose a public YScroll taking two arguments; TempAnchorPoint is
				// passed Y first, then X.
				MethodInfo yScrollMethod = TheOwner.GetType().GetMethod("YScroll");
				object[] Args = new object[2];
				Args[0] = TempAnchorPoint.Y;
				Args[1] = TempAnchorPoint.X;

				yScrollMethod.Invoke(TheOwner, Args);

			}
			else
			{
				Mouse.SetCursor(Cursors.No);
			}
			e.Handled = true;
		}
		#endregion


		#region Routed Events


		public uint DeviceLoop
		{
			get { return (uint)GetValue(DeviceLoopProperty); }
			set { SetValue(DeviceLoopProperty, value); }
		}

		/// <summary>
		/// Writes the new value back to the property and queues a redraw so the label shows it.
		/// </summary>
		static private void OnDeviceLoopChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			(sender as TELLERAEstViewDeviceNew).DeviceLoop = (uint)e.NewValue;
			(sender as TELLERAEstViewDeviceNew).UpdateVisuals();
		}

		public uint DeviceAddress
		{
			get { return (uint)GetValue(DeviceAddressProperty); }
			set { SetValue(DeviceAddressProperty, value); }
		}

		static private void OnDeviceAddressChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			(sender as TELLERAEstViewDeviceNew).DeviceAddress = (uint)e.NewValue;
			(sender as TELLERAEstViewDeviceNew).UpdateVisuals();
		}

		public Zone DeviceZone
		{
			get { return (Zone)GetValue(DeviceZoneProperty); }
			set { SetValue(DeviceZoneProperty, value); }
		}

		static private void OnDeviceZoneChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			(sender as TELLERAEstViewDeviceNew).DeviceZone = (Zone)e.NewValue;
			(sender as TELLERAEstViewDeviceNew).UpdateVisuals();
		}
		#endregion

		private Point _TempAnchorPoint;
		public Point AnchorPoint
		{
			get { return (Point)GetValue(AnchorPointProperty); }
			set
			{
				SetValue(AnchorPointProperty, value);
			}
		}

		public Point LBAnchorPoint
		{
			get { return (Point)GetValue(LBAnchorPointProperty); }
			set
			{
				SetValue(LBAnchorPointProperty, value);
			}
		}

		/// <summary>
		/// The double is cut to a whole uint, so 12.7 becomes 12; writing 12.0 back raises this
		/// callback once more, after which the value is stable, and loss is recalculated each time.
		/// </summary>
		static private void OnPathLengthChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			(sender as TELLERAEstViewDeviceNew).PathLength = (uint)(double)e.NewValue;
			(sender as TELLERAEstViewDeviceNew).RecalculateLoss();
		}

		/// <summary>
		/// Exposes the double property as a uint; the setter also copies the value to
		/// Device.EstCoords.PathLength, so a device must be attached.
		/// </summary>
		public uint PathLength
		{
			get { return (uint)(double)GetValue(PathLengthProperty); }
			set
			{
				SetValue(PathLengthProperty, (double)value);
				Device.EstCoords.PathLength = value;
			}
		}

		/// <summary>
		/// Every PathLoss change, including one from a binding, is reported through the static
		/// OnPathLossChange with this control.
		/// </summary>
		static private void OnPathLossChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			(sender as TELLERAEstViewDeviceNew).PathLoss = (Double)e.NewValue;
			OnPathLossChange?.Invoke((sender as TELLERAEstViewDeviceNew), (sender as TELLERAEstViewDeviceNew).PathLoss);
		}

		public double PathLoss
		{
			get { return (Double)GetValue(PathLossProperty); }
			set
			{
				SetValue(PathLossProperty, value);
			}
		}

		public void RecalculateLoss()
		{
			if (PathViewer != null)
				PathViewer.RecalculateLoss();
		}

		/// <summary>
		/// Plain property, not a dependency property; OnGiveFeedback passes its coordinates to the
		/// owner's YScroll during a move drag.
		/// </summary>
		public Point TempAnchorPoint
		{
			get { return _TempAnchorPoint; }
			set { _TempAnchorPoint = value; }
		}

		/// <summary>
		/// Recomputes the connection anchor after every layout pass, in canvas coordinates.
		/// </summary>
		public void Node_LayoutUpdated(Object sender, EventArgs e)
		{
			Size size = RenderSize;

			// X is (width - 210) times ADJUST_FACTOR, halved, and Y is half the height: at width
			// 275, factor 1 and height 68 the point is (32.5, 34).
			Point anchorPoint = new Point((size.Width - 210) * PathLossSettings.ADJUST_FACTOR / 2, size.Height / 2);

			try
			{
				// TransformToVisual throws when this control and the canvas share no visual
				// ancestor, for example while detached; that error is logged and AnchorPoint stays
				// unchanged.
				AnchorPoint = TransformToVisual(TheCanvas).Transform(anchorPoint);
			}
			catch (Exception ex)
			{
				Helpers.WriteErrorLog(ex, "");
			}
		}

		#region Static methods
		/// <summary>
		/// Uses the owner's GetPathLossSettings result when the owner has that method, otherwise
		/// default meter settings; the object initializer applies Selected and DataContext after
		/// the constructor runs.
		/// </summary>
		public static TELLERAEstViewDeviceNew EstCreateFromDevice(Object theOwner, System.Windows.Controls.Canvas theCanvas, TELLERABasicDevice dev, EstDeviceClickDelegate onOpen, EstDeviceClickDelegate onSelect, EstDeviceMouseDelegate onEnter, EstDeviceMouseDelegate onExit, GenericViewSettings ViewSettings)
		{
			SignalPathLossSettingsMeters sp = new SignalPathLossSettingsMeters();
			MethodInfo mi = theOwner.GetType().GetMethod("GetPathLossSettings");
			if (mi != null)
			{
				object[] parameters = { };
				sp = (SignalPathLossSettingsMeters)mi.Invoke(theOwner, parameters);
			}

      TELLERAEstViewDeviceNew newvirtualdevice = new TELLERAEstViewDeviceNew(theOwner, theCanvas, ViewSettings, ref dev, sp)
      {
        Selected = dev.Selected,
        DataContext = dev
      };

      newvirtualdevice.OnSelected += onSelect;
			newvirtualdevice.OnMouseEnter += onEnter;
			newvirtualdevice.OnMouseExit += onExit;

			if (dev.DeviceType.Value == DeviceTypeSettings.RLM)
			{
				// Removing before adding keeps at most one RLM_Drop subscription.
				newvirtualdevice.Drop -= RLM_Drop;
				newvirtualdevice.Drop += RLM_Drop;
			}
			newvirtualdevice.UpdateVisuals();

			// Points the path viewer at the stored device after construction.
			if(newvirtualdevice.PathViewer != null)
			newvirtualdevice.PathViewer.TheDevice = newvirtualdevice.dev;
		
			return newvirtualdevice;
		}
		#endregion

		#region Mouse handlers
		/// <summary>
		/// A drop onto an RLM first selects it through OnSelected if it is not selected.
		/// </summary>
		private static void RLM_Drop(object sender, DragEventArgs e)
		{
			if (sender is TELLERAEstViewDeviceNew evd)
				if (evd.Device.DeviceType.Value == DeviceTypeSettings.RLM)
				{
					if (!evd.Selected)
						evd.OnSelected?.Invoke(evd);

					if (e.Data.GetData("Object") is TELLERAEstViewDeviceNew objectBeingDragged)
					{
						if (objectBeingDragged != null)
						{
							// Dropping an RLM onto itself does nothing.
							if (objectBeingDragged.Device.IsEqualTo(evd.Device))
								return;

							// two rlms were swopped
							if (evd.TheOwner is TELLERAEstimateViewLinkBudget linkBudgetView)
							{
								// Swaps the two devices' parents, then rebuilds the whole
								// link-budget view so the tree redraws.
								linkBudgetView.TheConfiguration.SwopParent(evd.Device, objectBeingDragged.Device);
								MainWindow.TheMainWindow.EnableView(new TELLERAEstimateViewLinkBudget(null, false));
							}
							return;

						}
					}
					else if (e.Data.GetData("Event") is MenuStructure.MenuEvents Event)
						MainWindow.TheMainWindow.Dispatcher.BeginInvoke(new Action(() => DropEventHandler?.Invoke(Event)));

				}
		}

		private void TheGrid_MouseDown(object sender, MouseButtonEventArgs e)
		{

		}

		/// <summary>
		/// Touch is captured on the touched element and treated as a left-button press; the mouse
		/// handler receives null arguments.
		/// </summary>
		protected override void OnTouchDown(System.Windows.Input.TouchEventArgs e)
		{
			(e.Source as FrameworkElement).CaptureTouch(e.TouchDevice);
			this.OnMouseLeftButtonDown(null);
			e.Handled = true;
		}

		protected override void OnTouchUp(System.Windows.Input.TouchEventArgs e)
		{
			FrameworkElement f = e.Source as FrameworkElement;

			if (f == null)
				return;
			TouchPoint p = e.GetTouchPoint(f);
			Rect r = new Rect(new Point(0, 0), f.RenderSize);

			// Counts as a click only when the finger lifts inside the element it went down on.
			if (r.Contains(p.Position))
			{
				this.OnMouseLeftButtonUp(null);
			}

			f.ReleaseTouchCapture(e.TouchDevice);
			e.Handled = true;
			base.OnTouchUp(e);
		}



		private void DeviceEnabledBox_Click(object sender, RoutedEventArgs e)
		{

		}

		private void TheGrid_MouseEnter(object sender, MouseEventArgs e)
		{
			OnMouseEnter?.Invoke(this);
		}

		private void TheGrid_MouseLeave(object sender, MouseEventArgs e)
		{
			OnMouseExit?.Invoke(this);
		}

		Timer OpenDetailsTimer;
		/// <summary>
		/// Opens the details popup after 500 ms; the System.Timers.Timer fires on a worker thread,
		/// so the elapsed handler hands the click to the dispatcher. Each call creates a new timer.
		/// </summary>
		public void ScheduleOpenDetails()
		{
			OpenDetailsTimer = new Timer();
			OpenDetailsTimer.Interval = 500;
			OpenDetailsTimer.Elapsed += OpenDetailsTimer_Elapsed;
			OpenDetailsTimer.Start();
		}

		private void OpenDetailsTimer_Elapsed(object sender, ElapsedEventArgs e)
		{
			// The timer is one-shot in practice: it is stopped, unhooked and disposed before the
			// popup opens.
			Timer timer = (Timer)sender;
			timer.Stop();
			timer.Elapsed -= OpenDetailsTimer_Elapsed;
			timer.Dispose();
			this.Dispatcher.BeginInvoke(new Action(() => Ellipses_OnClick(null, null)));
		}

		TELLERA_UI_DeviceDetailsView DetailsView;

		/// <summary>
		/// Called with null arguments from the timer, so e is checked before it is marked handled.
		/// </summary>
		private void Ellipses_OnClick(object sender, MouseButtonEventArgs e)
		{

			DetailsView = new TELLERA_UI_DeviceDetailsView(this);
			DetailsView.DataContext = Device;

			DetailsView.OnCloseRequest += ClosePopup;

			DetailsView.SetBinding(TELLERA_UI_DeviceDetailsView.DeviceTypeProperty, new Binding("DeviceType"));
			DetailsView.SetBinding(TELLERA_UI_DeviceDetailsView.LoopNumberProperty, new Binding("Loop"));
			DetailsView.SetBinding(TELLERA_UI_DeviceDetailsView.LocationProperty, new Binding("Location"));
			DetailsView.SetBinding(TELLERA_UI_DeviceDetailsView.ValidLoopsProperty, new Binding("ValidLoops"));
			DetailsView.SetBinding(TELLERA_UI_DeviceDetailsView.SelectedZoneProperty, new Binding("InZoneID"));
			DetailsView.SetBinding(TELLERA_UI_DeviceDetailsView.ValidZonesProperty, new Binding("ValidZones"));
			DetailsView.SetBinding(TELLERA_UI_DeviceDetailsView.SelectedAddressProperty, new Binding("BaseAddress"));
			DetailsView.SetBinding(TELLERA_UI_DeviceDetailsView.ValidAddressesProperty, new Binding("ValidAddresses"));

			// Setting a second binding on the same property replaces the first, so zone, loop and
			// address follow this control's properties instead of the device paths above.
			DetailsView.SetBinding(TELLERA_UI_DeviceDetailsView.SelectedZoneProperty, new Binding() { Source = this, Path = new PropertyPath(DeviceZoneProperty) });
			DetailsView.SetBinding(TELLERA_UI_DeviceDetailsView.LoopNumberProperty, new Binding() { Source = this, Path = new PropertyPath(DeviceLoopProperty) });
			DetailsView.SetBinding(TELLERA_UI_DeviceDetailsView.SelectedAddressProperty, new Binding() { Source = this, Path = new PropertyPath(DeviceAddressProperty) });

			// MainWindow.DetailsViewPopup is shared by all devices, so any open details popup
			// closes before the new one opens.
			MainWindow.DetailsViewPopup.IsOpen = false;

			MainWindow.DetailsViewPopup = new Popup();
			MainWindow.DetailsViewPopup.AllowsTransparency = true;
			MainWindow.DetailsViewPopup.Child = DetailsView;
			MainWindow.DetailsViewPopup.Placement = PlacementMode.RelativePoint;
			MainWindow.DetailsViewPopup.HorizontalOffset = -100;
			MainWindow.DetailsViewPopup.VerticalOffset = 28;
			MainWindow.DetailsViewPopup.PlacementTarget = Ellipses;
			MainWindow.DetailsViewPopup.IsOpen = true;

			if (e != null)
				e.Handled = true;
		}

		/// <summary>
		/// Detaching the child and the close handler ends this popup's link to the view opened
		/// last.
		/// </summary>
		public void ClosePopup(string deviceaddress, bool reopen)
		{
			MainWindow.DetailsViewPopup.IsOpen = false;
			MainWindow.DetailsViewPopup.Child = null;
			DetailsView.OnCloseRequest -= ClosePopup;
		}

		private void UserControl_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			OnSelected?.Invoke(this);

		}

		/// <summary>
		/// Shows the busy state, toggles expansion and rebuilds the whole link-budget view to show
		/// the change.
		/// </summary>
		private void ShrinkExpand_Click(object sender, RoutedEventArgs e)
		{
			UiServices.SetBusyState();

			Device.IsExpanded = !Device.IsExpanded;
			MainWindow.TheMainWindow.EnableView(new TELLERAEstimateViewLinkBudget(null, false));

		}

		private void DeviceImage_MouseDown(object sender, MouseButtonEventArgs e)
		{
			var source = sender as System.Windows.Controls.Image;
			if (source != null)
			{
				// Selection is raised for the control that logically owns the clicked image.
				TELLERAEstViewDeviceNew evd = MainWindow.FindLogicalParent<TELLERAEstViewDeviceNew>(source);
				if (evd != null)
				{
					// RLMs return before the event is marked handled, so the click still reaches
					// other handlers.
					if (evd.Device.DeviceType.Value == DeviceTypeSettings.RLM)
						return;
					OnSelected?.Invoke(evd);
                    UpdateVisuals();
				}
				e.Handled = true;
			}
		}

		/// <summary>
		/// Selects the control when a drag passes over its image; OnSelected is raised on each
		/// DragOver while Selected stays false.
		/// </summary>
		private void DeviceImage_DragOver(object sender, DragEventArgs e)
		{
			if (!Selected)
				OnSelected?.Invoke(this);
		}
		#endregion
	}
}
