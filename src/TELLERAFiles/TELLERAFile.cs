/*
 * Holds the file kind of a file and builds the filter string used by open and save dialogs.
 */
using System;

namespace TELLERAFiles
{
    class TELLERAFile
    {
        public FileType Type;

        public TELLERAFile(FileType RequiredType)
        {
            // Stores its own FileType for the same kind rather than keeping the caller's object.
            Type = new FileType(RequiredType.Value);
        }

        private void Create(string Filename)
        {

        }


        private void Open(string Filename)
        {

        }

        private void Close()
        {

        }

        /// <summary>
        /// Builds "text(*ext)|*ext" pairs joined by "|" and ends with an all-files pair. One
        /// ProjectData type gives "&lt;description&gt;(*.FPP)|*.FPP|All files (*.*)|*.*", and an
        /// empty array gives only the all-files pair.
        /// </summary>
        public string CreateDialogFilter(FileType[] Types)
        {
            string retval = "";

            foreach (FileType type in Types)
            {
                if (retval.Length > 0)
                {
                    retval += "|";
                }
                retval += type.Description + "(*" + type.Extension + ")|*" + type.Extension;
            }
            retval += (retval.Length > 0 ? "|" : "") + "All files (*.*)|*.*";

            return retval;
        }
    }
}
