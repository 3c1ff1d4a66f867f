/*
 * Maps each device kind that can appear as an icon to three things: a display-name string from the
 * project resources, a new device object from the CaldaTia library, and an icon image from the
 * application's resources. The images sit in a static dictionary that GetIcon fills on its first
 * call. The name and device mappings are plain switches that need no setup.
 */
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Windows.Media.Imaging;
using CaldaTia;

namespace Fusion_Path_Estimator
{
    public class TELLERADeviceIcons
    {
        /// <summary>
        /// Adding a member needs a case in both switches and an entry in LoadIcons. Otherwise the
        /// switches throw TELLERAException and GetIcon throws KeyNotFoundException.
        /// </summary>
        public enum IconType : int
        {
            /// <summary>
            /// Starts at 0, and the members follow in order from 0 to 7, so an int cast maps to
            /// this order.
            /// </summary>
            RangeExtender = 0,
            Callpoint,
            DetectorBase,
            SounderDetectorBase,
            SounderBase,
            DualIOUnit,
            RemoteIndicator,
            DoorController,
        }

        /// <summary>
        /// Null until LoadIcons runs; GetIcon triggers that lazily.
        /// </summary>
        static Dictionary<IconType, BitmapImage> IconDictionary;

        /// <summary>
        /// Each member returns its resource string; a value outside the enum, such as (IconType)99,
        /// reaches the default and throws.
        /// </summary>
        public static string GetDeviceTypeStringFromIconType(IconType type)
        {
            switch (type)
            {
                case IconType.RangeExtender:
                    return Fusion_Path_Estimator.Properties.Resources.Device_RLM_Name;

                case IconType.Callpoint:
                    return Fusion_Path_Estimator.Properties.Resources.Device_Callpoint_Name;

                case IconType.DetectorBase:
                    return Fusion_Path_Estimator.Properties.Resources.Device_Detector_Name;

                case IconType.SounderDetectorBase:
                    return Fusion_Path_Estimator.Properties.Resources.Device_Combined_Name;

                case IconType.SounderBase:
                    return Fusion_Path_Estimator.Properties.Resources.Device_Sounder_Name;

                case IconType.DualIOUnit:
                    return Fusion_Path_Estimator.Properties.Resources.Device_IO_Unit_Name;

                case IconType.RemoteIndicator:
                    return Fusion_Path_Estimator.Properties.Resources.Device_RemoteIndicator_Name;

                case IconType.DoorController:
                    return Fusion_Path_Estimator.Properties.Resources.Device_Door_Control_Name;

                default:
                    throw new TELLERAException(ResultCode.ERROR_INVALID_OPTION);
            }
        }

        /// <summary>
        /// Each call returns a new device of the class matching the icon type; values outside the
        /// enum throw as in the name lookup.
        /// </summary>
        public static CaldaTia.TELLERABasicDevice CreateDeviceFromIconType(IconType type, bool usedefaults = false)
        {
            switch (type)
            {
                case IconType.RangeExtender:
                    return new CaldaTia.RLM();

                case IconType.Callpoint:
                    return new CaldaTia.Callpoint();

                case IconType.DetectorBase:
                    return new CaldaTia.DualDetector();

                case IconType.SounderDetectorBase:
                    return new CaldaTia.DualDetectorSounder();

                case IconType.SounderBase:
                    return new CaldaTia.Sounder();

                case IconType.DualIOUnit:
                    return new CaldaTia.DualIOUnit();

                case IconType.RemoteIndicator:
                    return new CaldaTia.RemoteIndicator();

                case IconType.DoorController:
                    return new CaldaTia.DoorController();

                default:
                    throw new TELLERAException(ResultCode.ERROR_INVALID_OPTION);
            }
        }

        /// <summary>
        /// Loads by URI with BitmapImage defaults; pack URIs resolve to resources built into the
        /// application.
        /// </summary>
        public static BitmapImage LoadImage(string InputImageName)
        {
            BitmapImage bi3 = new BitmapImage();
            bi3.BeginInit();
            bi3.UriSource = new System.Uri(InputImageName);
            bi3.EndInit();
            return bi3;
        }

        public static void LoadIcons()
        {
            // Builds a new dictionary each time, so a second call reloads all eight images.
            IconDictionary = new Dictionary<IconType, BitmapImage>
            {
                { IconType.RangeExtender, LoadImage("pack://application:,,,/Graphics\\DeviceIcons\\RLM.png") },
                { IconType.Callpoint, LoadImage("pack://application:,,,/Graphics\\DeviceIcons\\Call-Point.png") },
                { IconType.DetectorBase, LoadImage("pack://application:,,,/Graphics\\DeviceIcons\\Smoke-Detector.png") },
                { IconType.SounderDetectorBase, LoadImage("pack://application:,,,/Graphics\\DeviceIcons\\Combined-Sounder-Detector.png") },
                { IconType.SounderBase, LoadImage("pack://application:,,,/Graphics\\DeviceIcons\\Sounder.png") },
                { IconType.DualIOUnit, LoadImage("pack://application:,,,/Graphics\\DeviceIcons\\Dual-IO-Unit.png") },
                { IconType.RemoteIndicator, LoadImage("pack://application:,,,/Graphics\\DeviceIcons\\Remote-Indicator.png") },
                { IconType.DoorController, LoadImage("pack://application:,,,/Graphics\\DeviceIcons\\Door-Control.png") },
            };
        }

        public static BitmapImage GetIcon(IconType type)
        {
            // The first call loads every icon; later calls return the same cached BitmapImage
            // instances, so all callers share them.
            if (IconDictionary == null)
                LoadIcons();

            return IconDictionary[type];
        }
    }
}
