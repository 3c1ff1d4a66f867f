using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace Fusion_Path_Estimator
{
    public static class UiServices
    {
        /// <summary>
        /// True while the wait cursor is set. Repeated busy calls then do nothing, so no second
        /// timer is created while one is pending.
        /// </summary>
        private static bool IsBusy;

        /// <summary>
        /// Sets the busy state as busy.
        /// </summary>
        public static void SetBusyState()
        {
            SetBusyState(true);
        }

        /// <summary>
        /// Sets the busy state to busy or not busy.
        /// </summary>
        private static void SetBusyState(bool busy)
        {
            if (busy != IsBusy)
            {
                IsBusy = busy;
                Mouse.OverrideCursor = busy ? Cursors.Wait : null;

                if (IsBusy)
                {
                    // This constructor starts the timer. At ApplicationIdle priority its tick
                    // waits until queued work is done, and then it clears the cursor.
                    var timer = new DispatcherTimer(TimeSpan.FromSeconds(0), DispatcherPriority.ApplicationIdle, DispatcherTimer_Tick, Application.Current.Dispatcher);
                }
            }
        }

        /// <summary>
        /// Handles the Tick event of the dispatcher control.
        /// </summary>
        private static void DispatcherTimer_Tick(object sender, EventArgs e)
        {
            var dispatcherTimer = sender as DispatcherTimer;
            if (dispatcherTimer != null)
            {
                SetBusyState(false);
                // Stopped here so the timer ticks only once.
                dispatcherTimer.Stop();
            }
        }
    }
}
