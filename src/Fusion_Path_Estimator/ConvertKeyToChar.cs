/*
 * Turns a WPF Key into the character it would type under the current keyboard layout and live key
 * state. It converts the key to a Win32 virtual key, reads all 256 key states, maps the key to a
 * scan code and calls ToUnicode; a space is returned when nothing translates.
 */
using System.Windows.Input;

namespace Fusion_Path_Estimator
{
    public class ConvertKeyToChar
    {
        public static char GetCharFromKey(Key key)
        {
            char ch = ' ';
            int virtualKey = KeyInterop.VirtualKeyFromKey(key);
            byte[] keyboardState = new byte[256];
            NativeMethods.GetKeyboardState(keyboardState);

            uint scanCode = NativeMethods.MapVirtualKey((uint)virtualKey, NativeMethods.MapType.MAPVK_VK_TO_VSC);
            var stringBuilder = new System.Text.StringBuilder(2);

            int result = NativeMethods.ToUnicode((uint)virtualKey, scanCode, keyboardState, stringBuilder, stringBuilder.Capacity, 0);
            // ToUnicode returns -1 for a dead key, 0 when no character results, otherwise the
            // count written; only the first character is kept, so a two-character result yields
            // just its first.
            switch (result)
            {
                case -1:
                    break;
                case 0:
                    break;
                case 1:
                    {
                        ch = stringBuilder[0];
                        break;
                    }
                default:
                    {
                        ch = stringBuilder[0];
                        break;
                    }
            }
            return ch;
        }
    }
}
