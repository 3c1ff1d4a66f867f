/*
 * Builds a combined sounder-detector: caps its address at 126, sets its type, loads and freezes
 * its icon and assigns the zone with ID 0; no default location is applied here.
 */
using TELLERA_System;
using TELLERA_System.TELLERA_System_Structure;
using System;
using System.Linq;
using System.Windows.Media.Imaging;

namespace CaldaTia
{
    /// <summary>
    /// Declares 2 as the third attribute argument, where the single-function devices declare 1.
    /// </summary>
    [TELLERADevice("Device_Dual_Sounder_Name", "Device_Dual_Sounder_Location", 2)]
    class DualDetectorSounder : TELLERABasicDevice
    {
        public DualDetectorSounder()
        {
            MAX_DEVICE_ADDRESS = 126;
            DeviceType = new DeviceTypeSetting(DeviceTypeSettings.SounderDetectorBase);

            DeviceIconPath = "pack://application:,,,/Graphics\\DeviceIcons\\Combined-Sounder-Detector.png";
            DeviceIcon = new BitmapImage(new Uri(this.DeviceIconPath));
            DeviceIcon.Freeze();

            Zone InZone = ZoneList.AvailableZones.Cast<Zone>().Where(zone => zone.ID == 0).FirstOrDefault();
            this.InZoneID = InZone;
        }
    }
}
