/*
 * Wraps a signal-strength state in a setting object. The object has a shared resource-key table, a
 * check that rejects undefined values and a handler that follows combo-box selection.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using Fusion_Path_Estimator;

namespace CaldaTia
{
    /// <summary>
    /// Numbered from 0 for Invalid up to 4 for GoodSignal.
    /// </summary>
    public enum SignalSetting
    {
        Invalid,
        Unknown,
        Offline,
        LowSignal,
        GoodSignal
    }

    public class SignalState : BasicDescriptionLookup<SignalSetting>
    {
        public SignalState(SignalSetting Val)
        {
            // Only the first instance fills the table; later instances reuse it.
            if (Descriptions == null)
            {
                Descriptions = new Dictionary<SignalSetting, string> {
                                                                  {SignalSetting.Invalid,"SignalStrength_Invalid" },
                                                                  {SignalSetting.Unknown,"SignalStrength_Unknown" },
                                                                  {SignalSetting.Offline,"SignalStrength_Offline" },
                                                                  {SignalSetting.LowSignal,"SignalStrength_Low" },
                                                                  {SignalSetting.GoodSignal,"SignalStrength_Good" },
                                                                };
            }


            // Numbers without a matching member throw a TELLERAException with
            // ERROR_INVALID_OPTION.
            if (Enum.IsDefined(typeof(SignalSetting), Val))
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
        /// Lets an enum value be assigned directly to a SignalState variable.
        /// </summary>
        public static implicit operator SignalState(SignalSetting Val)
        {
            return new SignalState(Val);
        }

        /// <summary>
        /// Copies the number of the first added ValueClass back as the state, so 3 becomes
        /// LowSignal; an event with no added item changes nothing.
        /// </summary>
        public void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            if (e.AddedItems.Count > 0)
            {
                ValueClass NewValue = (ValueClass)e.AddedItems[0];

                //We have to check the first element is as well
                _Value = (SignalSetting)NewValue.Value;
            }
        }


    }
}
