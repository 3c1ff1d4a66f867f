/*
 * Builds a dual IO unit: sets its device type, loads and freezes its icon, applies the default
 * location and puts it in the zone with ID 0.
 */
using TELLERA_System;
using TELLERA_System.TELLERA_System_Structure;
using System;
using System.Linq;
using System.Windows.Media.Imaging;

namespace CaldaTia
{
    [TELLERADevice("Device_IO_Unit_Name", "Device_IO_Unit_Location", 1)]
    class DualIOUnit : TELLERABasicDevice
    {
        public DualIOUnit()
        {
            DeviceType = new DeviceTypeSetting(DeviceTypeSettings.DualIOUnit);

            DeviceIconPath = "pack://application:,,,/Graphics\\DeviceIcons\\Dual-IO-Unit.png";
            DeviceIcon = new BitmapImage(new Uri(this.DeviceIconPath));
            DeviceIcon.Freeze();

            SetupDefaultLocation();

            // Where keeps every match; FirstOrDefault takes the first and yields null when there
            // is none.
            Zone InZone = ZoneList.AvailableZones.Cast<Zone>().Where(zone => zone.ID == 0).FirstOrDefault();
            this.InZoneID = InZone;
        }

    }
}
