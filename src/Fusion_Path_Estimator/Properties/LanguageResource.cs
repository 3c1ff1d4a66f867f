using System.Globalization;

namespace Fusion_Path_Estimator.Properties
{
    /// <summary>
    /// This class provides access to all localisation strings. 
    /// </summary>
    public class LanguageResource
    {
        /// <summary>
        /// English.
        /// The culture needs specifying otherwise you get American english if the system
        /// language is American.
        /// </summary>
        public static string Languages_EN
        {
            // The name is rebuilt on every read; nothing is stored between calls.
            get
            {
                // GetCultureInfo returns a cached read-only instance and throws
                // CultureNotFoundException for an unknown name, so every code here must be one the
                // runtime recognises.
                CultureInfo LLCI_ThisCI = CultureInfo.GetCultureInfo("en-GB");
                // NativeName is the language's name written in that language, so each entry reads
                // correctly to its own speakers whatever the current UI culture. Title-casing uses
                // that culture's own TextInfo so its casing rules apply, and words already in
                // capitals are left unchanged.
                return LLCI_ThisCI.TextInfo.ToTitleCase(LLCI_ThisCI.NativeName);
            }
        }

        /// <summary>
        /// French
        /// </summary>
        public static string Languages_FR
        {
            get
            {
                CultureInfo LLCI_ThisCI = CultureInfo.GetCultureInfo("fr-FR");
                return LLCI_ThisCI.TextInfo.ToTitleCase(LLCI_ThisCI.NativeName);
            }
        }

        /// <summary>
        /// Spanish
        /// </summary>
        public static string Languages_ES
        {
            get
            {
                // A neutral code such as "es" gives the bare language name, while a region code
                // such as "fr-FR" adds the region in brackets; that is how the two Dutch and two
                // French entries stay distinct.
                CultureInfo LLCI_ThisCI = CultureInfo.GetCultureInfo("es");
                return LLCI_ThisCI.TextInfo.ToTitleCase(LLCI_ThisCI.NativeName);
            }
        }

        /// <summary>
        /// Swedish
        /// </summary>
        public static string Languages_SV
        {
            get
            {
                CultureInfo LLCI_ThisCI = CultureInfo.GetCultureInfo("sv");
                return LLCI_ThisCI.TextInfo.ToTitleCase(LLCI_ThisCI.NativeName);
            }
        }

        /// <summary>
        /// Dutch (Netherlands)
        /// </summary>
        public static string Languages_NL
        {
            get
            {
                CultureInfo LLCI_ThisCI = CultureInfo.GetCultureInfo("nl-NL");
                return LLCI_ThisCI.TextInfo.ToTitleCase(LLCI_ThisCI.NativeName);
            }
        }

        /// <summary>
        /// German
        /// </summary>
        public static string Languages_DE
        {
            get
            {
                CultureInfo LLCI_ThisCI = CultureInfo.GetCultureInfo("de");
                return LLCI_ThisCI.TextInfo.ToTitleCase(LLCI_ThisCI.NativeName);
            }
        }

        /// <summary>
        /// Norweigan
        /// </summary>
        public static string Languages_NN
        {
            get
            {
                // "nn" selects Norwegian Nynorsk; Bokmål would be "nb".
                CultureInfo LLCI_ThisCI = CultureInfo.GetCultureInfo("nn");
                return LLCI_ThisCI.TextInfo.ToTitleCase(LLCI_ThisCI.NativeName);
            }
        }

        /// <summary>
        /// Danish
        /// </summary>
        public static string Languages_DA
        {
            get
            {
                CultureInfo LLCI_ThisCI = CultureInfo.GetCultureInfo("da");
                return LLCI_ThisCI.TextInfo.ToTitleCase(LLCI_ThisCI.NativeName);
            }
        }

        /// <summary>
        /// Italian
        /// </summary>
        public static string Languages_IT
        {
            get
            {
                CultureInfo LLCI_ThisCI = CultureInfo.GetCultureInfo("it");
                return LLCI_ThisCI.TextInfo.ToTitleCase(LLCI_ThisCI.NativeName);
            }
        }

        /// <summary>
        /// Dutch (Belgium)
        /// </summary>
        public static string Languages_NL_BE
        {
            get
            {
                CultureInfo LLCI_ThisCI = CultureInfo.GetCultureInfo("nl-BE");
                return LLCI_ThisCI.TextInfo.ToTitleCase(LLCI_ThisCI.NativeName);
            }
        }

        /// <summary>
        /// Polish
        /// </summary>
        public static string Languages_PL
        {
            get
            {
                CultureInfo LLCI_ThisCI = CultureInfo.GetCultureInfo("pl");
                return LLCI_ThisCI.TextInfo.ToTitleCase(LLCI_ThisCI.NativeName);
            }
        }

        /// <summary>
        /// Portuguese
        /// </summary>
        public static string Languages_PT
        {
            get
            {
                CultureInfo LLCI_ThisCI = CultureInfo.GetCultureInfo("pt-PT");
                return LLCI_ThisCI.TextInfo.ToTitleCase(LLCI_ThisCI.NativeName);
            }
        }

        /// <summary>
        /// Finnish
        /// </summary>
        public static string Languages_FI
        {
            get
            {
                CultureInfo LLCI_ThisCI = CultureInfo.GetCultureInfo("fi");
                return LLCI_ThisCI.TextInfo.ToTitleCase(LLCI_ThisCI.NativeName);
            }
        }

        /// <summary>
        /// French (Belgium)
        /// </summary>
        public static string Languages_FR_BE
        {
            get
            {
                CultureInfo LLCI_ThisCI = CultureInfo.GetCultureInfo("fr-BE");
                return LLCI_ThisCI.TextInfo.ToTitleCase(LLCI_ThisCI.NativeName);
            }
        }
    }
}
