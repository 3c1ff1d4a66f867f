using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;
using System.Xml;
using CaldaTia;
using Fusion_Path_Estimator.Properties;
using Fusion_Path_Estimator.UIComponents.WPF;
using TELLERA_System.TELLERA_System_Structure;
using TELLERAFiles;

namespace Fusion_Path_Estimator
{
    /// <summary>
    /// The project's model: its devices, their loops and addresses, the project's names and folder,
    /// its changed flag, and reading, writing, printing and exporting the project file.
    /// </summary>
    /// <remarks>
    /// File layout: a Project root holding one Zone element per zone (Zone.WriteXMLDetails) and one
    /// Device element per device (TELLERABasicDevice.ExportDetailsToXML), each with its Location,
    /// Obstructions and EstViewCoOrds child elements.
    /// </remarks>
    public class Configuration
    {
        #region Constants

        private const uint MAX_ADDRESS = 127;
        private const uint MAX_LOOP = 8;
        /// <summary>
        /// Zones 1 to 8 plus the not-zoned zone 0, all within the system limit.
        /// </summary>
        private const int ZONE_COUNT = 8;

        #endregion

        #region Data Members

        private readonly List<TELLERABasicDevice> _Devices = new List<TELLERABasicDevice>();

        #endregion

        #region Delegates and Events

        public delegate void NewProjectDelegate();
        public delegate void ChangeEventDelegate();
        public delegate void DeviceUpdateRequiredDelegate(TELLERABasicDevice OldDevice, TELLERABasicDevice NewDevice);
        public delegate TELLERAException DeleteSelectedDevicesDelegate();

        /// <summary>
        /// Raised once New or a load has produced a new configuration.
        /// </summary>
        public event NewProjectDelegate onNewProject;
        /// <summary>
        /// Raised when a device change marks the project changed.
        /// </summary>
        public event ChangeEventDelegate onChangeEvent;
        public event DeviceUpdateRequiredDelegate onDeviceUpdateRequired;
        /// <summary>
        /// The view that owns the selection deletes the selected devices.
        /// </summary>
        public event DeleteSelectedDevicesDelegate onDeleteSelectedDevicesRequested;

        #endregion

        #region Properties

        /// <summary>
        /// Name of the folder holding the project file.
        /// </summary>
        public string ProjectName { get; set; }
        public string OriginalProjectName { get; set; }
        /// <summary>
        /// Project file name with its extension, excluding the folder.
        /// </summary>
        public string ConfigFilename { get; set; } = DefaultFilename;
        /// <summary>
        /// Folder holding the project file.
        /// </summary>
        public string FilePath { get; set; }
        public string UserDocumentsPath { get => Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments); }
        public string PublicDocumentsPath { get => Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments); }
        public bool IsDirty { get; set; }
        /// <summary>
        /// While true, device changes do not mark the project changed.
        /// </summary>
        public bool DeferDirty { get; set; }
        public bool IsDefaultName { get => Path.GetFileNameWithoutExtension(ConfigFilename) == Resources.PageLabel_NewProject; }
        public int AllDevicesCount { get => _Devices.Count; }

        /// <summary>
        /// Loops an RLM may use.
        /// </summary>
        public Collection<uint> ValidLoops
        {
            get { return new Collection<uint>(Enumerable.Range(1, (int)MAX_LOOP).Select(Loop => (uint)Loop).ToList()); }
        }

        /// <summary>
        /// With unsaved changes the user is asked: Yes saves the project first and goes on only if
        /// that saved it, No goes on, Cancel or closing the question stops.
        /// </summary>
        public bool IsOKToLoseChanges
        {
            get
            {
                if (!IsDirty)
                {
                    return true;
                }
                switch (MainWindow.TheMainWindow.GetUserResponse(Resources.WantToSaveChanges, Resources.WarningMessage_000, MessageBoxButton.YesNoCancel))
                {
                    case MessageBoxResult.Yes:
                        MainWindow.TheMainWindow.TheProject.Save();
                        return !IsDirty;
                    case MessageBoxResult.No:
                        return true;
                }
                return false;
            }
        }

        private static string DefaultFilename
        {
            get { return Resources.PageLabel_NewProject + new FileType(FileTypes.ConfigurationData).Extension; }
        }

        #endregion

        /// <summary>
        /// Builds the zone list, which every device constructor reads, and points the project at
        /// the New Project folder that MainWindow creates.
        /// </summary>
        public Configuration()
        {
            _ = new ZoneList(ZONE_COUNT, ZONE_COUNT);
            FilePath = UserDocumentsPath + @"\Fusion Path Projects\Projects\New Project";
            ProjectName = Path.GetFileName(FilePath);
        }

        #region Project Methods

        /// <summary>
        /// Empties the project in the current folder, keeping FilePath and ProjectName. A file name
        /// the caller has just chosen that does not exist yet is kept, and with CreateFile the empty
        /// project is written to it; otherwise the file name returns to the default, so saving asks
        /// for one. onNewProject is raised from the Dispatcher, after the caller has subscribed.
        /// </summary>
        public bool New(Project Owner, bool CreateFile)
        {
            bool Result = true;

            DeleteAll();
            _ = new ZoneList(ZONE_COUNT, ZONE_COUNT);
            if (IsDefaultName || File.Exists(Path.Combine(FilePath, ConfigFilename)))
            {
                ConfigFilename = DefaultFilename;
            }
            else if (CreateFile)
            {
                Result = SaveConfig();
            }
            IsDirty = false;
            Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() => onNewProject?.Invoke()));
            return Result;
        }

        /// <summary>
        /// Loads the given file. Null opens the project browser and loads the file the user picks
        /// later, so it returns false.
        /// </summary>
        public bool LoadConfig(string FilePathName)
        {
            if (FilePathName != null)
            {
                return OpenNewProject(FilePathName);
            }
            ProjectBrowserNew Browser = new ProjectBrowserNew(this, ProjectName, ProjectBrowserNew.BrowserMode.Open);
            Browser.onOK += (Sender, FullPathName) => OpenNewProject(FullPathName);
            return false;
        }

        /// <summary>
        /// Replaces the project with the one in the file and takes the file's folder and name. A
        /// file that cannot be read is reported and leaves the devices as they were.
        /// </summary>
        public bool OpenNewProject(string FilePathName)
        {
            List<TELLERABasicDevice> Loaded = new List<TELLERABasicDevice>();
            Dictionary<TELLERABasicDevice, uint[]> ParentLinks = new Dictionary<TELLERABasicDevice, uint[]>();
            TELLERABasicDevice Device = null;

            try
            {
                _ = new ZoneList(ZONE_COUNT, ZONE_COUNT);
                using (XmlTextReader Reader = new XmlTextReader(FilePathName))
                {
                    while (Reader.Read())
                    {
                        // Name also matches end tags, so only start tags are read.
                        if (Reader.NodeType != XmlNodeType.Element)
                        {
                            continue;
                        }
                        switch (Reader.Name)
                        {
                            case "Zone":
                                ZoneList.ParticularZone(uint.Parse(Reader.GetAttribute("ID")))?.ImportDetailsFromXML(Reader);
                                break;
                            case "Device":
                                Device = (TELLERABasicDevice)Activator.CreateInstance(Type.GetType("CaldaTia." + Reader.GetAttribute("Type"), true));
                                Device.SetConfig(this);
                                Device.ImportDetailsFromXML(Reader);
                                if (Reader.GetAttribute("ParentLoop") != null)
                                {
                                    ParentLinks.Add(Device, new uint[] { uint.Parse(Reader.GetAttribute("ParentLoop")), uint.Parse(Reader.GetAttribute("ParentAddress")) });
                                }
                                Loaded.Add(Device);
                                break;
                            case "Location":
                                for (uint Point = 0; Point < Device.NumberOfLocationPoints; Point++)
                                {
                                    Device.SetLocation(Point, Reader.GetAttribute("Point" + Point) ?? "");
                                }
                                break;
                            case "Obstructions":
                                for (int i = 0; i < Device.ObstructionLosses._materials.Length; i++)
                                {
                                    Device.ObstructionLosses._materials[i] = int.Parse(Reader.GetAttribute("Obstruction_" + i) ?? "0");
                                }
                                break;
                            case "EstViewCoOrds":
                                Device.EstCoords.ImportDetailsFromXML(Reader);
                                break;
                        }
                    }
                }
                foreach (KeyValuePair<TELLERABasicDevice, uint[]> Link in ParentLinks)
                {
                    Link.Key.SetParentDevice(Loaded.First(Parent => Parent.IsAParentDeviceType && Parent.Loop == Link.Value[0] && Parent.Address[0] == Link.Value[1]));
                }
            }
            catch (Exception Ex)
            {
                Helpers.WriteErrorLog(Ex, "(OpenNewProject)");
                _ = new TELLERAMessageBox(Ex.Message, Resources.ErrorMessage_000);
                return false;
            }

            DeleteAll();
            foreach (TELLERABasicDevice LoadedDevice in Loaded)
            {
                AddDevice(LoadedDevice, null);
            }
            FilePath = Path.GetDirectoryName(FilePathName);
            ConfigFilename = Path.GetFileName(FilePathName);
            ProjectName = Path.GetFileName(FilePath);
            IsDirty = false;
            onNewProject?.Invoke();
            return true;
        }

        /// <summary>
        /// Writes the project to the given file, or to FilePath\ConfigFilename, replacing what is
        /// there. Success clears IsDirty.
        /// </summary>
        public bool SaveConfig(string FilePathName = null)
        {
            if (!WriteConfig(FilePathName ?? Path.Combine(FilePath, ConfigFilename)))
            {
                return false;
            }
            IsDirty = false;
            return true;
        }

        /// <summary>
        /// Writes the project file to a place the user picks, without changing the project's own
        /// file or its changed flag.
        /// </summary>
        public void ExportConfig()
        {
            FileType ExportType = new FileType(FileTypes.ProjectData);
            Microsoft.Win32.SaveFileDialog Dialog = new Microsoft.Win32.SaveFileDialog
            {
                Filter = new TELLERAFile(ExportType).CreateDialogFilter(new FileType[] { ExportType }),
                DefaultExt = ExportType.Extension,
                FileName = Path.GetFileNameWithoutExtension(ConfigFilename) + ExportType.Extension,
                InitialDirectory = FilePath
            };

            if (Dialog.ShowDialog() == true)
            {
                _ = WriteConfig(Dialog.FileName);
            }
        }

        /// <summary>
        /// Prints each RLM as a header line with its devices indented below it, as many pages as
        /// the lines need, each page headed by the date, the project and the page number.
        /// </summary>
        public void PrintConfig()
        {
            PrintDialog Dialog = new PrintDialog();
            if (Dialog.ShowDialog() != true)
            {
                return;
            }

            string Units = new DistanceUnitsSetting(MainWindow.TheMainWindow.DistanceUnits).Description;
            List<PrintLine> Lines = new List<PrintLine>();
            foreach (TELLERABasicDevice Parent in GetAllParents(false, true))
            {
                Lines.Add(new PrintLine { IsHeader = true, Text = DeviceText(Parent) });
                foreach (TELLERABasicDevice Device in GetDevicesByParent(Parent, true))
                {
                    Lines.Add(new PrintLine
                    {
                        Indent = 2,
                        Text = DeviceText(Device) + ", " + Device.InZoneID + ", " + Device.EstCoords.PathLength + " " + Units + ", "
                            + Device.PathLoss.ToString("F1") + " dB, " + Device.EstPathStatus.Description
                    });
                }
            }

            // ReportPage stacks lines 25 high; the page header takes the first line's room.
            int LinesPerPage = (int)(Dialog.PrintableAreaHeight / 25) - 2;
            int Pages = Math.Max(1, (Lines.Count + LinesPerPage - 1) / LinesPerPage);
            string Title = ProjectName + ":  " + Path.GetFileNameWithoutExtension(ConfigFilename);
            FixedDocument Document = new FixedDocument();
            for (int PageNumber = 0; PageNumber < Pages; PageNumber++)
            {
                ReportPage Report = new ReportPage(Lines.Skip(PageNumber * LinesPerPage).Take(LinesPerPage).ToList(), Dialog);
                PrintHeader Header = new PrintHeader { LineStart = 0, LineWidth = Dialog.PrintableAreaWidth };
                Header.DateBox.Text = DateTime.Now.ToShortDateString();
                Header.TitleBox.Text = Title;
                Header.PageBox.Text = (PageNumber + 1) + " / " + Pages;
                Report.ReportLines.Children[0] = Header;
                Report.Content = null;
                FixedPage Sheet = new FixedPage { Width = Dialog.PrintableAreaWidth, Height = Dialog.PrintableAreaHeight };
                Sheet.Children.Add(Report.GridLayout);
                Document.Pages.Add(new PageContent { Child = Sheet });
            }
            Dialog.PrintDocument(Document.DocumentPaginator, Title);
        }

        public void Dispose()
        {
            DeleteAll();
        }

        /// <summary>
        /// Writes the zones and the devices, each through its own writer. Failures are logged and
        /// reported, and give false.
        /// </summary>
        private bool WriteConfig(string FilePathName)
        {
            try
            {
                using (XmlTextWriter Writer = new XmlTextWriter(FilePathName, null))
                {
                    Writer.Formatting = Formatting.Indented;
                    Writer.WriteStartElement("Project");
                    foreach (Zone TheZone in ZoneList.DefaultZoneList)
                    {
                        TheZone.WriteXMLDetails(Writer);
                    }
                    foreach (TELLERABasicDevice Device in _Devices)
                    {
                        Device.ExportDetailsToXML(Writer, FilePathName);
                    }
                    Writer.WriteEndElement();
                }
                return true;
            }
            catch (Exception Ex)
            {
                Helpers.WriteErrorLog(Ex, "(WriteConfig)");
                _ = new TELLERAMessageBox(Resources.ErrorMessage_025 + ": " + Ex.Message, Resources.ErrorMessage_000);
                return false;
            }
        }

        private static string DeviceText(TELLERABasicDevice Device)
        {
            return Device.DeviceTypeName + ", " + Resources.Device_Loop + " " + Device.Loop + ", " + Resources.Device_Address + " " + Device.DeviceAddress + ", " + Device.Location;
        }

        #endregion

        #region Device Methods

        /// <summary>
        /// Adds the device under Parent (null for an RLM) and follows its changes.
        /// </summary>
        public ResultCode AddDevice(TELLERABasicDevice Device, TELLERABasicDevice Parent)
        {
            Device.SetConfig(this);
            if (Parent != null)
            {
                Device.SetParentDevice(Parent);
            }
            Subscribe(Device);
            _Devices.Add(Device);
            return ResultCode.ALL_OK;
        }

        /// <summary>
        /// Removes the device and, unless KeepChildren, the devices under it. Every caller passes
        /// false for both flags; Reserved has no effect.
        /// </summary>
        public bool DeleteDevice(TELLERABasicDevice Device, bool KeepChildren, bool Reserved = false)
        {
            if (!KeepChildren)
            {
                foreach (TELLERABasicDevice Child in GetDevicesByParent(Device).ToList())
                {
                    DeleteDevice(Child, false);
                }
            }
            Unsubscribe(Device);
            Device.Dispose();
            if (!_Devices.Remove(Device))
            {
                return false;
            }
            Device_Changed();
            return true;
        }

        public void DeleteAll()
        {
            foreach (TELLERABasicDevice Device in _Devices)
            {
                Unsubscribe(Device);
                Device.Dispose();
            }
            _Devices.Clear();
        }

        public ResultCode DeleteSelectedDevices()
        {
            return onDeleteSelectedDevicesRequested?.Invoke() ?? ResultCode.ALL_OK;
        }

        /// <summary>
        /// The RLMs, optionally only the selected ones, optionally in loop and address order.
        /// </summary>
        public List<TELLERABasicDevice> GetAllParents(bool SelectedOnly, bool Sorted)
        {
            return InOrder(_Devices.Where(Device => Device.IsAParentDeviceType && (!SelectedOnly || Device.Selected)), Sorted).ToList();
        }

        public IEnumerable<TELLERABasicDevice> GetDevicesByParent(TELLERABasicDevice Parent, bool Sorted = false)
        {
            return InOrder(_Devices.Where(Device => Device.ParentDevice == Parent), Sorted);
        }

        public int GetDevicesByParentCount(TELLERABasicDevice Parent)
        {
            return GetDevicesByParent(Parent).Count();
        }

        public IEnumerable<TELLERABasicDevice> GetAllDevices(bool Sorted)
        {
            return InOrder(_Devices, Sorted);
        }

        public IEnumerable<TELLERABasicDevice> GetDevicesExcludingParents()
        {
            return _Devices.Where(Device => !Device.IsAParentDeviceType);
        }

        public int CountDevices(Type DeviceClass)
        {
            return _Devices.Count(Device => Device.GetType() == DeviceClass);
        }

        /// <summary>
        /// Among the devices under Parent (the RLMs when Parent is null), the one with the next
        /// higher address, or null.
        /// </summary>
        public TELLERABasicDevice GetNextDevice(TELLERABasicDevice Parent, uint Address)
        {
            return _Devices.Where(Device => Device.ParentDevice == Parent && Device.Address[0] > Address).OrderBy(Device => Device.Address[0]).FirstOrDefault();
        }

        /// <summary>
        /// Among the devices under Parent (the RLMs when Parent is null), the one with the next
        /// lower address, or null.
        /// </summary>
        public TELLERABasicDevice GetPriorDevice(TELLERABasicDevice Parent, uint Address)
        {
            return _Devices.Where(Device => Device.ParentDevice == Parent && Device.Address[0] < Address).OrderByDescending(Device => Device.Address[0]).FirstOrDefault();
        }

        public void SortAllDevices()
        {
            _Devices.Sort((First, Second) => First.GetLoopAddressKey().CompareTo(Second.GetLoopAddressKey()));
        }

        /// <summary>
        /// A tile was dropped on the Target RLM. Two RLMs swap their loops and addresses, and their
        /// devices follow them to their new loops. Another device moves to the Target RLM and its
        /// loop, unless its address is taken there (the Loop setter then says so).
        /// </summary>
        public void SwopParent(TELLERABasicDevice Target, TELLERABasicDevice Dragged)
        {
            if (Dragged.IsAParentDeviceType)
            {
                uint TargetLoop = Target.Loop;
                uint TargetAddress = Target.Address[0];
                Target.SetLoop(Dragged.Loop);
                Target.SetAddress(Dragged.Address[0]);
                Dragged.SetLoop(TargetLoop);
                Dragged.SetAddress(TargetAddress);
                foreach (TELLERABasicDevice Child in _Devices.Where(Device => Device.ParentDevice == Target || Device.ParentDevice == Dragged))
                {
                    Child.SetLoop(Child.ParentDevice.Loop);
                }
            }
            else
            {
                Dragged.Loop = Target.Loop;
                if (Dragged.Loop == Target.Loop)
                {
                    Dragged.SetParentDevice(Target);
                    Device_Changed();
                }
            }
        }

        private static IEnumerable<TELLERABasicDevice> InOrder(IEnumerable<TELLERABasicDevice> Devices, bool Sorted)
        {
            return Sorted ? Devices.OrderBy(Device => Device.GetLoopAddressKey()) : Devices;
        }

        #endregion

        #region Loop and Address Methods

        /// <summary>
        /// True if no device other than Ignore uses Address on Loop. A sounder detector base uses
        /// its address and the next.
        /// </summary>
        public bool IsAddressAvailable(uint Loop, uint Address, TELLERABasicDevice Ignore)
        {
            return !_Devices.Any(Device => Device != Ignore && Device.Loop == Loop
                && (Device.Address[0] == Address || (Device.DeviceType.Value == DeviceTypeSettings.SounderDetectorBase && Device.Address[1] == Address)));
        }

        public IEnumerable<uint> AvailableAddressesByLoop(uint Loop)
        {
            return Enumerable.Range(1, (int)MAX_ADDRESS).Select(Address => (uint)Address).Where(Address => IsAddressAvailable(Loop, Address, null)).ToList();
        }

        /// <summary>
        /// Throws ERROR_NOT_ENOUGH_ADDRESSES when the loop is full.
        /// </summary>
        public uint FirstAvailableAddressByLoop(uint Loop)
        {
            uint Address = AvailableAddressesByLoop(Loop).FirstOrDefault();
            if (Address == 0)
            {
                throw new TELLERAException(ResultCode.ERROR_NOT_ENOUGH_ADDRESSES, "No free address is left on loop " + Loop + ".", Resources.Address_Used_Header);
            }
            return Address;
        }

        /// <summary>
        /// The first two free neighbouring addresses on the loop, or {0, 0} when there are none.
        /// </summary>
        public uint[] FirstAvailableAddressPairByLoop(uint Loop)
        {
            List<uint> Free = AvailableAddressesByLoop(Loop).ToList();
            uint Address = Free.FirstOrDefault(First => Free.Contains(First + 1));
            return new uint[] { Address, Address == 0 ? 0 : Address + 1 };
        }

        #endregion

        #region Device Event Handlers

        private void Subscribe(TELLERABasicDevice Device)
        {
            Device.DeviceDirtyEvent += Device_Changed;
            Device.AddressChangedEvent += Device_Changed;
            Device.OnAddressChanged += Device_Changed;
            Device.LocationChangedEvent += Device_Changed;
            Device.LoopChangedEvent += Device_Changed;
            Device.OnLoopChanged += Device_LoopChanged;
            Device.OnZoneChanged += Device_Changed;
            Device.OnObstructionChanged += Device_Changed;
            Device.OnPathLossChanged += Device_Changed;
        }

        private void Unsubscribe(TELLERABasicDevice Device)
        {
            Device.DeviceDirtyEvent -= Device_Changed;
            Device.AddressChangedEvent -= Device_Changed;
            Device.OnAddressChanged -= Device_Changed;
            Device.LocationChangedEvent -= Device_Changed;
            Device.LoopChangedEvent -= Device_Changed;
            Device.OnLoopChanged -= Device_LoopChanged;
            Device.OnZoneChanged -= Device_Changed;
            Device.OnObstructionChanged -= Device_Changed;
            Device.OnPathLossChanged -= Device_Changed;
        }

        private void Device_Changed()
        {
            if (!DeferDirty)
            {
                IsDirty = true;
                onChangeEvent?.Invoke();
            }
        }

        private void Device_Changed(TELLERABasicDevice Device) => Device_Changed();
        private void Device_Changed(TELLERABasicDevice Device, uint Old) => Device_Changed();
        private void Device_Changed(uint PointNumber, TELLERABasicDevice Device, string Old) => Device_Changed();
        private void Device_Changed(uint LoopNumber, TELLERABasicDevice Device, uint Old) => Device_Changed();

        /// <summary>
        /// Loop_OnClick has checked that the RLM's devices fit on its new loop; they move there.
        /// </summary>
        private void Device_LoopChanged(TELLERABasicDevice Device)
        {
            foreach (TELLERABasicDevice Child in GetDevicesByParent(Device))
            {
                Child.Loop = Device.Loop;
            }
            Device_Changed();
        }

        #endregion
    }
}
