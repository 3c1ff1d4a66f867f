using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Fusion_Path_Estimator
{
    /// <summary>
    /// Base of the level 3 menu panels: a horizontal strip whose buttons raise EventHandler with
    /// the MenuEvents of their menu item.
    /// </summary>
    public class MenuPanelLevel3Base : StackPanel
    {
        public delegate void ButtonClickDelegate(MenuStructure.MenuEvents TheEvent);
        public event ButtonClickDelegate EventHandler;

        public MenuPanelLevel3Base()
        {
            Orientation = Orientation.Horizontal;
        }

        protected void CallEventHandler(MenuStructure.MenuEvents TheEvent)
        {
            EventHandler?.Invoke(TheEvent);
        }
    }

    /// <summary>
    /// One TELLERAButton per menu item, showing the item's icon and text and holding its composed
    /// state images. A click raises EventHandler with the item's ClickedEvent.
    /// </summary>
    public class MenuPanelLevel3Standard : MenuPanelLevel3Base
    {
        public MenuPanelLevel3Standard(MenuStructure.TELLERAMenuItem[] Items)
        {
            foreach (MenuStructure.TELLERAMenuItem item in Items)
            {
                TELLERAButton button = new TELLERAButton();
                button.Colour = MenuStructure.GreyButtonColour;
                button.IconImage = item.Image;
                // Set after IconImage, whose setter clears GreyedOut.
                button.GreyedOut = !item.Enabled;
                button.ButtonText = item.Description;
                button.HighLiteImage = item.TheHighLiteButton;
                button.SelectedImage = item.TheSelectedButton;
                button.HighLitedSelectedImage = item.TheHighLitedSelectedButton;
                button.DepressedImage = item.TheDepressedButton;
                button.GreyedOutImage = item.TheGreyedOutButton;
                button.ClickedEvent = item.ClickedEvent;
                button.OnClick += (sender, e) => CallEventHandler(item.ClickedEvent);
                Children.Add(button);
            }
        }
    }

    /// <summary>
    /// The add-device bar. Besides a click, a button can be dragged onto an RLM tile: the drag
    /// carries "Event" (the item's MenuEvents) and "Object" (an Image of its icon), which the
    /// link-budget view and its RLM tiles read.
    /// </summary>
    public class MenuPanelLevel3AddDevices : MenuPanelLevel3Standard
    {
        /// <summary>
        /// Set by the link-budget view while an add-device drag is over its canvas.
        /// </summary>
        public Point DropPositionOnCanvas { get; set; }

        private Point DragStart;

        public MenuPanelLevel3AddDevices(MenuStructure.TELLERAMenuItem[] Items) : base(Items)
        {
            foreach (TELLERAButton button in Children)
            {
                button.PreviewMouseLeftButtonDown += (sender, e) => DragStart = e.GetPosition(this);
                button.MouseMove += Button_MouseMove;
            }
        }

        /// <summary>
        /// The drag starts only once the mouse has moved the system drag distance with the left
        /// button held, so a click with a little jitter stays a click.
        /// </summary>
        private void Button_MouseMove(object sender, MouseEventArgs e)
        {
            Vector moved = e.GetPosition(this) - DragStart;
            if (e.LeftButton == MouseButtonState.Pressed &&
                (Math.Abs(moved.X) > SystemParameters.MinimumHorizontalDragDistance || Math.Abs(moved.Y) > SystemParameters.MinimumVerticalDragDistance))
            {
                TELLERAButton button = (TELLERAButton)sender;
                DataObject data = new DataObject();
                data.SetData("Event", button.ClickedEvent);
                data.SetData("Object", new Image { Source = button.IconImage });
                DragDrop.DoDragDrop(button, data, DragDropEffects.Copy);
            }
        }
    }
}
