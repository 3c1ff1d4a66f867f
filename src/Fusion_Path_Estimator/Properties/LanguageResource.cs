/*
 * Produces the display name of each supported language by looking up a fixed culture name and
 * returning that culture's native name, title-cased by the same culture's text rules. Every
 * property computes its result afresh on each read and stores nothing; all follow the same
 * two-step pattern and differ only in the culture name passed in.
 */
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
            // Nothing is cached here, so each read repeats the lookup; GetCultureInfo itself hands
            // back a shared read-only instance for a given name.
            get
            {
                // A name the runtime does not recognise makes GetCultureInfo throw
                // CultureNotFoundException, so each culture string must be one the platform
                // supports.
                CultureInfo Culture = CultureInfo.GetCultureInfo("en-GB");
                // Casing follows the target culture's rules rather than the current culture's, so
                // the result does not change with the language the user has selected. ToTitleCase
                // raises the first letter of each word and leaves words written wholly in capitals
                // unchanged.
                return Culture.TextInfo.ToTitleCase(Culture.NativeName);
            }
        }

        /// <summary>
        /// French
        /// </summary>
        public static string Languages_FR
        {
            get
            {
                // A specific culture such as fr-FR yields a native name with its region in
                // brackets, whereas neutral names like es below yield the language alone.
                CultureInfo Culture = CultureInfo.GetCultureInfo("fr-FR");
                return Culture.TextInfo.ToTitleCase(Culture.NativeName);
            }
        }

        /// <summary>
        /// Spanish
        /// </summary>
        public static string Languages_ES
        {
            get
            {
                CultureInfo Culture = CultureInfo.GetCultureInfo("es");
                return Culture.TextInfo.ToTitleCase(Culture.NativeName);
            }
        }

        /// <summary>
        /// Swedish
        /// </summary>
        public static string Languages_SV
        {
            get
            {
                CultureInfo Culture = CultureInfo.GetCultureInfo("sv");
                return Culture.TextInfo.ToTitleCase(Culture.NativeName);
            }
        }

        /// <summary>
        /// Dutch (Netherlands)
        /// </summary>
        public static string Languages_NL
        {
            get
            {
                CultureInfo Culture = CultureInfo.GetCultureInfo("nl-NL");
                return Culture.TextInfo.ToTitleCase(Culture.NativeName);
            }
        }

        /// <summary>
        /// German
        /// </summary>
        public static string Languages_DE
        {
            get
            {
                CultureInfo Culture = CultureInfo.GetCultureInfo("de");
                return Culture.TextInfo.ToTitleCase(Culture.NativeName);
            }
        }

        /// <summary>
        /// Norweigan
        /// </summary>
        public static string Languages_NN
        {
            get
            {
                // The nn code is the Nynorsk variant, so the text returned is that variant's
                // native name rather than Bokmål's.
                CultureInfo Culture = CultureInfo.GetCultureInfo("nn");
                return Culture.TextInfo.ToTitleCase(Culture.NativeName);
            }
        }

        /// <summary>
        /// Danish
        /// </summary>
        public static string Languages_DA
        {
            get
            {
                CultureInfo Culture = CultureInfo.GetCultureInfo("da");
                return Culture.TextInfo.ToTitleCase(Culture.NativeName);
            }
        }

        /// <summary>
        /// Italian
        /// </summary>
        public static string Languages_IT
        {
            get
            {
                CultureInfo Culture = CultureInfo.GetCultureInfo("it");
                return Culture.TextInfo.ToTitleCase(Culture.NativeName);
            }
        }

        /// <summary>
        /// Dutch (Belgium)
        /// </summary>
        public static string Languages_NL_BE
        {
            get
            {
                // nl-BE shares its language with nl-NL, so the region part of each native name is
                // what tells the two Dutch entries apart.
                CultureInfo Culture = CultureInfo.GetCultureInfo("nl-BE");
                return Culture.TextInfo.ToTitleCase(Culture.NativeName);
            }
        }

        /// <summary>
        /// Polish
        /// </summary>
        public static string Languages_PL
        {
            get
            {
                CultureInfo Culture = CultureInfo.GetCultureInfo("pl");
                return Culture.TextInfo.ToTitleCase(Culture.NativeName);
            }
        }

        /// <summary>
        /// Portuguese
        /// </summary>
        public static string Languages_PT
        {
            get
            {
                CultureInfo Culture = CultureInfo.GetCultureInfo("pt-PT");
                return Culture.TextInfo.ToTitleCase(Culture.NativeName);
            }
        }

        /// <summary>
        /// Finnish
        /// </summary>
        public static string Languages_FI
        {
            get
            {
                CultureInfo Culture = CultureInfo.GetCultureInfo("fi");
                return Culture.TextInfo.ToTitleCase(Culture.NativeName);
            }
        }

        /// <summary>
        /// French (Belgium)
        /// </summary>
        public static string Languages_FR_BE
        {
            get
            {
                // As with the Dutch pair, only the region part of the native name separates this
                // entry from fr-FR.
                CultureInfo Culture = CultureInfo.GetCultureInfo("fr-BE");
                return Culture.TextInfo.ToTitleCase(Culture.NativeName);
            }
        }
    }
}
