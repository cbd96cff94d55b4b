/*
 * Runs a shown FormDemo's DemoLoop for a moment, reads back from the screen what it drew, then
 * ends the demo with the Close button. The window tests share the screen and FormDemo's static
 * sample queue, so they never run at the same time.
 */
using System.Drawing;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DigitizerTestApp.Tests {
    static class TestScreen {
        public static Bitmap RunDemo(FormDemo form) {
            Bitmap shot = null;
            Timer timer = new Timer();
            timer.Interval = 700;
            timer.Tick += (sender, e) => {
                timer.Stop();
                Rectangle bounds = Screen.AllScreens[0].Bounds;
                shot = new Bitmap(bounds.Width, bounds.Height);
                using (Graphics g = Graphics.FromImage(shot)) {
                    g.CopyFromScreen(bounds.Location, Point.Empty, bounds.Size);
                }
                form.CancelButton.PerformClick();
            };
            timer.Start();
            form.DemoLoop();
            timer.Dispose();
            return shot;
        }

        /// <summary>
        /// Whether red lies within 2 pixels of (x, y), relative to the monitor in the shot.
        /// </summary>
        public static bool RedNear(Bitmap shot, int x, int y) {
            for (int dx = -2; dx <= 2; dx++) {
                for (int dy = -2; dy <= 2; dy++) {
                    Color c = shot.GetPixel(x + dx, y + dy);
                    if (c.R > 200 && c.G < 80 && c.B < 80) {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
