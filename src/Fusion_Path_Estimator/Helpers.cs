/*
 * Static WPF helpers launch the on-screen keyboard, store the screen size, search the visual tree,
 * append to a text error log, report the assembly version and build word-wrapped tooltips. The
 * three tooltip builders share one greedy wrapping loop that measures text with MeasureString
 * against a 280-wide tooltip. TELLERAException carries a ResultCode with optional message and
 * title, and converts implicitly to and from ResultCode and to ushort.
 */
using System;
using CaldaTia;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;


namespace Fusion_Path_Estimator
{
    public static class Helpers
    {
        public enum MessageType
        {
            CIEComms,
            WWOComms
        }

        /// <summary>
        /// OpenTabletKeyboard starts the executable at this path, so changing it changes which
        /// program opens.
        /// </summary>
        public static string soft_keyboard_path = "C:\\Program Files\\Common Files\\microsoft shared\\ink\\TabTip.exe";
        public static void OpenTabletKeyboard()
        {
            System.Diagnostics.Process.Start(soft_keyboard_path);
        }

        private const int ScreenExpectedWidth = 2560;
        private const int ScreenExpectedHeight = 1600;
        /// <summary>
        /// Filled only by SetActualScreenSize, which copies the width and height of a
        /// System.Drawing.Size.
        /// </summary>
        private static int ActualScreenWidth, ActualScreenHeight;
        public static void SetActualScreenSize(System.Drawing.Size TheSize)
        {
            ActualScreenWidth = TheSize.Width;
            ActualScreenHeight = TheSize.Height;
        }

        /// <summary>
        /// Lazy depth-first search that yields a matching child before any of its descendants, and
        /// still descends into children that do not match; a null root yields nothing.
        /// </summary>
        public static System.Collections.Generic.IEnumerable<T> FindVisualChildren<T>(System.Windows.DependencyObject depObj) where T : System.Windows.DependencyObject
        {
            if (depObj != null)
            {
                for (int i = 0; i < System.Windows.Media.VisualTreeHelper.GetChildrenCount(depObj); i++)
                {
                    System.Windows.DependencyObject child = System.Windows.Media.VisualTreeHelper.GetChild(depObj, i);
                    if (child != null && child is T)
                    {
                        yield return (T)child;
                    }

                    foreach (T childOfChild in FindVisualChildren<T>(child))
                    {
                        yield return childOfChild;
                    }
                }
            }
        }

        /// <summary>
        /// Appends a timestamp, the exception text, the message if it is not empty, and a blank
        /// separator line to ErrorLog.txt in the application base directory; any exception while
        /// writing is swallowed, so callers never see a logging failure.
        /// </summary>
        public static void WriteErrorLog(Exception e, string Message = "")
        {
            // Use a try block to catch IOExceptions, to 
            // handle the case of the file already being 
            // opened by another process. 
            try
            {
                using System.IO.StreamWriter sw = System.IO.File.AppendText(AppDomain.CurrentDomain.BaseDirectory + "ErrorLog.txt");
                sw.WriteLine(DateTime.Now.ToString());
                sw.WriteLine(e.ToString());
                if (Message != "")
                    sw.WriteLine(Message);
                sw.WriteLine();
                sw.Flush();
                sw.Close();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Same layout as the overload above, but it writes the given string in place of exception
        /// text and has no message line.
        /// </summary>
        public static void WriteErrorLog(string exception)
        {
            // Use a try block to catch IOExceptions, to 
            // handle the case of the file already being 
            // opened by another process. 
            try
            {
                using System.IO.StreamWriter sw = System.IO.File.AppendText(AppDomain.CurrentDomain.BaseDirectory + "ErrorLog.txt");
                sw.WriteLine(DateTime.Now.ToString());
                sw.WriteLine(exception);
                sw.WriteLine();
                sw.Flush();
                sw.Close();
            }
            catch (Exception)
            {
            }
        }

        public static string GetRunningVersion()
        {
            System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
            System.Reflection.AssemblyName assemblyName = assembly.GetName();
            return assemblyName.Version.ToString();
        }

        /// <summary>
        /// A null message leaves the image's existing tooltip untouched; the tooltip has a red text
        /// and border style.
        /// </summary>
        public static void RedToolTip(Image c, string m)
        {
            ToolTip RedTip = new ToolTip() { Background = Brushes.White, Foreground = Brushes.Red, BorderBrush = Brushes.Red, BorderThickness = new Thickness(4), Width = 280 };
            if (m != null)
            {
                string[] words = m.Split(' ');
                string single_line = "";
                string result = "";
                for (int i = 0; i < words.Length; i++)
                {
                    // A word joins the current line while the measured line width plus the word
                    // width stays under 265 (280 minus 15). Otherwise the line is closed with a
                    // newline and the word starts the next line. If the very first word is too
                    // wide, the result begins with an empty line.
                    if (MeasureString(single_line, RedTip).Width + MeasureString(words[i], RedTip).Width < RedTip.Width - 15)
                    {
                        single_line += words[i] + " ";
                    }
                    else
                    {
                        result += single_line + "\n";
                        single_line = words[i] + " ";
                    }

                    // The last word flushes the pending line, which keeps its trailing space.
                    if (words.Length == i + 1)
                        result = result + single_line;
                }
                RedTip.Content = result;
                c.ToolTip = RedTip;
            }
        }
        /// <summary>
        /// Unlike the Image overload there is no null check, so m must not be null.
        /// </summary>
        public static void RedToolTip(TextBox c, string m)
        {
            ToolTip RedTip = new ToolTip() { Background = Brushes.White, Foreground = Brushes.Red, BorderBrush = Brushes.Red, BorderThickness = new Thickness(4), Width = 280 };
            string[] words = m.Split(' ');
            string single_line = "";
            string result = "";
            for (int i = 0; i < words.Length; i++)
            {
                if (MeasureString(single_line, RedTip).Width + MeasureString(words[i], RedTip).Width < RedTip.Width - 15)
                {
                    single_line += words[i] + " ";
                }
                else
                {
                    result += single_line + "\n";
                    single_line = words[i] + " ";
                }

                if (words.Length == i + 1)
                    result = result + single_line;
            }
            RedTip.Content = result;
            c.ToolTip = RedTip;
        }

        /// <summary>
        /// Same wrapping as the red tooltips, but with black text and a 1-pixel black border.
        /// </summary>
        public static void RbToolTip(RadioButton rb, string m)
        {
            ToolTip TheTip = new ToolTip() { Background = Brushes.White, Foreground = Brushes.Black, BorderBrush = Brushes.Black, BorderThickness = new Thickness(1), Width = 280 };
            string[] words = m.Split(' ');
            string single_line = "";
            string result = "";
            for (int i = 0; i < words.Length; i++)
            {
                if (MeasureString(single_line, TheTip).Width + MeasureString(words[i], TheTip).Width < TheTip.Width - 15)
                {
                    single_line += words[i] + " ";
                }
                else
                {
                    result += single_line + "\n";
                    single_line = words[i] + " ";
                }

                if (words.Length == i + 1)
                    result = result + single_line;
            }
            TheTip.Content = result;
            rb.ToolTip = TheTip;
        }

        // function to measure the pixel width needed to display some text
        private static Size MeasureString(string candidate, ToolTip tt)
        {
            // Uses the tooltip's own font settings so the measurement matches the rendered text;
            // pixelsPerDip is fixed at 1.
            var formattedText = new FormattedText(candidate,
                                                System.Globalization.CultureInfo.CurrentUICulture,
                                                FlowDirection.LeftToRight,
                                                new Typeface(tt.FontFamily, tt.FontStyle, tt.FontWeight, tt.FontStretch),
                                                tt.FontSize,
                                                Brushes.Black, 1);
            formattedText.TextAlignment = TextAlignment.Left;
            formattedText.Trimming = TextTrimming.None;
            // Text wider than the tooltip wraps, so the reported width is that of the widest line.
            // It excludes trailing whitespace, so the space after each word is not counted.
            formattedText.MaxTextWidth = tt.Width;
            return new Size(Math.Ceiling(formattedText.Width), Math.Ceiling(formattedText.Height));
        }
    }

    /// <summary>
    /// Message and StackTrace are fields that hide the inherited Exception properties of the same
    /// names; reading them through an Exception-typed reference gives the base values instead.
    /// </summary>
    [Serializable()]
    public sealed class TELLERAException : System.SystemException
    {
        public ResultCode ErrorCode;
        public string StackTrace;
        public string Message;
        public string Title;

        /// <summary>
        /// Only the code is set; Message and Title stay null.
        /// </summary>
        public TELLERAException(ResultCode Code)
        {
            ErrorCode = Code;
        }

        /// <summary>
        /// Title defaults to an empty string when omitted.
        /// </summary>
        public TELLERAException(ResultCode Code, string InformationText, string title = "")
        {
            ErrorCode = Code;
            Message = InformationText;
            Title = title;
        }

        /// <summary>
        /// Lets a ResultCode be used where an TELLERAException is expected; the operator below converts
        /// the other way.
        /// </summary>
        public static implicit operator TELLERAException(ResultCode Code)
        {
            return new TELLERAException(Code);
        }

        /// <summary>
        /// Lets the exception be used where a ResultCode is expected; a null reference throws
        /// NullReferenceException.
        /// </summary>
        public static implicit operator ResultCode(TELLERAException Code)
        {
            return Code.ErrorCode;
        }

        /// <summary>
        /// Lets the exception be passed where a numeric ushort code is expected, by casting
        /// ErrorCode.
        /// </summary>
        public static implicit operator ushort(TELLERAException Code)
        {
            return (ushort)Code.ErrorCode;
        }
    }
}
