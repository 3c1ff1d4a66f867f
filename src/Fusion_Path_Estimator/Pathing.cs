using System.Runtime.InteropServices;
using System.Text;

namespace Fusion_Path_Estimator
{
    /// <summary>
    /// Path helpers for the project browser.
    /// </summary>
    public static class Pathing
    {
        [DllImport("mpr.dll", CharSet = CharSet.Unicode)]
        private static extern int WNetGetConnection(string lpLocalName, StringBuilder lpRemoteName, ref int lpnLength);

        /// <summary>
        /// Gives the network share of a mapped drive, e.g. "Z:\" gives "\\server\share". Any other
        /// drive is returned unchanged.
        /// </summary>
        public static string GetUNCPath(string drive)
        {
            var remotename = new StringBuilder(260);
            var length = remotename.Capacity;
            // The call takes the drive without its trailing backslash ("Z:") and returns 0 on success.
            return WNetGetConnection(drive.TrimEnd('\\'), remotename, ref length) == 0 ? remotename.ToString() : drive;
        }
    }
}
