/*
 * Maps each value of an enum to a display text and builds a cached list of value/text pairs for
 * selection lists. A derived setting class fills the static Descriptions dictionary with resource
 * keys. Description then resolves a single value through the application's string resources, and
 * Choices resolves the whole set. When a key has no resource, Choices falls back to the language
 * resources or to the key text itself. The statics belong to each closed generic type, so every
 * enum gets its own dictionary and cached list, shared by all instances of that setting. GetChoice
 * and TheValueClass only find pairs after Choices has been read at least once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Globalization;

namespace CaldaTia
{
    /// <summary>
    /// Holds one enum value. EnumDef must be an enum type, because every number conversion below
    /// goes through Enum.Format, which throws for other types.
    /// </summary>
    public class BasicDescriptionLookup<EnumDef> : IEquatable<EnumDef>
    {
        //Used to figure out the string for devices etc
        protected EnumDef _Value;
        /// <summary>
        /// Maps each enum value to a resource key, or to literal text when no resource of that name
        /// exists; it must be assigned before Description or Choices is read.
        /// </summary>
        static Dictionary<EnumDef, string> _Descriptions;
        /// <summary>
        /// Cached result of the Choices getter; it stays null until the first read.
        /// </summary>
        static List<ValueClass> _Choices;

        public static Dictionary<EnumDef, string> Descriptions
        {
            get
            {
                return (_Descriptions);
            }
            set
            {
                BasicDescriptionLookup<EnumDef>._Descriptions = value;
            }
        }

        public static List<ValueClass> Choices
        {
            get
            {
                // Set when the cached texts no longer match what the resources return now, for
                // example after the UI culture has changed.
                bool DoCheck = false;
                if (_Choices != null)
                {
                    int Count = 0;
                    List<ValueClass> temp = new List<ValueClass>();
                    // Resolves every key again, in dictionary order, so the results can be
                    // compared with the cache.
                    foreach (var item in _Descriptions)
                    {
                        string TheDescription = Fusion_Path_Estimator.Properties.Resources.ResourceManager.GetString(item.Value);
                        // Enum.Format with "D" gives the underlying number as decimal text, so
                        // Feet becomes "1" and then the int 1.
                        temp.Add(new ValueClass(int.Parse(Enum.Format(typeof(EnumDef), item.Key, "D")), TheDescription));
                    }

                    Count = 0;
                    // Compares position by position and stops at the first difference, which
                    // forces the full rebuild below.
                    foreach (var item in _Choices)
                    {
                        if (temp[Count++].Description != item.Description)
                        {
                            DoCheck = true;
                            break;
                        }
                    }
                }

                if (DoCheck || _Choices == null)
                {
                    _Choices = new List<ValueClass>();

                    foreach (var item in _Descriptions)
                    {
                        // Entries with an empty key are left out of the list entirely.
                        if (item.Value != "")
                        {
                            // A resource found under the key wins; otherwise the key may name a
                            // text held in the separate language resource set.
                            string TheDescription = Fusion_Path_Estimator.Properties.Resources.ResourceManager.GetString(item.Value);
                            if (TheDescription != null)
                            {
                                _Choices.Add(new ValueClass(int.Parse(Enum.Format(typeof(EnumDef), item.Key, "D")), TheDescription));
                                continue;
                            }
                            switch (item.Value)
                            {
                                case "Languages_EN":
                                    _Choices.Add(new ValueClass(int.Parse(Enum.Format(typeof(EnumDef), item.Key, "D")), Fusion_Path_Estimator.Properties.LanguageResource.Languages_EN));
                                    continue;
                                case "Languages_FR":
                                    _Choices.Add(new ValueClass(int.Parse(Enum.Format(typeof(EnumDef), item.Key, "D")), Fusion_Path_Estimator.Properties.LanguageResource.Languages_FR));
                                    continue;
                                case "Languages_ES":
                                    _Choices.Add(new ValueClass(int.Parse(Enum.Format(typeof(EnumDef), item.Key, "D")), Fusion_Path_Estimator.Properties.LanguageResource.Languages_ES));
                                    continue;
                                case "Languages_SV":
                                    _Choices.Add(new ValueClass(int.Parse(Enum.Format(typeof(EnumDef), item.Key, "D")), Fusion_Path_Estimator.Properties.LanguageResource.Languages_SV));
                                    continue;
                                case "Languages_NL":
                                    _Choices.Add(new ValueClass(int.Parse(Enum.Format(typeof(EnumDef), item.Key, "D")), Fusion_Path_Estimator.Properties.LanguageResource.Languages_NL));
                                    continue;
                                case "Languages_DE":
                                    _Choices.Add(new ValueClass(int.Parse(Enum.Format(typeof(EnumDef), item.Key, "D")), Fusion_Path_Estimator.Properties.LanguageResource.Languages_DE));
                                    continue;
                                case "Languages_NN":
                                    _Choices.Add(new ValueClass(int.Parse(Enum.Format(typeof(EnumDef), item.Key, "D")), Fusion_Path_Estimator.Properties.LanguageResource.Languages_NN));
                                    continue;
                                case "Languages_DA":
                                    _Choices.Add(new ValueClass(int.Parse(Enum.Format(typeof(EnumDef), item.Key, "D")), Fusion_Path_Estimator.Properties.LanguageResource.Languages_DA));
                                    continue;
                                case "Languages_IT":
                                    _Choices.Add(new ValueClass(int.Parse(Enum.Format(typeof(EnumDef), item.Key, "D")), Fusion_Path_Estimator.Properties.LanguageResource.Languages_IT));
                                    continue;
                                case "Languages_NL_BE":
                                    _Choices.Add(new ValueClass(int.Parse(Enum.Format(typeof(EnumDef), item.Key, "D")), Fusion_Path_Estimator.Properties.LanguageResource.Languages_NL_BE));
                                    continue;
                                case "Languages_PL":
                                    _Choices.Add(new ValueClass(int.Parse(Enum.Format(typeof(EnumDef), item.Key, "D")), Fusion_Path_Estimator.Properties.LanguageResource.Languages_PL));
                                    continue;
                                case "Languages_PT":
                                    _Choices.Add(new ValueClass(int.Parse(Enum.Format(typeof(EnumDef), item.Key, "D")), Fusion_Path_Estimator.Properties.LanguageResource.Languages_PT));
                                    continue;
                                case "Languages_FI":
                                    _Choices.Add(new ValueClass(int.Parse(Enum.Format(typeof(EnumDef), item.Key, "D")), Fusion_Path_Estimator.Properties.LanguageResource.Languages_FI));
                                    continue;
                                case "Languages_FR_BE":
                                    _Choices.Add(new ValueClass(int.Parse(Enum.Format(typeof(EnumDef), item.Key, "D")), Fusion_Path_Estimator.Properties.LanguageResource.Languages_FR_BE));
                                    continue;
                                // Any other key with no resource is shown as written, so a key
                                // such as "No Device" appears verbatim when no resource has that
                                // name.
                                default:
                                    _Choices.Add(new ValueClass(int.Parse(Enum.Format(typeof(EnumDef), item.Key, "D")), item.Value));
                                    break;

                            }
                        }
                    }
                }
                return (_Choices);
            }

        }

        /// <summary>
        /// Finds the pair for an enum value. It returns null if Choices has never been read, and it
        /// throws if the value has no pair, as with a value whose key was empty.
        /// </summary>
        public static ValueClass GetChoice(EnumDef Val)
        {
            if (_Choices != null)
            {
                return (_Choices.Where<ValueClass>(choice => choice.Value == int.Parse(Enum.Format(typeof(EnumDef), Val, "D"))).ToArray())[0];
            }
            return null;
        }

        /// <summary>
        /// Returns the first pair whose text matches exactly. Choices must have been read first,
        /// and a text that is not in the list throws.
        /// </summary>
        public static ValueClass GetChoice(string description)
        {
            return (_Choices.Where<ValueClass>(choice => choice.Description == description).ToArray())[0];
        }

        /// <summary>
        /// True when the given enum value equals the held value.
        /// </summary>
        public bool Equals(EnumDef obj)
        {
            if (obj != null)
            {
                EnumDef Temp = (EnumDef)obj;
                return Temp.Equals(_Value);
            }

            return (false);
        }

        /// <summary>
        /// Pair for the held value; it is null until Choices has been read for this enum.
        /// </summary>
        public ValueClass TheValueClass
        {
            get
            {
                return (GetChoice(_Value));
            }

        }

        public BasicDescriptionLookup(EnumDef Val)
        {
            _Value = Val;
        }

        /// <summary>
        /// Leaves the value at the enum's default, which is zero.
        /// </summary>
        public BasicDescriptionLookup()
        {
        }

        /// <summary>
        /// Resolves the held value's key under the current UI culture. If no resource exists, the
        /// key text itself is returned, and a value missing from the dictionary gives null.
        /// </summary>
        public string Description
        {
            get
            {
                string TheDescription;

                Descriptions.TryGetValue(_Value, out TheDescription);

                if (TheDescription != null)
                {
                    TheDescription = Fusion_Path_Estimator.Properties.Resources.ResourceManager.GetString(TheDescription, CultureInfo.CurrentUICulture);
                    if (TheDescription == null)
                    {
                        // Reloads the raw key, because the failed resource lookup replaced it with
                        // null.
                        Descriptions.TryGetValue(_Value, out TheDescription);
                    }
                }

                return (TheDescription);
            }
        }

        public EnumDef Value
        {
            get
            {
                return (_Value);
            }
            set
            {
                _Value = value;
            }
        }

        /// <summary>
        /// Number/text pair used as a list item; the number is the enum member's underlying value.
        /// </summary>
        public class ValueClass
        {
            public int Value
            {
                get;
                set;
            }
            public string Description
            {
                get;
                set;
            }

            public ValueClass(int TheValue, string TheDescription)
            {
                Value = TheValue;
                Description = TheDescription;
            }

            /// <summary>
            /// Lets list controls show the text without setting a display path.
            /// </summary>
            public override string ToString()
            {
                return (Description);
            }
        }

    }
}
