using TELLERA_System;
using System.Windows;

namespace CaldaTia
{
    /// <summary>
    /// Holds one location text per point. The count comes from the TELLERADevice attribute on the
    /// concrete type.
    /// </summary>
    public class BasicPointElements : DependencyObject
    {
        private uint _NumberOfPoints;

        public string[] LocationTexts;
        public uint MaxLocationTextLength { get => _MaxLocationTextLength; }   //in byte.

        private readonly uint _MaxLocationTextLength = 40;   	//in byte.

        /// <summary>
        /// Setting the count replaces the array, so any existing texts are discarded.
        /// </summary>
        private uint NumberOfPoints
        {
            set
            {            
                this.LocationTexts = new string[value];
                _NumberOfPoints = value;
            }
        }

        /// <summary>
        /// Only the first custom attribute is checked. If it is not exactly TELLERADeviceAttribute, the
        /// count is never set and LocationTexts stays null.
        /// </summary>
        public BasicPointElements() 
        {
            object obj = GetAttributes();

            // A type with no attributes gets an empty array.
            if(obj == null)
            {
                NumberOfPoints = 0;
            }
            else
            {
                if (obj.GetType() == typeof(TELLERADeviceAttribute))
                {
                    TELLERADeviceAttribute attributes = (TELLERADeviceAttribute)GetAttributes();
                    if (attributes == null)
                    {
                        NumberOfPoints = 1;
                    }
                    else
                    {
                        NumberOfPoints = attributes.NumberOfPoints;
                    }

                }
            }
        }
        
        protected object GetAttributes()
        {
            object[] attr = this.GetType().GetCustomAttributes(true);
            if (attr != null)
            {
                if (attr.Length == 0)
                {
                    return null;
                }
                else
                {
                    return attr[0];
                }

            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// The target array is rebuilt to the source size first, so every copied index fits. The
        /// strings themselves are shared.
        /// </summary>
        protected void CopyInto(BasicPointElements TargetClass)
        {
            TargetClass.NumberOfPoints = this._NumberOfPoints;

            for (uint i = 0; i < this.LocationTexts.Length; i++ )
            {
                TargetClass.LocationTexts[i] = this.LocationTexts[i];
            }
        }

    }
}
