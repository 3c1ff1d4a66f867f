/*
 * Plain set of view toggles: moving devices starts allowed, every monitor, range overlay and
 * walk-test mode starts off, and SystemConfigEnabled starts false by default.
 */
namespace CaldaTia
{
    public class GenericViewSettings
    {
        public bool SystemConfigEnabled;
        public bool ShowSignalMonitor = false;
        public bool ShowStatusMonitor = false;
        public bool CanMoveDevice = true;
        public bool ShowPathEstimate = false;
        public bool ShowSoundRange = false;
        public bool ShowLightRange = false;
        public bool ShowHeatRange = false;
        public bool ShowSmokeRange = false;
        public bool WalkTestMode = false;
    }
}
