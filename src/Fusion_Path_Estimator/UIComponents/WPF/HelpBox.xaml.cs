/*
 * Shows a help page from the "Help Files" folder beside the running executable in an embedded
 * browser, building a file URI from that folder and a caller-given name. With AutoShow, the window
 * becomes a modal child of the main window; failures are logged and reported in a message box.
 */
using System;
using Fusion_Path_Estimator.Properties;
using System.Diagnostics;
using System.IO;
using System.Windows;

namespace Fusion_Path_Estimator.UIComponents.WPF
{
    public partial class HelpBox : Window
    {
        public HelpBox()
        {
            InitializeComponent();
        }

        /// <summary>
        /// helpurl is appended after the help folder, so "Intro Page.html" becomes
        /// ".../Help%20Files/Intro%20Page.html".
        /// </summary>
        public HelpBox(string helpurl, bool AutoShow = false)
        {
            InitializeComponent();
            OKButton.Content = Properties.Resources.MessageBox_Ok;
            OKButton.IsDefault = true;

            //deal with stuff in path
            var location = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);
            // Forward slashes and %20 make the directory usable inside a file URI.
            location = location.Replace("\\", "/");
            location = location.Replace(" ", "%20");
            var path = "file:///" + location + "/Help%20Files/";
            try
            {
                path += helpurl;
                //help files don't like spaces
                path = path.Replace(" ", "%20");
                var uri = new Uri(path, UriKind.RelativeOrAbsolute);
                if (uri.IsAbsoluteUri)
                {
                    HelpBrowser.Navigate(uri);
                    HelpBrowser.Visibility = Visibility.Visible;
                    if (AutoShow)
                    {
                        Owner = MainWindow.TheMainWindow;
                        // ShowDialog blocks this constructor until the window closes.
                        ShowDialog();
                    }
                }
            }
            catch (Exception e)
            {
                Helpers.WriteErrorLog(e,"");
                // Shows the exception text and the attempted path, joined by "|".
                new TELLERAMessageBox(e.Message + "|" + path, TELLERAMessageBox.MessageBoxButtons.OK, "Help File Not Found");
            }
        }

        private void HeaderBar_OnClose()
        {
            Close();
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
