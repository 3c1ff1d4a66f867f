/*
 * Shows and edits one device's loop, address, zone, type and location text. Loop, address and zone
 * are bound to the given TELLERAEstViewDeviceNew and bind two-way by default, so choices made in
 * the combo boxes flow back to that object. Each dependency property's change callback copies the
 * new value into its control. The loop and address callbacks also raise OnCloseRequest with reopen
 * set to true, while the close button raises it with false. Key filters limit the loop box to a
 * single digit from 1 to 8 and the description box to 50 typed characters, and both boxes commit
 * their values when they lose focus.
 */
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows;
using TELLERA_System;
using TELLERA_System.TELLERA_System_Structure;
using CaldaTia;

namespace Fusion_Path_Estimator.UIComponents.WPF
{
    /// <summary>
    ///     Interaction logic for TELLERA_UI_DeviceDetailsView.xaml
    /// </summary>
    public partial class TELLERA_UI_DeviceDetailsView : UserControl
    {
        /// <summary>
        /// Carries the device address as text and whether the view should be reopened after
        /// closing.
        /// </summary>
        public delegate void OnCloseDelegate(string deviceaddress, bool reopen);

        public TELLERA_UI_DeviceDetailsView(TELLERAEstViewDeviceNew evd)
        {
            InitializeComponent();

            // These defaults apply when no main window exists, in which case physwidth scales the
            // XAML size of VB1 by 1.5.
            double screenaspectratio = 1.5;
            double physwidth = 1.5;

            // First we're going to fudge some sizing
            if (MainWindow.TheMainWindow != null)
            {
                screenaspectratio = MainWindow.TheMainWindow.ActualWidth / MainWindow.TheMainWindow.ActualHeight;
            }

            // We want to fit the box to 1/5th the screen width (1/2.5 for narrow windows)
            double ratio = VB1.Width / VB1.Height;
            if (MainWindow.TheMainWindow != null)
            {
                // Example: a 1500 by 900 window has an aspect ratio of about 1.67, which is over
                // 1.5, so the width becomes 1500 / 5 = 300. A VB1 of 400 by 200 has a ratio of 2,
                // so the height becomes 150 and the shape is kept.
                VB1.Width = MainWindow.TheMainWindow.ActualWidth / (screenaspectratio > 1.5 ? 5.0 : 2.5);
                VB1.Height = VB1.Width / ratio;
                // Check physical width ratio
                physwidth = MainWindow.TheMainWindow.ActualWidth /
                            MainWindow.TheMainWindow.NotificationArea.ActualWidth;
            }

            // Scales by the main window's width over the notification area's width. Example: 1500
            // / 1000 gives 1.5, turning 300 by 150 into 450 by 225.
            VB1.Height *= physwidth;
            VB1.Width *= physwidth;

            // Bind our values
            this.SetBinding(LoopNumberProperty,
                new Binding
                {
                    Source = evd, Path = new PropertyPath(TELLERAEstViewDeviceNew.DeviceLoopProperty)
                });
            // Like the loop binding above, these bindings take BindsTwoWayByDefault from the
            // property metadata and so are two-way. If a bound value differs from the default, its
            // change callback runs here, while OnCloseRequest still has no subscribers.
            this.SetBinding(SelectedAddressProperty,
                new Binding
                {
                    Source = evd, Path = new PropertyPath(TELLERAEstViewDeviceNew.DeviceAddressProperty)
                });
            this.SetBinding(SelectedZoneProperty,
                new Binding
                {
                    Source = evd, Path = new PropertyPath(TELLERAEstViewDeviceNew.DeviceZoneProperty)
                });
        }


        /// <summary>
        ///     Event handler for the MouseUp event of the close button.
        /// </summary>
        public void CloseDialog(object sender, MouseButtonEventArgs e)
        {
            // DeviceAddress is the decimal text kept in step with SelectedAddress.
            OnCloseRequest?.Invoke(DeviceAddress, false); // Request that we close, but don't reopen
        }

        public event OnCloseDelegate OnCloseRequest;

        //
        // Registered dependency properties for XAML Bindings
        // -----------------------------------------------
        #region OnCalc Properties

        public static readonly DependencyProperty DeviceTypeProperty =
            DependencyProperty.Register("DeviceType", typeof(DeviceTypeSetting),
                typeof(TELLERA_UI_DeviceDetailsView), new FrameworkPropertyMetadata(new DeviceTypeSetting(),
                    FrameworkPropertyMetadataOptions.AffectsRender, OnDeviceTypeChanged));

        public DeviceTypeSetting DeviceType
        {
            get => (DeviceTypeSetting)GetValue(DeviceTypeProperty);
            set => SetValue(DeviceTypeProperty, value);
        }

        /// <summary>
        /// Shows the type's Description in DeviceTypeBox. AffectsRender only triggers a redraw, so
        /// the text copy has to be done here.
        /// </summary>
        private static void OnDeviceTypeChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            TELLERA_UI_DeviceDetailsView detailsView = (TELLERA_UI_DeviceDetailsView)sender;
            detailsView.DeviceTypeBox.Text = detailsView.DeviceType.Description;
        }

        #region DeviceLoop

        public static readonly DependencyProperty LoopNumberProperty =
            DependencyProperty.Register("LoopNumber", typeof(uint),
                typeof(TELLERA_UI_DeviceDetailsView), new FrameworkPropertyMetadata((uint)0,
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnLoopNumberChanged));

        public uint LoopNumber
        {
            get => (uint)GetValue(LoopNumberProperty);
            set => SetValue(LoopNumberProperty, value);
        }

        /// <summary>
        /// Selects the new loop in LoopSelector, then asks the host to close and reopen for the
        /// same address. A loop change from the combo box, the text box or the bound device
        /// therefore each sends a reopen request.
        /// </summary>
        private static void OnLoopNumberChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            TELLERA_UI_DeviceDetailsView detailsView = (TELLERA_UI_DeviceDetailsView)sender;
            detailsView.LoopSelector.SelectedItem = detailsView.LoopNumber;
            detailsView.OnCloseRequest?.Invoke(detailsView.DeviceAddress, true);
        }

        /// <summary>
        /// The unboxing cast needs the items to be uint, which the Collection&lt;uint&gt; in
        /// ValidLoops provides. Setting LoopNumber to the value it already holds raises no
        /// callback, so reselecting the current loop sends no reopen request.
        /// </summary>
        private void LoopSelector_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is ComboBox combo && combo.Name == "LoopSelector" && e.AddedItems.Count > 0)
            {
                LoopNumber = (uint)e.AddedItems[0];
                LoopSelector.SelectedItem = LoopNumber;
            }
        }

        /// <summary>
        /// Has no CLR setter, so it is filled only through SetValue or a binding. Only replacing
        /// the collection instance reaches the callback, because Collection&lt;T&gt; raises no
        /// change notifications.
        /// </summary>
        public static readonly DependencyProperty ValidLoopsProperty =
            DependencyProperty.Register("ValidLoops", typeof(Collection<uint>), typeof(TELLERA_UI_DeviceDetailsView),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None,
                    OnValidLoopsChanged));

        public Collection<uint> ValidLoops => (Collection<uint>)GetValue(ValidLoopsProperty);

        private static void OnValidLoopsChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ((TELLERA_UI_DeviceDetailsView)sender).LoopSelector.ItemsSource =
                ((TELLERA_UI_DeviceDetailsView)sender).ValidLoops;
        }

        #endregion

        #region DeviceZone

        public static readonly DependencyProperty SelectedZoneProperty =
            DependencyProperty.Register("SelectedZone", typeof(Zone), typeof(TELLERA_UI_DeviceDetailsView),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    OnSelectedZoneChanged));

        public Zone SelectedZone
        {
            get => (Zone)GetValue(SelectedZoneProperty);
            set => SetValue(SelectedZoneProperty, value);
        }

        /// <summary>
        /// Unlike loop and address, a zone change only updates the selector and sends no reopen
        /// request.
        /// </summary>
        private static void OnSelectedZoneChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ((TELLERA_UI_DeviceDetailsView)sender).ZoneSelector.SelectedItem = ((TELLERA_UI_DeviceDetailsView)sender).SelectedZone;
        }

        /// <summary>
        /// An empty AddedItems, as when the selection is cleared, leaves SelectedZone unchanged.
        /// </summary>
        private void ZoneSelector_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is ComboBox combo && combo.Name == "ZoneSelector" && e.AddedItems.Count > 0)
            {
                SelectedZone = (Zone)e.AddedItems[0];
            }
        }

        public static readonly DependencyProperty ValidZonesProperty =
            DependencyProperty.Register("ValidZones", typeof(Collection<Zone>), typeof(TELLERA_UI_DeviceDetailsView),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None,
                    OnValidZonesChanged));

        public Collection<Zone> ValidZones => (Collection<Zone>)GetValue(ValidZonesProperty);

        private static void OnValidZonesChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ((TELLERA_UI_DeviceDetailsView)sender).ZoneSelector.ItemsSource =
                ((TELLERA_UI_DeviceDetailsView)sender).ValidZones;
        }

        #endregion

        #region DeviceAddress

        public static readonly DependencyProperty SelectedAddressProperty =
            DependencyProperty.Register("SelectedAddress", typeof(uint),
                typeof(TELLERA_UI_DeviceDetailsView), new FrameworkPropertyMetadata((uint)0,
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedAddressChanged));

        public uint SelectedAddress
        {
            get => (uint)GetValue(SelectedAddressProperty);
            set => SetValue(SelectedAddressProperty, value);
        }

        /// <summary>
        /// Example: address 12 selects 12 in AddressSelector and sets DeviceAddress to "12", which
        /// OnDeviceAddressChanged copies into AddressText. It then raises OnCloseRequest("12",
        /// true). DeviceAddress is updated before the event, so the handler receives the new
        /// address.
        /// </summary>
        private static void OnSelectedAddressChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            TELLERA_UI_DeviceDetailsView detailsView = (TELLERA_UI_DeviceDetailsView)sender;
            detailsView.AddressSelector.SelectedItem = detailsView.SelectedAddress;
            detailsView.DeviceAddress = detailsView.SelectedAddress.ToString();
            detailsView.OnCloseRequest?.Invoke(detailsView.DeviceAddress, true);
        }

        private void AddressSelector_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is ComboBox combo && combo.Name == "AddressSelector" && e.AddedItems.Count > 0)
            {
                SelectedAddress = (uint)e.AddedItems[0];
            }
        }

        /// <summary>
        /// Holds the decimal text of SelectedAddress, and is the value that OnCloseRequest passes
        /// to its handlers.
        /// </summary>
        public static readonly DependencyProperty DeviceAddressProperty =
            DependencyProperty.Register("DeviceAddress", typeof(string),
                typeof(TELLERA_UI_DeviceDetailsView), new FrameworkPropertyMetadata("",
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnDeviceAddressChanged));

        public string DeviceAddress
        {
            get => (string)GetValue(DeviceAddressProperty);
            set => SetValue(DeviceAddressProperty, value);
        }

        private static void OnDeviceAddressChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            TELLERA_UI_DeviceDetailsView detailsView = (TELLERA_UI_DeviceDetailsView)sender;
            detailsView.AddressText.Text = detailsView.DeviceAddress;
        }

        public static readonly DependencyProperty ValidAddressesProperty =
            DependencyProperty.Register("ValidAddresses", typeof(Collection<uint>), typeof(TELLERA_UI_DeviceDetailsView),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None,
                    OnValidAddressesChanged));

        public Collection<uint> ValidAddresses => (Collection<uint>)GetValue(ValidAddressesProperty);

        private static void OnValidAddressesChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ((TELLERA_UI_DeviceDetailsView)sender).AddressSelector.ItemsSource =
                ((TELLERA_UI_DeviceDetailsView)sender).ValidAddresses;
        }

        #endregion

        #region DeviceLocation

        public static readonly DependencyProperty LocationProperty =
            DependencyProperty.Register("Location", typeof(string),
                typeof(TELLERA_UI_DeviceDetailsView), new FrameworkPropertyMetadata("",
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnLocationChanged));

        public string Location
        {
            get => (string)GetValue(LocationProperty);
            set => SetValue(LocationProperty, value);
        }

        /// <summary>
        /// Reads through GetValue and writes into DeviceDescription, the same box whose LostFocus
        /// sets Location. Committing the text therefore writes the identical string back into the
        /// box.
        /// </summary>
        private static void OnLocationChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ((TELLERA_UI_DeviceDetailsView)sender).DeviceDescription.Text = (string)((TELLERA_UI_DeviceDetailsView)sender).GetValue(LocationProperty);
        }

        #endregion

        #endregion

        #region KeyboardEventHandlers

        /// <summary>
        /// Commits the loop typed in the box when focus leaves. Text that does not parse as a uint,
        /// such as an empty box, leaves LoopNumber as it was.
        /// </summary>
        private void DeviceLoop_LostFocus(object sender, RoutedEventArgs e)
        {
            if (sender is TextBox field && field.Name == "DeviceLoop")
            {
                if (uint.TryParse(((TextBox)e.Source).Text, out uint value))
                {
                    LoopNumber = value;
                }
            }
        }

        /// <summary>
        /// Backspace, Tab, Enter and Delete always pass. A digit key from 1 to 8, top row or
        /// keypad, passes only while the box is empty, so at most one such digit can be typed.
        /// Every other key, including 0 and 9, is swallowed.
        /// </summary>
        private void DeviceLoop_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (sender is TextBox box)
            {
                switch (e.Key)
                {
                        // Editing and navigation keys
                    case Key.Back:
                    case Key.Tab:
                    case Key.Enter:
                    case Key.Delete:
                        e.Handled = false;
                        break;
                        // Numerals
                    case Key.D1:
                    case Key.D2:
                    case Key.D3:
                    case Key.D4:
                    case Key.D5:
                    case Key.D6:
                    case Key.D7:
                    case Key.D8:
                        // Numeric keypad
                    case Key.NumPad1:
                    case Key.NumPad2:
                    case Key.NumPad3:
                    case Key.NumPad4:
                    case Key.NumPad5:
                    case Key.NumPad6:
                    case Key.NumPad7:
                    case Key.NumPad8:
                        // Example: with the box holding 3, pressing 5 is swallowed. Once Backspace
                        // empties the box, 5 is accepted.
                        if (box.Text.Length < 1)
                        {
                            e.Handled = false;
                        }
                        else
                        {
                            e.Handled = true;
                        }
                        break;
                    default:
                        e.Handled = true;
                        break;
                }
            }
        }

        /// <summary>
        /// Commits the description into Location only when focus leaves, not on each keystroke.
        /// </summary>
        private void DeviceDescription_LostFocus(object sender, RoutedEventArgs e)
        {
            if (sender is TextBox field && field.Name == "DeviceDescription")
            {
                Location = ((TextBox)e.Source).Text;
            }
        }

        /// <summary>
        /// Editing keys always pass, and any other key is accepted while the text is under 50
        /// characters. With 49 characters one more key is accepted, and the key after that is
        /// blocked.
        /// </summary>
        private void DeviceDescription_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (sender is TextBox box)
            {
                switch (e.Key)
                {
                        // Editing and navigation keys
                    case Key.Back:
                    case Key.Tab:
                    case Key.Enter:
                    case Key.Delete:
                        e.Handled = false;
                        break;
                    default:
                        if (box.Text.Length < 50)
                        {
                            e.Handled = false;
                        }
                        else
                        {
                            e.Handled = true;
                        }
                        break;
                }
            }
        }

        #endregion
    }
}
