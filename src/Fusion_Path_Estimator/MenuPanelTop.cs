using System.Windows.Controls;

namespace Fusion_Path_Estimator
{
    /// <summary>
    /// A horizontal strip of TELLERAButton2 buttons in the top menu bar. GetButton creates the
    /// buttons as they are asked for, and a single click on one reports its index to ButtonClicked.
    /// </summary>
    public abstract class MenuPanelTop : StackPanel
    {
        public delegate void ButtonClickDelegate(int Index);

        public MenuPanelTop()
        {
            Orientation = Orientation.Horizontal;
        }

        /// <summary>
        /// Returns the button at Index, first adding buttons up to it when the strip is shorter.
        /// </summary>
        public TELLERAButton2 GetButton(int Index)
        {
            while (Children.Count <= Index)
            {
                TELLERAButton2 button = new TELLERAButton2();
                button.OnSingleClick += (sender, e) => ButtonClicked(Children.IndexOf(button));
                Children.Add(button);
            }
            return (TELLERAButton2)Children[Index];
        }

        protected abstract void ButtonClicked(int Index);
    }

    /// <summary>
    /// The File menu strip: a click on the i-th button raises FileMenuSelect(i).
    /// </summary>
    public class MenuPanelFile : MenuPanelTop
    {
        public event ButtonClickDelegate FileMenuSelect;

        protected override void ButtonClicked(int Index)
        {
            FileMenuSelect?.Invoke(Index);
        }
    }

    /// <summary>
    /// The Help strip: a click on the i-th button raises ScreenMenuSelect(i).
    /// </summary>
    public class MenuScreenSwitch : MenuPanelTop
    {
        public event ButtonClickDelegate ScreenMenuSelect;

        protected override void ButtonClicked(int Index)
        {
            ScreenMenuSelect?.Invoke(Index);
        }
    }
}
