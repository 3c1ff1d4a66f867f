/*
 * Loads the supported languages once, when the manager is constructed, from an XML settings file
 * in the Resources folder beside the executing assembly. Each LANG node's Phase, Language and
 * Description attributes become a SupportedLanguage in the public LanguageList. A missing
 * attribute falls back to 0, English or an empty string. Only entries whose IsValid is true are
 * kept. Any exception while opening or reading is logged, and the list keeps whatever was added
 * before the failure.
 */
using Fusion_Path_Estimator;
using System;
using System.Collections.Generic;
using System.Xml;
using System.Reflection;
using System.IO;


namespace CaldaTia
{
    public class SKUManager
    {
        /// <summary>
        /// Filled only by the constructor, and stays empty if the settings file is absent or cannot
        /// be read.
        /// </summary>
        public List<SupportedLanguage> LanguageList = new List<SupportedLanguage>();
        public SKUManager()
        {
            LoadSKUNumberlist();
        }




        private void LoadSKUNumberlist()
        {

            String name;
            // The path is built from the assembly's folder, not the working directory, and uses a
            // backslash separator.
            string SKUFile = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + @"\Resources\SKUSettings.xml";



            try
            {

                using XmlTextReader xmlAttrib = new(SKUFile);
                // With no resolver, the reader does not fetch external resources such as DTDs that
                // the file refers to.
                xmlAttrib.XmlResolver = null;

                while( xmlAttrib.Read())
                {
                    if (xmlAttrib.Name == "LANG")
                    {
                        int phase = 0;
                        String theDescription = "";
                        Languages theLanguage = Languages.EN;
                        
                        
                        name = xmlAttrib.GetAttribute("Phase");
                        if (name != null)
                        {
                            // A failed parse leaves phase at 0, so Phase="x" gives phase 0.
                            int.TryParse(name, out phase);
                        }
                        
                        
                        name = xmlAttrib.GetAttribute("Language");
                        if (name != null)
                        {
                            // Codes are matched case-sensitively. "FR" and "FR_BE" both map to
                            // FR_BE, and "NL" and "NL_BE" both map to NL. An unlisted code such as
                            // "en" falls to the default and becomes EN.
                            switch (name)
                            {
                                case "EN":
                                    theLanguage = Languages.EN; break;
                                case "FR":
                                    theLanguage = Languages.FR_BE; break;
                                case "ES":
                                    theLanguage = Languages.ES; break;
                                case "SV":
                                    theLanguage = Languages.SV; break;
                                case "NL":
                                    theLanguage = Languages.NL; break;
                                case "DE":
                                    theLanguage = Languages.DE; break;
                                case "NN":
                                    theLanguage = Languages.NN; break;
                                case "DA":
                                    theLanguage = Languages.DA; break;
                                case "IT":
                                    theLanguage = Languages.IT; break;
                                case "NL_BE":
                                    theLanguage = Languages.NL; break;
                                case "PL":
                                    theLanguage = Languages.PL; break;
                                case "PT":
                                    theLanguage = Languages.PT; break;
                                case "FI":
                                    theLanguage = Languages.FI; break;
                                case "FR_BE":
                                    theLanguage = Languages.FR_BE; break;
                                default:
                                    theLanguage = Languages.EN;break;
                            }
                        }
                        name = xmlAttrib.GetAttribute("Description");
                        if (name != null)
                        {
                            theDescription = name;

                        }
                        //create a new language and add it to the list

                            SupportedLanguage sl = new(theLanguage, phase, theDescription);
                            if (sl != null)
                            {
                                // Entries that fail SupportedLanguage's own validity check are
                                // dropped without any log entry.
                                if (sl.IsValid == true)
                                {
                                    LanguageList.Add(sl);
                                }
                               
                            }
                    }
                    
                    
                }
                xmlAttrib.Close();


            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown, so the constructor still returns, with
                // a partial or empty list.
                Helpers.WriteErrorLog(ex, "");
            }
        }



        



    }
}
