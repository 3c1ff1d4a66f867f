/*
 * Builds a door-control device: sets its device type, loads its icon from a forward-slash pack
 * URI, freezes it, applies the default location and assigns the zone whose ID is 0.
 */
using TELLERA_System;
using TELLERA_System.TELLERA_System_Structure;
using System;
using System.Linq;
using System.Windows.Media.Imaging;

namespace CaldaTia
{
    [TELLERADevice("Device_Door_Control_Name", "Device_Door_Control_Name", 1)]
    class DoorController : TELLERABasicDevice
    {
        public DoorController()
        {
            DeviceType = new DeviceTypeSetting(DeviceTypeSettings.DoorControl);

            DeviceIconPath = "pack://application:,,,/graphics/DeviceIcons/Door-Control.png";
            DeviceIcon = new BitmapImage(new Uri(this.DeviceIconPath));
            // A frozen bitmap can no longer change and may be read from other threads.
            DeviceIcon.Freeze();

            SetupDefaultLocation();

            Zone InZone = ZoneList.AvailableZones.Cast<Zone>().Where(zone => zone.ID == 0).FirstOrDefault();
            this.InZoneID = InZone;
        }
    }
}
