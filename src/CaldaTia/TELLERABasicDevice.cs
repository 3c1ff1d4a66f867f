using TELLERA_System;
using TELLERA_System.TELLERA_System_Structure;
using Fusion_Path_Estimator;
using static Fusion_Path_Estimator.MenuStructure;
using Fusion_Path_Estimator.Properties;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Xml;
using static Fusion_Path_Estimator.MainWindow;
using static System.Text.RegularExpressions.Regex;
using static System.Text.RegularExpressions.RegexOptions;

namespace CaldaTia
{
	/*
	 * 
	 * Class TELLERABasicDevice
	 * 
	 * Description
	 * 
	 * TELLERABasicDevice is a base class representing a device object.
	 * The actual device will probably derive from TELLERABasicDevice. A device is identified by
	 * two pieces of information, the loop number and the address. RLM's (Radio Loop Modules) are parents of loop devices.
	 * A sounder detector base uses two addresses, its own address and the next number.
	 *
	 * Value Category Relationships
	 * | Category     | Address      |
	 * |:-------------|-------------:|
	 * | RLM          | 1-5          |
	 * | Other        | 1-127        |
	 * | Sounder base | address, +1  |
	 *
	 */

	public class TELLERABasicDevice : BasicPointElements, INotifyPropertyChanged
	{

		public delegate void GenericDeviceDirtyEventDelegate();
        public event GenericDeviceDirtyEventDelegate? DeviceDirtyEvent;

		public delegate void DeviceAddressChangedEvent(TELLERABasicDevice device, uint old);
        public event DeviceAddressChangedEvent? AddressChangedEvent;

		public delegate void DeviceLocationChangedEvent(uint PointNumber, TELLERABasicDevice device, string old);
        public event DeviceLocationChangedEvent? LocationChangedEvent;

		public delegate void DeviceLoopChangedEvent(uint LoopNumber, TELLERABasicDevice device, uint old);
        public event DeviceLoopChangedEvent? LoopChangedEvent;

		public delegate void DeviceChangedDelegate(TELLERABasicDevice device);


		public const int MAX_LOOP_MODULES = 5;



        /// <summary>
        /// Parent device changed delegate
        /// </summary>
        /// <param name="NewParent">New parent device pointer</param>
        public delegate void ParentDeviceChanged(TELLERABasicDevice NewParent);

        public event ParentDeviceChanged OnParentChanged;

		public SignalState SignalStatus;
        public SignalState EstPathStatus;
        private int _SignalLevelIn;
        private int _SignalLevelOut;

        public int SignalLevelIn { get => _SignalLevelIn; set => _SignalLevelIn = value; }
        public int SignalLevelOut { get => _SignalLevelOut; set => _SignalLevelOut = value; }

		private Configuration _TheConfig;
        public Configuration TheConfig
		{
			get { return _TheConfig; }
		}

		public void SetConfig(Configuration _theconfig)
		{
			_TheConfig = _theconfig;
			
		}



        /// <summary>
        /// Events to inform change in the Device parameters (Loop, Address)
        /// </summary>
        public delegate void AddressChangedDelegate(TELLERABasicDevice device, uint address);
		public event AddressChangedDelegate? OnAddressChanged;

		private string _Name;
		public string Name
		{
			get { return _Name; }
			set { _Name = value; }
		}
		
		protected string _Description;
		protected uint MAX_DEVICE_ADDRESS = 127;

		private string _DeviceIconPath;
		public string DeviceIconPath
		{
			get { return _DeviceIconPath; }
			set { _DeviceIconPath = value; }
		}


        /// <summary>
        /// Get the Device Icon representation
        /// </summary>
        /// <returns>BitmapImage Type representation of the device</returns>
        private BitmapImage _DeviceIcon;
		public BitmapImage DeviceIcon
		{
			get { return _DeviceIcon; }
			set { _DeviceIcon = value; }
		}

		private TELLERABasicDevice _ParentDevice;

        /// <summary>
        /// Access the TELLERABasicDevice's Parent device.\n\n
        /// </summary>
        /// <returns>
        /// The function returns a pointer to TELLERABasicDevice device which can be NULL if no parent device are assigned.
        /// </returns>
		public TELLERABasicDevice? ParentDevice
		{
			get { return _ParentDevice; }
			set { _ParentDevice = value; }
		}




        public struct Obstructions
		{
			public int[] _materials;
		}


        private Zone _InZoneID;
		public Zone InZoneID
		{
			set
			{
				_InZoneID = value;
				OnZoneChanged?.Invoke(this);
			}
			get { return _InZoneID; }
		}

		private Obstructions _obslosses;


        public Obstructions ObstructionLosses { get => _obslosses; set => _obslosses = value; }

		private DeviceTypeSetting _DeviceType;
        /// <summary>
        /// Get TELLERA device type
        /// </summary>
        /// <returns>TELLERADeviceType</returns>
		public DeviceTypeSetting DeviceType
		{
			get { return _DeviceType; }
			set { _DeviceType = value; }
		}

        public event DeviceChangedDelegate? OnLoopChanged;
        public event DeviceChangedDelegate? OnZoneChanged;
        public event DeviceChangedDelegate? OnLocationChanged;
        public event DeviceChangedDelegate? OnObstructionChanged;
        public event DeviceChangedDelegate OnPathLossChanged;
		public event PropertyChangedEventHandler? PropertyChanged;
		private void NotifyPropertyChanged(string info)
		{
			this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(info));
		}
		public void KillAddressChangedEvent()
		{
			this.AddressChangedEvent = null;
		}
        public string DeviceTypeName
		{
			get { return DeviceType.Description; }
		}
		public uint NumberOfLocationPoints
		{
			get
			{
				TELLERADeviceAttribute dev_info = (TELLERADeviceAttribute)(GetAttributes());
				return dev_info.NumberOfPoints;
			}
		}





        private bool _IsExpanded = true;
        /// <summary>
        /// used to store state of expanded/collapsed state in treeview
        /// </summary>
        /// 

        public bool IsExpanded
		{
			get { return _IsExpanded; }
			set { _IsExpanded = value; }
		}

		/// <summary>
		/// Plan-view position of the estimated path end point; a point counts as set as soon as
		/// either coordinate is assigned.
		/// </summary>
		public class EstCoordinates
		{
			private double _Xposition;
			private double _Yposition;
			public bool PointInitialized;
			public bool x_initialised;
			public bool y_initialised;
			/// <summary>
			/// Starts at 1, but an import without a PathLength attribute sets it to 0.
			/// </summary>
			private uint _PathLength = 1;

			public EstCoordinates()
			{
				PointInitialized = false;
				x_initialised = false;
				y_initialised = false;
			}

			public uint PathLength
			{
				get { return _PathLength; }
				set { _PathLength = value; }
			}

			public double Xposition
			{
				get
				{
					return _Xposition;
				}

				set
				{
					_Xposition = value;
					x_initialised = true;
					// The first coordinate written also sets the other to 0, so a point with only
					// X assigned exports as (X, 0).
					if (!PointInitialized)
					{
						_Yposition = 0;
						PointInitialized = true;
					}
					OnChange?.Invoke();

				}
			}

			public double Yposition
			{
				get
				{
					return _Yposition;
				}
				set
				{
					_Yposition = value;
					y_initialised = true;
					if (!PointInitialized)
					{
						_Xposition = 0;
						PointInitialized = true;
					}
					OnChange?.Invoke();

				}
			}

			public delegate void OnChangedDelegate();
			public event OnChangedDelegate OnChange;




			/// <summary>
			/// Raises OnChange twice, once per coordinate, so listeners see an intermediate point
			/// with the new X and the old Y.
			/// </summary>
			public void SetCoordinates(double NewXpostion, double NewYpostion)
			{
				Xposition = NewXpostion;
				Yposition = NewYpostion;
				x_initialised = true;
				y_initialised = true;
			}

			public void SetCoordinates(Point NewPosition)
			{
				Xposition = NewPosition.X;
				Yposition = NewPosition.Y;

				x_initialised = true;
				y_initialised = true;
			}


			/// <summary>
			/// Nothing is written until a coordinate has been set. The numbers use the invariant
			/// culture, so a file reads back the same under any culture.
			/// </summary>
			public void ExportDetailsToXML(XmlTextWriter XMLOutput)
			{
				if (PointInitialized)
				{
					XMLOutput.WriteStartElement("EstViewCoOrds");
					XMLOutput.WriteAttributeString("CoordX", _Xposition.ToString(CultureInfo.InvariantCulture));
					XMLOutput.WriteAttributeString("CoordY", _Yposition.ToString(CultureInfo.InvariantCulture));
					XMLOutput.WriteAttributeString("PathLength", _PathLength.ToString());
					XMLOutput.WriteEndElement();
				}
			}

			/// <summary>
			/// Marks the point initialised even when none of the attributes is present; a malformed
			/// number throws from Parse.
			/// </summary>
			public void ImportDetailsFromXML(XmlTextReader XMLInput)
			{
				String attrib;

				attrib = XMLInput.GetAttribute("CoordX");
				if (attrib != null)
				{
					_Xposition = double.Parse(attrib, CultureInfo.InvariantCulture);
					x_initialised = true;
				}
				attrib = XMLInput.GetAttribute("CoordY");
				if (attrib != null)
				{
					_Yposition = double.Parse(attrib, CultureInfo.InvariantCulture);
					y_initialised = true;
				}


				//additions for improved coordinate handling
				attrib = XMLInput.GetAttribute("PathLength");
				if (attrib != null)
				{
					_PathLength = uint.Parse(attrib);
					x_initialised = true;
				}
				else
				{
					_PathLength = 0;
				}

				PointInitialized = true;
			}
		}

		private bool _Selected;
		public bool Selected
		{
			get { return _Selected; }
			set { _Selected = value; }
		}

		private double _pathlength;
		public double Pathlength
		{
			get { return _pathlength; }
			set { _pathlength = value; }
		}
		public EstCoordinates EstCoords;


		/// <summary>
		/// GetAttributes and the default location are read before EstCoords exists, so nothing here
		/// may touch EstCoords.
		/// </summary>
		public TELLERABasicDevice()
		{
			TELLERADeviceAttribute dev_info = (TELLERADeviceAttribute)(GetAttributes());

			this._Description = dev_info.Description;

			if (NumberOfLocationPoints > 0)
			{
				SetLocation(0, dev_info.DefaultLocation);
			}

			EstCoords = new EstCoordinates();
			EstCoords.OnChange += PlanCoords_OnChange;
			SignalStatus = (SignalState)SignalSetting.Invalid;
			EstPathStatus = (SignalState)SignalSetting.Invalid;
			// 15 material slots; WriteXMLDetails walks indices 0 to 14, so both sizes must change
			// together.
			ObstructionLosses = new Obstructions() {_materials = new int[15] };
		}

		/// <summary>
		/// MemberwiseClone copies references, so the clone shares EstCoords and the obstruction
		/// array with this device; the address and location-text arrays are copied.
		/// </summary>
		public virtual TELLERABasicDevice Clone()
		{
			TELLERABasicDevice retDevice = (TELLERABasicDevice)this.MemberwiseClone();

			retDevice._ParentDevice = _ParentDevice;
			retDevice._Address = (uint[])_Address.Clone();
			retDevice.LocationTexts = new string[LocationTexts.Length];

			//join the clone to the parent's change event
			if (retDevice._ParentDevice != null)
			{
				// Without this the clone would keep pointing at the old parent when that parent is
				// replaced.
				retDevice._ParentDevice.OnParentChanged += retDevice.ParentDevice_OnParentChanged;
			}

			for (uint PointIndex = 0; PointIndex < LocationTexts.Length; PointIndex++)
			{
				retDevice.LocationTexts[PointIndex] = LocationTexts[PointIndex];
			}

			return retDevice;
		}

		/// <summary>
		/// ParentDevice must not be null, because it is subscribed to straight away. Always returns
		/// ERROR_OK.
		/// </summary>
		public TELLERAException SetParentDevice(TELLERABasicDevice ParentDevice)
		{
			// Unhooking the previous parent first keeps a replaced parent from redirecting this
			// device later.
			if (_ParentDevice != null)
			{
				_ParentDevice.OnParentChanged -= ParentDevice_OnParentChanged;
			}
			_ParentDevice = ParentDevice;
			_ParentDevice.OnParentChanged += ParentDevice_OnParentChanged;
			return new TELLERAException(ResultCode.ERROR_OK);
		}

		/// <summary>
		/// Loop number (1 to 8) normally 1
		/// </summary>

		public uint Loop
		{

			set
			{
				try
				{
					// Setting the same loop does nothing, not even the availability check.
					if (value != Loop)
					{
						//need to check posibility of changing as the loop relates to the area to which it relates
						//so deal with the /+-
						if (TheConfig.IsAddressAvailable(value, Address[0], null))
						{
							// An RLM with children only records the target loop here. Loop_OnClick
							// commits it after the user confirms, or at once when there are no
							// children.
							if (DeviceType.Value == DeviceTypeSettings.RLM)
							{
								_NewLoop = value;
								if (GetDeviceCount > 0)
								{


									new ModalDialog(Resources.RLMLoopChanged, ModalDialog.MessageBoxButtons.OKCancel, Resources.WarningMessage_000, Loop_OnClick);


								}
								else
								{
									Loop_OnClick(null, ModalDialog.DialogResultValue.OK);
								}
							}
							else
							{
								_Loop = value;
								//need to strip out the loop number for the display
								string delimitedString = RegxMatch(Location, @"(\w+) [1-8]+, (\w+) [0-9]+ [/] [0-9]+", true);
								// Matches location texts such as "Loop 2, Address 10 / 11".
								// Splitting on ' ' and ',' gives Loop|2||Address|10|/|11, so index
								// 3 is the address word. The sounder form is tried first because
								// the shorter pattern would also match its beginning.
								if (delimitedString != "")
								{
									char[] delimiters = new char[] { ' ', ',' };
									string[] locationParts = delimitedString.Split(delimiters);
									if (locationParts.Length >= 5)//format for sounders
									{
										delimitedString = locationParts[0] + " " + _Loop.ToString() + ", " + locationParts[3] + " " + DeviceAddress;
										Location = RegxReplace(Location, @"(\w+) [1-8]+, (\w+) [0-9]+ [/] [0-9]+", delimitedString, true);
									}
								}
								else
								{
									//address for non sounders is slightly different
									delimitedString = RegxMatch(Location, @"(\w+) [1-8]+, (\w+) [0-9]+", true);
									// Non-sounder form "Loop 2, Address 10" splits into exactly 5
									// parts: Loop|2||Address|10.
									if (delimitedString != "")
									{
										char[] delimiters = new char[] { ' ', ',' };
										string[] locationParts = delimitedString.Split(delimiters);
										if (locationParts.Length == 5)//format for no sounders
										{
											delimitedString = locationParts[0] + " " + _Loop.ToString() + ", " + locationParts[3] + " " + DeviceAddress;
											Location = RegxReplace(Location, @"(\w+) [1-8]+, (\w+) [0-9]+", delimitedString, true);
										}
									}

								}
							}
						}
						else
						{
							throw new Exception(String.Format(Resources.Address_Used, DeviceAddress, value));
						}
					}
				}
				catch (Exception ex)
				{
					// Errors end in a dialog rather than leaving the setter, and the loop stays
					// unchanged.
					new ModalDialog(ex.Message, Resources.Address_Used_Header);
				}


			}

			get { return _Loop; }
		}

		/// <summary>
		/// Any result other than OK leaves the loop as it was.
		/// </summary>
		private void Loop_OnClick(ModalDialog Owner, ModalDialog.DialogResultValue Result)
		{
			string delimitedString;

			if (Result == ModalDialog.DialogResultValue.OK)
			{
				if (DeviceType.Value == DeviceTypeSettings.RLM)
				{
					//need to check children addresses
					foreach (TELLERABasicDevice RLMChildDevice in TheMainWindow.TheProject.TheConfig.GetDevicesByParent(this))
					{
						if (RLMChildDevice.DeviceType.Value == DeviceTypeSettings.SounderDetectorBase)
						{
							// A sounder detector base child needs both of its addresses free on
							// the new loop. The first conflict aborts the whole move, with no
							// child changed.
							if (!TheMainWindow.TheProject.TheConfig.IsAddressAvailable(_NewLoop, RLMChildDevice.Address[0], null) || !TheMainWindow.TheProject.TheConfig.IsAddressAvailable(_NewLoop, RLMChildDevice.Address[1], null))
							{
								new ModalDialog(String.Format(Resources.Address_Used, RLMChildDevice.DeviceAddress, _NewLoop), Resources.Address_Used_Header);
								return;
							}
						}
						else
						{
							if (!TheMainWindow.TheProject.TheConfig.IsAddressAvailable(_NewLoop, RLMChildDevice.Address[0], null))
							{
								new ModalDialog(String.Format(Resources.Address_Used, RLMChildDevice.DeviceAddress, _NewLoop), Resources.Address_Used_Header);
								return;
							}

						}
					}
				}

				// Only the non-sounder location format is rewritten on this path.
				_Loop = _NewLoop;
				//need to strip out the loop number for the display
				delimitedString = RegxMatch(Location, @"(\w+) [1-8]+, (\w+) [0-9]+", true);
				if (delimitedString != "")
				{
					char[] delimiters = new char[] { ' ', ',' };
					string[] locationParts = delimitedString.Split(delimiters);
					if (locationParts.Length == 5)//format for no sounders
					{
						delimitedString = locationParts[0] + " " + _Loop.ToString() + ", " + locationParts[3] + " " + DeviceAddress;
						Location = RegxReplace(Location, @"(\w+) [1-8]+, (\w+) [0-9]+", delimitedString, true);
					}
				}
				OnLoopChanged?.Invoke(this);
				// Set before UpdateView so the main window knows which device to refresh.
				DeviceToView = this; //let the mainwindow know that something has changed
				TheMainWindow.ProcessEvent(MenuEvents.UpdateView);
			}
		}
		private uint _NewLoop = 1;
		private uint _Loop = 1;
		/// <summary>
		/// Element 1 is used only by sounder detector bases (address + 1); other devices keep it at
		/// 0.
		/// </summary>
		private uint[] _Address = new uint[2];
		/// <summary>
		/// Device addresses, sounder detector bases use the address and the next number
		/// </summary>

		public uint[] Address
		{
			get { return _Address; }
			set { _Address = value; }
		}
		/// <summary>
		/// First address of the device
		/// </summary>
		public uint BaseAddress
		{ 
			get {
				return _Address[0];
			}
			set
			{
				try
				{
					if (value != Address[0])
					{
						// On failure the message is shown and both addresses stay as they were.
						if (TheConfig.IsAddressAvailable(Loop, value, this))
						{
							_Address[0] = value;
							if (this.DeviceType.Value == DeviceTypeSettings.SounderDetectorBase)
							{
								// Writes into the existing array, so anything holding the same
								// array sees the change.
								_Address[1] = value + 1;
							}
							OnAddressChanged?.Invoke(this, value);
						}
						else
						{
							throw new Exception(Resources.Address_Used2);
						}
					}
				}
				catch (Exception ex)
				{
					new ModalDialog(ex.Message, Resources.Address_Used_Header);
				}
			}
		}
		public string DeviceAddress {
			get {
				if (DeviceType.Value == DeviceTypeSettings.SounderDetectorBase)
				{
					// Produces "10 / 11", the same form the Loop setter's sounder pattern looks
					// for.
					return Address[0].ToString() + " / " + Address[1].ToString();
				}
				return BaseAddress.ToString();
			}
			set
			{
			
			}
		}


		private double _PathLoss;
		private double _ObstructionLoss;

		/// <summary>
		/// Path loss of the device
		/// </summary>
		public double PathLoss
		{
			get { return _PathLoss; }
			set
			{
				_PathLoss = value;
				OnPathLossChanged?.Invoke(this);
			}
		}
		public double ObstructionLoss
		{
			get { return _ObstructionLoss; }
			set
			{
				_ObstructionLoss = value;
				OnObstructionChanged?.Invoke(this);
			}
		}



		/// <summary>
		/// Detach the device from its parent device events
		/// </summary>
		public void Dispose()
		{

			if (_ParentDevice != null)
			{
				_ParentDevice.OnParentChanged -= ParentDevice_OnParentChanged;
			}
		}

		/// <summary>
		/// Localised description of the device
		/// </summary>
		public string Description
		{
			// Returns null when no resource exists for the stored description key.
			get { return Resources.ResourceManager.GetString(_Description); }
		}


		/// <summary>
		/// Get if the device is a parent device type
		/// </summary>
		public bool IsAParentDeviceType
		{

			get
			{
				if (DeviceType.Value == DeviceTypeSettings.RLM)
					return true;
				return false;
			}

		}

		/// <summary>
		/// Checks that an address is in the valid range for the device type
		/// </summary>
		public static bool ValidateAddress(DeviceTypeSetting DeviceType, uint anAddress)
		{
			if (DeviceType.Value == DeviceTypeSettings.RLM)
			{
				if (anAddress <= MAX_RLM_ADDRESS && anAddress >= 1)
				{
					return true;
				}
			}
			else if (anAddress <= MAX_ADDRESS && anAddress >= 1)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Address text for display, RLM's are prefixed with "RLM"
		/// </summary>
		public string TheAddress
		{
			get
			{
				if (DeviceType.Value == DeviceTypeSettings.RLM)
				{
					return "RLM " + GetAddress(0).ToString();
				}
				return GetAddress(0).ToString();
			}
		}

		/// <summary>
		/// Returns true if the object is equal to this device
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		public bool IsEqualTo(Object obj)
		{
			return base.Equals(obj);
		}






		public uint GetLoopAddressKey()
		{
			// Unique key per loop and address because addresses stay below 150. Loop 2, address 5
			// gives 305.
			return this.Loop * 150 + this.BaseAddress;
		}

		/// <summary>
		/// PointNumber at or beyond NumberOfLocationPoints throws. Only point 0 is stored; other
		/// valid point numbers are accepted and not kept.
		/// </summary>
		public void SetLocation(uint PointNumber, String TheText)
		{
			uint thePointNumber = PointNumber;
			bool PointTextChanged = false;
			String OrigPointText = null;

			// remove padding
			TheText = TheText.TrimEnd(Convert.ToChar(" "));
			// Text is compared after trailing spaces are trimmed, so padding alone never counts as
			// a change.
			if (thePointNumber >= NumberOfLocationPoints)
			{
				throw new TELLERAException(ResultCode.ERROR_INVALID_POINTNUMBER, Resources.ErrorMessage_013 + thePointNumber.ToString() + Resources.ErrorMessage_014 + NumberOfLocationPoints.ToString(), "");

			}
			if (thePointNumber == 0)
			{
				try
				{
					OrigPointText = LocationTexts[thePointNumber];
					LocationTexts[thePointNumber] = TheText;
					if (OrigPointText != TheText)
					{
						PointTextChanged = true;
					}
				}
				catch (TELLERAException mex)
				{
					new ModalDialog(mex.Message, mex.Title);
				}
			}

			// LocationChangedEvent receives the previous text, and only when the text differs.
			if (PointTextChanged == true)
			{
				LocationChangedEvent?.Invoke(PointNumber, this, OrigPointText);
			}
		}

		/// <summary>
		/// Location text of the first point
		/// </summary>
		public string Location
		{
			get { return GetLocation(0); }
			set
			{
				// OnLocationChanged fires on every assignment, even when SetLocation found no
				// change.
				SetLocation(0, value);
				OnLocationChanged?.Invoke(this);
			}
		}

		public string GetLocation(uint PointNumber)
		{
			// Out-of-range point numbers give an empty string instead of throwing.
			if (PointNumber < LocationTexts.Length)
			{
				return LocationTexts[PointNumber];
			}
			return "";
		}

		private const uint MAX_ADDRESS = 127;
		private const uint MAX_RLM_ADDRESS = 5;
		private const uint MAX_LOOP = 8;





		/// <summary>
		/// Collection of all possible valid loop numbers available for a device based on a current configuration of a project
		/// </summary>
		public Collection<uint> ValidLoops
		{
			get { 
				if (IsAParentDeviceType == true)
				{
					return TheMainWindow.TheProject.TheConfig.ValidLoops;
				}
				return new Collection<uint>() {Loop};
			}
		}
		/// <summary>
		/// Collection of all possible ZoneID's available to a device based on the current zone configuration of a project
		/// </summary>
		public static Collection<Zone> ValidZones
		{
			get { return new Collection<Zone>(ZoneList.AvailableZones); }
		}


		/// <summary>
		/// Collection of all possible addresses available to a device based on the current configuration of its loop
		/// </summary>
		public Collection<uint> ValidAddresses
		{
			get
			{
				List<uint> AvailableAddresses = new List<uint>(TheMainWindow.TheProject.TheConfig.AvailableAddressesByLoop(Loop));
				
				// The device's own address is taken in its loop, so it is added back to keep the
				// current value selectable.
				if (!AvailableAddresses.Contains(Address[0]))
				{
					AvailableAddresses.Add(Address[0]);
					AvailableAddresses.Sort();
				}


				//remove the address above the device address range
				if (AvailableAddresses.Contains(MAX_DEVICE_ADDRESS + 1))
				{
					AvailableAddresses.Remove(MAX_DEVICE_ADDRESS + 1);

				}
					return new Collection<uint>(AvailableAddresses);
			}
		}



		public TELLERAException SetAddress(uint value)
		{
			uint aOldAddress = (this.Address[0]);
			if (DeviceType.Value == DeviceTypeSettings.SounderDetectorBase)
			{
				// The upper bound is exclusive because the base also occupies value + 1: 126 gives
				// {126, 127}, while 127 is rejected.
				if ((value < 1) || (value >= MAX_ADDRESS))
				{
					return (ResultCode.ERROR_RANGE);
				}
				// A new array replaces the old one, so anything holding the old array keeps its
				// addresses.
				this.Address = new uint[] { value, value + 1 };

			}
			else
			{
				if (value < 1 || value > MAX_ADDRESS)
				{
					return (ResultCode.ERROR_RANGE);
				}
				// Non-sounder devices always store 0 as their second address.
				this.Address = new uint[] { value, 0 };
				
			}


            AddressChangedEvent?.Invoke(this, aOldAddress);
            return ResultCode.ERROR_OK;
		}

		/// <summary>
		/// The caller's array is stored as is, not copied.
		/// </summary>
		public TELLERAException SetAddress(uint[] value)
		{
			uint aOldAddress = (this.Address[0]);
			if (DeviceType.Value == DeviceTypeSettings.SounderDetectorBase)
			{
				if (value[0] < 1 || value[0] > MAX_ADDRESS || value[1] < 1 || value[1] > MAX_ADDRESS)
				{
					return (ResultCode.ERROR_RANGE);
				}
				this.Address = value;

			}
			else
			{
				if (value[0] < 1 || value[0] > MAX_ADDRESS)
				{
					return (ResultCode.ERROR_RANGE);
				}
				this.Address = value;

			}

			
            AddressChangedEvent?.Invoke(this, aOldAddress);
            return ResultCode.ERROR_OK;
		}


		/// <summary>
		/// Bypasses the availability check and the location-text rewrite done by the Loop setter.
		/// The event fires even when the loop is unchanged.
		/// </summary>
		public TELLERAException SetLoop(uint Value)
		{
			uint originalLoop = this._Loop;
			if ((Value < 1) || (Value > MAX_LOOP))
			{
				return (ResultCode.ERROR_RANGE);
			}

			this._Loop = Value;

			LoopChangedEvent?.Invoke(this.Loop, this, originalLoop);
			return ResultCode.ERROR_OK;
		}

		protected void SetupDefaultLocation()
		{
			TELLERADeviceAttribute DeviceInfo = (TELLERADeviceAttribute)(GetAttributes());

			if (NumberOfLocationPoints > 0)
			{
				// only set up location if the device has location points
				SetLocation(0, DeviceInfo.DefaultLocation);
			}
		}

		public uint GetAddress(int index)
		{
			return _Address[index];
		}



		/// <summary>
		/// Get loop and address (1.xx) where xx is the address
		/// </summary>
		/// <returns>The loopand address</returns>
		public double GetLoopAddress()
		{
			// Loop 1, address 64 gives 1.5. Addresses up to 127 keep the fraction below 1, so the
			// loop stays the integer part.
			return Loop + ((double)BaseAddress / 128);
		}


		public uint GetParentIndex()
		{
			if (this.GetParentDevice() != null)
			{
				if (this.GetParentDevice().DeviceType.Value == DeviceTypeSettings.RLM)
				{
					return this.GetParentDevice().GetAddress(0);
				}
				else
				{
					return 0;
				}
			}
			else
			{
				return 0;
			}
		}

		public int GetDeviceCount
		{
			get
			{

				return TheConfig.GetDevicesByParentCount(this);

			}
		}


		public TELLERABasicDevice GetParentDevice()
		{
			// An RLM is itself a parent and reports none, even if _ParentDevice is set.
			if (DeviceType.Value == DeviceTypeSettings.RLM)
			{
				return null;
			}
			return _ParentDevice;
		}





		private void PlanCoords_OnChange()
		{
			DeviceDirtyEvent?.Invoke();
		}

		/// <summary>
		/// Notify children that parent pointer has changed
		/// </summary>
		/// <param name="NewParent">New parent device pointer</param>
		public void NotifyParentReplaced(TELLERABasicDevice NewParent)
		{
           OnParentChanged?.Invoke(NewParent);
        }


		/// <summary>
		/// The invocation list is fixed when the event is raised, so unsubscribing from the old
		/// parent inside this handler is allowed. NewParent must not be null.
		/// </summary>
		private void ParentDevice_OnParentChanged(TELLERABasicDevice NewParent)
		{
			if (_ParentDevice != null)
			{
				_ParentDevice.OnParentChanged -= ParentDevice_OnParentChanged;
			}
			_ParentDevice = NewParent;
			_ParentDevice.OnParentChanged += ParentDevice_OnParentChanged;
		}




		public void ExportDetailsToXML(XmlTextWriter XMLOutput, String FilePath)
		{

			XMLOutput.WriteStartElement("Device");
			WriteXMLDetails(XMLOutput, FilePath);
			XMLOutput.WriteEndElement();
		}

		/// <summary>
		/// XmlWriter needs every attribute written before the first child element, so all
		/// attributes come before the Location element. Overrides have to keep that order.
		/// </summary>
		protected virtual void WriteXMLDetails(XmlTextWriter XMLOutput, String FilePath)
		{

			XMLOutput.WriteAttributeString("Type", GetType().Name.ToString());

			XMLOutput.WriteAttributeString("Name", Name);

			XMLOutput.WriteAttributeString("Loop", _Loop.ToString());

			// Only the first address is saved; on import SetAddress rebuilds a sounder's second
			// address as value + 1.
			XMLOutput.WriteAttributeString("Address", Address[0].ToString());

			if (_InZoneID != null)
			{
				XMLOutput.WriteAttributeString("ZoneID", _InZoneID.ID.ToString());

			}

			//need to link to parent device (RLM)
			TELLERABasicDevice RLMDevice = GetParentDevice();
			if (RLMDevice != null)
			{
				if (RLMDevice.DeviceType.Value == DeviceTypeSettings.RLM)
				{
					XMLOutput.WriteAttributeString("ParentAddress", RLMDevice.Address[0].ToString());
					XMLOutput.WriteAttributeString("ParentLoop", RLMDevice.Loop.ToString());
				}
			}

			XMLOutput.WriteStartElement("Location");
			for (uint Point = 0; Point < this.NumberOfLocationPoints; Point++)
			{
				XMLOutput.WriteAttributeString("Point" + Point.ToString(), LocationTexts[Point]);
			}
			XMLOutput.WriteEndElement();


				// The Obstructions element is written only if some material has a loss above 0,
				// and it lists only those materials.
				if (ObstructionLosses._materials.Cast<int>().Where(obs => obs > 0).ToList().Count > 0)
				{
					XMLOutput.WriteStartElement("Obstructions");
					for (int i = 0; i < 15; i++)
					{
						if (ObstructionLosses._materials[i] > 0)
							XMLOutput.WriteAttributeString("Obstruction_" + i.ToString(), ObstructionLosses._materials[i].ToString()); ;

					}
					XMLOutput.WriteEndElement();
				}

			EstCoords.ExportDetailsToXML(XMLOutput);
		}








        public virtual void ImportDetailsFromXML(XmlTextReader XMLInput)
		{
			String attrib;
			String ZoneID = null;



			attrib = XMLInput.GetAttribute("Name");
			if (attrib != null)
			{
				this.Name = attrib;
			}


			// Loop and address go through SetLoop and SetAddress, so loaded values get range
			// checks but no availability check.
			attrib = XMLInput.GetAttribute("Loop");
			if (attrib != null)
			{
				SetLoop(UInt32.Parse(attrib));
			}

			attrib = XMLInput.GetAttribute("Address");
			if (attrib != null)
			{

				SetAddress(UInt32.Parse(attrib));
			
			}


			attrib = XMLInput.GetAttribute("ZoneID");
			if (attrib != null)
			{
				ZoneID = attrib;
			}

			if (ZoneID != null)
			{
				uint zid = UInt32.Parse(ZoneID);

				// An unknown zone ID leaves the device with no zone, and OnZoneChanged still
				// fires.
				Zone TheZone = ZoneList.AvailableZones.Cast<Zone>().Where(zone => zone.ID == zid).FirstOrDefault();
				InZoneID = TheZone;
			}
		}

		/// <summary>
		/// Regular expression match helper
		/// </summary>
		/// <param name="input"></param>
		/// <param name="pattern"></param>
		/// <param name="ignoreCase"></param>
		/// <returns></returns>
		public static String RegxMatch(String input, String pattern, bool ignoreCase)
		{
			System.Text.RegularExpressions.RegexOptions options = ignoreCase ? IgnoreCase : None;
			System.Text.RegularExpressions.Match patternMatch = Match(input, pattern, options);
			if (patternMatch.Success == true)
			{
				return patternMatch.Value;
			}
			// Callers test for this empty string to detect "no match".
			return "";
		}

		/// <summary>
		/// Regular expression replace helper
		/// </summary>
		/// <param name="input"></param>
		/// <param name="pattern"></param>
		/// <param name="replacement"></param>
		/// <param name="ignoreCase"></param>
		/// <returns></returns>
		public static String RegxReplace(String input, String pattern, String replacement, bool ignoreCase)
		{
			System.Text.RegularExpressions.RegexOptions options = ignoreCase ? IgnoreCase : None;
			return Replace(input, pattern, replacement, options);
		}
	}
}
