/*
 * Drives the application's main window. The constructor restores the last session from
 * session.xml, registers the languages the SKU manager allows, labels the File and Help strips,
 * builds the add-device panel and subscribes its handlers; closing the window asks the user first
 * and then writes the session back. Menu clicks, Ctrl+S and the add-device buttons all go through
 * ProcessEvent, while drops on the recycle bin and the Delete key call the configuration directly;
 * most of these paths end in EnableView, which swaps a freshly configured link-budget view into
 * WorkArea. A notification is opened through RequestOpenNotification, RequestOpen and
 * DisplayDialogBox, and closed through RequestCloseNotification, RequestClose, CloseDialogBox and
 * CloseNotification_Completed, all deferred to the dispatcher and animated by storyboards, with
 * one slot for a notification waiting its turn. Static members expose the latest window, the
 * notification area size, shared popups and sort settings to other code.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Fusion_Path_Estimator;
using Fusion_Path_Estimator.Properties;
using Fusion_Path_Estimator.UIComponents.WPF;
using System.Xml;
using System.Windows.Media.Animation;
using System.Windows.Input;
using CaldaTia;
using ResultCode = CaldaTia.ResultCode;
using DeviceTypeSettings = CaldaTia.DeviceTypeSettings;

namespace Fusion_Path_Estimator
{
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow : Window
	{
		/// <summary>
		/// Upper bound on parent devices: the AddRadioLoopModule case refuses a new RLM when
		/// GetAllParents(false,false) already returns exactly this many.
		/// </summary>
		public const int MAX_RLM = 5;

        #region Globals

        #region Properties

        #region Property: Workarea_Width

        /// <summary>
        /// Static width of NotificationArea, refreshed on ContentRendered and on every SizeChanged;
        /// it stays 0 until the window first renders.
        /// </summary>
        private static double _workarea_width;
        public static double Workarea_Width
        {
            get { return _workarea_width; }
        }
        #endregion

        #region Property: Workarea_Height

        /// <summary>
        /// Height counterpart of _workarea_width, taken from NotificationArea at the same moments.
        /// </summary>
        private static double _workarea_height;
        public static double Workarea_Height
        {
            get { return _workarea_height; }
        }
        #endregion

        #region Property: CurrentWorkArea

        /// <summary>
        /// Set only by EnableView, always to the same view that TheWorkArea and TheCurrentView
        /// receive.
        /// </summary>
        private TELLERAWorkArea _CurrentWorkArea;
        public TELLERAWorkArea CurrentWorkArea
        {
            get { return _CurrentWorkArea; }
        }
        #endregion

        #region Property: DetailsViewPopup

        /// <summary>
        /// Shared popup; ProcessEvent closes it and drops its child before it handles any menu
        /// event.
        /// </summary>
        public static Popup DetailsViewPopup = new Popup();
        #endregion

        #region Property: TELLERAMenu

        private static MenuStructure _TELLERAMenu = new MenuStructure();
        public static MenuStructure TELLERAMenu
        {
            get { return _TELLERAMenu; }
            set { _TELLERAMenu = value; }
        }
        #endregion

        #region Property: DeviceToView

        /// <summary>
        /// The device that the UpdateView menu event hands to the new view after sorting; it is
        /// passed on as it is, null included.
        /// </summary>
        private static TELLERABasicDevice _DeviceToView = null;
        public static TELLERABasicDevice DeviceToView
        {
            get { return _DeviceToView; }
            set { _DeviceToView = value; }
        }
        #endregion

        #region Property: HelpPopup

        public static Popup HelpPopup = null;
        #endregion

        #region Property: SortDirection

        /// <summary>
        /// Shared sort settings that start as ascending by name; nothing in this class changes
        /// them.
        /// </summary>
        private static TELLERA_UI_BrowserHeader.Direction _SortDirection = TELLERA_UI_BrowserHeader.Direction.Ascending;
        public static TELLERA_UI_BrowserHeader.Direction SortDirection
        {
            get { return _SortDirection; }
            set { _SortDirection = value; }
        }
        #endregion

        #region Property: SortType

        private static TELLERA_UI_BrowserHeader.SortType _SortType = TELLERA_UI_BrowserHeader.SortType.ByName;
        public static TELLERA_UI_BrowserHeader.SortType SortType
        {
            get { return _SortType; }
            set { _SortType = value; }
        }
        #endregion

        #endregion

        /// <summary>
        /// Multicast hook called by RequestOpenNotification. The constructor subscribes
        /// RequestOpen, so every request ends in a deferred DisplayDialogBox.
        /// </summary>
        public MainWindow.RequestOpenNotificationDelegate onRequestOpenNotification;
        /// <summary>
        /// Hook called by RequestCloseNotification; the constructor subscribes RequestClose to it.
        /// </summary>
        public MainWindow.RequestCloseNotificationDelegate onRequestCloseNotification;
        public MainWindow.RequestCloseNotificationDelegate onCloseNotification;
        /// <summary>
        /// Backing field for TheMainWindow. The constructor sets it to the window being built, but
        /// only after GetStartupSettings has run.
        /// </summary>
        private static MainWindow theMainWindow;
        /// <summary>
        /// Copied from MenuStructure in the constructor. UpdateMenuItems maps item i onto button i,
        /// and the select handlers map a button index back to that item's ClickedEvent.
        /// </summary>
        public MenuStructure.TELLERAMenuItem[] FileMenuItems;
        public MenuStructure.TELLERAMenuItem[] AddDeviceMenuItems;
        public MenuStructure.TELLERAMenuItem[] HelpMenuItems;

        /// <summary>
        /// UI culture captured in the constructor, and again whenever the session file restores a
        /// locale. LanguageIcon_OnLanguageChanged applies its name to date pickers.
        /// </summary>
        public CultureInfo TheAppCulture;
        public SKUManager TheSKUManager;

        public DistanceUnits DistanceUnits;

        /// <summary>
        /// Languages whose Phase is greater than this value are not offered in the selector.
        /// </summary>
        private readonly int ReleasePhase = 2;
        /// <summary>
        /// Filled once in the constructor and then handed to LanguageIcon. Each entry pairs a flag
        /// image with a culture name.
        /// </summary>
        private readonly List<LanguageDefinition> Languages = new List<LanguageDefinition>();
        public GenericViewSettings ViewSettings = new GenericViewSettings();

        public bool ShowDisclaimer = true;
        #endregion

        #region Properties

        #region Property: TheMainWindow

        public static MainWindow TheMainWindow
        {
            get
            {
                return theMainWindow;
            }
            set
            {
                theMainWindow = value;
            }
        }
        #endregion

        #region Property: TheProject

        /// <summary>
        /// Created along with the window, so the constructor can subscribe to the project's events
        /// straight away.
        /// </summary>
        private Project _TheProject = new Project();
        public Project TheProject
        {
            get
            {
                return _TheProject;
            }
            set
            {
                _TheProject = value;
            }
        }
        #endregion

        #region Property: TheWorkArea

        private TELLERAWorkArea _TheWorkArea = null;
        public TELLERAWorkArea TheWorkArea
        {
            get { return _TheWorkArea; }
            set { _TheWorkArea = value; }
        }
        #endregion

        #region Property: TheCurrentView

        private TELLERAWorkArea _TheCurrentView = null;
        /// <summary>
        /// Disposes the outgoing view only when the incoming one has a different type. EnableView
        /// disposes a same-type view before it assigns the new one, so in either case the old view
        /// is disposed. Once a view is set, value must not be null, because value.GetType() is
        /// called on it.
        /// </summary>
        private TELLERAWorkArea TheCurrentView
        {
            get { return _TheCurrentView; }
            set
            {
                if (_TheCurrentView != null)
                {
                    if (_TheCurrentView.GetType() != value.GetType())
                        _TheCurrentView.Dispose(true);
                }

                _TheCurrentView = value;
            }
        }
        #endregion

        #region Property: ColWidth

        private double _ColWidth = 0;
        public double ColWidth
        {
            get { return _ColWidth; }
            set { _ColWidth = value; }
        }
        #endregion

        #region Property: AddDevicesMenu

        private MenuPanelLevel3AddDevices _AddDevicesMenu = null;
        public MenuPanelLevel3AddDevices AddDevicesMenu
        {
            get { return _AddDevicesMenu; }
        }
        #endregion

        #region Property: FiletoOpen
        /// <summary>
        /// Starts empty. The constructor appends any command-line arguments, and Window_Loaded and
        /// Window_ContentRendered open the result if that file exists.
        /// </summary>
        private string _filetoopen = "";
        public string FiletoOpen
        {
            get { return _filetoopen; }
            set { _filetoopen = value; }
        }

        #endregion
        #endregion

        #region Delegates

        public delegate void OpenDialogDoneDelegate();
        public event OpenDialogDoneDelegate OnDialogOpen;

        /// <summary>
        /// Arguments for onRequestOpenNotification: the element to show, a callback run once the
        /// opening storyboard completes, and whether to stack the element over a notification that
        /// is already showing.
        /// </summary>
        public delegate void RequestOpenNotificationDelegate(UIElement DialogBox,
                                                             OpenDialogDoneDelegate OnOpened,
                                                             bool  ShowOnTop);

        /// <summary>
        /// HasClosed is called with an empty string once the close storyboard has removed the
        /// notification.
        /// </summary>
        public delegate void RequestCloseNotificationDelegate(NotificationClosedDelegate HasClosed);

        public delegate void NotificationClosedDelegate(string additional_text);

        #endregion

        #region Constructor and Initialise

        public MainWindow()
        {
            InitializeComponent();

            //To open project with File Association
            string[] args = Environment.GetCommandLineArgs();
            // Every argument after the executable path is appended with no separator. A single
            // path argument becomes FiletoOpen unchanged, while two arguments "a" and "b.xml"
            // become "ab.xml".
            if ((args != null) && (args.Length > 1))
                for (int i = 1; i < args.Length; i++)
                    this.FiletoOpen += args[i];

            // Runs before TheMainWindow is set and before the menu arrays and the language list
            // are filled. The LanguageIcon_OnLanguageChanged call it may make therefore finds
            // FileMenuItems and HelpMenuItems still null, so UpdateMenuItems skips them, and finds
            // no current view to refresh.
            GetStartupSettings();

            MainWindow.TheMainWindow = this;

            // Captures the UI culture that GetStartupSettings may just have changed.
            TheAppCulture = Thread.CurrentThread.CurrentUICulture;

            TheSKUManager = new SKUManager();

            FileMenuItems = MenuStructure.FileMenuItems;
            AddDeviceMenuItems = MenuStructure.AllDevicesMenuItems;
            HelpMenuItems = MenuStructure.HelpMenuItems;

            // Needs AddDeviceMenuItems, which is assigned just above.
            InitialiseAddDeviceMenu();

            MainPageFileMenu.FileMenuSelect += new MenuPanelFile.ButtonClickDelegate(MainPageFileMenu_FileMenuSelect);
            MenuScreenSwitch.ScreenMenuSelect += new MenuScreenSwitch.ButtonClickDelegate(MenuScreenSwitch_ScreenMenuSelect);

            // Labels the File and Help strips now that their item arrays are set.
            UpdateMenuItems();

            #region Initialise Language options

            if (TheSKUManager.LanguageList != null)
            {
                foreach (SupportedLanguage l in TheSKUManager.LanguageList)
                {
                    // Only entries that are valid and whose phase is at or below ReleasePhase
                    // become selectable; a language with no case below is dropped silently. The
                    // culture name stored with each flag is the name GetStartupSettings compares
                    // against the saved locale.
                    if (l.IsValid && l.Phase <= this.ReleasePhase)
                    {
                        switch(l.Language.Value)
                        {
                            case CaldaTia.Languages.EN:
                                Languages.Add(new LanguageDefinition(@"graphics\flags\flag-unionjack.png", "en-GB"));
                            break;

                            case CaldaTia.Languages.ES:
                                Languages.Add(new LanguageDefinition(@"graphics\flags\flag_spanish.png", "es"));
                            break;

                            case CaldaTia.Languages.SV:
                                Languages.Add(new LanguageDefinition(@"graphics\flags\flag_swedish.png","sv"));
                            break;

                            case CaldaTia.Languages.NL:
                                Languages.Add(new LanguageDefinition(@"graphics\flags\flag_dutch.png", "nl-NL"));
                            break;

                            case CaldaTia.Languages.DE:
                                Languages.Add(new LanguageDefinition(@"graphics\flags\flag_german.png", "de"));
                            break;
                                
                            case CaldaTia.Languages.NN:
                                Languages.Add(new LanguageDefinition(@"graphics\flags\flag_norway.png", "nn"));
                            break;

                            case CaldaTia.Languages.DA:
                                Languages.Add(new LanguageDefinition(@"graphics\flags\flag_denmark.png", "da"));
                            break;

                            case CaldaTia.Languages.IT:
                                Languages.Add(new LanguageDefinition(@"graphics\flags\flag_italian.png", "it"));
                            break;

                            case CaldaTia.Languages.PL:
                                Languages.Add(new LanguageDefinition(@"graphics\flags\flag-polish.png", "pl"));
                            break;

                            case CaldaTia.Languages.PT:
                                Languages.Add(new LanguageDefinition(@"graphics\flags\flag_portugese.png", "pt-PT"));
                            break;  

                            case CaldaTia.Languages.FI:
                                Languages.Add(new LanguageDefinition(@"graphics\flags\flag_finnish.png", "fi"));
                            break;

                            case CaldaTia.Languages.FR_BE:
                                Languages.Add(new LanguageDefinition(@"graphics\flags\flag_belgium.png", "fr-BE"));
                            break;
                        }
                    }
                }

            }

            // Handed over only after the list is complete; the language-changed handler is
            // subscribed at the same point.
            LanguageIcon.Languages = Languages;
            LanguageIcon.OnLanguageChanged += new TELLERA_UI_LanguageSelector.LanguageChangedDelegate(LanguageIcon_OnLanguageChanged);

            #endregion

            // Routes the public open and close requests through RequestOpen and RequestClose,
            // which defer the work to the dispatcher.
            onRequestOpenNotification += new RequestOpenNotificationDelegate(this.RequestOpen);
            onRequestCloseNotification += new RequestCloseNotificationDelegate(this.RequestClose);

            // The project asks this window to show or hide its menu bars, and a save refreshes the
            // title so the change marker goes.
            TheProject.OnMenuBarVisibleRequest += TheProject_OnMenuBarVisibleRequest;
            TheProject.OnConfigSaved += TheProject_OnConfigSaved;

            try
            {
                string s;
                // Creates the projects folder and its New Project subfolder under the user's
                // documents path if they are missing. A failure, such as no write access, is
                // logged and startup carries on.
                string filepath = TheProject.TheConfig.UserDocumentsPath + @"\Fusion Path Projects\Projects\";

                if (!Directory.Exists(filepath))
                    Directory.CreateDirectory(filepath);

                s = filepath + @"\New Project";
                if (!Directory.Exists(s))
                    Directory.CreateDirectory(s);
            }
            catch (Exception e)
            {
                Helpers.WriteErrorLog(e,"(MainWindow Constructor)");
            }

            #region Toolbar

            // Removing before adding leaves exactly one RecycleBin_Drop subscription, even if one
            // was already attached.
            RecycleBin.Drop -= RecycleBin_Drop;
            RecycleBin.Drop += RecycleBin_Drop;

            #endregion 

            #region Icon Cache

            // Loads the device icon cache once, before any view needs it.
            TELLERADeviceIcons.LoadIcons();

            #endregion
            
            #region Handling of the Closing Event of the Mainwindow
            this.Closing += TheMainWindow_Closing;

            #endregion
        }

        /// <summary>
        /// Builds the add-device panel from AddDeviceMenuItems, docks it on the left of
        /// BottomMenuDock after clearing whatever was there, and routes its button clicks to
        /// ProcessEvent. With null items, the dock is left as it is.
        /// </summary>
        private void InitialiseAddDeviceMenu()
        {
            if (AddDeviceMenuItems != null)
            {
                _AddDevicesMenu = new MenuPanelLevel3AddDevices(AddDeviceMenuItems);

                if (_AddDevicesMenu != null)
                {
                    DockPanel.SetDock(_AddDevicesMenu, Dock.Left);
                    BottomMenuDock.Children.Clear();
                    BottomMenuDock.Children.Add(AddDevicesMenu);
                    AddDevicesMenu.EventHandler += new MenuPanelLevel3Base.ButtonClickDelegate(ProcessEvent);
                }
            }
        }

        #endregion

        #region Event Handling and Event Handlers

        /// <summary>
        /// Deferred to the dispatcher so that loading finishes first. The command-line project is
        /// opened only when the file exists and the config agrees that changes may be lost.
        /// TheConfig_onNewProject is attached beforehand so that it is subscribed if OpenNewProject
        /// raises onNewProject.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (FiletoOpen != null && File.Exists(FiletoOpen) && TheProject != null && TheProject.TheConfig != null && TheProject.TheConfig.IsOKToLoseChanges)
                {
                    TheProject.TheConfig.onNewProject += new Configuration.NewProjectDelegate(TheConfig_onNewProject);
                    TheProject.TheConfig.OpenNewProject(FiletoOpen);
                    SetTitle(TheProject.TheConfig.ProjectName, TheProject.TheConfig.ConfigFilename, TheProject.TheConfig.IsDirty);
                    EnableView(new TELLERAEstimateViewLinkBudget(null, false));
                }
            }));
        }

        /// <summary>
        /// Both branches ask the user and use the dialog result as e.Cancel. The result callbacks
        /// set DialogResult to false to let the window close and to true to keep it open. A dirty
        /// project gets Yes, No or Cancel (save, discard or stay); otherwise the user gets a plain
        /// Yes/No confirmation.
        /// </summary>
        private void TheMainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (TheProject != null && TheProject.TheConfig != null && TheProject.TheConfig.IsDirty)
            {

                string StrHeading = Fusion_Path_Estimator.Properties.Resources.Shutdown_Warning;
                string StrMessage = Fusion_Path_Estimator.Properties.Resources.WarningMessage_000A;


                ModalDialog md1 = new ModalDialog(StrHeading, ModalDialog.MessageBoxButtons.YesNoCancel,
                    StrMessage,
                    new ModalDialog.ResultDelegate(Md1_OnClick), false, null);
               
                e.Cancel = md1.ShowDialog().Value;
            }
            else
            {

                string StrHeading = Fusion_Path_Estimator.Properties.Resources.Shutdown_Warning_2;

                string StrMessage = Fusion_Path_Estimator.Properties.Resources.WarningMessage_000A;


                ModalDialog md = new ModalDialog(StrHeading, ModalDialog.MessageBoxButtons.YesNo,
                    StrMessage,
                    new ModalDialog.ResultDelegate(Md_OnClick), false, null);

                e.Cancel = md.ShowDialog().Value;
                
            }

        }


      /// <summary>
      /// Callback for the plain exit confirmation. Yes writes the session and lets the window
      /// close; No, Cancel or closing the dialog keeps the window open.
      /// </summary>
      private void Md_OnClick(ModalDialog Owner, ModalDialog.DialogResultValue Result)
      {
            switch (Result)
            {
                case ModalDialog.DialogResultValue.Yes:
                    SaveStartupSettings();
                    Owner.DialogResult = false;
                    break;

                case ModalDialog.DialogResultValue.Cancel:
                case ModalDialog.DialogResultValue.No:
                case ModalDialog.DialogResultValue.Close:
                    Owner.DialogResult = true;
                    break;
            }
      }


      /// <summary>
      /// Callback for unsaved changes. Yes saves through SaveAs, passing IsDefaultName, then writes
      /// the session and closes. No writes the session and closes without saving. Cancel or closing
      /// the dialog keeps the window open. SaveStartupSettings only queues its write on the
      /// dispatcher.
      /// </summary>
      private void Md1_OnClick(ModalDialog Owner, ModalDialog.DialogResultValue Result)
      {
            switch (Result)
            {
                case ModalDialog.DialogResultValue.Yes:
                    
                    TheProject.SaveAs(TheProject.TheConfig.IsDefaultName);
                    SaveStartupSettings();
                    Owner.DialogResult = false;
                    break;

                case ModalDialog.DialogResultValue.No:
                    SaveStartupSettings();
                    Owner.DialogResult = false;
                    break;

                case ModalDialog.DialogResultValue.Cancel:
                case ModalDialog.DialogResultValue.Close:
                    Owner.DialogResult = true;
                    break;
            }
      }


      /// <summary>
      /// Builds the title from the fixed prefix, the project name, a colon only when the name is
      /// not null, the file name without folder or extension, and a trailing "*" when changed. For
      /// example, "Site A", @"C:\p\site.xml" and true give the prefix followed by "Site A:  site
      /// *".
      /// </summary>
      public void SetTitle(string ProjectName, string FileName, bool changed)
		{

            this.Title = "Fusion Path Estimator           " + ProjectName + ((ProjectName == null) ? "" : ":  ") + System.IO.Path.GetFileNameWithoutExtension(FileName) + (changed ? "   *" : "");
		}

        /// <summary>
        /// A save clears the "*" from the title.
        /// </summary>
        private void TheProject_OnConfigSaved()
        {
            SetTitle(TheProject.TheConfig.ProjectName, TheProject.TheConfig.ConfigFilename, TheProject.TheConfig.IsDirty);
        }

        /// <summary>
        /// Shows or hides the menu bars: the add-device bar, the File and Help strips and the recycle
        /// bin. Hidden keeps their space, so the work area does not resize.
        /// </summary>
        private void TheProject_OnMenuBarVisibleRequest(bool Value)
        {
            Visibility visibility = Value ? Visibility.Visible : Visibility.Hidden;
            BottomMenuDock.Visibility = visibility;
            MainPageFileMenu.Visibility = visibility;
            MenuScreenSwitch.Visibility = visibility;
            RecycleBin.SetVisibility(visibility);
        }


        /// <summary>
        /// One-shot handler that unsubscribes itself at once, so the remove-then-add pairs in
        /// ProcessEvent and the add in Window_Loaded never stack it. It defers dirty tracking while
        /// loading, records ProjectFilename, shows the new project in a fresh view and shows the
        /// menu bars. IsDirty is cleared on the dispatcher and cleared again after
        /// WaitToFinishLoading fires, so a project that was just opened starts unmarked.
        /// </summary>
        private void TheConfig_onNewProject()
        {
            TheProject.TheConfig.DeferDirty = true;

            TheProject.TheConfig.onNewProject -= new Configuration.NewProjectDelegate(TheConfig_onNewProject);
            SetTitle( TheProject.TheConfig.ProjectName, TheProject.TheConfig.ConfigFilename, TheProject.TheConfig.IsDirty);
            // Joins the folder and file with a backslash: FilePath "C:\p" and ConfigFilename
            // "a.xml" give "C:\p\a.xml".
            TheProject.ProjectFilename = TheProject.TheConfig.FilePath + "\\" + TheProject.TheConfig.ConfigFilename;
            EnableView(new TELLERAEstimateViewLinkBudget(null,false));
            TheProject.MenuBarsVisible = true;
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // Subscribing right before Start pairs with the unsubscribe in the Elapsed
                // handler, so each new project adds exactly one handler.
                WaitToFinishLoading.Elapsed += WaitToFinishLoading_Elapsed;
                WaitToFinishLoading.Start();
                TheProject.TheConfig.IsDirty = false;
            }));
        }

        /// <summary>
        /// One-second timer started once for each new project. A System.Timers.Timer raises Elapsed
        /// on a thread-pool thread, which is why the handler moves its config changes onto the
        /// dispatcher.
        /// </summary>
        private System.Timers.Timer WaitToFinishLoading = new System.Timers.Timer(1000);
        private void WaitToFinishLoading_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Stopped and detached on its first tick, so it fires once for each Start.
            WaitToFinishLoading.Stop();
            WaitToFinishLoading.Elapsed -= WaitToFinishLoading_Elapsed;

             Dispatcher.BeginInvoke( new Action(() => 
             {
                TheProject.TheConfig.DeferDirty = false;
                TheProject.TheConfig.IsDirty = false;
             }));
        }

      /// <summary>
      /// Copies each File and Help item onto the button with the same index. The description
      /// becomes the button's text and its help text, the item image becomes the inverted icon,
      /// text-only mode is used when there is no image, and the button is greyed out when the item
      /// is disabled. A null array leaves that strip untouched.
      /// </summary>
      public void UpdateMenuItems()
      {
         int i = 0;

         TELLERAButton2 button2;

         #region File Menu Items

         if (FileMenuItems != null)
         {
            for (i = 0; i < FileMenuItems.Length; i++)
            {
                button2 = MainPageFileMenu.GetButton(i);

                if (i < FileMenuItems.Length)
                {
                    button2.Visible = true;
                    button2.Selected = false;
                    button2.text = FileMenuItems[i].Description;
                    button2.HelpText = FileMenuItems[i].Description;
                    button2.InvertIconImage = FileMenuItems[i].Image;
                    button2.ButtonImage = null;

                    button2.TextMode = FileMenuItems[i].Image == null ? true : false;

                    button2.GreyedOut = !FileMenuItems[i].Enabled;
                    button2.Colour = MenuStructure.LightGreyButtonColour;
                }
                else
                {
                    button2.Visible = false;
                    button2.text = "";
                    button2.ButtonImage = null;
                }
            }
         }
         #endregion

            #region Help Menu Items

            if (HelpMenuItems != null)
         {
            for (i = 0; i < HelpMenuItems.Length; i++)
            {
                button2 = MenuScreenSwitch.GetButton(i);

                if (i < HelpMenuItems.Length)
                {
                    button2.Visible = true;
                    button2.Selected = false;
                    button2.text = HelpMenuItems[i].Description;
                    button2.HelpText = HelpMenuItems[i].Description;
                    button2.InvertIconImage = HelpMenuItems[i].Image;
                    button2.ButtonImage = null;

                    button2.TextMode = HelpMenuItems[i].Image == null ? true : false;

                    button2.GreyedOut = !HelpMenuItems[i].Enabled;
                    button2.Colour = MenuStructure.LightGreyButtonColour;
                }
                else
                {
                    button2.Visible = false;
                    button2.text = "";
                    button2.ButtonImage = null;
                }
            }
         }
         #endregion
      }

        private void RecycleBin_Drop(object sender, DragEventArgs e)
        {
            // Only a drop carrying an TELLERAEstViewDeviceNew under the "Object" format deletes
            // anything. Any other drop just plays the bin animation.
            TELLERAEstViewDeviceNew TheDevice = e.Data.GetData("Object") as TELLERAEstViewDeviceNew;
            if (TheDevice != null)
            {
                // Cloned before deletion so that the deleted device's selection, parent and first
                // address can still be read afterwards to choose what to show next.
                TELLERABasicDevice previousdevice = TheDevice.Device.Clone();

                // The last RLM of its type cannot be deleted. A warning is shown, the bin
                // animation plays and the view is rebuilt with no device.
                if (TheDevice.Device.DeviceType.Value == DeviceTypeSettings.RLM && TheProject.TheConfig.CountDevices(TheDevice.Device.GetType()) == 1)
                {
                    new ModalDialog(Fusion_Path_Estimator.Properties.Resources.RLMNotDelete, Fusion_Path_Estimator.Properties.Resources.WarningMessage_000);
                    ((Storyboard)(RecycleBin.FindResource("Storyboard2"))).Begin();
                    EnableView(new TELLERAEstimateViewLinkBudget(null, false));
                    return;
                }

                // DeleteDevice is called with both flags false, and only a true result changes the
                // selection and the view.
                if (TheProject.TheConfig.DeleteDevice(TheDevice.Device, false, false))
                {
                    // If the deleted device was a selected RLM and any parent remains, the first
                    // remaining parent becomes selected.
                    if ( previousdevice.DeviceType.Value == DeviceTypeSettings.RLM && previousdevice.Selected && (this.TheProject.TheConfig.GetAllParents(false, true)).Count >= 1)
                    {
                        TheProject.TheConfig.GetAllParents(false, true)[0].Selected = true;
                    }

                    // The next view shows, in order of preference: the device after the deleted
                    // one under the same parent (found by the deleted device's first address), the
                    // device before it, the parent itself, or no device at all.
                    TELLERABasicDevice nextdevice = TheProject.TheConfig.GetNextDevice(previousdevice.ParentDevice, previousdevice.Address[0]);
                    TELLERABasicDevice priordevice = TheProject.TheConfig.GetPriorDevice(previousdevice.ParentDevice, previousdevice.Address[0]);
                    if (nextdevice != null)
                    {
                        EnableView(new TELLERAEstimateViewLinkBudget(nextdevice, false));

                    }
                    else
                    {
                        if (priordevice != null)
                        {
                            EnableView(new TELLERAEstimateViewLinkBudget(priordevice, false));

                        }
                        else
                        {
                            if (previousdevice.ParentDevice != null)
                            {
                                EnableView(new TELLERAEstimateViewLinkBudget(previousdevice.ParentDevice, false));

                            }
                            else
                            {
                                EnableView(new TELLERAEstimateViewLinkBudget(null, false));
                            }


                        }
                    }
                }


            }
            
            ((Storyboard)(RecycleBin.FindResource("Storyboard2"))).Begin();
        }

        /// <summary>
        /// Relabels the menus, then replaces the window's implicit DatePicker style so date pickers
        /// use TheAppCulture's language. The old entry is removed first because
        /// ResourceDictionary.Add rejects a key that is already present. Only a link-budget view is
        /// rebuilt, with no device, and the menu bars are then made visible again.
        /// </summary>
        private void LanguageIcon_OnLanguageChanged()
        {
            UpdateMenuItems();

                Style datepicker = new Style(typeof(DatePicker));
                datepicker.Setters.Add(new Setter(FrameworkElement.LanguageProperty, System.Windows.Markup.XmlLanguage.GetLanguage(TheAppCulture.Name)));
                Resources.Remove(typeof(DatePicker));
                Resources.Add(typeof(DatePicker), datepicker);

            // Refresh the view
            if ((TheCurrentView != null) && (TheCurrentView.GetType() == typeof(TELLERAEstimateViewLinkBudget)))
            {
                EnableView(new TELLERAEstimateViewLinkBudget(null,false));
                TheProject.MenuBarsVisible = true;
            }
             
        }

        #region Main Page Menus

        /// <summary>
        /// Maps a File strip button index to its item's ClickedEvent; an index at or past the item
        /// count is ignored.
        /// </summary>
        private void MainPageFileMenu_FileMenuSelect(int Index)
        {
            if (Index < FileMenuItems.Length)
                ProcessEvent(FileMenuItems[Index].ClickedEvent);
        }

        /// <summary>
        /// Same mapping for the Help strip, using HelpMenuItems.
        /// </summary>
        private void MenuScreenSwitch_ScreenMenuSelect(int Index)
        {
            if (Index < HelpMenuItems.Length)
                ProcessEvent(HelpMenuItems[Index].ClickedEvent);
        }

        #endregion

        #endregion

        #region Startup Settings

        /// <summary>
        /// Restores the last session from session.xml in the current working directory. Reading
        /// visits every node, acts on Locale and Window elements and ignores everything else. If
        /// the file is missing, a default file is written and then read by one recursive call. Any
        /// exception outside the inner catches is logged and leaves the window maximised.
        /// </summary>
        private void GetStartupSettings()
        {
            string filename = "session.xml";

            try
            {
                if (File.Exists(filename))
                {
                    //File exists, read it

                    using XmlTextReader r = new XmlTextReader(filename);
                    // DTDs are prohibited, so a session file containing a DOCTYPE throws and falls
                    // through to the outer catch.
                    r.DtdProcessing = DtdProcessing.Prohibit;

                    while (r.Read())
                    {
                        string s;

                        switch (r.Name)
                        {
                            case "Locale":
                                try
                                {
                                    s = r.GetAttribute("Culture");
                                    if (s != null)
                                    {
                                        if (s != "")
                                        {
                                            // A saved "en" is treated as "en-GB", the culture name
                                            // the English entry uses.
                                            if (s == @"en")
                                                s = @"en-GB";

                                            // When the selector has entries, the saved culture is
                                            // applied only if it equals one of their names, so a
                                            // locale that is no longer offered leaves the current
                                            // culture in place. With no entries, the culture is
                                            // applied directly; an unknown name then throws from
                                            // GetCultureInfo and is logged below.
                                            if (LanguageIcon.Languages.Count > 0)
                                            {
                                                foreach (LanguageDefinition l in LanguageIcon.Languages)
                                                {
                                                    if (l.LanguageName == s)
                                                    {
                                                        Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo(s);
                                                        break;
                                                    }
                                                }
                                            }
                                            else
                                                Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo(s);

                                        }

                                        // Also runs for an empty Culture attribute, as in the
                                        // default file, so the menus and date pickers follow
                                        // whatever culture is current.
                                        TheAppCulture = Thread.CurrentThread.CurrentUICulture;
                                        LanguageIcon_OnLanguageChanged();
                                    }
                                }
                                catch (Exception e)
                                {
                                    Helpers.WriteErrorLog(e,"(GetStartupSettings:Locale)");
                                }
                                break;

                            case "Window":
                                //Read the window position, height and width
                                double left = 0;
                                double top = 0;
                                double width = 100;
                                double height = 100;
                                
                                try
                                {
                                    // All four values are parsed before any of them is applied.
                                    // One value that double.Parse rejects under the current
                                    // culture therefore leaves the window's size and position
                                    // untouched.
                                    s = r.GetAttribute("ScreenPositionX");
                                    if (s != null)
                                        left = double.Parse(s);

                                    s = r.GetAttribute("ScreenPositionY");
                                    if (s != null)
                                        top = double.Parse(s);

                                    s = r.GetAttribute("WindowHeight");
                                    if (s != null)
                                        height = double.Parse(s);

                                    s = r.GetAttribute("WindowWidth");
                                    if (s != null)
                                        width = double.Parse(s);

                                    this.Height = height;
                                    this.Width = width;
                                    this.Top = top;
                                    this.Left = left;

                                }
                                catch (Exception e)
                                {
                                    Helpers.WriteErrorLog(e, "(GetStartupSettings:Window)");
                                }

                                // Outside the try block: an unknown WindowState name throws to the
                                // outer catch, which maximises the window.
                                s = r.GetAttribute("WindowState");
                                if (s != null)
                                    this.WindowState = (System.Windows.WindowState)Enum.Parse(typeof(System.Windows.WindowState), s);


                                break;
                        }
                    }
                    r.Close();
                }
                else
                {
                    // File does not exist, create one with default values

                    try
                    {
                        // The default file puts the window at 1,1 with its current size and state,
                        // and writes an empty Culture so no locale is forced on the first run.
                        XmlTextWriter x = new XmlTextWriter(filename, null);
                        x.Formatting = Formatting.Indented;

                        x.WriteStartElement("Settings");

                            x.WriteStartElement("Window");
                                x.WriteAttributeString("ScreenPositionX","1");
                                x.WriteAttributeString("ScreenPositionY","1");
                                x.WriteAttributeString("WindowHeight", this.Height.ToString());
                                x.WriteAttributeString("WindowWidth",  this.Width.ToString());
                                x.WriteAttributeString("WindowState", this.WindowState.ToString());
                            
                            x.WriteEndElement();

                            x.WriteStartElement("Locale");
                                x.WriteAttributeString("Culture", "");
                            x.WriteEndElement();


                        x.Flush();
                        x.Close();

                    }
                    catch (Exception e)
                    {
                        Helpers.WriteErrorLog(e, "(GetStartupSettings:Create)");
                    }

                    // Recurses only if the file was actually created, so a write that keeps
                    // failing cannot loop.
                    if (File.Exists(filename))
                        GetStartupSettings();
                }

            }
            catch (Exception e)
            {
                Helpers.WriteErrorLog(e,"(GetStartupSettings)");
                this.WindowState = System.Windows.WindowState.Maximized;
            }
        }

        /// <summary>
        /// Queues on the dispatcher a rewrite of session.xml with the current position, size, state
        /// and UI culture name, in the layout that GetStartupSettings reads. The old file is
        /// deleted first, so a failure after that point is logged and leaves no session file, and
        /// the next start writes defaults.
        /// </summary>
        private void SaveStartupSettings()
        {
            string filename = "session.xml";

            Dispatcher.BeginInvoke( new Action( () =>
            {
                try
                {
                    if (File.Exists(filename))
                        File.Delete(filename);

                    XmlTextWriter x = new XmlTextWriter(filename, null);
                    x.Formatting = Formatting.Indented;

                    x.WriteStartElement("Settings");

                    x.WriteStartElement("Window");
                    x.WriteAttributeString("ScreenPositionX", this.Left.ToString());
                    x.WriteAttributeString("ScreenPositionY", this.Top.ToString());
                    x.WriteAttributeString("WindowHeight", this.Height.ToString());
                    x.WriteAttributeString("WindowWidth", this.Width.ToString());
                    x.WriteAttributeString("WindowState", this.WindowState.ToString());

                    x.WriteEndElement();

                    x.WriteStartElement("Locale");
                    x.WriteAttributeString("Culture", System.Threading.Thread.CurrentThread.CurrentUICulture.Name);
                    x.WriteEndElement();

                    x.WriteEndElement();


                    x.Flush();
                    x.Close();
                }
                catch (Exception e)
                {
                    Helpers.WriteErrorLog(e,"(SaveStartupSettings)");
                }
            }));

        }

        #endregion


        #region Event Handling

        /// <summary>
        /// Runs after the first render, when NotificationArea has real sizes. It records those
        /// sizes, restores the arrow cursor at ContextIdle priority, and opens a command-line
        /// project if allowed or otherwise shows a link-budget view with no device. With a file
        /// name given that cannot be opened, no view is enabled here. The title is set in every
        /// case.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                this.Cursor = Cursors.Arrow;
            }), System.Windows.Threading.DispatcherPriority.ContextIdle);

            _workarea_width = NotificationArea.ActualWidth;
            _workarea_height = NotificationArea.ActualHeight;

            if (!string.IsNullOrEmpty(FiletoOpen))
            {
                if (File.Exists(FiletoOpen))
                {
                    if (TheProject != null)
                    {
                        if (TheProject.TheConfig != null)
                        {
                            if (TheProject.TheConfig.IsOKToLoseChanges)
                            {
                                TheProject.TheConfig.OpenNewProject(FiletoOpen);
                                EnableView(new TELLERAEstimateViewLinkBudget(null,false));
                            }
                        }
                    }

                }
            }
            else
            {
                EnableView(new TELLERAEstimateViewLinkBudget(null,false));
            }

            SetTitle(TheProject.TheConfig.ProjectName, TheProject.TheConfig.ConfigFilename, TheProject.TheConfig.IsDirty);
        }


        /// <summary>
        /// UpdateLayout forces a layout pass, so the ActualWidth and ActualHeight read next reflect
        /// the new size. Each resize then rebuilds the view with no device.
        /// </summary>
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateLayout();

            _workarea_width = NotificationArea.ActualWidth;
            _workarea_height = NotificationArea.ActualHeight;

            EnableView(new TELLERAEstimateViewLinkBudget(null,false));

        }

        #endregion

        #region Privat Methods

        /// <summary>
        /// Configures NewView, shows it in the work area and records it as the current view. The
        /// view it replaces is disposed; the TheCurrentView setter already does that when the two
        /// differ in type.
        /// </summary>
        public void EnableView(TELLERAWorkArea NewView)
        {
            // The view receives the project and its config before it becomes WorkArea's child.
            NewView.SetConfiguration(TheProject, TheProject.TheConfig);

            if (TheCurrentView != null && TheCurrentView.GetType() == NewView.GetType())
                TheCurrentView.Dispose(true);

            TheCurrentView = NewView;
            // All three references end up pointing at the same view.
            _CurrentWorkArea = NewView;
            TheWorkArea = NewView;
            WorkArea.Child = NewView;
        }
       
        /// <summary>
        /// Public entry for showing a notification; it does nothing if no handler is subscribed.
        /// Because the constructor subscribes RequestOpen, the element is shown later on the
        /// dispatcher, not during this call.
        /// </summary>
        public void RequestOpenNotification(UIElement Dialogbox, OpenDialogDoneDelegate OnOpened = null, bool ShowOnTop = false)
        {
            if (onRequestOpenNotification != null)
            {
                onRequestOpenNotification(Dialogbox, OnOpened, ShowOnTop);
            }
        }

        /// <summary>
        /// Goes through onRequestCloseNotification to RequestClose. CloseNotification_Completed
        /// then removes the child most recently added to NotificationWorkArea.
        /// </summary>
        public void RequestCloseNotification(UserControl uc_to_close, NotificationClosedDelegate HasClosed = null)
        {
            if (onRequestCloseNotification != null)
            {
                onRequestCloseNotification(HasClosed);
            }
        }


        /// <summary>
        /// BeginInvoke queues DisplayDialogBox on the window's dispatcher, so this can be called
        /// from any thread.
        /// </summary>
        public void RequestOpen(UIElement DialogBox, OpenDialogDoneDelegate OnOpened, bool ShowOnTop)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                DisplayDialogBox(DialogBox, OnOpened, ShowOnTop);
            }));
        }

        /// <summary>
        /// Queues CloseDialogBox on the dispatcher in the same way.
        /// </summary>
        private void RequestClose(NotificationClosedDelegate HasClosed = null)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                CloseDialogBox(HasClosed);
            }));
        }

        /// <summary>
        /// Single waiting slot for a notification that arrived while another was showing; a later
        /// arrival overwrites it.
        /// </summary>
        private UIElement TheDialog;
        /// <summary>
        /// The storyboard currently running for the notification area, either the open one or the
        /// close one. It is stopped before another starts and cleared when the close storyboard
        /// completes.
        /// </summary>
        private Storyboard sb;
        /// <summary>
        /// Accumulates OnOpened callbacks, including one passed with a queued notification.
        /// OnStoryboardCompleted runs and then clears them.
        /// </summary>
        private OpenDialogDoneDelegate OnOpen;
        
        private bool _ShowOnTop = false;

        /// <summary>
        /// Plays the open storyboard, sizes the notification panel, adds DialogBox on top of any
        /// current child, and makes the area catch input.
        /// </summary>
        private void DisplayDialogBox(UIElement DialogBox, OpenDialogDoneDelegate OnOpened, bool ShowOnTop)
        {
            _ShowOnTop = ShowOnTop;
            bool show_on_top = _ShowOnTop;

            if (OnOpened != null)
            {
                OnOpen += OnOpened;    
            }

            // Unless ShowOnTop is set, only one notification is shown at a time. A later one is
            // stored in TheDialog and shown once the area is empty again.
            if (!show_on_top && NotificationWorkArea.Children.Count>0)
            {
               TheDialog = DialogBox;

               return;
            }
            if (sb != null) 
            { 
                sb.Stop();
                sb = null;             
            }

            // FindResource hands back the same storyboard each time, so Completed is detached
            // before it is attached to keep a single subscription.
            sb = this.FindResource("NotificationStoryBoard") as Storyboard;             
            sb.Begin();
            sb.Completed -= new EventHandler(OnStoryboardCompleted);
            sb.Completed += new EventHandler(OnStoryboardCompleted);

            // The panel is 75 percent of the notification area: a 1200 by 800 area gives 900 by
            // 600. Before layout the area measures 0, and the fixed 800 by 600 below is used
            // instead.
            NotificationWorkArea.Height = NotificationArea.ActualHeight * 0.75;
            NotificationWorkArea.Width = NotificationArea.ActualWidth * 0.75;

            if (NotificationWorkArea.Height == 0)
                NotificationWorkArea.Height = 600;

            if (NotificationWorkArea.Width == 0)
                NotificationWorkArea.Width = 800;

            NotificationWorkArea.Children.Add(DialogBox);

            // A transparent brush, unlike null, makes the area receive mouse input over the work
            // area while a notification shows; CloseNotification_Completed sets it back to null.
            NotificationArea.Background = System.Windows.Media.Brushes.Transparent;

        }

        
        /// <summary>
        /// Written by UserResponse_OnClick and returned by GetUserResponse.
        /// </summary>
        private MessageBoxResult MBResult;

        /// <summary>
        /// Runs every OnOpened callback gathered so far exactly once, then clears them so the next
        /// notification starts with none.
        /// </summary>
        private void OnStoryboardCompleted(object sender, EventArgs e)
        {
            if (OnOpen != null)
            {
                OnOpen();  
                OnOpen = null;
            }
        }

        private delegate void UpdateBrowserWidth();

         /// <summary>
         /// Queues UpdateBrowser at ContextIdle priority, so it runs after the layout and rendering
         /// work for this size change.
         /// </summary>
         private void HelpCanvas_SizeChanged(object sender, SizeChangedEventArgs e)
         {
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ContextIdle, new UpdateBrowserWidth(UpdateBrowser));

         }

         private void UpdateBrowser()
         {
             
         }

      /// <summary>
      /// Opens the help document in a modal HelpBox sized from the main window: 55 percent of its
      /// width, and that width divided by 1.3 for the height, with the browser 20 narrower and 85
      /// shorter. A 1300-wide window gives a 715 by 550 box and a 695 by 465 browser.
      /// </summary>
      private void ShowHelp()
      {
          HelpBox theHelpBox = new HelpBox("MK421-99 Fusion Radio Path Estimator Help (Issue 1).pdf", false);
            theHelpBox.Width = TheMainWindow.ActualWidth * 0.55;
            theHelpBox.Height = theHelpBox.Width / 1.3;


            theHelpBox.HelpBrowser.Height = theHelpBox.Height - 85;
            theHelpBox.HelpBrowser.Width = theHelpBox.Width - 20;

            theHelpBox.ShowDialog();
      }


        /// <summary>
        /// To indicate an event has been fired by a UI component.
        /// </summary>

        public void ProcessEvent(MenuStructure.MenuEvents TheEvent)
        {
            //Close Estimation Helper Popup if is open--Issue1590
            DetailsViewPopup.IsOpen = false;
            DetailsViewPopup.Child = null;

            // Everything is caught and logged here, so the TELLERAExceptions rethrown by the add cases
            // below are logged rather than propagated past this method.
            try
            {
                switch (TheEvent)
                {
                    case (MenuStructure.MenuEvents.None):
                        break;

                    // New and Load both require the config to agree that unsaved changes may be
                    // lost. The handler is removed before it is added, so at most one
                    // TheConfig_onNewProject is subscribed.
                    case (MenuStructure.MenuEvents.NewConfig):
                        if (TheProject != null)
                        {
                            if (TheProject.TheConfig != null)
                            {
                                if (TheProject.TheConfig.IsOKToLoseChanges)
                                {
                                    TheProject.TheConfig.New(TheProject, true);
                                    TheProject.TheConfig.onNewProject -= new Configuration.NewProjectDelegate(TheConfig_onNewProject);
                                    TheProject.TheConfig.onNewProject += new Configuration.NewProjectDelegate(TheConfig_onNewProject);
                                    SetTitle(TheProject.TheConfig.ProjectName, TheProject.TheConfig.ConfigFilename, TheProject.TheConfig.IsDirty);
                                    EnableView(new TELLERAEstimateViewLinkBudget(null,false));
                                }
                            }
                        }
                        break;

                    case (MenuStructure.MenuEvents.LoadConfig):
                        if (TheProject != null)
                        {
                            if (TheProject.TheConfig != null)
                            {
                                if (TheProject.TheConfig.IsOKToLoseChanges)
                                {
                                    TheProject.TheConfig.onNewProject -= new Configuration.NewProjectDelegate(TheConfig_onNewProject);
                                    TheProject.TheConfig.onNewProject += new Configuration.NewProjectDelegate(TheConfig_onNewProject);

                                    // The title and the view change only when LoadConfig(null)
                                    // reports success.
                                    if (TheProject.TheConfig.LoadConfig(null))
                                    {

                                        SetTitle(TheProject.TheConfig.ProjectName, TheProject.TheConfig.ConfigFilename, TheProject.TheConfig.IsDirty);
                                        EnableView(new TELLERAEstimateViewLinkBudget(null,false));
                                    }
                                }
                            }
                        }
                        break;

                    // Both save events run the same Project.Save.
                    case (MenuStructure.MenuEvents.SaveProject):
                    case (MenuStructure.MenuEvents.SaveConfig):
                        TheProject.Save();
                        break;

                    case (MenuStructure.MenuEvents.SaveConfigAs):
                        // Save As also rewrites session.xml, queued on the dispatcher.
                        TheProject.SaveAs(TheProject.TheConfig.IsDefaultName);
                        SaveStartupSettings();
                        break;

                    case (MenuStructure.MenuEvents.PrintConfig):
                            TheProject.TheConfig.PrintConfig();
                        

                        break;

                    case (MenuStructure.MenuEvents.ExportConfig):
                        TheProject.TheConfig.ExportConfig();

                        break;

                    case (MenuStructure.MenuEvents.AboutTool):
                        AboutBox ab = new AboutBox(Helpers.GetRunningVersion());
                        break;

                    case (MenuStructure.MenuEvents.ShowHelp):
                        
                        ShowHelp();
                        break;

                    //Special Cases such as editing of settings etc
                    #region Special Settings

                    case (MenuStructure.MenuEvents.AddRadioLoopModule):
                        // Refused when the count already equals MAX_RLM: the warning dialog is
                        // built and the case ends without adding anything.
                        if(TheProject.TheConfig.GetAllParents(false,false).Count == MAX_RLM)
                        {
                            new ModalDialog(Fusion_Path_Estimator.Properties.Resources.MaxRLM_Count, Fusion_Path_Estimator.Properties.Resources.WarningMessage_000);
                            break;
                        }
                        
                        CaldaTia.TELLERABasicDevice TheRLM = new CaldaTia.RLM();
                        TheRLM.SetConfig(TheProject.TheConfig);


                        try
                        {
                           
                            {
                                UiServices.SetBusyState();

                                // A new RLM always goes on loop 1, at the first free address on
                                // that loop.
                                TheRLM.Loop = 1;
                                if (TheRLM.SetAddress(TheProject.TheConfig.FirstAvailableAddressByLoop(TheRLM.Loop)) == (ushort)ResultCode.ALL_OK)
                                {
                                    // The location text is the device's existing Location followed
                                    // by the localised loop and address labels, for example
                                    // "<location> <Loop> 1, <Address> 3".
                                    TheRLM.SetLocation(0, TheRLM.Location + " " + Fusion_Path_Estimator.Properties.Resources.Device_Loop + " " + TheRLM.Loop + ", " + Fusion_Path_Estimator.Properties.Resources.Device_Address + " " + TheRLM.DeviceAddress);
                                    if (TheProject.TheConfig.AddDevice(TheRLM, null) == (ushort)ResultCode.ALL_OK)
                                    {

                                        // After a successful add, every parent loses its
                                        // selection, and only the new RLM is selected, marked
                                        // dirty and shown.
                                        List<TELLERABasicDevice> parentdevices = TheProject.TheConfig.GetAllParents(true,true);
                                        foreach (TELLERABasicDevice device in parentdevices)
                                        {
                                            device.Selected = false;
                                        }
                                        TheRLM.Selected = true;

                                        TheProject.TheConfig.IsDirty = true;
                                        EnableView(new TELLERAEstimateViewLinkBudget(TheRLM,false));
                                    }

                                }

                            }
                        }
                        catch (TELLERAException e)
                        {
                            Cursor = Cursors.Arrow;
                            Helpers.WriteErrorLog(e, "(ProcessEvent:AddRadioLoopModule)");
                            // Range and out-of-address errors are shown to the user. Other
                            // TELLERAExceptions are rethrown to the catch at the end of ProcessEvent.
                            if (e.ErrorCode == ResultCode.ERROR_RANGE || e.ErrorCode == ResultCode.ERROR_NOT_ENOUGH_ADDRESSES)
                                new ModalDialog(e.Message, e.Title);
                            else
                                throw;
                        }
                        break;



                    // The remaining add cases differ only in the device type and the log tag.
                    // AddDevice does the placement, and each catch applies the same
                    // display-or-rethrow rule as the RLM case.
                    case (MenuStructure.MenuEvents.AddCallPoint):
                        CaldaTia.TELLERABasicDevice TheCallpoint = new CaldaTia.Callpoint();
                        try
                        {
                            {
                                UiServices.SetBusyState();

                                AddDevice(TheCallpoint);                            

                            }
                        }
                        catch (TELLERAException e)
                        {
                            Cursor = Cursors.Arrow;
                            Helpers.WriteErrorLog(e, "(ProcessEvent:AddCallPoint)");
                            if (e.ErrorCode == ResultCode.ERROR_RANGE || e.ErrorCode == ResultCode.ERROR_NOT_ENOUGH_ADDRESSES)
                                new ModalDialog(e.Message, e.Title);
                            else
                                throw;
                        }
                        break;

                    case (MenuStructure.MenuEvents.AddDualDetector):
                        CaldaTia.TELLERABasicDevice TheDetector = new CaldaTia.DualDetector();
                        try
                        {
                            {
                                UiServices.SetBusyState();

                                AddDevice(TheDetector);                               

                            }
                        }
                        catch (TELLERAException e)
                        {
                            Cursor = Cursors.Arrow;
                            Helpers.WriteErrorLog(e, "(ProcessEvent:AddDualDetector)");
                            if (e.ErrorCode == ResultCode.ERROR_RANGE || e.ErrorCode == ResultCode.ERROR_NOT_ENOUGH_ADDRESSES)
                                new ModalDialog(e.Message, e.Title);
                            else
                                throw;
                        }
                        break;



                    case (MenuStructure.MenuEvents.AddCombinedSounderDetector):
                        CaldaTia.TELLERABasicDevice TheCombinedDetector = new CaldaTia.DualDetectorSounder();
                        try
                        {
                            {
                                UiServices.SetBusyState();

                                AddDevice(TheCombinedDetector);
                            }
                        }
                        catch (TELLERAException e)
                        {
                            Cursor = Cursors.Arrow;
                            Helpers.WriteErrorLog(e, "(ProcessEvent:AddCombinedSounderDetector)");
                            if (e.ErrorCode == ResultCode.ERROR_RANGE || e.ErrorCode == ResultCode.ERROR_NOT_ENOUGH_ADDRESSES)
                                new ModalDialog(e.Message, e.Title);
                            else
                                throw;
                        }
                        break;

                    case (MenuStructure.MenuEvents.AddSounder):
                        CaldaTia.TELLERABasicDevice TheSounder = new CaldaTia.Sounder();
                        try
                        {
                            {
                                UiServices.SetBusyState();

                                AddDevice(TheSounder);

                            }
                        }
                        catch (TELLERAException e)
                        {
                            Cursor = Cursors.Arrow;
                            Helpers.WriteErrorLog(e, "(ProcessEvent:AddSounder");
                            if (e.ErrorCode == ResultCode.ERROR_RANGE || e.ErrorCode == ResultCode.ERROR_NOT_ENOUGH_ADDRESSES)
                                new ModalDialog(e.Message, e.Title);
                            else
                                throw;
                        }


                        break;

                    case (MenuStructure.MenuEvents.AddDualIOUnit):
                        CaldaTia.TELLERABasicDevice TheIOUnit = new CaldaTia.DualIOUnit();

                        try
                        {


                            {
                                UiServices.SetBusyState();

                                AddDevice(TheIOUnit);
                            }
                        }
                        catch (TELLERAException e)
                        {
                            Cursor = Cursors.Arrow;
                            Helpers.WriteErrorLog(e, "(ProcessEvent:AddDualIOUnit)");
                            if (e.ErrorCode == ResultCode.ERROR_RANGE || e.ErrorCode == ResultCode.ERROR_NOT_ENOUGH_ADDRESSES)
                                new ModalDialog(e.Message, e.Title);
                            else
                                throw;
                        }

                        break;

                    case (MenuStructure.MenuEvents.AddRemoteIndicator):
                        CaldaTia.TELLERABasicDevice TheRI = new CaldaTia.RemoteIndicator();
                        try
                        {
                            {
                                UiServices.SetBusyState();

                                AddDevice(TheRI);
                            }
                        }
                        catch (TELLERAException e)
                        {
                            Cursor = Cursors.Arrow;
                            Helpers.WriteErrorLog(e, "(ProcessEvent:AddRemoteIndicator)");
                            if (e.ErrorCode == ResultCode.ERROR_RANGE || e.ErrorCode == ResultCode.ERROR_NOT_ENOUGH_ADDRESSES)
                                new ModalDialog(e.Message, e.Title);
                            else
                                throw;
                        }
                        break;
                    
                    case (MenuStructure.MenuEvents.AddDoorControl):
                        CaldaTia.TELLERABasicDevice TheDoor = new CaldaTia.DoorController();
                        try
                        {
                            {
                                UiServices.SetBusyState();

                                AddDevice(TheDoor);
                            }
                        }
                        catch (TELLERAException e)
                        {
                            Cursor = Cursors.Arrow;
                            Helpers.WriteErrorLog(e, "(ProcessEvent:AddDoorControl)");
                            if (e.ErrorCode == ResultCode.ERROR_RANGE || e.ErrorCode == ResultCode.ERROR_NOT_ENOUGH_ADDRESSES)
                                new ModalDialog(e.Message, e.Title);
                            else
                                throw;
                        }
                        break;
                        #endregion
                    // Re-sorts every device, then rebuilds the view around DeviceToView.
                    case (MenuStructure.MenuEvents.UpdateView):
                        TheProject.TheConfig.SortAllDevices();
                        EnableView(new TELLERAEstimateViewLinkBudget(DeviceToView, false));
                        break;
                }
            }
            catch (Exception e)
            {
                Helpers.WriteErrorLog(e,"(ProcessEvent)");
            }
        }

        /// <summary>
        /// Places the device under the first parent returned by GetAllParents(true,true), on that
        /// parent's loop; with no parent, nothing is added and nothing is reported. The parent is
        /// expanded first. A sounder-detector base takes an address pair, and a first element of 0
        /// leaves it unadded; every other type takes one address. Only when SetAddress and
        /// AddDevice both return ALL_OK is the config marked dirty and the device shown.
        /// </summary>
        private void AddDevice(CaldaTia.TELLERABasicDevice device)
        {
            device.SetConfig(TheProject.TheConfig);
            CaldaTia.TELLERABasicDevice TheRLM = TheProject.TheConfig.GetAllParents(true,true).FirstOrDefault();
            if (TheRLM != null)
            {
                if (TheRLM.IsExpanded == false)
                    TheRLM.IsExpanded = true;
                if (device.DeviceType.Value == CaldaTia.DeviceTypeSettings.SounderDetectorBase)
                {
                    uint[] RetAddress = TheProject.TheConfig.FirstAvailableAddressPairByLoop(TheRLM.Loop);
                    if (RetAddress[0] != 0)
                    {
                        if (device.SetAddress(RetAddress) == (ushort)ResultCode.ALL_OK)
                        {                        
                                    device.Loop = TheRLM.Loop;
                                    // Location text is the type description followed by the
                                    // localised loop and address labels, for example
                                    // "<description> <Loop> 2, <Address> 7".
                                    device.SetLocation(0, device.DeviceType.Description + " " + Fusion_Path_Estimator.Properties.Resources.Device_Loop + " " + device.Loop + ", " + Fusion_Path_Estimator.Properties.Resources.Device_Address + " " + device.DeviceAddress);
                                    if (TheProject.TheConfig.AddDevice(device, TheRLM) == (ushort)ResultCode.ALL_OK)
                                    {
                                            TheProject.TheConfig.IsDirty = true;
                                            EnableView(new TELLERAEstimateViewLinkBudget(device, false));
                                    }
                        }
                    }
                }
                else 
                {
                    if (device.SetAddress(TheProject.TheConfig.FirstAvailableAddressByLoop(TheRLM.Loop)) == (ushort)ResultCode.ALL_OK)
                    {
                                device.Loop = TheRLM.Loop;
                                device.SetLocation(0, device.DeviceType.Description + " " + Fusion_Path_Estimator.Properties.Resources.Device_Loop + " " + device.Loop + ", " + Fusion_Path_Estimator.Properties.Resources.Device_Address + " " + device.DeviceAddress);
                                if (TheProject.TheConfig.AddDevice(device, TheRLM) == (ushort)ResultCode.ALL_OK)
                                {

                                        TheProject.TheConfig.IsDirty = true;
                                        EnableView(new TELLERAEstimateViewLinkBudget(device, false));
                                }
                    }
                }
            }

        }

        private void HelpCloseButton_Click(object sender, RoutedEventArgs e)
        {
        }

        private void HelpHomeButton_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Stores HasClosed for CloseNotification_Completed, stops whatever storyboard is running
        /// and starts the close storyboard. The panel is emptied only when that storyboard
        /// completes.
        /// </summary>
        private void CloseDialogBox(NotificationClosedDelegate HasClosed = null)
        {
            HasClosedCallback = HasClosed;
            if (sb != null)
            {
                sb.Stop();
                sb = null;
            }

            sb = this.FindResource("CloseNotificationStoryBoard") as Storyboard;
            // The storyboard is a shared resource, so the handler is attached only once.
            sb.Completed -= new EventHandler(CloseNotification_Completed);
            sb.Completed += new EventHandler(CloseNotification_Completed);
            sb.Begin();
        }

        /// <summary>
        /// Replaced on every CloseDialogBox call, null included, so only the latest close request's
        /// callback runs.
        /// </summary>
        private NotificationClosedDelegate HasClosedCallback;

        private void CloseNotification_Completed(object sender, EventArgs e)
        {
            // Removes only the most recently added notification; any notifications underneath
            // stay.
            if (NotificationWorkArea.Children.Count > 0)
                NotificationWorkArea.Children.RemoveAt(NotificationWorkArea.Children.Count - 1);

            // With no notification left, the area must not stay hit-testable over the work area.
            if (NotificationWorkArea.Children.Count == 0)
                NotificationArea.Background = null;

            sb = null;

            // A notification held back while this one was shown is shown now.
            if (TheDialog != null && NotificationWorkArea.Children.Count == 0)
            {
                UIElement Waiting = TheDialog;
                TheDialog = null;
                DisplayDialogBox(Waiting, null, false);
            }

            // Called after any waiting notification has already been started.
            if (HasClosedCallback != null)
                HasClosedCallback("");

            
        }

      /// <summary>
      /// Maps the WPF button set to ModalDialog's equivalent, and any other value leaves None.
      /// MBResult is reset first, so a dialog that never calls back yields MessageBoxResult.None.
      /// </summary>
      public MessageBoxResult GetUserResponse(string UserMessage, string Heading, MessageBoxButton ButtonsToShow)
      {
         MBResult = MessageBoxResult.None;

         ModalDialog.MessageBoxButtons mbb = ModalDialog.MessageBoxButtons.None ;

         switch (ButtonsToShow)
         {
            case MessageBoxButton.OK:
               mbb = ModalDialog.MessageBoxButtons.OK;
               break;

            case MessageBoxButton.OKCancel:
               mbb = ModalDialog.MessageBoxButtons.OKCancel;
               break;

            case MessageBoxButton.YesNo:
               mbb = ModalDialog.MessageBoxButtons.YesNo;
               break;

            case MessageBoxButton.YesNoCancel:
               mbb = ModalDialog.MessageBoxButtons.YesNoCancel;
               break;
         }

         ModalDialog md = new ModalDialog(UserMessage, mbb, Heading,
                                          new ModalDialog.ResultDelegate(UserResponse_OnClick), true, null);

         // Returns whatever UserResponse_OnClick has set by the time the ModalDialog constructor returns.
         return MBResult;
         

      }

      /// <summary>
      /// Cancel and closing the dialog both map to Cancel; any other result leaves MBResult
      /// unchanged.
      /// </summary>
      private void UserResponse_OnClick(ModalDialog Owner, ModalDialog.DialogResultValue Result)
      {
         switch (Result)
         {
            case ModalDialog.DialogResultValue.Cancel:
            case ModalDialog.DialogResultValue.Close:
               MBResult = MessageBoxResult.Cancel;
               break;

            case ModalDialog.DialogResultValue.No:
               MBResult = MessageBoxResult.No;
               break;

            case ModalDialog.DialogResultValue.OK:
               MBResult = MessageBoxResult.OK;
               break;

            case ModalDialog.DialogResultValue.Yes:
               MBResult = MessageBoxResult.Yes;
               break;
         }
      }

        /// <summary>
        /// Delete is handled only when a project and config exist. It deletes the selected devices
        /// and, on ALL_OK, rebuilds the view with no device once the current input has been
        /// processed. Ctrl+S saves, and the navigation and modifier keys listed below are marked
        /// handled so nothing else reacts to them.
        /// </summary>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (TheProject != null && TheProject.TheConfig != null && e.Key == Key.Delete)
            {
                e.Handled = true;
                if (this.TheProject.TheConfig.DeleteSelectedDevices() == (ushort)ResultCode.ALL_OK)
                {
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        EnableView(new TELLERAEstimateViewLinkBudget(null,false));
                    }));
                }

            }
            
            // Read from Keyboard.Modifiers at the time of the event, not from the event arguments.
            bool CtrlPressed = ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control);

            switch (e.Key)
            {
                case Key.Escape:
                case Key.PageUp:
                case Key.PageDown:
                case Key.Up:
                case Key.Down:
                case Key.Insert:
                case Key.LeftCtrl:
                case Key.RightCtrl:
                case Key.LeftAlt:
                case Key.RightAlt:
                    //Intercept all of these and do nothing.
                    e.Handled = true;
                    break;

                case Key.S:
					if (CtrlPressed)
						ProcessEvent(MenuStructure.MenuEvents.SaveProject);
					break;
            }
        }


         private void WorkArea_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
         {

         }

         private void WorkArea_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
         {

         }

         private void WorkArea_MouseMove(object sender, MouseEventArgs e)
         {
            Point p = e.GetPosition(this);
         }

         private void WorkArea_MouseWheel(object sender, MouseWheelEventArgs e)
         {

         }




         private void WorkArea_ManipulationStarting(object sender, ManipulationStartingEventArgs e)
         {
         }


         private void WorkArea_ManipulationDelta(object sender, ManipulationDeltaEventArgs e)
         {

         }



        #endregion

      /// <summary>
      /// GetDoubleClickTime is the Win32 call that returns the system double-click interval in
      /// milliseconds.
      /// </summary>
      internal static class NativeMethods
      {
         [System.Runtime.InteropServices.DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
         [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U4)]
         internal static extern UInt32 GetDoubleClickTime();

      }

      /// <summary>
      /// Walks up the logical tree starting at obj itself and returns the first element of type T,
      /// or null when obj is null or no ancestor matches. Parents that exist only in the visual
      /// tree are not visited.
      /// </summary>
      internal static T FindLogicalParent<T>(DependencyObject obj) where T : DependencyObject
      {
         DependencyObject dObj = obj;

         while (dObj != null)
         {
            T t = dObj as T;

            if (t != null) 
            {
               return t;
            }
            dObj = System.Windows.LogicalTreeHelper.GetParent(dObj);
         }

         return null;
      }
    }
}
