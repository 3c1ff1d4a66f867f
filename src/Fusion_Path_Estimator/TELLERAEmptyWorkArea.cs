namespace Fusion_Path_Estimator
{
    /// <summary>
    /// This class is used as the default workarea so that the MDI window never shows a null area
    /// </summary>
    public class TELLERAEmptyWorkArea : TELLERAWorkArea
    {
        /// <summary>
        /// This override has its own backing delegate, separate from the base class event.
        /// </summary>
        public override event MenuDelegate? OnMenuEvent;

        public TELLERAEmptyWorkArea()
        { }
    }
}
