/*
 * Supplies the constants for signal path-loss estimates and display scaling, with one subclass for
 * meters and one for feet. Callers can read the settings through the abstract base type, and each
 * subclass overrides every property with its own fields. Several values are rescaled from
 * MainWindow.Workarea_Width on every read against a reference width of 1545, so they follow the
 * current width. Only LINK_BUDGET can be changed after construction.
 */
using System;
using Fusion_Path_Estimator;

namespace CaldaTia
{
    /// <summary>
    /// The private fields here are never assigned in this class, so they keep their zero defaults;
    /// neither subclass reads them, because every property is overridden.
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

        public virtual double ADJUST_FACTOR => MainWindow.Workarea_Width / (double)_MAX_FACTOR;
        public virtual int MAX_FACTOR => _MAX_FACTOR;
        public virtual int MIN_FACTOR => _MIN_FACTOR;
        public virtual double LINK_BUDGET
        {
            get => _LINK_BUDGET;
            set
            {
                _LINK_BUDGET = value;
            }
        }
        public virtual int GOOD_LIMIT => _GOOD_LIMIT;
        public virtual int LOW_LIMIT => _LOW_LIMIT;
        public virtual double TX_ANT_GAIN => _TX_ANT_GAIN;
        public virtual double RX_ANT_GAIN => _RX_ANT_GAIN;
        public virtual double DEV_SMALL => _DEV_SMALL;
        public virtual int DEVICE_OFFSET => (int)Math.Round(_DEVICE_OFFSET * MainWindow.Workarea_Width / (double)_MAX_FACTOR, 0);
        public virtual int MIN_DISTANCE => _MIN_DISTANCE;
        public virtual int MAX_DISTANCE => _MAX_DISTANCE;
        public virtual double SCALE_FACTOR => _SCALE_FACTOR;
        public virtual double SCALE_OFFSET => _SCALE_OFFSET;
        public virtual double LINK_BUDGET_LOSS => _LINK_BUDGET_LOSS;
        public virtual int MIN_LOSS => _MIN_LOSS;
        public virtual int MAX_LOSS => _MAX_LOSS;
        public virtual double SCALE_FACTOR_LOSS => Math.Round(_SCALE_FACTOR_LOSS * MainWindow.Workarea_Width / (double)_MAX_FACTOR, 4);
        public virtual double SCALE_OFFSET_LOSS => Math.Round(Math.Max(_SCALE_OFFSET_LOSS * MainWindow.Workarea_Width / (double)_MAX_FACTOR, _MIN_FACTOR), 4);
    }

    /// <summary>
    /// Meter-based settings: distances up to 1000 and a fixed distance scale; the two loss scales
    /// are returned unscaled here, unlike in the feet class.
    /// </summary>
    public class SignalPathLossSettingsMeters : SignalPathLossSettings
    {
        /// <summary>
        /// The only field that is not readonly, backing the settable LINK_BUDGET.
        /// </summary>
        private double _LINK_BUDGET = 130.0;
        private readonly int _GOOD_LIMIT = 20;
        private readonly int _LOW_LIMIT = 1;
        private readonly double _TX_ANT_GAIN = 1;
        private readonly double _RX_ANT_GAIN = 1;
        private readonly double _DEV_SMALL = 0.7;
        private readonly int _DEVICE_OFFSET = 34;
        private readonly int _MIN_DISTANCE = 1;
        private readonly int _MAX_DISTANCE = 1000;
        private readonly double _SCALE_FACTOR = 10.5;
        private readonly double _LINK_BUDGET_LOSS = 80.0;
        private readonly double _SCALE_OFFSET = 300.0;
        private readonly int _MIN_LOSS = 1;
        private readonly int _MAX_LOSS = 80;
        private readonly double _SCALE_FACTOR_LOSS = 13.5;
        private readonly double _SCALE_OFFSET_LOSS = 300.0;
        /// <summary>
        /// Reference width: width-dependent values equal their base numbers when Workarea_Width is
        /// 1545.
        /// </summary>
        private readonly int _MAX_FACTOR = 1545;
        /// <summary>
        /// Lower bound for SCALE_OFFSET_LOSS in the feet class; in this class it is only returned
        /// by MIN_FACTOR.
        /// </summary>
        private readonly int _MIN_FACTOR = 220;

        /// <summary>
        /// Example: width 3090 gives 2.0; width 1000 gives about 0.647.
        /// </summary>
        public override double ADJUST_FACTOR => MainWindow.Workarea_Width / (double)_MAX_FACTOR;
        public override int MAX_FACTOR => _MAX_FACTOR;
        public override int MIN_FACTOR => _MIN_FACTOR;
        /// <summary>
        /// The setter stores any value without range checks.
        /// </summary>
        public override double LINK_BUDGET
        {
            get => _LINK_BUDGET;
            set
            {
                _LINK_BUDGET = value;
            }
        }
        public override int GOOD_LIMIT => _GOOD_LIMIT;
        public override int LOW_LIMIT => _LOW_LIMIT;
        public override double TX_ANT_GAIN => _TX_ANT_GAIN;
        public override double RX_ANT_GAIN => _RX_ANT_GAIN;
        public override double DEV_SMALL => _DEV_SMALL;
        /// <summary>
        /// Scales 34 by width/1545 and rounds to an integer with Math.Round's default banker's
        /// rounding; width 1000 gives 22.006, so 22.
        /// </summary>
        public override int DEVICE_OFFSET => (int)Math.Round(_DEVICE_OFFSET * MainWindow.Workarea_Width / (double)_MAX_FACTOR, 0);
        public override int MIN_DISTANCE => _MIN_DISTANCE;
        public override int MAX_DISTANCE => _MAX_DISTANCE;
        public override double SCALE_FACTOR => _SCALE_FACTOR;
        public override double SCALE_OFFSET => _SCALE_OFFSET;
        public override double LINK_BUDGET_LOSS => _LINK_BUDGET_LOSS;
        public override int MIN_LOSS => _MIN_LOSS;
        public override int MAX_LOSS => _MAX_LOSS;
        /// <summary>
        /// Returned as the raw 13.5 and 300, independent of width.
        /// </summary>
        public override double SCALE_FACTOR_LOSS => _SCALE_FACTOR_LOSS;
        public override double SCALE_OFFSET_LOSS => _SCALE_OFFSET_LOSS;
    }

    /// <summary>
    /// Feet-based settings: a maximum distance of 300, and distance and loss scales that all follow
    /// the work area width.
    /// </summary>
    public class SignalPathLossSettingsFeet : SignalPathLossSettings
    {
        private double _LINK_BUDGET = 130.0;
        private readonly int _GOOD_LIMIT = 20;
        private readonly int _LOW_LIMIT = 1;
        private readonly double _TX_ANT_GAIN = 1;
        private readonly double _RX_ANT_GAIN = 1;
        private readonly double _DEV_SMALL = 0.7;
        private readonly int _DEVICE_OFFSET = 34;
        private readonly int _MIN_DISTANCE = 1;
        /// <summary>
        /// One of three values that differ from the meters class, alongside SCALE_FACTOR and
        /// SCALE_FACTOR_LOSS; all other constants match.
        /// </summary>
        private readonly int _MAX_DISTANCE = 300;
        private readonly double _SCALE_FACTOR = 3.5;
        private readonly double _LINK_BUDGET_LOSS = 80.0;
        private readonly double _SCALE_OFFSET = 300.0;
        private readonly int _MIN_LOSS = 1;
        private readonly int _MAX_LOSS = 80;
        private readonly double _SCALE_FACTOR_LOSS = 14;
        private readonly double _SCALE_OFFSET_LOSS = 300.0;
        private readonly int _MAX_FACTOR = 1545;
        private readonly int _MIN_FACTOR = 220;

        public override double ADJUST_FACTOR => MainWindow.Workarea_Width / (double)_MAX_FACTOR;
        public override int MAX_FACTOR => _MAX_FACTOR;
        public override int MIN_FACTOR => _MIN_FACTOR;
        public override double LINK_BUDGET
        {
            get => _LINK_BUDGET;
            set
            {
                _LINK_BUDGET = value;
            }
        }
        public override int GOOD_LIMIT => _GOOD_LIMIT;
        public override int LOW_LIMIT => _LOW_LIMIT;
        public override double TX_ANT_GAIN => _TX_ANT_GAIN;
        public override double RX_ANT_GAIN => _RX_ANT_GAIN;
        public override double DEV_SMALL => _DEV_SMALL;
        /// <summary>
        /// Same rounding as in the meters class, so both units give the same device offset for a
        /// given width.
        /// </summary>
        public override int DEVICE_OFFSET => (int)Math.Round(_DEVICE_OFFSET * MainWindow.Workarea_Width / (double)_MAX_FACTOR, 0);
        public override int MIN_DISTANCE => _MIN_DISTANCE;
        public override int MAX_DISTANCE => _MAX_DISTANCE;
        /// <summary>
        /// Distance scale and offset use a reference width of 1500 instead of 1545; at width 1500
        /// they are 3.5 and 300, at 3000 they are 7 and 600.
        /// </summary>
        public override double SCALE_FACTOR => _SCALE_FACTOR * MainWindow.Workarea_Width / 1500d;
        public override double SCALE_OFFSET => _SCALE_OFFSET * MainWindow.Workarea_Width / 1500d;
        public override double LINK_BUDGET_LOSS => _LINK_BUDGET_LOSS;
        public override int MIN_LOSS => _MIN_LOSS;
        public override int MAX_LOSS => _MAX_LOSS;
        /// <summary>
        /// Rounded to 4 decimals; width 1500 gives 14 × 1500 / 1545 = 13.5922.
        /// </summary>
        public override double SCALE_FACTOR_LOSS => Math.Round(_SCALE_FACTOR_LOSS * MainWindow.Workarea_Width / (double)_MAX_FACTOR, 4);
        /// <summary>
        /// Clamped below at 220: width 1500 gives 291.2621, while width 1000 gives about 194.17,
        /// which is raised to 220.
        /// </summary>
        public override double SCALE_OFFSET_LOSS => Math.Round(Math.Max(_SCALE_OFFSET_LOSS * MainWindow.Workarea_Width / (double)_MAX_FACTOR, _MIN_FACTOR), 4);
    }
}
