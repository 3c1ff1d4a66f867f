/*
 * Builds a call-point device: sets its device type, loads and freezes its icon, applies the
 * default location, then places it in the zone whose ID is 0.
 */
using TELLERA_System;
using TELLERA_System.TELLERA_System_Structure;
using System;
using System.Linq;
using System.Windows.Media.Imaging;

namespace CaldaTia
{
    [TELLERADevice("Device_Callpoint_Name", "Device_Callpoint_Location", 1)]
    class Callpoint: TELLERABasicDevice
    {
        public Callpoint()
        {
            DeviceType = new DeviceTypeSetting(DeviceTypeSettings.Callpoint);

            DeviceIconPath = "pack://application:,,,/Graphics\\DeviceIcons\\call-point.png";
            DeviceIcon = new BitmapImage(new Uri(this.DeviceIconPath));
            DeviceIcon.Freeze();

            SetupDefaultLocation();
        
            // FirstOrDefault yields null when no zone has ID 0, and that null is stored as the
            // zone.
            Zone InZone = ZoneList.AvailableZones.Cast<Zone>().Where(zone => zone.ID == 0).FirstOrDefault();
            this.InZoneID = InZone;
        }
    }
}
