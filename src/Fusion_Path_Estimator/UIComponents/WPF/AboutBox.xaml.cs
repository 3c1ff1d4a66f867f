/*
 * Shows an about panel with the supplied version text, an OK button and a bundled image, and asks
 * the main window to display it as soon as it is constructed. Closing from the header bar or the
 * OK button goes back through the main window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;

namespace Fusion_Path_Estimator.UIComponents.WPF
{
    /// <summary>
    /// Interaction logic for AboutBox.xaml
    /// </summary>

    public partial class AboutBox : UserControl
    {
        public AboutBox(String Version)
        {
            InitializeComponent();
            HeaderBar.OnClose += HeaderBar_OnClose;
            OKButton.Content = Properties.Resources.MessageBox_Ok;
            OKButton.IsDefault = true;
            VersionNumber.Text = Version;
            var aImage = new System.Windows.Media.Imaging.BitmapImage();
            // Setting UriSource between BeginInit and EndInit makes the image load once, with its
            // final source.
            aImage.BeginInit();
            aImage.UriSource = new Uri("pack://application:,,,/Graphics/DeviceIcons/Fusion_About.png");
            aImage.EndInit();
            Image1.Source = aImage;
            MainWindow.TheMainWindow.RequestOpenNotification(this, null, true);
        }

        void HeaderBar_OnClose()
        {
            this.Close();
        }

        void OKButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Only asks the main window to remove this control.
        /// </summary>
        public void Close()
        {      
            MainWindow.TheMainWindow.RequestCloseNotification(this, null);
        }
    }
}
