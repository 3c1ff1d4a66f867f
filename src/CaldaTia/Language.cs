/*
 * Lists the selectable interface languages and wraps one of them in a setting object whose shared
 * table maps each language to a Languages_ resource key. SupportedLanguage bundles such a setting
 * with a description and a phase number. It marks itself invalid when it is built without data or
 * when building fails.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using Fusion_Path_Estimator;

namespace CaldaTia
{
    /// <summary>
    /// No explicit numbers are given, so EN is 0 and FR_BE is 11.
    /// </summary>
    public enum Languages
    {
        EN,
        ES,
        SV,
        NL,
        DE,
        NN,
        DA,
        IT,
        PL,
        PT,
        FI,
        FR_BE
    }

    public class LanguageSetting : BasicDescriptionLookup<Languages>
    {
        public LanguageSetting(Languages Val)
        {
            if (Descriptions == null)
            {
                // Choices looks these keys up in the language resources when the main resources
                // lack them.
                Descriptions = new Dictionary<Languages, string>
                {
                    {Languages.EN,"Languages_EN" },
                    {Languages.ES,"Languages_ES" },
                    {Languages.SV,"Languages_SV" },
                    {Languages.NL,"Languages_NL" },
                    {Languages.DE,"Languages_DE" },
                    {Languages.NN,"Languages_NN" },
                    {Languages.DA,"Languages_DA" },
                    {Languages.IT,"Languages_IT" },
                    {Languages.PL,"Languages_PL" },
                    {Languages.PT,"Languages_PT" },
                    {Languages.FI,"Languages_FI" },
                    {Languages.FR_BE,"Languages_FR_BE" },
                };
            }



            // Unlike the other settings, no exception is raised here, so an undefined value is
            // kept as given.
            if (Enum.IsDefined(typeof(Languages), Val))
            {
                _Value = Val;
            }
            _Value = Val;
        }

        public static implicit operator LanguageSetting(Languages Val)
        {
            return new LanguageSetting(Val);
        }
    }

    public class SupportedLanguage
    {
        public LanguageSetting Language;
        public string Description;
        public bool IsValid;
        public int Phase;

        /// <summary>
        /// Empty instance, marked invalid until it is filled.
        /// </summary>
        public SupportedLanguage()
        {
            IsValid = false;
        }

        public SupportedLanguage(Languages _language, int _phase, string _description)
        {
            try
            {
                // The implicit conversion builds a LanguageSetting here, which fills the shared
                // table on first use.
                Language = _language;
                Description = _description;
                Phase = _phase;
                IsValid = true;
            }
            catch (Exception ex)
            {
                // Any failure is logged and leaves the object flagged invalid instead of
                // propagating.
                Helpers.WriteErrorLog(ex, "(SupportedLanguage)");
                IsValid = false;
            }
        }
    }
}
