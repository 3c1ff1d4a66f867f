/*
 * Holds the display toggles and the unit-specific constants for signal path loss estimation, with
 * one settings class for meters and one for feet. Callers read the settings through the abstract
 * base type, and each subclass overrides every property with its own values. Several properties
 * scale their stored constants to the current screen size: some by MainWindow.Workarea_Width
 * against a reference width of 1545, and the feet Scale values by the notification area's
 * ActualWidth against 1500. These properties are expression-bodied, so they are recomputed on
 * every read and follow the window's current size.
 */
#region Using Directives

using System;

#endregion

namespace Fusion_Path_Estimator
{
    #region GenericViewSettings

    /// <summary>
    /// Flags for which overlays and modes the view shows; every flag starts off except
    /// CanMoveDevice, which starts on.
    /// </summary>
    public class GenericViewSettings
    {
        public bool SystemConfigEnabled = false;
        public bool CanMoveDevice = true;
        public bool ShowSignalMonitor = false;
        public bool ShowStatusMonitor = false;
        public bool ShowPathEstimate = false;
        public bool ShowSoundRange = false;
        public bool ShowLightRange = false;
        public bool ShowHeatRange = false;
        public bool ShowSmokeRange = false;
        public bool WalkTestMode = false;
    }

    #endregion

    #region SignalPathLossSettings

    /// <summary>
    /// Base type that callers use to get unit-dependent values. Each subclass declares its own
    /// private backing fields with the same names, because these private fields are not visible to
    /// it, and overrides every property to read those fields.
    /// </summary>
    public abstract class SignalPathLossSettings
    {
        private double _LINK_BUDGET;
        private readonly int _GOOD_LIMIT;

        private readonly int _LOW_LIMIT;
        private readonly double _TX_ANT_GAIN;
        private readonly double _RX_ANT_GAIN;
        private readonly double _DEV_SMALL;

        private readonly int _DEVICE_OFFSET;
        private readonly int _MIN_DISTANCE;
        private readonly int _MAX_DISTANCE;

        private readonly double _SCALE_FACTOR;
        private readonly double _LINK_BUDGET_LOSS;
        private readonly double _SCALE_OFFSET;

        private readonly int _MIN_LOSS;
        private readonly int _MAX_LOSS;

        private readonly double _SCALE_FACTOR_LOSS;
        private readonly double _SCALE_OFFSET_LOSS;

        private readonly int _MAX_FACTOR;
        private readonly int _MIN_FACTOR;

        public virtual double ADJUST_FACTOR => MainWindow.Workarea_Width / _MAX_FACTOR;
        public virtual int MAX_FACTOR => _MAX_FACTOR;
        public virtual int MIN_FACTOR => _MIN_FACTOR;
        public virtual double LINK_BUDGET
        {
            get { return _LINK_BUDGET; }
            set { _LINK_BUDGET = value; }
        }
        public virtual int GOOD_LIMIT => _GOOD_LIMIT;
        public virtual int LOW_LIMIT => _LOW_LIMIT;
        public virtual double TX_ANT_GAIN => _TX_ANT_GAIN;
        public virtual double RX_ANT_GAIN => _RX_ANT_GAIN;
        public virtual double DEV_SMALL => _DEV_SMALL;
        public virtual int DEVICE_OFFSET => (int)Math.Round((_DEVICE_OFFSET * MainWindow.Workarea_Width / _MAX_FACTOR), 0);
        public virtual int MIN_DISTANCE => _MIN_DISTANCE;
        public virtual int MAX_DISTANCE => _MAX_DISTANCE;
        public virtual double SCALE_FACTOR => _SCALE_FACTOR;
        public virtual double SCALE_OFFSET => _SCALE_OFFSET;
        public virtual double LINK_BUDGET_LOSS => _LINK_BUDGET_LOSS;
        public virtual int MIN_LOSS => _MIN_LOSS;
        public virtual int MAX_LOSS => _MAX_LOSS;
        public virtual double SCALE_FACTOR_LOSS => Math.Round((_SCALE_FACTOR_LOSS * MainWindow.Workarea_Width / _MAX_FACTOR), 4);
        public virtual double SCALE_OFFSET_LOSS => Math.Round(Math.Max((_SCALE_OFFSET_LOSS * MainWindow.Workarea_Width / _MAX_FACTOR), _MIN_FACTOR), 4);
    }

    /// <summary>
    /// Metric settings allow distances up to 750 and losses up to 50. SCALE_FACTOR_LOSS and
    /// SCALE_OFFSET_LOSS return their stored values unscaled here, whereas the feet class scales
    /// them by the work area width.
    /// </summary>
    public class SignalPathLossSettingsMeters : SignalPathLossSettings
    {
        /// <summary>
        /// LINK_BUDGET is the only setting with a setter, so it can change at run time on this
        /// instance; every other value is fixed when the object is built.
        /// </summary>
        private double _LINK_BUDGET = 130d;
        private readonly int _GOOD_LIMIT = 20;

        private readonly int _LOW_LIMIT = 1;
        private readonly double _TX_ANT_GAIN = 1d;
        private readonly double _RX_ANT_GAIN = 1d;
        private readonly double _DEV_SMALL = 0.7;

        /// <summary>
        /// Offset at the reference work area width of 1545; DEVICE_OFFSET rescales it to the actual
        /// width.
        /// </summary>
        private readonly int _DEVICE_OFFSET = 34; // pixels
        private readonly int _MIN_DISTANCE = 1;
        private readonly int _MAX_DISTANCE = 750;

        private readonly double _SCALE_FACTOR = 10.5;
        private readonly double _LINK_BUDGET_LOSS = 50d;
        private readonly double _SCALE_OFFSET = 300d;

        private readonly int _MIN_LOSS = 1;
        private readonly int _MAX_LOSS = 50;

        private readonly double _SCALE_FACTOR_LOSS = 26.5;
        private readonly double _SCALE_OFFSET_LOSS = 300d;

        /// <summary>
        /// Reference work area width for the pixel-based values. For example, with Workarea_Width
        /// 3090, ADJUST_FACTOR is 2 and DEVICE_OFFSET is 34 * 3090 / 1545 = 68.
        /// </summary>
        private readonly int _MAX_FACTOR = 1545;
        /// <summary>
        /// Lower bound that SCALE_OFFSET_LOSS is clamped to, so narrow work areas do not shrink
        /// that offset below 220.
        /// </summary>
        private readonly int _MIN_FACTOR = 220;

        public override double ADJUST_FACTOR => MainWindow.Workarea_Width / _MAX_FACTOR;
        public override int MAX_FACTOR => _MAX_FACTOR;
        public override int MIN_FACTOR => _MIN_FACTOR;
        public override double LINK_BUDGET
        {
            get { return _LINK_BUDGET; }
            set { _LINK_BUDGET = value; }
        }
        public override int GOOD_LIMIT => _GOOD_LIMIT;
        public override int LOW_LIMIT => _LOW_LIMIT;
        public override double TX_ANT_GAIN => _TX_ANT_GAIN;
        public override double RX_ANT_GAIN => _RX_ANT_GAIN;
        public override double DEV_SMALL => _DEV_SMALL;
        /// <summary>
        /// Scales the 34 pixel offset in proportion to the work area width and rounds it to a whole
        /// pixel.
        /// </summary>
        public override int DEVICE_OFFSET => (int)Math.Round((_DEVICE_OFFSET * MainWindow.Workarea_Width / _MAX_FACTOR), 0);
        public override int MIN_DISTANCE => _MIN_DISTANCE;
        public override int MAX_DISTANCE => _MAX_DISTANCE;
        public override double SCALE_FACTOR => _SCALE_FACTOR;
        public override double SCALE_OFFSET => _SCALE_OFFSET;
        public override double LINK_BUDGET_LOSS => _LINK_BUDGET_LOSS;
        public override int MIN_LOSS => _MIN_LOSS;
        public override int MAX_LOSS => _MAX_LOSS;
        public override double SCALE_FACTOR_LOSS => _SCALE_FACTOR_LOSS;
        public override double SCALE_OFFSET_LOSS => _SCALE_OFFSET_LOSS;
    }

    /// <summary>
    /// Imperial settings allow distances up to 300 and losses up to 80. They use smaller scale
    /// constants than the metric class, and all four Scale properties are scaled to the screen
    /// size.
    /// </summary>
    public class SignalPathLossSettingsFeet : SignalPathLossSettings
    {
        private double _LINK_BUDGET = 130d;
        private readonly int _GOOD_LIMIT = 20;

        private readonly int _LOW_LIMIT = 1;
        private readonly double _TX_ANT_GAIN = 1d;
        private readonly double _RX_ANT_GAIN = 1d;
        private readonly double _DEV_SMALL = 0.7;

        private readonly int _DEVICE_OFFSET = 34; // pixels
        private readonly int _MIN_DISTANCE = 1;
        private readonly int _MAX_DISTANCE = 300;

        private readonly double _SCALE_FACTOR = 3.5; 
        private readonly double _LINK_BUDGET_LOSS = 80d;
        private readonly double _SCALE_OFFSET = 300d;

        private readonly int _MIN_LOSS = 1;
        private readonly int _MAX_LOSS = 80; 

        private readonly double _SCALE_FACTOR_LOSS = 14;
        private readonly double _SCALE_OFFSET_LOSS = 300d;

        private readonly int _MAX_FACTOR = 1545;
        private readonly int _MIN_FACTOR = 220;

        public override double ADJUST_FACTOR => MainWindow.Workarea_Width / _MAX_FACTOR;
        public override int MAX_FACTOR => _MAX_FACTOR;
        public override int MIN_FACTOR => _MIN_FACTOR;
        public override double LINK_BUDGET
        {
            get { return _LINK_BUDGET; }
            set { _LINK_BUDGET = value; }
        }
        public override int GOOD_LIMIT => _GOOD_LIMIT;
        public override int LOW_LIMIT => _LOW_LIMIT;
        public override double TX_ANT_GAIN => _TX_ANT_GAIN;
        public override double RX_ANT_GAIN => _RX_ANT_GAIN;
        public override double DEV_SMALL => _DEV_SMALL;
        public override int DEVICE_OFFSET => (int)Math.Round((_DEVICE_OFFSET * MainWindow.Workarea_Width / _MAX_FACTOR), 0);
        public override int MIN_DISTANCE => _MIN_DISTANCE;
        public override int MAX_DISTANCE => _MAX_DISTANCE;
        /// <summary>
        /// Scales against the notification area width with a reference of 1500. For example, an
        /// ActualWidth of 3000 gives 3.5 * 3000 / 1500 = 7.0, and SCALE_OFFSET gives 600.
        /// </summary>
        public override double SCALE_FACTOR => _SCALE_FACTOR * MainWindow.TheMainWindow.NotificationArea.ActualWidth / 1500d;
        public override double SCALE_OFFSET => _SCALE_OFFSET * MainWindow.TheMainWindow.NotificationArea.ActualWidth / 1500d;
        public override double LINK_BUDGET_LOSS => _LINK_BUDGET_LOSS;
        public override int MIN_LOSS => _MIN_LOSS;
        public override int MAX_LOSS => _MAX_LOSS;
        /// <summary>
        /// Scaled by the work area width and rounded to four decimals; a width of 3090 gives 14 *
        /// 3090 / 1545 = 28.
        /// </summary>
        public override double SCALE_FACTOR_LOSS => Math.Round((_SCALE_FACTOR_LOSS * MainWindow.Workarea_Width / _MAX_FACTOR), 4);
        /// <summary>
        /// Scaled like SCALE_FACTOR_LOSS but never below MIN_FACTOR. A width of 3090 gives 600,
        /// while a width of 1000 gives about 194, so 220 is returned instead.
        /// </summary>
        public override double SCALE_OFFSET_LOSS => Math.Round(Math.Max((_SCALE_OFFSET_LOSS * MainWindow.Workarea_Width / _MAX_FACTOR), _MIN_FACTOR), 4);
    }

    #endregion
}
