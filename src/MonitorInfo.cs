/*
 * Holds the monitor a demo runs on: its index in Screen.AllScreens and its rotation, with the
 * values of System.Windows.Forms.ScreenOrientation (Angle0 = 0 to Angle270 = 3).
 */
namespace DigitizerTestApp {
    /// <summary>
    /// Монитор, на котором запускается демонстрация, и его ориентация.
    /// </summary>
    public sealed class MonitorInfo {
        public int Index;
        public int Orientation;
    }
}
