/*
 * Builds an RLM device whose first location text is its description cut to 20 characters, and
 * exposes a parent label that joins that description with its loop and base address.
 */
using TELLERA_System;
using TELLERA_System.TELLERA_System_Structure;
using System;
using System.Linq;
using System.Windows.Media.Imaging;

namespace CaldaTia
{
    [TELLERADevice("Device_RLM_Name", "Device_RLM_Location", 2)]
    public class RLM : TELLERABasicDevice
    {
        public string ParentName
        {
            // Example: description "Hall", loop 2, address 5 gives "Hall, Loop: 2, Address: 5";
            // loop and address are read again on every get.
            get => _ParentName + ", Loop: " + Loop.ToString() + ", Address: " + BaseAddress.ToString();
        }

        private string _ParentName;

        /// <summary>
        /// Forwards to the base event, so handlers added through an RLM-typed reference receive
        /// the location changes that the base class raises.
        /// </summary>
        public new event DeviceLocationChangedEvent LocationChangedEvent
        {
            add { base.LocationChangedEvent += value; }
            remove { base.LocationChangedEvent -= value; }
        }

        public RLM()
        {
            DeviceType = new DeviceTypeSetting(DeviceTypeSettings.RLM);

            DeviceIconPath = "pack://application:,,,/Graphics\\DeviceIcons\\RLM.png";
            DeviceIcon = new BitmapImage(new Uri(this.DeviceIconPath));
            DeviceIcon.Freeze();

            // Substring(0, 20) keeps the first 20 characters; shorter descriptions pass through
            // whole.
            if (this.Description.Length > 20)
            {
                SetLocation(1u, this.Description.Substring(0, 20));
            }
            else
            {
                SetLocation(1u, this.Description);
            }

            Zone InZone = ZoneList.AvailableZones.Cast<Zone>().Where(zone => zone.ID == 0).FirstOrDefault();
            this.InZoneID = InZone;
            // Captured once from the full, untruncated description, so later description changes
            // do not reach ParentName.
            _ParentName = this.Description;
        }
    }
}
