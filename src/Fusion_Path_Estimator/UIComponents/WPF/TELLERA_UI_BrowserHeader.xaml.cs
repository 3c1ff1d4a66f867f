/*
 * Provides a list header with name and date sort toggles and a resizable pair of columns. Each
 * toggle is a plus/minus button pair with only one button visible at a time. Clicking the visible
 * button swaps the pair and raises SortByName or SortByDate with the new direction, and
 * SetSortTypeAndDirection sets the same state from code. A watcher on grid column 1's width
 * reports that column's share of columns 1 and 3, as a percentage, through OnWidthChanged.
 */
using System;
using System.Windows.Controls;
using System.Windows;

namespace Fusion_Path_Estimator.UIComponents.WPF
{
    /// <summary>
    ///     Interaction logic for TELLERA_UI_BrowserHeader.xaml
    /// </summary>
    public partial class TELLERA_UI_BrowserHeader : UserControl
    {
        public enum SortType
        {
            ByName,
            ByDate
        }

        public enum Direction
        {
            Ascending,
            Descending
        }

        public delegate void SortButtonDelegate(Direction direction);

        public delegate void WidthChangedDelegate(double width);

        /// <summary>
        /// Forces column 1 to 200 pixels before the watcher is attached to its Width property. From
        /// then on, every change to that column's width calls WidthChanged.
        /// </summary>
        public TELLERA_UI_BrowserHeader()
        {
            InitializeComponent();
            // Taken care of in the .xaml, but just to be safe
            HeaderGrid.ColumnDefinitions[1].Width = new GridLength(200);

            // Allows the slider to adjust columns 1 and 3 without going wild
            System.ComponentModel.DependencyPropertyDescriptor
                .FromProperty(ColumnDefinition.WidthProperty, typeof(ItemsControl))
                .AddValueChanged(HeaderGrid.ColumnDefinitions[1], WidthChanged);
        }

        // Raises an event if the column widths have changed
        void WidthChanged(object sender, EventArgs e)
        {
            // Example: column 1 at 200 and column 3 at 600 give 200 / 800 * 100 = 25. Only column
            // 1 is hooked, so the sender is that column. Any exception here is logged rather than
            // escaping the property-change callback.
            try
            {
                // Add the column widths, which will total 100%
                double total = HeaderGrid.ColumnDefinitions[1].ActualWidth +
                               HeaderGrid.ColumnDefinitions[3].ActualWidth;

                // Cast the sender to a column definition
                ColumnDefinition columntocheck = sender as ColumnDefinition;

                // This will get us the percentage corresponding to the width of the column
                OnWidthChanged?.Invoke(columntocheck.ActualWidth / total * 100.0);
            }
            catch (Exception e1)
            {
                Helpers.WriteErrorLog(e1, "");
            }
        }

        /// <summary>
        /// Receives the column-1 percentage computed in WidthChanged.
        /// </summary>
        public event WidthChangedDelegate OnWidthChanged;
        public event SortButtonDelegate SortByName;
        public event SortButtonDelegate SortByDate;


        /// <summary>
        /// Sets one toggle from code and raises the matching event, just as a click would.
        /// Ascending shows the plus button and hides the minus one, and descending does the
        /// reverse. Only the chosen toggle is touched, so the other toggle keeps its last state.
        /// </summary>
        public void SetSortTypeAndDirection(SortType type, Direction direction)
        {
            switch (type)
            {
                case SortType.ByName:
                    switch (direction)
                    {
                        case Direction.Ascending:
                            NameMinus.Visibility = Visibility.Hidden;
                            NamePlus.Visibility = Visibility.Visible;
                            SortByName?.Invoke(Direction.Ascending);
                            break;
                        case Direction.Descending:
                            NamePlus.Visibility = Visibility.Hidden;
                            NameMinus.Visibility = Visibility.Visible;
                            SortByName?.Invoke(Direction.Descending);
                            break;
                    }

                    break;
                case SortType.ByDate:
                    switch (direction)
                    {
                        case Direction.Ascending:
                            DateMinus.Visibility = Visibility.Hidden;
                            DatePlus.Visibility = Visibility.Visible;
                            SortByDate?.Invoke(Direction.Ascending);
                            break;
                        case Direction.Descending:
                            DatePlus.Visibility = Visibility.Hidden;
                            DateMinus.Visibility = Visibility.Visible;
                            SortByDate?.Invoke(Direction.Descending);
                            break;
                    }

                    break;
            }
        }

        #region MouseEventHandlers

        /// <summary>
        /// The visible plus button marks ascending order, so clicking it switches to descending:
        /// minus is shown and Descending is raised. The other three handlers mirror this for their
        /// own buttons.
        /// </summary>
        private void NamePlus_Click(object sender, RoutedEventArgs e)
        {
            NamePlus.Visibility = Visibility.Hidden;
            NameMinus.Visibility = Visibility.Visible;
            SortByName?.Invoke(Direction.Descending);
        }

        private void NameMinus_Click(object sender, RoutedEventArgs e)
        {
            NameMinus.Visibility = Visibility.Hidden;
            NamePlus.Visibility = Visibility.Visible;
            SortByName?.Invoke(Direction.Ascending);
        }

        private void DatePlus_Click(object sender, RoutedEventArgs e)
        {
            DatePlus.Visibility = Visibility.Hidden;
            DateMinus.Visibility = Visibility.Visible;
            SortByDate?.Invoke(Direction.Descending);
        }

        private void DateMinus_Click(object sender, RoutedEventArgs e)
        {
            DateMinus.Visibility = Visibility.Hidden;
            DatePlus.Visibility = Visibility.Visible;
            SortByDate?.Invoke(Direction.Ascending);
        }

        #endregion
    }
}
