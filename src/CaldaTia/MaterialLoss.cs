/*
 * Holds a material name with its signal loss, built either directly or by parsing a "name|loss"
 * string into a display name and a value.
 */
using System;
using System.Globalization;

namespace CaldaTia
{
    public class MaterialLoss
    {
        private string _name;
        private double _loss;

        public string Name
        {
            get => _name;
            set
            {
                _name = value;
            }
        }

        public double Loss
        {
            get => _loss;
            set
            {
                _loss = value;
            }
        }

        public MaterialLoss(string name, double loss)
        {
            _name = name;
            _loss = loss;
        }

        /// <summary>
        /// Example: "Brick|6.5" gives name "Brick   -6.5dB" and loss 6.5; "Glass|0" gives "Glass"
        /// and 0; any other part count or unparsable number leaves the name empty and the loss 0.
        /// </summary>
        public MaterialLoss(string name)
        {
            var values = name.Split('|');
            // AllowDecimalPoint alone rejects signs, spaces and thousands separators, so
            // "Brick|-3" fails to parse.
            var styles = NumberStyles.AllowDecimalPoint;
            var culture = CultureInfo.CreateSpecificCulture("en-GB");

            this._name = "";
            this._loss = 0;

            if (values.Length == 2 && Double.TryParse(values[1], styles, culture, out var parsedValue))
            {
                if (parsedValue == 0)
                {
                    this._name = values[0];
                }
                else
                {
                    this._name = values[0] + "   -" + parsedValue.ToString("F1") + "dB";
                }
                this._loss = parsedValue;
            }
        }
    }
}
