using TELLERA_System;
using TELLERA_System.TELLERA_System_Structure;
using System;
using System.Linq;
using System.Windows.Media.Imaging;

namespace CaldaTia
{
    [TELLERADevice("Device_Sounder_Name", "Device_Sounder_Location", 1)]
    class Sounder: TELLERABasicDevice
    {
        /// <summary>
        /// Sets the sounder type and a frozen icon, then a default location.
        /// </summary>
        public Sounder()
        {
            DeviceType = new DeviceTypeSetting(DeviceTypeSettings.SounderBase);

            DeviceIconPath = "pack://application:,,,/Graphics\\DeviceIcons\\Sounder.png";
            DeviceIcon = new BitmapImage(new Uri(this.DeviceIconPath));
            DeviceIcon.Freeze();

            SetupDefaultLocation();

            // The zone is ID 0 if present, otherwise null.
            Zone InZone = ZoneList.AvailableZones.Cast<Zone>().Where(zone => zone.ID == 0).FirstOrDefault();
            this.InZoneID = InZone;
        }
    }
}
