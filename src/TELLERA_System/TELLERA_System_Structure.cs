/*
 * Models the zones of a system: a static registry of Zone objects and the Zone type itself.
 * Constructing ZoneList replaces the registry with zones numbered from 0, where zone 0 stands for
 * "not zoned". The static accessors then filter that registry by the system's zone limit. Zones
 * can only be created through the registry, because their constructor is private and reached by
 * reflection. Each zone keeps a length-limited name and raises an event when the name is set. It
 * also moves a device into itself from a combo box and writes or reads its name as XML.
 */
using System;
using CaldaTia;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using System.Xml;
using Fusion_Path_Estimator;

namespace TELLERA_System
{
    namespace TELLERA_System_Structure
    {
        /// <summary>
        /// The list and the limit are static, so the most recently constructed ZoneList serves all
        /// callers until Dispose is called.
        /// </summary>
        public class ZoneList
        {
            static List<Zone> _ZoneList;
            static int SystemZoneCount;

            public enum ZoneNumber
            {
                ZONE_0,
                ZONE_1
            }
            public ZoneList(int ZoneCount, int SystemZoneLimit)
            {
                _ZoneList = new List<Zone>();
                SystemZoneCount = SystemZoneLimit;
                // Finds the private Zone(uint) constructor, which code outside Zone cannot call
                // directly.
                System.Reflection.ConstructorInfo zoneConstructor = typeof(Zone).GetConstructor(
                    System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic,
                                                                null, new Type[] { typeof(uint) }, null);

                // The bound is inclusive, so ZoneCount 4 gives five zones with IDs 0 to 4; a
                // negative count gives none.
                for (uint i = 0; i <= ZoneCount; i++)
                {
                    // An ID above 128 makes the ID setter throw, and reflection reports that
                    // exception wrapped in a TargetInvocationException.
                    Zone Temp = (Zone)zoneConstructor.Invoke(new object[] { i });
                    _ZoneList.Add(Temp);
                }
            }

            /// <summary>
            /// Zones up to the system limit, zone 0 included; with 10 zones built and a limit of 5,
            /// this returns IDs 0 to 5. A new list is made on each read.
            /// </summary>
            public static List<Zone> DefaultZoneList
            {
                get
                {
                    return (_ZoneList.Where(Zone => Zone.ID <= SystemZoneCount).ToList());
                }
            }

            public static List<Zone> AvailableZones
            {
                get
                {
                    return (_ZoneList.Where(Zone => Zone.ID <= SystemZoneCount).ToList());
                }
            }

            /// <summary>
            /// Returns null when no zone has that ID.
            /// </summary>
            public static Zone ParticularZone(uint ID)
            {
                return _ZoneList.Where(Zone => Zone.ID == ID).FirstOrDefault();
            }

            /// <summary>
            /// Uses the same limit but leaves out zone 0, so the example above gives IDs 1 to 5.
            /// </summary>
            public static Collection<Zone> ListOnlyEditable()
            {
                int LimitValue = SystemZoneCount;

                return (new Collection<Zone>(_ZoneList.Where(Zone => Zone.ID <= LimitValue && Zone.ID != 0).ToList()));
            }
            /// <summary>
            /// Afterwards, every static accessor throws until a new ZoneList is constructed.
            /// </summary>
            public static void Dispose()
            {
                _ZoneList.Clear();
                _ZoneList = null;
            }
        }

        public class Zone
        {
            /// <summary>
            /// Longest name that is stored; longer input is cut to this length.
            /// </summary>
            public const uint MaxNameLength = 16;
            /// <summary>
            /// Highest allowed ID, so IDs 0 to 128 are valid.
            /// </summary>
            public const int MAXIMUM_POSSIBLE_ZONES = 128;


            uint _id;

            string _ZoneName;
            string _ToolTipText;
            public string ToolTipText
            {
                get
                {
                    return _ToolTipText;
                }
                set
                {
                    _ToolTipText = value;
                }
            }

            public string ZoneName
            {
                get
                {
                    return _ZoneName;
                }
                set
                {
                    // Cuts the name to 16 characters and then drops trailing spaces, so "Ground
                    // floor east wing" becomes "Ground floor eas". The event fires on every set,
                    // whether or not the name changed, and a null value throws.
                    if (value.Length <= MaxNameLength)
                    {
                        _ZoneName = value.ToString().TrimEnd(' ');
                    }
                    else
                    {
                        _ZoneName = value.Substring(0, (int)MaxNameLength).TrimEnd(' ');
                    }
                    ZoneNameChangedEvent?.Invoke(this);
                }

            }

            public string ShortName
            {
                get
                {
                    // Zone 3 gives "F3".
                    return "F" + ID.ToString();
                }
            }

            public static Zone GetZone(string shortname)
            {
                // Searches only the zones within the system limit, so the short name of a higher
                // zone returns null.
                return (from zn in ZoneList.AvailableZones.Cast<Zone>() where zn.ShortName == shortname select zn).FirstOrDefault();
            }

            public uint ID
            {
                get
                {
                    return _id;
                }
                // Private, so an ID is fixed once the constructor has set it.
                private set
                {
                    if (value <= MAXIMUM_POSSIBLE_ZONES)
                    {
                        _id = value;
                    }
                    else
                    {
                        throw (new TELLERAException(ResultCode.ERROR_RANGE));
                    }
                }
            }

            public delegate void ZoneNameChangedDelegate(Zone TheZone);
            public event ZoneNameChangedDelegate ZoneNameChangedEvent;



            /// <summary>
            /// Writes the name field directly, so construction neither truncates the name nor
            /// raises the event.
            /// </summary>
            private Zone(uint ZoneID)
            {
                ID = ZoneID;
                if (ZoneID == 0)
                {
                    _ZoneName = Fusion_Path_Estimator.Properties.Resources.Zone_NotZoned;
                    return;
                }
                // Names the zone from the Zone_Zone resource text, a space and the ID.
                _ZoneName = Fusion_Path_Estimator.Properties.Resources.Zone_Zone + " " + ID.ToString();
            }

            /// <summary>
            /// For a combo box whose DataContext is a device, moves that device into the newly
            /// selected zone. Other senders or contexts are ignored.
            /// </summary>
            public void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
            {

                if (e.AddedItems.Count > 0)
                {
                    Zone NewValue = (Zone)e.AddedItems[0];
                    ComboBox theCombobox = sender as ComboBox;

                    if (theCombobox != null)
                    {
                        CaldaTia.TELLERABasicDevice TheDevice = theCombobox.DataContext as CaldaTia.TELLERABasicDevice;
                        if (TheDevice != null)
                        {
                            TheDevice.InZoneID = NewValue;
                        }
                    }
                }
            }
            public override string ToString()
            {
                return _ZoneName.ToString();
            }

            /// <summary>
            /// Writes one empty element, such as &lt;Zone ID="3" Name="..."/&gt;, in the form that
            /// ImportDetailsFromXML reads back.
            /// </summary>
            public void WriteXMLDetails(XmlTextWriter XMLOutput)
            {

                XMLOutput.WriteStartElement("Zone");
                XMLOutput.WriteAttributeString("ID", ID.ToString());
                XMLOutput.WriteAttributeString("Name", _ZoneName.ToString());


                XMLOutput.WriteEndElement();
            }

            /// <summary>
            /// Reads only the Name attribute of the current element, so the reader must already be
            /// positioned on this zone's element. The ID is not checked, the name is not cut to 16
            /// characters and no change event is raised. A missing attribute keeps the current
            /// name.
            /// </summary>
            public virtual void ImportDetailsFromXML(XmlTextReader XMLInput)
            {
                string attrTemp;

                attrTemp = XMLInput.GetAttribute("Name");
                if (attrTemp != null)
                {
                    _ZoneName = attrTemp;
                }
            }
        }
    }
}
