/*
 * Code-behind for a small user control that only loads its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace TELLERA_Config_Tool.UIComponents.WPF
{
    /// <summary>
    /// Interaction logic for HelpHandle.xaml
    /// </summary>
    public partial class HelpHandle : UserControl
    {

        public HelpHandle()
        {
            InitializeComponent();
        }
        public delegate void OnDoubleClickDelegate();

    }
}
