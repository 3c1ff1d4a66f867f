/*
 * WPF application class; its empty constructor adds no startup work.
 */
namespace FusionPathEstimator {
    /// <summary>
    /// App
    /// </summary>
    public partial class App : System.Windows.Application {
        public App() {
        }
    }
}
