/*
 * Header control whose XAML underline gets its horizontal endpoints from two write-only
 * properties.
 */
using System.Windows;
using System.Windows.Controls;

namespace Fusion_Path_Estimator.UIComponents.WPF
{
    public partial class PrintHeader : UserControl
    {
        public double LineStart { set => Underline.X1 = value; }
        /// <summary>
        /// The value becomes the underline's end X coordinate.
        /// </summary>
        public double LineWidth { set => Underline.X2 = value; }

        public PrintHeader()
        {
            InitializeComponent();
        }
    }
}
