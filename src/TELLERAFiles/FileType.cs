/*
 * Describes the two file kinds the program handles, giving each one an extension and a localised
 * description. Both lookup tables are static and are filled by the first FileType constructed, so
 * every instance shares them.
 */
using System.Collections.Generic;

namespace TELLERAFiles
{
    /// <summary>
    /// ProjectData is 0 and ConfigurationData is 1.
    /// </summary>
    public enum FileTypes
    {
        ProjectData,
        ConfigurationData
    }

    /// <summary>
    /// Only a constructor sets the kind; nothing changes it afterwards.
    /// </summary>
    class FileType
    {
        protected FileTypes _Value;

        //This database sorts out the file types that can be used.
        static Dictionary<FileTypes, string> ExtensionDescription;
        static Dictionary<FileTypes, string> ExtensionText;

        private void Setup()
        {
            if (ExtensionText == null)
            {
                ExtensionText = new Dictionary<FileTypes, string>
                {
                    { FileTypes.ProjectData, ".FPP" },
                    { FileTypes.ConfigurationData, ".FPE" },
                };
            }
            // The descriptions are read from resources once, so they keep the culture that was
            // active at the first construction.
            if (ExtensionDescription == null)
            {
                ExtensionDescription = new Dictionary<FileTypes, string>
                {
                    //Because we are using a string resource we cannot make this static at the moment
                    { FileTypes.ProjectData, Fusion_Path_Estimator.Properties.Resources.FileType_ProjectData },
                    { FileTypes.ConfigurationData, Fusion_Path_Estimator.Properties.Resources.FileType_Connection_Data },
                };

            }
        }

        /// <summary>
        /// Keeps callers from creating an instance without a kind.
        /// </summary>
        private FileType()
        {
            Setup();
        }

        public FileType(FileTypes Value)
        {
            Setup();
            _Value = Value;
        }

        /// <summary>
        /// Localised text for the kind, or null if the kind has no entry.
        /// </summary>
        public string Description
        {
            get
            {
                string retVal;
                ExtensionDescription.TryGetValue(_Value, out retVal);
                return retVal;
            }
        }
        /// <summary>
        /// Extension including its leading dot, such as ".FPP" for ProjectData; null if the kind
        /// has no entry.
        /// </summary>
        public string Extension
        {
            get
            {
                string retVal;
                ExtensionText.TryGetValue(_Value, out retVal);
                return retVal;
            }
        }

        public FileTypes Value
        {
            get
            {
                return _Value;
            }
        }
    }
}
