/*
 * Builds a printable page by sizing the layout grid to the printer's printable area and adding one
 * formatted text block per report line, in list order.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Fusion_Path_Estimator
{
    /// <summary>
    /// Page for hard copy printing.
    /// </summary>
    public partial class ReportPage : Page
    {
        public ReportPage(List<PrintLine> TextToPrint, System.Windows.Controls.PrintDialog printer)
        {
            InitializeComponent();
            GridLayout.Width = printer.PrintableAreaWidth;
            GridLayout.Height = printer.PrintableAreaHeight;
            foreach (PrintLine PL in TextToPrint)
            {
                TextBlock NewLine = new TextBlock();
                NewLine.Margin = new Thickness(PL.Indent * 10, 0, 0, 0);
                NewLine.HorizontalAlignment = HorizontalAlignment.Left;
                NewLine.VerticalAlignment = VerticalAlignment.Top;
                NewLine.Height = 25;
                NewLine.Width = 800 - (PL.Indent * 10);
                NewLine.Text = PL.Text;
                NewLine.FontFamily = new FontFamily("Verdana");
                NewLine.FontSize = 14;
                if (PL.IsHeader)
                {
                    NewLine.FontWeight = FontWeights.Bold;
                }
                ReportLines.Children.Add(NewLine);
            }
        }
    }
}
