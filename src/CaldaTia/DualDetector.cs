/*
 * Builds a detector-base device: sets its type, loads and freezes its icon, applies the default
 * location and assigns the zone with ID 0, or null if none exists.
 */
using TELLERA_System;
using TELLERA_System.TELLERA_System_Structure;
using System;
using System.Linq;
using System.Windows.Media.Imaging;

namespace CaldaTia
{
    [TELLERADevice("Device_Detector_Name", "Device_Detector_Location", 1)]
    class DualDetector : TELLERABasicDevice
    {
        public DualDetector()
        {     
            DeviceType = new DeviceTypeSetting(DeviceTypeSettings.DetectorBase);

            DeviceIconPath = "pack://application:,,,/Graphics\\DeviceIcons\\Smoke-Detector.png";
            DeviceIcon = new BitmapImage(new Uri(this.DeviceIconPath));
            DeviceIcon.Freeze();

            SetupDefaultLocation();

            // Cast<Zone> throws if AvailableZones holds an element that is not a Zone.
            Zone InZone = ZoneList.AvailableZones.Cast<Zone>().Where(zone => zone.ID == 0).FirstOrDefault();
            this.InZoneID = InZone;
        }
    }
}
