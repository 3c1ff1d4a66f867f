using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Fusion_Path_Estimator
{
    /// <summary>
    /// Import the required Win32 Methods.
    /// http://www.pinvoke.net/default.aspx/Constants/VK.html
    /// </summary>
    internal class NativeMethods
    {
        /// <summary>
        /// Retrieves the status of all the virtual keys in a byte[] array
        /// </summary>
        /// <param name="lpKeyState">array that will hold the status of all the virtual keys</param>
        /// <returns>True if successfull. False on failure</returns>
        [DllImport("user32.dll")]
        public static extern Boolean GetKeyboardState(byte[] lpKeyState);

        /// <summary>
        /// http://msdn.microsoft.com/en-us/library/windows/desktop/ms646306(v=vs.85).aspx
        /// Translates (maps) a virtual-key code into a scan code or character value, 
        /// or translates a scan code into a virtual-key code.
        /// </summary>
        /// <param name="uCode">Virtual key to be translated</param>
        /// <param name="uMapType">Indentifies the translation to perform. <see cref="MapType"/> for values.</param>
        /// <returns>Either a scan code, a virtual-key code, or a character value, 
        /// depending on the value of uCode and uMapType.</returns>
        [DllImport("user32.dll")]
        public static extern uint MapVirtualKey(uint uCode, MapType uMapType);

        /// <summary>
        /// Translates the specified virtual-key code and keyboard state to the corresponding Unicode character or characters.
        /// http://msdn.microsoft.com/en-us/library/windows/desktop/ms646320(v=vs.85).aspx
        /// </summary>
        /// <param name="wVirtKey">[in] Specifies the virtual-key code to be translated.</param>
        /// <param name="wScanCode">[in] Specifies the hardware scan code of the key to be translated. 
        /// The high-order bit of this value is set if the key is up (not pressed).</param>
        /// <param name="lpKeyState">[in] Pointer to a 256-byte array that contains the current keyboard state. 
        /// Each element (byte) in the array contains the state of one key. 
        /// If the high-order bit of a byte is set, the key is down (pressed). 
        /// The low bit, if set, indicates that the key is toggled on. In this function, only the toggle bit of 
        /// the CAPS LOCK key is relevant. 
        /// The toggle state of the NUM LOCK and SCROLL LOCK keys is ignored.</param>
        /// <param name="pwszBuff">[out] Receives the translated Unicode character or characters.</param>
        /// <param name="cchBuff">[in] Specifies the maximum size, in characters, of the pwszBuff buffer.</param>
        /// <param name="wFlags">The function translates the code using the input language and physical 
        /// keyboard layout identified by the input locale identifier. 
        /// http://msdn.microsoft.com/en-us/library/windows/desktop/ms646306(v=vs.85).aspx </param>
        /// <returns>One of the indicated return values</returns>
        [DllImport("user32.dll")]
        public static extern int ToUnicode(
              uint wVirtKey,
              uint wScanCode,
              byte[]  lpKeyState,
          [Out, MarshalAs(UnmanagedType.LPWStr)]
              StringBuilder pwszBuff,
              int cchBuff,
              uint wFlags);

        /// <summary>
        /// http://msdn.microsoft.com/en-us/library/windows/desktop/ms646306(v=vs.85).aspx
        /// </summary>
        public enum MapType : uint
        {
            /// <summary>
            /// These values are passed unchanged as uMapType to MapVirtualKey, so they must match
            /// the Win32 constants. This one maps a virtual-key code to a scan code;
            /// ConvertKeyToChar uses it because ToUnicode takes both.
            /// </summary>
            MAPVK_VK_TO_VSC = 0x0,
            /// <summary>
            /// Maps a scan code to a virtual-key code without telling left and right keys apart.
            /// </summary>
            MAPVK_VSC_TO_VK = 0x1,
            /// <summary>
            /// Maps a virtual-key code to its unshifted character in the low-order word; a dead key
            /// sets the top bit.
            /// </summary>
            MAPVK_VK_TO_CHAR = 0x2,
            /// <summary>
            /// Maps a scan code to a virtual-key code and tells left and right keys apart.
            /// </summary>
            MAPVK_VSC_TO_VK_EX = 0x3,
        }
    }
}
