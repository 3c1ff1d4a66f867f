/*
 * Builds a remote-indicator device: sets its type, loads and freezes its icon, applies the default
 * location and assigns the zone with ID 0.
 */
using TELLERA_System;
using TELLERA_System.TELLERA_System_Structure;
using System;
using System.Linq;
using System.Windows.Media.Imaging;

namespace CaldaTia
{
    [TELLERADevice("Device_RemoteIndicator_Name", "Device_RemoteIndicator_Location", 1)]
    class RemoteIndicator : TELLERABasicDevice, IDisposable
    {
        public RemoteIndicator()
        {
            DeviceType = new DeviceTypeSetting(DeviceTypeSettings.RemoteIndicator);

            DeviceIconPath = "pack://application:,,,/Graphics\\DeviceIcons\\Remote-Indicator.png";
            DeviceIcon = new BitmapImage(new Uri(this.DeviceIconPath));
            DeviceIcon.Freeze();

            SetupDefaultLocation();

            // A null result, when no zone has ID 0, is assigned as is, with no fallback.
            Zone InZone = ZoneList.AvailableZones.Cast<Zone>().Where(zone => zone.ID == 0).FirstOrDefault();
            this.InZoneID = InZone;
        }
    }
}
