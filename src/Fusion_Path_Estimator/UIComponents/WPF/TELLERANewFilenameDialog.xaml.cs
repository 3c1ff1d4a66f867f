using System;
using System.Windows;

namespace Fusion_Path_Estimator.UIComponents.WPF
{
    /// <summary>
    /// Asks for a file name. Interaction logic for TELLERANewFilenameDialog.xaml
    /// </summary>
    public partial class TELLERANewFilenameDialog : Window
    {
        public enum DialogButtons
        {
            OKCancel
        }

        /// <summary>
        /// None is never reported; every way of closing gives OK or Cancel.
        /// </summary>
        public enum NewFilenameDialogResult
        {
            None,
            OK,
            Cancel
        }

        public delegate void ResultDelegate(NewFilenameDialogResult Result, string NewFilename);

        private readonly ResultDelegate OnClick;

        /// <summary>
        /// Only OK sets this, so the header close, Cancel and any other close report Cancel.
        /// </summary>
        private NewFilenameDialogResult TheResult = NewFilenameDialogResult.Cancel;

        /// <summary>
        /// With AutoShow the constructor shows the dialog modally and returns only after On_Click
        /// has been called, so the caller can read the result on the next line.
        /// </summary>
        public TELLERANewFilenameDialog(string Text, DialogButtons Buttons, ResultDelegate On_Click, string DefaultFilename,
            string Heading, bool AutoShow)
        {
            InitializeComponent();

            // CenterOwner in the XAML places the dialog relative to this owner.
            Owner = MainWindow.TheMainWindow;
            OnClick = On_Click;

            TextArea.Text = Text;
            FilenameBox.Text = DefaultFilename ?? "";
            HeaderBar.TheTitle = Heading;
            HeaderBar.FontSize = 16;
            HeaderBar.OnClose += HeaderBar_OnClose;
            OKButton.Content = Properties.Resources.MessageBox_Ok;
            CancelButton.Content = Properties.Resources.MessageBox_Cancel;

            if (AutoShow)
                ShowDialog();
        }

        private void HeaderBar_OnClose()
        {
            Close();
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            TheResult = NewFilenameDialogResult.OK;
            Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Reports once, whichever way the dialog was closed, before ShowDialog returns.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            OnClick?.Invoke(TheResult, FilenameBox.Text);
        }
    }
}
