/*
 * Wraps a meters-or-feet choice in a setting object. The object shares its description table
 * across instances, rejects undefined values and tracks combo-box selection.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using Fusion_Path_Estimator;

namespace CaldaTia
{
    public enum DistanceUnits
    {
        Meters = 0,
        Feet
    }

    public class DistanceUnitsSetting : BasicDescriptionLookup<DistanceUnits>
    {
        public DistanceUnitsSetting(DistanceUnits Val)
        {
            // The first construction fills the shared table; later constructions reuse it.
            if (Descriptions == null)
            {
                Descriptions = new Dictionary<DistanceUnits, string> {
                                                                  {DistanceUnits.Meters,"Units_Meters" },
                                                                  {DistanceUnits.Feet,"Units_Feet" },
                };
            }


            // Throws for any value other than Meters (0) and Feet (1).
            if (Enum.IsDefined(typeof(DistanceUnits), Val))
            {
                _Value = Val;
            }
            else
            {
                throw (new TELLERAException(ResultCode.ERROR_INVALID_OPTION));
            }
            _Value = Val;
        }

        public static implicit operator DistanceUnitsSetting(DistanceUnits Val)
        {
            return new DistanceUnitsSetting(Val);
        }

        /// <summary>
        /// Takes the first added item's number, 0 or 1, back as the unit; it does nothing when no
        /// item was added.
        /// </summary>
        public void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            if (e.AddedItems.Count > 0)
            {
                ValueClass NewValue = (ValueClass)e.AddedItems[0];

                //We have to check the first element is as well
                _Value = (DistanceUnits)NewValue.Value;
            }
        }

    }
}
