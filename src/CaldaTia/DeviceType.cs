/*
 * Defines the device kinds, a setting object that wraps one of them, and two class-level
 * attributes that describe device classes. DeviceTypeSetting fills the shared description table on
 * its first construction and rejects undefined values. It then follows combo-box selection through
 * OnSelectionChanged. The attributes carry per-class metadata: a description, a default location
 * resolved from resources, and point counts.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Controls;
using Fusion_Path_Estimator;

namespace CaldaTia
{
    /// <summary>
    /// Numbered from 0 for None through 8 for DoorControl; these numbers become ValueClass.Value in
    /// the choice list.
    /// </summary>
    public enum DeviceTypeSettings
    {
        None = 0,
        RLM,
        Callpoint,
        DetectorBase,
        SounderDetectorBase,
        SounderBase,
        DualIOUnit,
        RemoteIndicator,
        DoorControl
    }

    public class DeviceTypeSetting : BasicDescriptionLookup<DeviceTypeSettings>
    {
        /// <summary>
        /// Fills the table only once; because it is static for this enum type, later instances
        /// reuse it.
        /// </summary>
        static void Setup()
        {
            if (Descriptions == null)
            {
                Descriptions = new Dictionary<DeviceTypeSettings, string> {
                                                                    {DeviceTypeSettings.None,"No Device" },
                                                                    {DeviceTypeSettings.RLM,"Device_RLM_Name" },
                                                                    {DeviceTypeSettings.Callpoint,"Device_Callpoint_Name" },
                                                                    {DeviceTypeSettings.DetectorBase,"Device_Detector_Name" },
                                                                    {DeviceTypeSettings.SounderDetectorBase,"Device_Combined_Name" },
                                                                    {DeviceTypeSettings.SounderBase,"Device_Sounder_Name" },
                                                                    {DeviceTypeSettings.DualIOUnit,"Device_IO_Unit_Name" },
                                                                    {DeviceTypeSettings.RemoteIndicator,"Device_RemoteIndicator_Name" },
                                                                    {DeviceTypeSettings.DoorControl,"Device_Door_Control_Name" },
                                                                  };

            }
        }
        public DeviceTypeSetting(DeviceTypeSettings Val)
        {
            Setup();

            // Rejects numbers cast to the enum that have no member, such as
            // (DeviceTypeSettings)42, with ERROR_INVALID_OPTION.
            if (Enum.IsDefined(typeof(DeviceTypeSettings), Val))
            {
                _Value = Val;
            }
            else
            {
                throw (new TELLERAException(ResultCode.ERROR_INVALID_OPTION));
            }

            _Value = Val;
        }

        /// <summary>
        /// Starts at None, whose entry is the literal text "No Device".
        /// </summary>
        public DeviceTypeSetting()
        {
            Setup();
            _Value = DeviceTypeSettings.None;
        }



        //Let the system automatically call this.
        public static implicit operator DeviceTypeSetting(DeviceTypeSettings Val)
        {
            // Lets a plain enum value be used where a setting is expected; undefined values still
            // throw through the constructor.
            return new DeviceTypeSetting(Val);
        }


        /// <summary>
        /// Handler for a combo box bound to Choices. It casts the first newly selected item to
        /// ValueClass and converts its number back to the enum. An event with no added item leaves
        /// the value unchanged.
        /// </summary>
        public void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            if (e.AddedItems.Count > 0)
            {
                ValueClass NewValue = (ValueClass)e.AddedItems[0];

                //We have to check the first element is as well
                _Value = (DeviceTypeSettings)NewValue.Value;
            }
        }
    }

    /// <summary>
    /// Placed on device classes to describe them; the constructor runs when the attribute is
    /// fetched by reflection.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class TELLERADeviceAttribute : System.Attribute
    {
        public string Description
        {
            get;
            set;
        }
        public string DefaultLocation
        {
            get;
            set;
        }

        public uint NumberOfPoints
        {
            get;
            set;
        }

        public TELLERADeviceAttribute(string _Description, string _DefaultLocation, uint _NumberOfPoints)
        {
            Description = _Description;
            // Only the location is looked up as a resource name, and an unknown name yields null.
            // Description is stored exactly as given.
            DefaultLocation = Fusion_Path_Estimator.Properties.Resources.ResourceManager.GetString(_DefaultLocation);
            NumberOfPoints = _NumberOfPoints;
        }
    }

    /// <summary>
    /// Placed on classes to state a point count and nothing else.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class EMSIOAttribute : System.Attribute
    {
        public uint NumberOfPoints
        {
            get;
            set;
        }
        public EMSIOAttribute(uint _NumberOfPoints)
        {
            NumberOfPoints = _NumberOfPoints;
        }
    }
}
