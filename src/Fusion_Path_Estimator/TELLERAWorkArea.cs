using System;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Fusion_Path_Estimator
{
    /// <summary>
    /// Interface for implementing the 'content' workarea in the MDI window.
    /// Note that an TELLERAWorkArea subclass will receive events from Ctrl-W (disconnect) and Esc (escape)
    /// </summary>
    public class TELLERAWorkArea : UserControl
    {
        #region "Delegates"
        // this is the delegate signature for the OnMenuEvent event.  Must returns void and have one parameter of type MenuEvents
        public delegate void ChangePageDelegate();
        public delegate void MenuDelegate(MenuStructure.MenuEvents TheEvent);
        public delegate void RefreshViewDelegate();

        /// <summary>
        /// Subclasses must raise this event when a menu event occurs.
        /// TELLERAMainWindow will register its MenuHandler for the event
        /// </summary>
        public virtual event MenuDelegate? OnMenuEvent;
        /// <summary>
        /// Subclasses must raise this event to have TELLERAMainWindow take the page forward (typically because the page has been 'accepted")
        /// </summary>
        public event ChangePageDelegate? OnPageForwardEvent;

        /// <summary>
        /// Subclasses must raise this event to have TELLERAMainWindow take the page backward ("rejected")
        /// </summary>
        public event ChangePageDelegate? OnPageBackwardEvent;

        /// <summary>
        /// Subclasses must raise this to cause the parent grid to refresh itself
        /// </summary>
        public event RefreshViewDelegate? OnRefreshViewEvent;
        #endregion

        public TELLERAWorkArea()
        {
            // A null Background would let clicks and touches on empty parts of the area pass
            // through; a brush makes the whole area hit-testable.
            this.Background = Brushes.White;
        }

        /// <summary>
        /// Called by TELLERAMainWindow after constructor, before call to Invalidate() to allow the work area to show relevant to the current project
        /// </summary>
        /// <param name="RequiredProject">The Current project object</param>
        /// <param name="RequiredConfiguration">The current Configuration object</param>
        public virtual void SetConfiguration(Project RequiredProject, Configuration RequiredConfiguration)
        {
            // The base version always throws, so a subclass that gets configured must override
            // this and not call base.
            throw new NotImplementedException("TELLERAWorkArea subclass doesn't implement SetConfiguration()");
        }

        /// <summary>
        /// Call this method to cause the parent Grid to refresh itself
        /// </summary>
        public void RefreshView()
        {
            // An event is null while no handler is attached, so the call is skipped and nothing
            // happens; GoForward and GoBack behave the same way.
            if (this.OnRefreshViewEvent != null)
                this.OnRefreshViewEvent();
        }

        public void GoForward()
        {
            if (this.OnPageForwardEvent != null)
                this.OnPageForwardEvent();
        }
        public void GoBack()
        {
            if (this.OnPageBackwardEvent != null)
                this.OnPageBackwardEvent();
        }
        /// <summary>
        /// Empty by default; subclasses override this to release what they hold.
        /// </summary>
        public virtual void Dispose(bool disposing)
        {

        }
        /// <param name="X">new X mouse pointer point</param>
        /// <param name="Y">new Y mouse pointer point</param>
        public virtual void HandleAreaDrag(int X, int Y)
        {

        }

        /// <summary>
        /// Input hooks do nothing by default, so a subclass overrides only the gestures it handles.
        /// </summary>
        public virtual void HandleMouseWheel(MouseWheelEventArgs e)
        {
        }

        public virtual void HandleManipulationDelta(ManipulationDeltaEventArgs e) { }

        public virtual void HandleManipulationStarting(ManipulationStartingEventArgs e) { }
    }
}
