/*
 * Lets the user pick a project or configuration file, or a folder plus a new name, through two
 * linked tree views shown in a notification panel of the main window. The left DriveTreeView is
 * rebuilt whenever the control becomes visible and lists document folders and ready fixed or
 * network drives. Selecting there refills the right FolderTreeView with subfolders and
 * configuration-data files, and deeper folders load when they are selected. Each selection
 * rebuilds a '>'-separated breadcrumb in CombinedName and turns it into FullyQualifiedPath. The
 * OK, Browse, Cancel and close handlers report through onOK, onNew or onCancel and ask the main
 * window to close the panel, with BrowserMode deciding which inputs apply.
 */
using Fusion_Path_Estimator.Properties;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

// ReSharper disable InconsistentNaming

namespace Fusion_Path_Estimator.UIComponents.WPF
{
	public partial class ProjectBrowserNew : UserControl
	{
		/// <summary>
		/// Chooses the constructor's buttons and title, which nodes the folder pane lists, and
		/// which OK branch runs. Open, SaveConfig and SaveNew list files inside project folders,
		/// while Save and Create list only the folders. Create opens the new-project box and
		/// SaveConfig opens the new-configuration box.
		/// </summary>
		public enum BrowserMode
		{
			Open, Save, SaveNew, Create, SaveConfig
		}

		/// <summary>
		/// Path to open on. Each tree builder selects and expands the first node whose folder or
		/// drive this path contains. A click on the drive tree clears it, so later rebuilds stop
		/// jumping back to it.
		/// </summary>
		public string StartFilePath { get; set; }
		/// <summary>
		/// File system path that ConvertPathtoFullPath derives from the breadcrumb on every
		/// SetCombinedName call. Folder paths end in a backslash.
		/// </summary>
		public string FullyQualifiedPath { get; set; }

		/// <summary>
		/// Full path of the chosen file or new configuration. It is empty until a choice is made.
		/// </summary>
		public string ProjectName { get { return _ProjectName; } }
		private string _ProjectName = "";

		public string FilePath { get; set; }
		public string FileName { get; set; }
		/// <summary>
		/// Supplies the start path, the two document roots and the config file name. Create mode
		/// writes its ConfigFilename.
		/// </summary>
		private readonly Configuration TargetConfiguration;
		private readonly Dictionary<string, TreeStructNew> DriveTreeDictionary = new Dictionary<string, TreeStructNew>();
		/// <summary>
		/// Folder-pane nodes keyed by their "Node_n" Name. PopulateDictionary rebuilds it together
		/// with FolderTreeList after each refill or selection change.
		/// </summary>
		private readonly Dictionary<string, TreeStructNew> FolderTreeDictionary = new Dictionary<string, TreeStructNew>();
		private readonly List<TreeStructNew> DriveTreeList = new List<TreeStructNew>();
		/// <summary>
		/// Values of FolderTreeDictionary as a list; this is what DoSearchTree scans for the folder
		/// pane.
		/// </summary>
		private readonly List<TreeStructNew> FolderTreeList = new List<TreeStructNew>();
		/// <summary>
		/// Hits of the latest DoSearchTree call, in list order. current_search_node indexes into
		/// it.
		/// </summary>
		private readonly List<TreeStructNew> SearchList = new List<TreeStructNew>();

		private readonly string _currentProject;
		/// <summary>
		/// Index into SearchList that DoSearchTree leaves pointing after the highlighted hit.
		/// </summary>
		private int current_search_node;
		/// <summary>
		/// Seeded from MainWindow's static sort state and written back on every header click, so
		/// the choice carries over to the next browser.
		/// </summary>
		private TELLERA_UI_BrowserHeader.Direction sortdirection = MainWindow.SortDirection;
		private readonly TELLERA_UI_BrowserHeader.SortType sorttype = MainWindow.SortType;
		private readonly BrowserMode Mode;
		public delegate void OKDelegate(ProjectBrowserNew Sender, string ProjectName);
		public delegate void CancelDelegate(ProjectBrowserNew Sender);
		/// <summary>
		/// Raised with the full path of the chosen file or configuration.
		/// </summary>
		public event OKDelegate onOK;


		/// <summary>
		/// Raised after the panel has been closed without a choice.
		/// </summary>
		public event CancelDelegate onCancel;
		/// <summary>
		/// Counter that gives every created node a distinct "Node_n" Name. The names are the search
		/// dictionary's keys, so each node must take a fresh number.
		/// </summary>
		public int node_number;
		private readonly object thisLock = new object();

		/// <summary>
		/// Order matters here. InitializeComponent must create the named controls first. The mode
		/// switch then runs NewButton_Click or NewConfig_Click, which change box visibility before
		/// any tree exists. The trees themselves are built later in
		/// ProjectBrowserNew_IsVisibleChanged, when the control becomes visible.
		/// </summary>
		public ProjectBrowserNew(Configuration TargetConfiguration, string CurrentProject, BrowserMode mode = BrowserMode.Open)
		{

			InitializeComponent();
			// An empty current project name is replaced by a placeholder label.
			if (CurrentProject == "")
			{
				CurrentProject = "New Project";
			}

			StartFilePath = TargetConfiguration.FilePath;
			this.TargetConfiguration = TargetConfiguration;
			_currentProject = CurrentProject;
			Mode = mode;
			CancelButton.Visibility = Visibility.Visible;
			OkButton.Visibility = Visibility.Visible;
			FindButton.Visibility = Visibility.Collapsed;
			BrowseButton.Visibility = Visibility.Collapsed;
			FindButton.Content = Properties.Resources.MessageBox_Find;
			OkButton.Content = Properties.Resources.MessageBox_Ok;
			CancelButton.Content = Properties.Resources.MessageBox_Cancel;
			BrowseButton.Content = Properties.Resources.MessageBox_Browse;

			BrowserHeader.SortByName += BrowserHeader_SortByName;
			BrowserHeader.SortByDate += BrowserHeader_SortByDate;
			BrowserHeader.OnWidthChanged += BrowserHeader_OnWidthChanged;
			HeaderBar.OnClose += HeaderBar_OnClose;

			string[] titletext = null;
			// Open keeps OK disabled until fi_node_Selected sees a configuration-data file. Save,
			// SaveNew and Create disable Find and Browse. SaveConfig disables only Find and keeps
			// Browse for the system save dialog.
			switch (mode)
			{
				case BrowserMode.Open:
					titletext = Properties.Resources.LoadProjectSelect.Split('|');
					OkButton.IsEnabled = false;
					break;
				case BrowserMode.Save:
				case BrowserMode.SaveNew:
					titletext = Properties.Resources.SaveProjectSelect.Split('|');
					FindButton.IsEnabled = false;
					BrowseButton.IsEnabled = false;
					break;
				case BrowserMode.Create:
					titletext = Properties.Resources.CreateNewProject.Split('|');
					NewButton_Click(this, null);
					FindButton.IsEnabled = false;
					BrowseButton.IsEnabled = false;
					break;
				case BrowserMode.SaveConfig:
					titletext = Properties.Resources.SaveConfigAs.Split('|');
					// SaveConfig opens the name box and prefills it with the current
					// configuration's file name without its extension; for example, "Site A.ext"
					// gives "Site A".
					NewConfig_Click(this, null);
					// ReSharper disable once PossibleNullReferenceException
					NewConfigName.Text = Path.GetFileNameWithoutExtension(TargetConfiguration.ConfigFilename);
					FindButton.IsEnabled = false;
					break;
			}

			OkButton.IsDefault = true;
			IsVisibleChanged += ProjectBrowserNew_IsVisibleChanged;
			// Each handler is removed before it is added, which leaves one subscription even if
			// the same handler was already attached, so a selection change runs it once.
			FolderTreeView.SelectedItemChanged -= FolderTreeView_SelectedItemChanged;
			DriveTreeView.SelectedItemChanged -= DriveTreeView_SelectedItemChanged;
			FolderTreeView.SelectedItemChanged += FolderTreeView_SelectedItemChanged;
			DriveTreeView.SelectedItemChanged += DriveTreeView_SelectedItemChanged;


			// Resource titles use '|' as a line separator, and each part becomes one line. For
			// example, "Open|Pick a file" gives two lines, each ending in a newline.
			TitleBox.Clear();
			StringBuilder titles = new StringBuilder();
			if (titletext != null)
			{
				for (int x = 0; x < titletext.Length; x++)
				{
					titles.Append(titletext[x] + Environment.NewLine);
				}
				TitleBox.Text = titles.ToString();
			}

			// Sizes the ViewBox from the main window: a third of its width on screens wider than
			// 3:2, otherwise half, keeping the ViewBox's own aspect ratio. Both sides are then
			// scaled by the main width over the notification-area width. Example: a 1920x1080
			// window (ratio 1.78) and a 600x400 box give 640 by 426.7, and a 960-wide notification
			// area doubles that to 1280 by 853.3.
			double screenaspectratio = 1.5;
			double notificationscale = 1.5;
			if (MainWindow.TheMainWindow != null)
				screenaspectratio = MainWindow.TheMainWindow.ActualWidth / MainWindow.TheMainWindow.ActualHeight;
			double viewboxaspectratio = VB1.Width / VB1.Height;
			if (MainWindow.TheMainWindow != null)
			{
				VB1.Width = MainWindow.TheMainWindow.ActualWidth / (screenaspectratio > 1.5 ? 3 : 2);
				VB1.Height = VB1.Width / viewboxaspectratio;
				notificationscale = MainWindow.TheMainWindow.ActualWidth / MainWindow.TheMainWindow.NotificationArea.ActualWidth;
			}
			VB1.Height = VB1.Height * notificationscale;
			VB1.Width = VB1.Width * notificationscale;
			MainWindow.TheMainWindow.RequestOpenNotification(this, null, true);
		}
		/// <summary>
		/// Sets file name columns to 3.25 times the header width, so 100 gives 325. It walks
		/// exactly three levels: top nodes, their FolderTreeViewItem children, and those folders'
		/// FileTreeViewItem children, which is the Projects layout. Files at other depths keep
		/// their width.
		/// </summary>
		private void BrowserHeader_OnWidthChanged(double width)
		{
			for (int x = 0; x < FolderTreeView.Items.Count; x++)
			{
				TreeViewItem firstlayeritem = (TreeViewItem)FolderTreeView.Items[x];
				for (int y = 0; y < firstlayeritem.Items.Count; y++)
				{
					FolderTreeViewItem secondlayerfolder = firstlayeritem.Items[y] as FolderTreeViewItem;
					if (secondlayerfolder != null)
					{
						if (secondlayerfolder.GetType() == typeof(FolderTreeViewItem))
						{
							for (int z = 0; z < secondlayerfolder.Items.Count; z++)
							{
								if (secondlayerfolder.Items[z] is FileTreeViewItem thirdlayerfile)
									thirdlayerfile.NameWidth = width * 325.0 / 100.0;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Stores the direction, with ByDate as the shared sort type. It then re-sorts only the
		/// selected folder's direct children by their AccessDate property. Nothing is re-sorted
		/// when a file, header or drive node is selected or when the folder has no children.
		/// </summary>
		private void BrowserHeader_SortByDate(TELLERA_UI_BrowserHeader.Direction direction)
		{
			sortdirection = direction;
			MainWindow.SortDirection = direction;
			MainWindow.SortType = TELLERA_UI_BrowserHeader.SortType.ByDate;
			TreeViewItem selectednode = (TreeViewItem)FolderTreeView.SelectedItem;

			if (selectednode != null && selectednode.GetType() == typeof(FolderTreeViewItem) && selectednode.HasItems && selectednode.Items.CanSort)
			{
				selectednode.Items.SortDescriptions.Clear();
				selectednode.Items.SortDescriptions.Add(new SortDescription("AccessDate", sortdirection == TELLERA_UI_BrowserHeader.Direction.Descending ? ListSortDirection.Descending : ListSortDirection.Ascending));
			}
		}

		/// <summary>
		/// Works like SortByDate but sorts by TheText, the displayed name. SortDescriptions are
		/// cleared first, so only one sort key applies at a time.
		/// </summary>
		private void BrowserHeader_SortByName(TELLERA_UI_BrowserHeader.Direction direction)
		{
			TreeViewItem selectednode = (TreeViewItem)FolderTreeView.SelectedItem;
			MainWindow.SortDirection = direction;
			MainWindow.SortType = TELLERA_UI_BrowserHeader.SortType.ByName;

			sortdirection = direction;
			if (selectednode != null && selectednode.GetType() == typeof(FolderTreeViewItem) && selectednode.HasItems && selectednode.Items.CanSort)
			{
				selectednode.Items.SortDescriptions.Clear();
				selectednode.Items.SortDescriptions.Add(new SortDescription("TheText", sortdirection == TELLERA_UI_BrowserHeader.Direction.Descending ? ListSortDirection.Descending : ListSortDirection.Ascending));
			}
		}
		/// <summary>
		/// Rebuilds the folder pane for the newly selected drive-tree node. The node's path is its
		/// Header for plain header items, TheDrive for drives and TheFolder for folders. A path
		/// that is not an existing directory leaves the pane empty. Paths under Documents\Fusion
		/// Path Projects get a Projects head node with one folder per project. Other paths list
		/// their subfolders and matching files directly. The method ends by re-indexing the pane
		/// and rebuilding the breadcrumb.
		/// </summary>
		private void DriveTreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
		{
			DirectoryInfo[] dirs = null;
			FileInfo[] files;
			TreeViewItem returnNode = null;
			TreeViewItem thenode = null;
			var driveFolder = "";

			// The pane is cleared before any check, so every early return below leaves it empty
			// rather than showing the previous node's folders.
			if (FolderTreeView.HasItems)
			{
				FolderTreeView.Items.Clear();
			}

			if (DriveTreeView.SelectedItem == null)
			{
				SetCombinedName();
				return;
			}

			if (DriveTreeView.SelectedItem.GetType() == typeof(TreeViewItem))
			{
				driveFolder = ((TreeViewItem)DriveTreeView.SelectedItem).Header.ToString();
			}
			else if (DriveTreeView.SelectedItem.GetType() == typeof(DriveTreeViewItem))
			{
				driveFolder = ((DriveTreeViewItem)DriveTreeView.SelectedItem).TheDrive;
			}
			else if (DriveTreeView.SelectedItem.GetType() == typeof(FolderTreeViewItem))
			{
				driveFolder = ((FolderTreeViewItem)DriveTreeView.SelectedItem).TheFolder;
			}

			if (driveFolder != null)
			{
				if (!Directory.Exists(driveFolder))
				{
					SetCombinedName();
					return;
				}

				SetCombinedName();
				var ext = new TELLERAFiles.FileType(TELLERAFiles.FileTypes.ConfigurationData).Extension.ToUpper();
				UiServices.SetBusyState();
				// ReSharper disable once LocalizableElement
				if (driveFolder.Contains(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + "\\Fusion Path Projects"))
				{
					DirectoryInfo drive = new DirectoryInfo(driveFolder);
					dirs = drive.GetDirectories();
					foreach (DirectoryInfo dir in dirs)
					{
						if (dir.Name != "Projects")
						{
							continue;
						}

						StringBuilder dirName = new StringBuilder(driveFolder);
						// ReSharper disable once LocalizableElement
						dirName.Append("\\Projects");
						// From here on, driveFolder points at the Projects subfolder.
						driveFolder = dirName.ToString();
						DirectoryInfo dinfo = new DirectoryInfo(driveFolder);
						DirectoryInfo[] dirs2 = dinfo.GetDirectories();
						if (FolderTreeView.HasItems)
						{
							FolderTreeView.Items.Clear();
						}

						// The Header "Projects" is the label that stops OKButton_Click's upward
						// climb, and ConvertPathtoFullPath treats it as a plain folder segment.
						TreeViewItem Projects = new TreeViewItem()
						{
							FontSize = 12,
							Header = "Projects",
							Name = "Node_" + node_number++,
						};
						Projects.Selected += DriveSubHeadNode_Selected;
						Projects.Expanded += SubHeadNode_Expanded;
						Projects.Collapsed += SubHeadNode_Collapsed;

						foreach (DirectoryInfo dir2 in dirs2)
						{
							FolderTreeViewItem folders = new FolderTreeViewItem()
							{
								FontSize = 12,
								TheText = dir2.Name,
								Name = "Node_" + node_number++,
								TheFolder = dir2.FullName
							};
							folders.Selected += DriveSubHeadNode_Selected;
							folders.Expanded += Di_node_Expanded;
							folders.Collapsed += Di_node_Collapsed;
							folders.TheTree = FolderTreeView;

							FileInfo[] thefiles = dir2.GetFiles();
							// Keeps visible, non-system files whose extension equals the
							// configuration-data extension. ToUpper on both sides makes ".Abc" and
							// ".ABC" equal.
							var ret = thefiles.Where(file => (file.Attributes & FileAttributes.Hidden) != FileAttributes.Hidden && (file.Attributes & FileAttributes.System) != FileAttributes.System && file.Extension.ToUpper() == ext);
							var filearray = ret.ToArray();

							// In Save and Create the project folders are listed without their
							// files, so the user sees only folders to choose from.
							if (Mode == BrowserMode.Open || Mode == BrowserMode.SaveConfig || Mode == BrowserMode.SaveNew)
							{
								foreach (FileInfo file in filearray)
								{
									FileTreeViewItem thisfile = new FileTreeViewItem()
									{
										FontSize = 12,
										Height = 22,
										TheFile = file,
										TheText = Path.GetFileNameWithoutExtension(file.Name),
										Name = "Node_" + node_number++,
										TheDate = file.LastWriteTime.ToString("g", Thread.CurrentThread.CurrentUICulture)
									};
									thisfile.Selected += fi_node_Selected;
									thisfile.GotFocus += FileSubNode_GotFocus;
									thisfile.MouseDoubleClick += FileNode_MouseDoubleClick;
									var fullpath = file.FullName;
									FileName = Path.GetFileNameWithoutExtension(fullpath);
									thisfile.ToolTip = FileName + "\n" + thisfile._Ident + ": " + thisfile._PanelName;
									folders.Items.Add(thisfile);
								}
							}
							Projects.Items.Add(folders);
							// A project folder that lies on StartFilePath is expanded and
							// selected, and returnNode keeps the first such folder. The Projects
							// head is selected only when no folder matched.
							if (StartFilePath.Contains(folders.TheFolder))
							{
								Projects.IsExpanded = true;
								folders.IsExpanded = true;
								folders.IsSelected = true;
								returnNode ??= folders;
							}
						}

						FolderTreeView.Items.Add(Projects);
						if (returnNode == null)
						{
							Projects.IsSelected = true;
							returnNode = Projects;
						}
					}
				}
				else
				{
					DirectoryInfo drive = new DirectoryInfo(driveFolder);
					try
					{
						dirs = drive.GetDirectories();
						files = drive.GetFiles();
					}
					catch (UnauthorizedAccessException)
					{
						// A folder the user may not read leaves the folder pane empty.
						SetCombinedName();
						return;
					}
					foreach (DirectoryInfo dir in dirs)
					{
						// Hidden and system subfolders are skipped in this listing.
						if ((dir.Attributes & FileAttributes.System) == FileAttributes.System || (dir.Attributes & FileAttributes.Hidden) == FileAttributes.Hidden)
						{
							continue;
						}

						// A folder whose path contains "SmartCell Projects" is shown two levels
						// deep, with the configuration files of each subfolder, like the Projects
						// layout. If that path also contains "Maps", the folder is left out
						// entirely. Every other folder gets a single node that
						// DriveSubHeadNode_Selected fills the first time it is selected.
						if (dir.FullName.Contains("SmartCell Projects"))
						{
							if (!dir.FullName.Contains("Maps"))
							{
								FolderTreeViewItem M_dirnode = new FolderTreeViewItem()
								{
									FontSize = 12,
									TheText = dir.Name,
									Name = "Node_" + node_number++,
									TheFolder = dir.FullName
								};
								M_dirnode.Selected += DriveSubHeadNode_Selected;

								foreach (DirectoryInfo dir2 in dir.GetDirectories())
								{
									FolderTreeViewItem TheDirectory = new FolderTreeViewItem()
									{
										FontSize = 12,
										TheText = dir2.Name,
										Name = "Node_" + node_number++,
										TheFolder = dir2.FullName
									};
									TheDirectory.Selected += DriveSubHeadNode_Selected;
									TheDirectory.Expanded += Di_node_Expanded;
									TheDirectory.Collapsed += Di_node_Collapsed;
									TheDirectory.TheTree = FolderTreeView;

									FileInfo[] thefiles = dir2.GetFiles();
									var ret = thefiles.Where(file => (file.Attributes & FileAttributes.Hidden) != FileAttributes.Hidden && (file.Attributes & FileAttributes.System) != FileAttributes.System && file.Extension.ToUpper() == ext);
									var filearray = ret.ToArray();

									if (Mode == BrowserMode.Open || Mode == BrowserMode.SaveConfig || Mode == BrowserMode.SaveNew)
									{
										foreach (FileInfo file in filearray)
										{
											FileTreeViewItem thisfile = new FileTreeViewItem()
											{
												FontSize = 12,
												Height = 22,
												TheFile = file,
												TheText = Path.GetFileNameWithoutExtension(file.Name),
												Name = "Node_" + node_number++,
												TheDate = file.LastWriteTime.ToString("g", Thread.CurrentThread.CurrentUICulture)
											};
											thisfile.Selected += fi_node_Selected;
											thisfile.GotFocus += FileSubNode_GotFocus;
											thisfile.MouseDoubleClick += FileNode_MouseDoubleClick;
											var fullpath = file.FullName;
											var name = Path.GetFileNameWithoutExtension(fullpath);
											thisfile.ToolTip = name + "\n" + thisfile._Ident + ": " + thisfile._PanelName;
											TheDirectory.Items.Add(thisfile);
										}
									}

									M_dirnode.Items.Add(TheDirectory);
									// thenode keeps the first subfolder on StartFilePath and is
									// selected and expanded once its parent has been added to the
									// pane.
									if (StartFilePath.Contains(TheDirectory.TheFolder) && thenode == null)
									{
										thenode = TheDirectory;
									}
								}

								FolderTreeView.Items.Add(M_dirnode);
								if (thenode != null)
								{
									thenode.IsSelected = true;
									thenode.IsExpanded = true;
									returnNode = thenode;
								}

							}
						}
						else
						{
							FolderTreeViewItem fileitem = new FolderTreeViewItem()
							{
								FontSize = 12,
								TheText = dir.Name,
								Name = "Node_" + node_number++,
								TheFolder = dir.FullName
							};
							fileitem.Selected += DriveSubHeadNode_Selected;
							FolderTreeView.Items.Add(fileitem);

							if (StartFilePath.Contains(fileitem.TheFolder))
							{
								fileitem.IsSelected = true;
								fileitem.IsExpanded = true;
								returnNode = fileitem;
							}
						}
					}

					// Configuration-data files that sit directly in the folder come after the
					// folder nodes and are shown with their full file name, extension included.
					if (files.Length != 0)
					{
						foreach (FileInfo file in (files.Where(file => (file.Attributes & FileAttributes.Hidden) != FileAttributes.Hidden && (file.Attributes & FileAttributes.System) != FileAttributes.System && file.Extension.ToUpper() == ext)).ToArray())
						{
							FileTreeViewItem fileitem = new FileTreeViewItem()
							{
								FontSize = 12,
								Height = 22,
								FontWeight = FontWeights.Normal,
								FontFamily = new FontFamily("Verdana"),
								TheFile = file,
								TheText = file.Name,
								Name = "Node_" + node_number++
							};
							fileitem.Focusable = true;
							fileitem.TheDate = file.LastWriteTime.ToString("g", Thread.CurrentThread.CurrentUICulture);
							fileitem.Selected += fi_node_Selected;
							fileitem.GotFocus += FileSubNode_GotFocus;
							fileitem.MouseDoubleClick += FileNode_MouseDoubleClick;
							FolderTreeView.Items.Add(fileitem);
						}
					}
				}
			}
			// Indexes the new pane for search before the breadcrumb is rebuilt.
			PopulateDictionary(FolderTreeDictionary, FolderTreeList, FolderTreeView);
			// In SaveConfig and Create the user picks a folder rather than a file, so any
			// drive-tree selection enables OK.
			if (Mode == BrowserMode.SaveConfig || Mode == BrowserMode.Create)
			{
				OkButton.IsEnabled = true;
				e.Handled = true;
			}

			SetCombinedName();
		}

		/// <summary>
		/// Keeps the breadcrumb current when a file takes keyboard focus.
		/// </summary>
		private void FileSubNode_GotFocus(object sender, RoutedEventArgs e)
		{
			SetCombinedName();
		}

		/// <summary>
		/// Empties both trees and asks the main window to close the panel. Cancel paths call this
		/// before onCancel. OK and double-click raise onOK first and close afterwards, while
		/// BrowseButton_Click closes first.
		/// </summary>
		private void RequestClose()
		{
			if (FolderTreeView != null && FolderTreeView.HasItems)
			{
				FolderTreeView.Items.Clear();
			}
			if (DriveTreeView != null && DriveTreeView.HasItems)
			{
				DriveTreeView.Items.Clear();
			}
			MainWindow.TheMainWindow.RequestCloseNotification(this, null);
		}

		/// <summary>
		/// The header's close box behaves like Cancel.
		/// </summary>
		private void HeaderBar_OnClose()
		{
			RequestClose();
			onCancel?.Invoke(this);
		}
		/// <summary>
		/// Rebuilds the drive tree each time the control becomes visible and does nothing when it
		/// is hidden. There are two roots. Libraries &gt; Documents holds My Documents and Public
		/// Documents, with the visible subfolders of the configured document paths. Computer holds
		/// each ready fixed or network drive. At the end, the first node in that order whose path
		/// StartFilePath contains is selected, which fires DriveTreeView_SelectedItemChanged and
		/// fills the folder pane.
		/// </summary>
		private void ProjectBrowserNew_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			string[] drives = Environment.GetLogicalDrives();
			TreeViewItem startNode = null;
			if (e.Property.Name == "IsVisible" && !(bool)e.NewValue)
			{
				return;
			}
			string documentdrive = Path.GetPathRoot(TargetConfiguration.UserDocumentsPath);
			FilePath = StartFilePath;
			if (FolderTreeView.HasItems)
			{
				FolderTreeView.Items.Clear();
			}

			if (DriveTreeView.HasItems)
			{
				DriveTreeView.Items.Clear();
			}
			UiServices.SetBusyState();
			TreeViewItem library = new TreeViewItem
			{
				FontSize = 12,
				Header = "Libraries",
				Name = "Node_" + node_number++
			};
			library.Selected += DriveSubHeadNode_Selected;
			library.Expanded += DriveSubHeadNode_Expanded;
			library.Collapsed += DriveSubHeadNode_Collapsed;

			TreeViewItem documents = new TreeViewItem
			{
				FontSize = 12,
				Header = "Documents",
				Name = "Node_" + node_number++
			};
			documents.Selected += DriveSubHeadNode_Selected;
			documents.Expanded += DriveSubHeadNode_Expanded;
			documents.Collapsed += DriveSubHeadNode_Collapsed;

			TreeViewItem mydocuments = new TreeViewItem
			{
				FontSize = 12,
				Header = "My Documents",
				Name = "Node_" + node_number++
			};
			mydocuments.Selected += DriveSubHeadNode_Selected;


			DirectoryInfo di = new DirectoryInfo(TargetConfiguration.UserDocumentsPath);
			DirectoryInfo[] dirs = di.GetDirectories();
			foreach (DirectoryInfo dir in dirs)
			{
				if ((dir.Attributes & FileAttributes.Hidden) == FileAttributes.Hidden ||
					(dir.Attributes & FileAttributes.System) == FileAttributes.System)
				{
					continue;
				}

				FolderTreeViewItem dirnode = new FolderTreeViewItem()
				{
					FontSize = 12,
					TheText = dir.Name,
					Name = "Node_" + node_number++,
					TheFolder = dir.FullName
				};
				dirnode.Expanded += Di_node_Expanded;
				dirnode.Collapsed += Di_node_Collapsed;
				dirnode.TheTree = DriveTreeView;
				// Example: with UserDocumentsPath as the Documents folder and a start path of
				// "...\Documents\Fusion Path Projects\Projects\Job1", the "Fusion Path Projects"
				// folder is picked here. Selecting it later lists Job1 under a Projects head, with
				// Job1 expanded.
				if (StartFilePath.Contains(dirnode.TheFolder) && startNode == null)
				{
					startNode = dirnode;
				}
				mydocuments.Items.Add(dirnode);
			}

			TreeViewItem publicdocuments = new TreeViewItem
			{
				FontSize = 12,
				Header = "Public Documents",
				Name = "Node_" + node_number++
			};
			publicdocuments.Focusable = true;
			publicdocuments.Selected += DriveSubHeadNode_Selected;

			DirectoryInfo di2 = new DirectoryInfo(TargetConfiguration.PublicDocumentsPath);
			dirs = di2.GetDirectories().Where(dir => (dir.Attributes & FileAttributes.Hidden) != FileAttributes.Hidden && (dir.Attributes & FileAttributes.System) != FileAttributes.System).ToArray();
			foreach (DirectoryInfo dir in dirs)
			{
				FolderTreeViewItem dirnode = new FolderTreeViewItem()
				{
					FontSize = 12,
					TheText = dir.Name,
					Name = "Node_" + node_number++,
					TheFolder = dir.FullName
				};
				dirnode.Expanded += Di_node_Expanded;
				dirnode.Collapsed += Di_node_Collapsed;
				dirnode.TheTree = DriveTreeView;
				if (StartFilePath.Contains(dirnode.TheFolder) && startNode == null)
				{
					startNode = dirnode;
				}
				publicdocuments.Items.Add(dirnode);
				// Only Public Documents folders on the start path are expanded here; My Documents
				// folders are not.
				if (StartFilePath.Contains(dirnode.TheFolder))
				{
					dirnode.IsExpanded = true;
				}

			}
			documents.Items.Add(mydocuments);
			documents.Items.Add(publicdocuments);
			library.Items.Add(documents);
			DriveTreeView.Items.Add(library);

			// Opens the library branch down to whichever document root holds the start path. In
			// any other case only Computer is expanded.
			if (StartFilePath.Contains(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + "\\Fusion Path Projects"))
			{
				library.IsExpanded = true;
				documents.IsExpanded = true;
				mydocuments.IsExpanded = true;
			}
			else if (StartFilePath.Contains(Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments)))
			{
				library.IsExpanded = true;
				documents.IsExpanded = true;
				publicdocuments.IsExpanded = true;
			}

			TreeViewItem computer = new TreeViewItem
			{
				FontSize = 12,
				Header = "Computer",
				Name = "Node_" + node_number++
			};
			computer.Focusable = false;
			computer.Selected += DriveSubHeadNode_Selected;

			foreach (string drive in drives)
			{
				DriveInfo dinfo = new DriveInfo(drive);
				// Drives that are not ready are skipped before their label or type is read,
				// because DriveInfo cannot report those for such a drive.
				if (!dinfo.IsReady)
					continue;

				DriveTreeViewItem dinode = null;
				// Only fixed and network drives get nodes. Other drive types leave dinode null and
				// are not listed.
				if (dinfo.DriveType == DriveType.Fixed)
				{
					dinode = new DriveTreeViewItem
					{
						FontSize = 12
					};
					// Headers end in the parenthesised root because ConvertPathtoFullPath finds
					// the drive by that pattern. For example, an unlabelled C: shows "Local Disk
					// (C:\)".
					if (dinfo.VolumeLabel == "")
					{
						dinode.Header = "Local Disk (" + dinfo.Name + ")";
					}
					else
					{
						dinode.Header = dinfo.VolumeLabel + " (" + dinfo.Name + ")";
					}
					dinode.TheDrive = dinfo.Name;
					dinode.TheTree = DriveTreeView;
					dinode.Name = "Node_" + node_number++;
					dinode.Selected += DriveNode_Selected;
					dinode.Expanded += DriveSubHeadNode_Expanded;
					dinode.Collapsed += DriveSubHeadNode_Collapsed;
				}
				else if (dinfo.DriveType == DriveType.Network)
				{
					dinode = new DriveTreeViewItem()
					{
						FontSize = 12
					};
					// Network drive headers start with the result of Pathing.GetUNCPath and still
					// end in the parenthesised root, such as "(Z:\)".
					var uncname = Pathing.GetUNCPath(dinfo.Name);
					if (dinfo.VolumeLabel == "")
					{
						dinode.Header = uncname + " (" + dinfo.Name + ")";
					}
					else
					{
						dinode.Header = uncname + " " + dinfo.VolumeLabel + " (" + dinfo.Name + ")";
					}
					dinode.TheDrive = dinfo.Name;
					dinode.TheTree = DriveTreeView;
					dinode.Name = "Node_" + node_number++;
					dinode.Selected += DriveNode_Selected;
					dinode.Expanded += DriveSubHeadNode_Expanded;
					dinode.Collapsed += DriveSubHeadNode_Collapsed;
				}

				if (dinode != null)
				{
					computer.Items.Add(dinode);
					// TheDrive is a root such as "C:\", so any start path on that drive matches
					// here unless a document folder matched earlier.
					if (StartFilePath.Contains(dinode.TheDrive) && startNode == null)
					{
						startNode = dinode;
					}
				}
			}

			DriveTreeView.Items.Add(computer);
			computer.IsExpanded = true;
			if (startNode != null)
			{
				startNode.IsSelected = true;
			}
		}

		/// <summary>
		/// Builds the breadcrumb by walking from each tree's selected node up through its parents.
		/// The drive-tree part comes first and the folder-tree part is appended to it.
		/// FullyQualifiedPath is recomputed from the result on every call.
		/// </summary>
		private void SetCombinedName()
		{
			object currentnode = DriveTreeView.SelectedItem;
			string driveletter = "";

			while (currentnode != null)
			{
				currentnode = EnumerateCombinedName(currentnode, ref driveletter);
			}

			currentnode = FolderTreeView.SelectedItem;
			string foldername = "";
			while (currentnode != null)
			{
				currentnode = EnumerateCombinedName(currentnode, ref foldername);
			}

			CombinedName.Text = driveletter + foldername;
			FullyQualifiedPath = ConvertPathtoFullPath(CombinedName.Text);
		}

		/// <summary>
		/// One step of the upward walk. A file sets the name to its file name, dropping anything
		/// gathered so far, while folder, header and drive nodes prepend their label and " &gt; ".
		/// It returns the parent to visit next, or null to stop. The TreeView holding the top
		/// nodes, or any type not listed, ends the walk. Matching uses exact type names, so a
		/// subclass of these items would also end it.
		/// </summary>
		private static object EnumerateCombinedName(object node, ref string name)
		{
			switch (node.GetType().ToString())
			{
				// Example: for file Plan.txt selected in folder Work, the name becomes "Plan.txt"
				// and then "Work > Plan.txt". After the drive part "Computer > Local Disk (D:\) >
				// ", the breadcrumb converts to "D:\Work\Plan.txt".
				case "Fusion_Path_Estimator.UIComponents.WPF.FileTreeViewItem":
					FileTreeViewItem theFile = (FileTreeViewItem)node;
					name = Path.GetFileName(theFile.TheFile.FullName);
					if (theFile.Parent != null)
					{
						return theFile.Parent;
					}

					break;
				case "Fusion_Path_Estimator.UIComponents.WPF.FolderTreeViewItem":
					FolderTreeViewItem folder = (FolderTreeViewItem)node;

					name = folder.TheText + " > " + name;
					if (folder.Parent != null)
					{
						return folder.Parent;
					}

					break;
				case "System.Windows.Controls.TreeViewItem":
					TreeViewItem thenode = (TreeViewItem)node;

					name = thenode.Header + " > " + name;
					if (thenode.Parent != null)
					{
						return thenode.Parent;
					}

					break;
				case "Fusion_Path_Estimator.UIComponents.WPF.DriveTreeViewItem":
					DriveTreeViewItem drive = (DriveTreeViewItem)node;
					name = drive.Header + " > " + name;
					if (drive.Parent != null)
					{
						return drive.Parent;
					}

					break;
			}

			return null;
		}

		/// <summary>
		/// Turns the breadcrumb from SetCombinedName back into a file system path. Segments are
		/// split on '&gt;' and trimmed. Until the path has started, "Libraries", "Documents" and
		/// "Computer" are skipped, and "My Documents" and "Public Documents" start it at that special
		/// folder. A segment holding a drive root in parentheses restarts it at that root. Example:
		/// "Computer &gt; Local Disk (C:\) &gt; Data &gt; " gives "C:\Data\". The header strings built in
		/// ProjectBrowserNew_IsVisibleChanged must stay equal to these case labels.
		/// </summary>
		private static string ConvertPathtoFullPath(string plainpath)
		{
			string returnPath = "";
			char[] delimiters = { '>' };
			char[] delimiters1 = { '(', ')' };
			// Matches an uppercase letter, a colon and a backslash anywhere in a piece. "D:\"
			// inside "Local Disk (D:\)" is found, but a lowercase "d:\" is not.
			Regex drivepattern = new Regex(@"[A-Z][:][\\]");
			Match matched = null;
			var pathSegments = plainpath.Split(delimiters);
			for (int i = 0; i < pathSegments.Length; i++)
			{
				var pathpart = pathSegments[i].Trim();
				// The header names count only before the path has started; later they are folders.
				switch (returnPath == "" ? pathpart : "")
				{
					case "Libraries":
					case "Documents":
					case "Computer":
						continue;
					case "My Documents":
						returnPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + "\\";
						continue;
					case "Public Documents":
						returnPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + "\\";
						continue;
				}

				// Splitting on parentheses isolates the root. "Local Disk (D:\)" gives "Local Disk
				// ", "D:\" and "", and the matched root replaces everything built so far.
				var pieces = pathSegments[i].Trim().Split(delimiters1);
				for (int j = 0; j < pieces.Length; j++)
				{
					var driveletter = pieces[j];

					try
					{
						matched = drivepattern.Match(driveletter);
						if (matched.Success)
						{
							returnPath = driveletter;
							break;
						}
					}
					catch (Exception ex)
					{
						Helpers.WriteErrorLog(ex);
					}
				}

				// A segment with no drive root is appended with a trailing backslash. When
				// Path.HasExtension sees an extension, as in a file name, it is appended without
				// one. Empty segments, such as the one after a trailing ">", add nothing.
				if (matched == null || !matched.Success)
				{
					if (pathSegments[i].Trim() != "")
					{
						if (Path.HasExtension(pathSegments[i].Trim()))
						{
							returnPath += pathSegments[i].Trim();
						}
						else
						{
							returnPath += pathSegments[i].Trim() + "\\";
						}
					}
				}
			}

			return returnPath;
		}
		/// <summary>
		/// Enables OK only for a file whose extension matches the configuration-data extension,
		/// ignoring case. Marking the event handled stops the bubbling Selected event from reaching
		/// the parent folder's DriveSubHeadNode_Selected.
		/// </summary>
		private void fi_node_Selected(object sender, RoutedEventArgs e)
		{
			if (sender.GetType() == typeof(FileTreeViewItem))
			{
				FileTreeViewItem filenode = (FileTreeViewItem)sender;

				var extension = new TELLERAFiles.FileType(TELLERAFiles.FileTypes.ConfigurationData).Extension.ToUpper();
				OkButton.IsEnabled = filenode.TheFile.Extension.ToUpper() == extension;
				e.Handled = true;
			}
		}

		/// <summary>
		/// Collapsing a plain header deselects it, disables OK and collapses its direct folder
		/// children, so reopening the header shows them folded. Other node types return at once.
		/// </summary>
		private void SubHeadNode_Collapsed(object sender, RoutedEventArgs e)
		{
			if (sender.GetType() != typeof(TreeViewItem))
			{
				return;
			}

			TreeViewItem node = (TreeViewItem)sender;
			node.IsSelected = false;
			OkButton.IsEnabled = false;
			if (node.HasItems)
			{
				foreach (object item in node.Items)
				{
					if (item.GetType() == typeof(FolderTreeViewItem))
					{
						((FolderTreeViewItem)item).IsExpanded = false;
					}
				}
			}
		}

		private void SubHeadNode_Expanded(object sender, RoutedEventArgs e)
		{
		}



		/// <summary>
		/// Same steps as SubHeadNode_Collapsed, for drive-tree headers. Drive nodes are
		/// DriveTreeViewItem and so return at the exact-type check.
		/// </summary>
		private void DriveSubHeadNode_Collapsed(object sender, RoutedEventArgs e)
		{
			if (sender.GetType() != typeof(TreeViewItem))
			{
				return;
			}

			TreeViewItem node = (TreeViewItem)sender;
			node.IsSelected = false;
			OkButton.IsEnabled = false;
			if (node.HasItems)
			{
				foreach (object item in node.Items)
				{
					if (item.GetType() == typeof(FolderTreeViewItem))
					{
						((FolderTreeViewItem)item).IsExpanded = false;
					}
				}
			}
		}

		/// <summary>
		/// Expanding a plain header selects it, while drive nodes fail the exact-type check and are
		/// not selected by expanding. Marking the event handled keeps Expanded from bubbling to
		/// outer headers, whose handlers would otherwise select them instead.
		/// </summary>
		private void DriveSubHeadNode_Expanded(object sender, RoutedEventArgs e)
		{
			if (sender.GetType() != typeof(TreeViewItem))
			{
				return;
			}

			((TreeViewItem)sender).IsSelected = true;
			e.Handled = true;
		}


		#region Drive Tree Events
		/// <summary>
		/// The first time a drive node is selected, it is filled with its visible top-level folders
		/// and expanded; a drive that already holds folders is not read again. The method then
		/// clears the folder pane if it shows a Projects head, the only plain TreeViewItem placed
		/// first there. Marking the event handled stops it at the drive and keeps it from reaching
		/// the Computer header.
		/// </summary>
		private void DriveNode_Selected(object sender, RoutedEventArgs e)
		{
			if (sender.GetType() != typeof(DriveTreeViewItem))
			{
				return;
			}

			DriveTreeViewItem drive1 = (DriveTreeViewItem)sender;
			if (drive1.HasItems == false)
			{
				DirectoryInfo drive = new DirectoryInfo(drive1.TheDrive);
				foreach (DirectoryInfo dir in drive.GetDirectories())
				{
					if ((dir.Attributes & FileAttributes.Hidden) == FileAttributes.Hidden ||
						(dir.Attributes & FileAttributes.System) == FileAttributes.System)
					{
						continue;
					}

					FolderTreeViewItem driveitem = new FolderTreeViewItem()
					{
						FontSize = 12,
						TheText = dir.Name,
						Name = "Node_" + node_number++,
						TheFolder = dir.FullName
					};
					driveitem.Expanded += Di_node_Expanded;
					driveitem.Collapsed += Di_node_Collapsed;
					driveitem.TheTree = DriveTreeView;
					drive1.Items.Add(driveitem);
				}

				drive1.IsExpanded = true;
			}

			if (FolderTreeView.HasItems && ((TreeViewItem)FolderTreeView.Items[0]).GetType() == typeof(TreeViewItem))
			{
				FolderTreeView.Items.Clear();
			}

			e.Handled = true;
		}

		/// <summary>
		/// Collapsing a folder deselects it.
		/// </summary>
		private void Di_node_Collapsed(object sender, RoutedEventArgs e)
		{
			if (sender.GetType() == typeof(FolderTreeViewItem))
			{
				((FolderTreeViewItem)sender).IsSelected = false;
			}
		}

		/// <summary>
		/// Expanding a folder selects it, so in the drive tree expanding a folder also refills the
		/// folder pane through DriveTreeView_SelectedItemChanged.
		/// </summary>
		private void Di_node_Expanded(object sender, RoutedEventArgs e)
		{
			if (sender.GetType() == typeof(FolderTreeViewItem))
			{
				((FolderTreeViewItem)sender).IsSelected = true;
			}
		}

		/// <summary>
		/// Plain headers only mark the event handled. A folder with no children is read when it is
		/// selected: visible subfolders get nodes carrying this same handler, so deeper levels load
		/// the same way, and configuration-data files are added after them. The folder expands if
		/// anything was found. A folder that cannot be read, or that was found empty, stays
		/// childless and is read again on its next selection. Every path marks the event handled,
		/// so only the nearest folder reacts.
		/// </summary>
		private void DriveSubHeadNode_Selected(object sender, RoutedEventArgs e)
		{
			if (sender.GetType() == typeof(TreeViewItem))
			{
				e.Handled = true;
			}
			else if (sender.GetType() == typeof(FolderTreeViewItem))
			{
				FolderTreeViewItem folder = (FolderTreeViewItem)sender;
				if (!folder.HasItems)
				{
					var ext = new TELLERAFiles.FileType(TELLERAFiles.FileTypes.ConfigurationData).Extension.ToUpper();
					UiServices.SetBusyState();
					DirectoryInfo folderinfo = new DirectoryInfo(folder.TheFolder);
					DirectoryInfo[] dirs;
					FileInfo[] files;
					try
					{
						dirs = folderinfo.GetDirectories();
						files = folderinfo.GetFiles();
					}
					catch (UnauthorizedAccessException)
					{
						// A folder the user may not read stays empty.
						e.Handled = true;
						return;
					}
					if (dirs.Length != 0)
					{
						foreach (DirectoryInfo dir in dirs)
						{
							if ((dir.Attributes & FileAttributes.Hidden) == FileAttributes.Hidden ||
								(dir.Attributes & FileAttributes.System) == FileAttributes.System)
							{
								continue;
							}

							FolderTreeViewItem subfolder = new FolderTreeViewItem()
							{
								FontSize = 12,
								TheText = dir.Name,
								Name = "Node_" + node_number++,
								TheFolder = dir.FullName
							};
							subfolder.Selected += DriveSubHeadNode_Selected;
							folder.Items.Add(subfolder);
							// A subfolder on the start path is selected and expanded. That raises
							// its own Selected event and loads it, so the start path opens one
							// level per call.
							if (StartFilePath.Contains(subfolder.TheFolder))
							{
								subfolder.IsSelected = true;
								subfolder.IsExpanded = true;
							}
						}
					}

					if (files.Length != 0)
					{
						foreach (FileInfo file in files.Where(file => (file.Attributes & FileAttributes.Hidden) != FileAttributes.Hidden && (file.Attributes & FileAttributes.System) != FileAttributes.System && file.Extension.ToUpper() == ext).ToArray())
						{
							FileTreeViewItem fileitem = new FileTreeViewItem()
							{
								FontSize = 12,
								Height = 22,
								FontWeight = FontWeights.Normal,
								FontFamily = new FontFamily("Verdana"),
								TheFile = file,
								TheText = file.Name,
								Name = "Node_" + node_number++
							};
							fileitem.Focusable = true;
							fileitem.TheDate = file.LastWriteTime.ToString("g", Thread.CurrentThread.CurrentUICulture);
							fileitem.Selected += fi_node_Selected;
							fileitem.MouseDoubleClick += FileNode_MouseDoubleClick;
							folder.Items.Add(fileitem);
						}
					}

					if (folder.HasItems)
					{
						folder.IsExpanded = true;
					}
				}
			}

			e.Handled = true;
		}

		#endregion

		/// <summary>
		/// Double-clicking acts on the current selection, not on the clicked node. A selected file
		/// is reported through onOK and the panel closes. A folder with children is fully expanded
		/// and deselected, and the panel stays open. Otherwise the panel closes.
		/// </summary>
		private void FileNode_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			UiServices.SetBusyState();
			if (FolderTreeView.SelectedItem != null)
			{
				if (FolderTreeView.SelectedItem.GetType() == typeof(FileTreeViewItem))
				{
					_ProjectName = ((FileTreeViewItem)FolderTreeView.SelectedItem).TheFile.FullName;
					onOK?.Invoke(this, _ProjectName);
				}
				else if (((TreeViewItem)FolderTreeView.SelectedItem).HasItems)
				{
					((TreeViewItem)FolderTreeView.SelectedItem).ExpandSubtree();
					((TreeViewItem)FolderTreeView.SelectedItem).IsSelected = false;
					return;
				}
			}
			RequestClose();
		}

		/// <summary>
		/// Stops the Selected event at plain header nodes; other types pass it on.
		/// </summary>
		private void HeadNode_Selected(object sender, RoutedEventArgs e)
		{
			if (sender.GetType() == typeof(TreeViewItem))
			{
				e.Handled = true;
			}
		}

		/// <summary>
		/// Records the clicked file's full path and closes the panel. Unlike
		/// FileNode_MouseDoubleClick, it raises no onOK.
		/// </summary>
		private void fi_node_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			if (sender.GetType() == typeof(FileTreeViewItem))
			{
				_ProjectName = ((FileTreeViewItem)sender).TheFile.FullName;
				RequestClose();
			}
		}

		/// <summary>
		/// Raised by OK in Create mode with the new project folder path, built from the selected
		/// Projects location and NewProjectName.
		/// </summary>
		public event OKDelegate onNew;

		/// <summary>
		/// Branches on which input box is open: the new-project box in Create, the
		/// new-configuration box in SaveConfig, or neither, in which case a selected file is
		/// reported. Branches that finish fall through to RequestClose. Those that need another
		/// answer from the user return early, and the configuration branch re-enables OK when it
		/// does.
		/// </summary>
		private void OKButton_Click(object sender, RoutedEventArgs e)
		{

			var extension = new TELLERAFiles.FileType(TELLERAFiles.FileTypes.ConfigurationData).Extension.ToUpper(CultureInfo.InvariantCulture);
			UiServices.SetBusyState();
			if (NewFolderBox.Visibility == Visibility.Visible)
			{
				NewFolderBox.Visibility = Visibility.Collapsed;
				if (Mode == BrowserMode.Create)
				{
					// The new project starts with the default new-project file name plus the
					// upper-cased configuration extension.
					TargetConfiguration.ConfigFilename = Properties.Resources.PageLabel_NewProject + extension;
					if (onNew != null && NewProjectName.Text != "")
					{

						// Climbs the selection to the Projects location before the path is built.
						// Each step selects the parent, which fires
						// FolderTreeView_SelectedItemChanged and SetCombinedName, so
						// FullyQualifiedPath follows along. The climb stops at a node labelled
						// "Projects" or at a node with no TreeViewItem parent. Example: with
						// project folder Job1 selected, one step selects the Projects head, and
						// FullyQualifiedPath then ends in "\Projects\".
						while (FolderTreeView.SelectedItem != null)
						{
							if (FolderTreeView.SelectedItem.GetType() == typeof(FolderTreeViewItem))
							{
								FolderTreeViewItem ftvi = (FolderTreeViewItem)FolderTreeView.SelectedItem;
								if (ftvi.TheText == "Projects")
								{
									break;
								}

								TreeViewItem tvi = ftvi.Parent as TreeViewItem;
								if (tvi == null)
								{
									break;
								}
								tvi.IsSelected = true;

							}
							else if (FolderTreeView.SelectedItem.GetType() == typeof(TreeViewItem))
							{
								TreeViewItem tvi = (TreeViewItem)FolderTreeView.SelectedItem;
								if (tvi.Header.ToString() == "Projects")
								{
									break;
								}

								TreeViewItem parent = (TreeViewItem)tvi.Parent;
								if (parent == null)
								{
									break;
								}

								parent.IsSelected = true;
							}
							else if (FolderTreeView.SelectedItem.GetType() == typeof(FileTreeViewItem))
							{
								FileTreeViewItem ftvi = (FileTreeViewItem)FolderTreeView.SelectedItem;
								if (ftvi.TheText == "Projects")
								{
									break;
								}

								TreeViewItem tvi = ftvi.Parent as TreeViewItem;
								if (tvi == null)
								{
									break;
								}

								tvi.IsSelected = true;
							}
						}

						// Selecting a folder in Create mode copies its name into NewProjectName,
						// so the path may already end in it. Example: "C:\...\Projects\" and "Job1"
						// give "C:\...\Projects\Job1".
						if (FullyQualifiedPath.EndsWith("\\" + NewProjectName.Text + "\\"))
						{
							onNew(this, FullyQualifiedPath);
						}
						else
						{
							onNew(this, FullyQualifiedPath + NewProjectName.Text);
						}

					}
				}
			}
			else if (NewConfigBox.Visibility == Visibility.Visible)
			{
				// A name containing a character from Path.GetInvalidFileNameChars is refused with
				// a message. Returning leaves the box open and OK enabled for a corrected name.
				if (NewConfigName.Text.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
				{
					_ = new ModalDialog(Properties.Resources.ErrorMessage_InvalidName, Properties.Resources.InvalidFileName_Header);
					OkButton.IsEnabled = true;
					return;
				}
				if (FolderTreeView.SelectedItem != null)
				{
					if (FolderTreeView.SelectedItem.GetType() == typeof(FolderTreeViewItem))
					{
						// The target is the selected folder, the typed name and the upper-cased
						// configuration extension. For example, folder "D:\Work" and name "Plan"
						// give "D:\Work\Plan" followed by the extension.
						_ProjectName = ((FolderTreeViewItem)FolderTreeView.SelectedItem).TheFolder + "\\" + NewConfigName.Text + extension;
						// For an existing file, a Yes/No question is answered through
						// FileExists_OnClick. Yes reports the path; No keeps the box open with OK
						// enabled.
						if (File.Exists(_ProjectName))
						{
							ModalDialog md = new ModalDialog(Properties.Resources.Configuration_File + " " + _ProjectName + Properties.Resources.ErrorMessage_024, ModalDialog.MessageBoxButtons.YesNo, Properties.Resources.WarningMessage_000, FileExists_OnClick);
							if (md.ShowDialog().Value)
							{
								onOK?.Invoke(this, _ProjectName);
							}
							else
							{
								OkButton.IsEnabled = true;
								return;
							}
						}
						else
						{
							onOK?.Invoke(this, _ProjectName);
						}
					}
					else if (FolderTreeView.SelectedItem.GetType() == typeof(FileTreeViewItem))
					{
						// Reached when a file rather than a folder is selected. In SaveConfig,
						// FolderTreeView_SelectedItemChanged moves a file selection to the file's
						// folder while this box is open.
						_ProjectName = ((FolderTreeViewItem)((FileTreeViewItem)FolderTreeView.SelectedItem).Parent).TheFolder + "\\" + ((FileTreeViewItem)FolderTreeView.SelectedItem).TheFile;
						if (File.Exists(_ProjectName))
						{
							ModalDialog md = new ModalDialog(Properties.Resources.Configuration_File + " " + _ProjectName + Properties.Resources.ErrorMessage_024, ModalDialog.MessageBoxButtons.YesNo, Properties.Resources.WarningMessage_000, FileExists_OnClick);
							if (md.ShowDialog().Value)
							{
								onOK?.Invoke(this, _ProjectName);
							}
							else
							{
								OkButton.IsEnabled = true;
								return;
							}
						}
						else
						{
							onOK?.Invoke(this, _ProjectName);
						}
					}
				}
				NewConfigBox.Visibility = Visibility.Collapsed;
			}
			else
			{
				if (FolderTreeView.SelectedItem != null)
				{
					if (FolderTreeView.SelectedItem.GetType() == typeof(FileTreeViewItem))
					{
						_ProjectName = ((FileTreeViewItem)FolderTreeView.SelectedItem).TheFile.FullName;
						onOK?.Invoke(this, _ProjectName);
					}
					else if (((TreeViewItem)FolderTreeView.SelectedItem).HasItems)
					{
						((TreeViewItem)FolderTreeView.SelectedItem).ExpandSubtree();
						((TreeViewItem)FolderTreeView.SelectedItem).IsSelected = false;
						return;
					}
				}
			}
			RequestClose();
		}

		/// <summary>
		/// Maps the overwrite dialog's Yes and No to a DialogResult of true and false, which
		/// OKButton_Click reads from ShowDialog. Other results leave DialogResult unset.
		/// </summary>
		private void FileExists_OnClick(ModalDialog Owner, ModalDialog.DialogResultValue Result)
		{
			switch (Result)
			{
				case ModalDialog.DialogResultValue.Yes:
					Owner.DialogResult = true;
					break;
				case ModalDialog.DialogResultValue.No:
					Owner.DialogResult = false;
					break;
			}
		}
		/// <summary>
		/// Depth-first search for the selected file under node, returning its full path, or "" when
		/// no file is selected. Children with items are searched recursively, and the first
		/// non-empty result stops the scan. A node with items is never returned itself.
		/// </summary>
		private string GetSelected(TreeViewItem node)
		{
			string selecteditem = "";
			if (node.HasItems)
			{
				foreach (TreeViewItem item in node.Items)
				{
					if (item.HasItems)
					{
						selecteditem = GetSelected(item);
					}
					else if (item.IsSelected && item.GetType() == typeof(FileTreeViewItem))
					{
						selecteditem = ((FileTreeViewItem)item).TheFile.FullName;
					}

					if (selecteditem != "")
					{
						break;
					}
				}
			}
			else if (node.IsSelected && node.GetType() == typeof(FileTreeViewItem))
			{
				selecteditem = ((FileTreeViewItem)node).TheFile.FullName;
			}

			return selecteditem;
		}
		private void CancelButton_Click(object sender, RoutedEventArgs e)
		{
			RequestClose();
			onCancel?.Invoke(this);
		}

		/// <summary>
		/// Toggles the new-project box. The configuration box is hidden first, so at most one of
		/// the two boxes is open when OKButton_Click picks its branch.
		/// </summary>
		private void NewButton_Click(object sender, RoutedEventArgs e)
		{
			NewConfigBox.Visibility = Visibility.Collapsed;
			if (NewFolderBox.Visibility == Visibility.Collapsed)
			{
				NewFolderBox.IsVisibleChanged += NewProject_IsVisibleChanged;
				NewFolderBox.Visibility = Visibility.Visible;
				FolderTreeView.Focusable = true;
			}
			else
			{
				NewFolderBox.Visibility = Visibility.Collapsed;
				FolderTreeView.Focusable = true;
			}
		}

		/// <summary>
		/// Mirror of NewButton_Click for the configuration-name box, which hides the project box
		/// first.
		/// </summary>
		private void NewConfig_Click(object sender, RoutedEventArgs e)
		{
			NewFolderBox.Visibility = Visibility.Collapsed;
			if (NewConfigBox.Visibility == Visibility.Collapsed)
			{
				NewConfigBox.IsVisibleChanged += NewConfig_IsVisibleChanged;
				NewConfigBox.Visibility = Visibility.Visible;
				FolderTreeView.Focusable = true;
			}
			else
			{
				NewConfigBox.Visibility = Visibility.Collapsed;
				FolderTreeView.Focusable = true;
			}
		}
		/// <summary>
		/// Enables OK only when the sender is exactly a plain TreeViewItem that is expanded and has
		/// children. Any other sender changes nothing.
		/// </summary>
		private void FolderTreeView_PreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			if (sender.GetType() == typeof(TreeViewItem))
			{
				TreeViewItem node = (TreeViewItem)sender;
				if (node.HasItems && node.IsExpanded)
				{
					OkButton.IsEnabled = true;
				}
			}
		}

		/// <summary>
		/// Focus is deferred to ContextIdle, so it runs after the pending layout and rendering work
		/// for the newly shown box, and the caret lands in the name field.
		/// </summary>
		private void NewProject_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if ((bool)e.NewValue)
			{
				Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ContextIdle,
					new Action(() => { NewProjectName.Focus(); }));
			}
		}

		/// <summary>
		/// Same deferred focus as NewProject_IsVisibleChanged, for the configuration-name field.
		/// </summary>
		private void NewConfig_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if ((bool)e.NewValue)
			{
				Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ContextIdle,
					new Action(() => { NewConfigName.Focus(); }));
			}
		}
		/// <summary>
		/// Toggles the search box. The handler is removed before it is added, so opening the box
		/// repeatedly keeps one subscription.
		/// </summary>
		private void FindButton_Click(object sender, RoutedEventArgs e)
		{
			if (SearchBox.Visibility == Visibility.Collapsed)
			{
				SearchBox.IsVisibleChanged -= SearchBox_IsVisibleChanged;
				SearchBox.IsVisibleChanged += SearchBox_IsVisibleChanged;
				SearchBox.Visibility = Visibility.Visible;
			}
			else
			{
				SearchBox.Visibility = Visibility.Collapsed;
			}
		}

		/// <summary>
		/// When the box is shown, the previous search text is cleared and the field is focused once
		/// layout has run.
		/// </summary>
		private void SearchBox_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if ((bool)e.NewValue)
			{
				SearchTextBox.Clear();
				SearchBox.Visibility = Visibility.Visible;
				Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ContextIdle, new Action(() => { SearchTextBox.Focus(); }));
			}
		}




		/// <summary>
		/// Enter acts as OK, but only while OK is enabled. The key is marked handled so the default
		/// OK button does not act on the same Enter a second time.
		/// </summary>
		private void FolderTreeView_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Enter && OkButton.IsEnabled)
			{
				OKButton_Click(null, null);
				e.Handled = true;
			}
		}

		/// <summary>
		/// Reacts to folder-pane selection. A plain header expands. In Create mode, a folder copies
		/// its name into NewProjectName. A file picked while the SaveConfig name box is open copies
		/// its name into that box and moves the selection to its parent folder. After any non-null
		/// selection the pane is re-indexed, the breadcrumb is rebuilt and the header's sort marks
		/// are refreshed.
		/// </summary>
		private void FolderTreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
		{
			if (FolderTreeView.SelectedItem != null)
			{
				if (FolderTreeView.SelectedItem.GetType() == typeof(TreeViewItem))
				{
					((TreeViewItem)FolderTreeView.SelectedItem).IsExpanded = true;
				}
				else if (FolderTreeView.SelectedItem.GetType() == typeof(FolderTreeViewItem))
				{
					if (((FolderTreeViewItem)FolderTreeView.SelectedItem).IsSelected)
					{
						if (Mode == BrowserMode.Create)
						{
							NewProjectName.Text = ((FolderTreeViewItem)FolderTreeView.SelectedItem).TheText;
						}
					}
				}
				else if (FolderTreeView.SelectedItem.GetType() == typeof(FileTreeViewItem))
				{
					if (Mode == BrowserMode.SaveConfig)
					{
						if (NewConfigBox.Visibility == Visibility.Visible)
						{
							NewConfigName.Text = ((FileTreeViewItem)FolderTreeView.SelectedItem).TheText;
							// The handler is detached while the parent is selected, so that change
							// does not run this method again. A parent that is not a TreeViewItem
							// throws on the cast and is logged. The handler is re-attached in
							// either case.
							FolderTreeView.SelectedItemChanged -= FolderTreeView_SelectedItemChanged;
							try
							{
								((TreeViewItem)((FileTreeViewItem)FolderTreeView.SelectedItem).Parent).IsSelected = true;
							}
							catch (Exception ex)
							{
								Helpers.WriteErrorLog(ex);
							}

							FolderTreeView.SelectedItemChanged += FolderTreeView_SelectedItemChanged;
						}
					}
				}

				PopulateDictionary(FolderTreeDictionary, FolderTreeList, FolderTreeView);
				SetCombinedName();
				BrowserHeader.SetSortTypeAndDirection(MainWindow.SortType, MainWindow.SortDirection);
			}
		}

		/// <summary>
		/// Enter submits only while OK is enabled, that is, while the name passes the check in
		/// NewProjectName_TextChanged.
		/// </summary>
		private void NewProjectName_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Enter && OkButton.IsEnabled)
			{
				OKButton_Click(null, null);
			}
		}

		/// <summary>
		/// Example: "Job1" enables OK, while "" and "Job:1" disable it, because ':' is an invalid
		/// file-name character on Windows.
		/// </summary>
		private void NewProjectName_TextChanged(object sender, TextChangedEventArgs e)
		{
			OkButton.IsEnabled = NewProjectName.Text.Length != 0 && NewProjectName.Text.IndexOfAny(Path.GetInvalidFileNameChars()) < 0;
		}

		/// <summary>
		/// The single '|' evaluates both searches even when the first finds hits, so both lists are
		/// marked. SearchList and current_search_node end up holding the folder-list results. The
		/// box closes on any hit or on Escape and stays open when nothing matched.
		/// </summary>
		private void SearchTextBox_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Enter && (DoSearchTree(DriveTreeList) | DoSearchTree(FolderTreeList)))
			{
				SearchBox.Visibility = Visibility.Collapsed;
			}
			if (e.Key == Key.Escape)
			{
				SearchBox.Visibility = Visibility.Collapsed;
			}
		}

		private void CloseImage_MouseDown(object sender, MouseButtonEventArgs e)
		{
			SearchBox.Visibility = Visibility.Collapsed;
		}

		/// <summary>
		/// Runs the same two-list search as Enter in the search field.
		/// </summary>
		private void SearchImage_MouseDown(object sender, MouseButtonEventArgs e)
		{
			if (DoSearchTree(DriveTreeList) | DoSearchTree(FolderTreeList))
			{
				SearchBox.Visibility = Visibility.Collapsed;
			}
		}

		/// <summary>
		/// Shows the search box and focuses its field; SearchBox_IsVisibleChanged also clears the
		/// field when the box appears.
		/// </summary>
		private void OpenSearch_MouseDown(object sender, MouseButtonEventArgs e)
		{
			SearchBox.Visibility = Visibility.Visible;
			SearchTextBox.Focus();
		}

		/// <summary>
		/// The search text is matched case-insensitively as plain text, so characters like '.', '*'
		/// or '(' match themselves. An empty search matches every node with non-empty
		/// text. The first hit is highlighted and scrolled into view but not selected.
		/// current_search_node then points at the second hit, or stays at the last index. Example:
		/// 3 hits leave it at 1, and a single hit leaves it at 0.
		/// </summary>
		private bool DoSearchTree(List<TreeStructNew> TheListToSearch)
		{
			bool success = false;
			SearchList.Clear();
			// Clears the old selection and highlights before marking. DeselectNodes stops at the
			// first selected node, and UnMarkNode resets each node in turn.
			DeselectNodes(TheListToSearch);
			foreach (TreeStructNew leaf in TheListToSearch)
			{
				UnMarkNode(leaf.Node);

				// A node matches if its text, ident or panel name contains the search text.
				// Folder, header and drive nodes carry empty ident and panel names, which never
				// match.
				if ((leaf.TheText != null && IsContainedInRegx(leaf.TheText, SearchTextBox.Text, true, false)) ||
					(leaf.TheIdent != null && IsContainedInRegx(leaf.TheIdent, SearchTextBox.Text, true, false)) ||
					(leaf.PanelName != null && IsContainedInRegx(leaf.PanelName, SearchTextBox.Text, true, false)))
				{
					SearchList.Add(leaf);
				}

			}
			if (SearchList.Count > 0)
			{
				foreach (TreeStructNew leaf in SearchList)
				{
					MarkAsFound(leaf.Node);
				}

				current_search_node = 0;
				SelectNode(SearchList[current_search_node].Node);
				if (++current_search_node >= SearchList.Count)
				{
					current_search_node = SearchList.Count - 1;
				}
				success = true;
			}
			return success;
		}

		/// <summary>
		/// strB is escaped, so it matches as plain text; wholeword wraps it in \b anchors. An empty
		/// strA never matches.
		/// </summary>
		private static bool IsContainedInRegx(string strA, string strB, bool ignoreCase, bool wholeword)
		{
			RegexOptions options = ignoreCase ? RegexOptions.IgnoreCase : RegexOptions.None;
			// Escaping makes the search literal. For example, "a.b" matches "xa.by" but not "axb".
			string tmp = wholeword ? "\\b" + Regex.Escape(strB) + "\\b" : Regex.Escape(strB);
			if (strA != "" && Regex.IsMatch(strA, tmp, options))
				return true;

			return false;
		}

		/// <summary>
		/// Files always get a white background. Plain headers get one only if they are not already
		/// white, and are collapsed at the same time. Folder and drive nodes are left as they are.
		/// </summary>
		private static void UnMarkNode(TreeViewItem TheNode)
		{
			if (TheNode.GetType() == typeof(FileTreeViewItem))
			{
				((FileTreeViewItem)TheNode).Background = Brushes.White;
			}
			else if (TheNode.GetType() == typeof(TreeViewItem))
			{
				if (TheNode.Background != Brushes.White)
				{
					TheNode.Background = Brushes.White;
					if (TheNode.IsExpanded)
					{
						TheNode.IsExpanded = false;
					}
				}
			}
		}

		/// <summary>
		/// Colours a hit light blue and expands its direct parent, and the hit itself when it has
		/// children, for the four node types. Any other type is ignored.
		/// </summary>
		private static void MarkAsFound(TreeViewItem FoundNode)
		{
			if (FoundNode.GetType() == typeof(FileTreeViewItem))
			{
				FoundNode.Background = Brushes.LightBlue;
				TreeViewItem tvi = (TreeViewItem)FoundNode.Parent;
				if (tvi != null)
				{
					tvi.IsExpanded = true;
				}

				if (FoundNode.HasItems)
				{
					FoundNode.IsExpanded = true;
				}
			}
			else if (FoundNode.GetType() == typeof(TreeViewItem))
			{
				FoundNode.Background = Brushes.LightBlue;
				TreeViewItem tvi = (TreeViewItem)FoundNode.Parent;
				if (tvi != null)
				{
					tvi.IsExpanded = true;
				}

				if (FoundNode.HasItems)
				{
					FoundNode.IsExpanded = true;
				}
			}
			else if (FoundNode.GetType() == typeof(FolderTreeViewItem))
			{
				FoundNode.Background = Brushes.LightBlue;
				TreeViewItem tvi = (TreeViewItem)FoundNode.Parent;
				if (tvi != null)
				{
					tvi.IsExpanded = true;
				}

				if (FoundNode.HasItems)
				{
					FoundNode.IsExpanded = true;
				}
			}
			else if (FoundNode.GetType() == typeof(DriveTreeViewItem))
			{
				FoundNode.Background = Brushes.LightBlue;
				TreeViewItem tvi = (TreeViewItem)FoundNode.Parent;
				if (tvi != null)
				{
					tvi.IsExpanded = true;
				}

				if (FoundNode.HasItems)
				{
					FoundNode.IsExpanded = true;
				}
			}
		}

		/// <summary>
		/// Clears the selection, highlight and expansion of the first selected node among the four
		/// known types and then stops, since a TreeView holds at most one selected item. Nodes of
		/// other types are skipped.
		/// </summary>
		private static void DeselectNodes(List<TreeStructNew> TheList)
		{
			foreach (TreeStructNew leaf in TheList)
			{
				if (leaf.Node.GetType() == typeof(FileTreeViewItem))
				{
					FileTreeViewItem tvi = (FileTreeViewItem)leaf.Node;
					if (!tvi.IsSelected)
						continue;
					tvi.IsSelected = false;
					tvi.Background = Brushes.White;

					if (tvi.IsExpanded)
						tvi.IsExpanded = false;
					break;
				}
				else if (leaf.Node.GetType() == typeof(TreeViewItem))
				{
					TreeViewItem tvi = leaf.Node;
					if (!tvi.IsSelected)
						continue;
					tvi.IsSelected = false;
					tvi.Background = Brushes.White;

					if (tvi.IsExpanded)
						tvi.IsExpanded = false;
					break;
				}
				else if (leaf.Node.GetType() == typeof(FolderTreeViewItem))
				{
					FolderTreeViewItem tvi = (FolderTreeViewItem)leaf.Node;
					if (!tvi.IsSelected)
						continue;
					tvi.IsSelected = false;
					tvi.Background = Brushes.White;

					if (tvi.IsExpanded)
						tvi.IsExpanded = false;
					break;
				}
				else if (leaf.Node.GetType() == typeof(DriveTreeViewItem))
				{
					DriveTreeViewItem tvi = (DriveTreeViewItem)leaf.Node;
					if (!tvi.IsSelected)
						continue;
					tvi.IsSelected = false;
					tvi.Background = Brushes.White;

					if (tvi.IsExpanded)
						tvi.IsExpanded = false;
					break;
				}
			}
		}

		/// <summary>
		/// Highlights the node, expands its whole subtree and scrolls it into view. It does not set
		/// IsSelected, so the OK state and the breadcrumb stay unchanged.
		/// </summary>
		private static void SelectNode(TreeViewItem SelectedNode)
		{
			if (SelectedNode.GetType() == typeof(FileTreeViewItem))
			{
				FileTreeViewItem tvi = (FileTreeViewItem)SelectedNode;
				tvi.Background = Brushes.LightBlue;
				if (tvi.HasItems)
				{
					tvi.ExpandSubtree();
				}

				tvi.BringIntoView();
			}
			else if (SelectedNode.GetType() == typeof(FolderTreeViewItem))
			{
				FolderTreeViewItem tvi = (FolderTreeViewItem)SelectedNode;
				tvi.Background = Brushes.LightBlue;
				if (tvi.HasItems)
				{
					tvi.ExpandSubtree();
				}

				tvi.BringIntoView();
			}
			else if (SelectedNode.GetType() == typeof(TreeViewItem))
			{
				TreeViewItem tvi = SelectedNode;
				tvi.Background = Brushes.LightBlue;
				if (tvi.HasItems)
				{
					tvi.ExpandSubtree();
				}

				tvi.BringIntoView();
			}
			else if (SelectedNode.GetType() == typeof(DriveTreeViewItem))
			{
				DriveTreeViewItem tvi = (DriveTreeViewItem)SelectedNode;
				tvi.Background = Brushes.LightBlue;
				if (tvi.HasItems)
				{
					tvi.ExpandSubtree();
				}

				tvi.BringIntoView();
			}
		}

		/// <summary>
		/// Rebuilds the index from scratch. Both containers are cleared, RecursiveBuildDictionary
		/// adds every descendant of each top-level node, and the list receives the dictionary's
		/// values. The top-level nodes themselves are not added, so search cannot find them.
		/// </summary>
		private void PopulateDictionary(Dictionary<string, TreeStructNew> thedict, List<TreeStructNew> thelist, TreeView thetree)
		{
			thedict.Clear();
			thelist.Clear();
			if (thetree != null && thetree.Items.Count > 0)
			{
				foreach (TreeViewItem tr in thetree.Items)
				{
					RecursiveBuildDictionary(thedict, tr);
				}
			}

			thelist.AddRange(thedict.Values);
		}

		/// <summary>
		/// Adds one TreeStructNew per child, keyed by its Name, with Number set to the count of
		/// entries already present, so numbers run 0, 1, 2 in visiting order. It then recurses into
		/// children that have items. File nodes contribute their ident and panel name, and drive
		/// nodes contribute a root such as "D:\" as their text. A duplicate Name is logged and
		/// reported in a dialog, and the walk continues.
		/// </summary>
		private void RecursiveBuildDictionary(Dictionary<string, TreeStructNew> dictionary, TreeViewItem treeViewItem)
		{
			foreach (TreeViewItem tr in treeViewItem.Items)
			{
				TreeStructNew leaf = new TreeStructNew();
				bool toadd = false;
				if (tr.GetType() == typeof(FileTreeViewItem))
				{
					FileTreeViewItem node = (FileTreeViewItem)tr;
					leaf.Name = tr.Name;
					leaf.TheText = node.TheText;
					leaf.TheIdent = node.Ident;
					leaf.PanelName = node.PanelName;
					leaf.Node = node;
					leaf.Number = dictionary.Count;
					toadd = true;
				}
				else if (tr.GetType() == typeof(TreeViewItem))
				{
					TreeViewItem node = tr;
					leaf.Name = tr.Name;
					leaf.TheText = node.Header.ToString();
					leaf.TheIdent = "";
					leaf.PanelName = "";
					leaf.Node = node;
					leaf.Number = dictionary.Count;
					toadd = true;
				}
				else if (tr.GetType() == typeof(FolderTreeViewItem))
				{
					FolderTreeViewItem node = (FolderTreeViewItem)tr;
					leaf.Name = tr.Name;
					leaf.TheText = node.TheText;
					leaf.TheIdent = "";
					leaf.PanelName = "";
					leaf.Node = node;
					leaf.Number = dictionary.Count;
					toadd = true;
				}
				else if (tr.GetType() == typeof(DriveTreeViewItem))
				{
					DriveTreeViewItem node = (DriveTreeViewItem)tr;
					leaf.Name = tr.Name;
					leaf.TheText = node.TheDrive;
					leaf.TheIdent = "";
					leaf.PanelName = "";
					leaf.Node = node;
					leaf.Number = dictionary.Count;
					toadd = true;
				}

				if (toadd)
				{
					try
					{
						dictionary.Add(tr.Name, leaf);
					}
					catch (Exception ex)
					{
						Helpers.WriteErrorLog(ex);
						_ = new ModalDialog(@"Failed to add node " + tr.Name + @" " + ex.Message, Properties.Resources.ErrorMessage_000);
					}
				}

				if (tr.HasItems)
				{
					RecursiveBuildDictionary(dictionary, tr);
				}
			}
		}

		#region Close Methods

		/// <summary>
		/// Mouse-driven close, in the same order as Cancel: close first, then onCancel.
		/// </summary>
		private void Close_Dialog(object sender, MouseButtonEventArgs e)
		{
			RequestClose();
			onCancel?.Invoke(this);
		}


		#endregion

		/// <summary>
		/// Enter only enables OK here; it does not submit the name.
		/// </summary>
		private void NewConfigName_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Enter)
			{
				OkButton.IsEnabled = true;
			}
		}

		/// <summary>
		/// OK stays disabled for an empty name or one with invalid file-name characters, the same
		/// rule as for the project name.
		/// </summary>
		private void NewConfigName_TextChanged(object sender, TextChangedEventArgs e)
		{
			if (NewConfigName.Text.Length == 0)
			{
				OkButton.IsEnabled = false;
			}
			else if (NewConfigName.Text.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
			{
				OkButton.IsEnabled = false;
			}
			else
			{
				OkButton.IsEnabled = true;
			}
		}
		/// <summary>
		/// Hands the choice to the system Open or Save dialog; only Open and SaveConfig act, and
		/// other modes do nothing. The dialog starts in FilePath, or in the working directory "."
		/// when FilePath is empty. On success the panel closes before onOK reports the chosen path;
		/// on cancel the panel just closes.
		/// </summary>
		private void BrowseButton_Click(object sender, RoutedEventArgs e)
		{
			var extension = new TELLERAFiles.FileType(TELLERAFiles.FileTypes.ConfigurationData).Extension.ToUpper(CultureInfo.InvariantCulture);
			switch (Mode)
			{
				case BrowserMode.Open:
					Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog
					{
						InitialDirectory = FilePath == null || FilePath.Length == 0 ? "." : FilePath,
						Filter = Properties.Resources.FileType_Connection_Data_Selection,
						FilterIndex = 0,
						RestoreDirectory = true
					};

					bool? dlgResult = dialog.ShowDialog();
					if (dlgResult.Value)
					{
						RequestClose();
						_ProjectName = dialog.FileName;
						onOK?.Invoke(this, _ProjectName);
					}
					else
					{
						RequestClose();
					}
					break;

				// The suggested name is the current configuration's name with the upper-cased
				// extension, or the new-project label when no configuration name is set.
				case BrowserMode.SaveConfig:
					Microsoft.Win32.SaveFileDialog dialog1 = new Microsoft.Win32.SaveFileDialog
					{
						InitialDirectory = FilePath == null || FilePath.Length == 0 ? "." : FilePath,
						Filter = Properties.Resources.FileType_Connection_Data_Selection,
						FilterIndex = 0,
						FileName = TargetConfiguration.ConfigFilename != null ? Path.GetFileNameWithoutExtension(TargetConfiguration.ConfigFilename) + extension : Properties.Resources.PageLabel_NewProject + extension,

						DefaultExt = extension,
						RestoreDirectory = true
					};

					bool? dlgResult1 = dialog1.ShowDialog();
					if (dlgResult1.Value)
					{
						RequestClose();
						_ProjectName = dialog1.FileName;
						onOK?.Invoke(this, _ProjectName);
					}
					else
					{
						RequestClose();
					}
					break;
			}
		}

		/// <summary>
		/// Each click toggles the path box between the full path and the breadcrumb. The breadcrumb
		/// is rebuilt first, so the full path shown is current.
		/// </summary>
		private void CombinedName_PreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			SetCombinedName();
			if (!toggle_combinedname)
			{
				CombinedName.Text = FullyQualifiedPath;
				toggle_combinedname = true;
			}
			else
			{
				SetCombinedName();
				toggle_combinedname = false;
			}
		}

		/// <summary>
		/// True while the path box shows FullyQualifiedPath instead of the breadcrumb.
		/// </summary>
		private bool toggle_combinedname = false;

		/// <summary>
		/// A click on the drive tree clears StartFilePath, so later rebuilds and lazy loads stop
		/// auto-selecting the start location. Only the tree itself as sender passes the check.
		/// </summary>
		private void DriveTreeView_PreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			if (sender.GetType() == typeof(TreeView))
			{
				StartFilePath = "";
			}
		}

		/// <summary>
		/// Flat search entry for one tree node: the node's Name key, its searchable texts, the node
		/// itself and its 0-based position in the index. The texts default to "", so a node without
		/// an ident or panel name never matches a search on those fields.
		/// </summary>
		public class TreeStructNew
		{
			public int Number { get; set; }
			public string Name { get; set; }
			public string TheText { get; set; }
			public string TheIdent { get; set; }
			public string PanelName { get; set; }
			public TreeViewItem Node { get; set; }

			public TreeStructNew()
			{
				Number = 0;
				TheText = "";
				TheIdent = "";
				PanelName = "";
				Node = null;
			}
		}
	}


}
