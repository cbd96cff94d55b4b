/*
 * Tests of FormDemo as the program uses it: where the window lands on the monitor, the strokes
 * that DemoLoop draws from the registered samples, and which closes end the demo.
 */
using System.Drawing;
using System.Windows.Forms;
using DigitizerTestApp;
using Xunit;

namespace DigitizerTestApp.Tests {
    /// <summary>
    /// Drives FormDemo as Program does, but on monitor 0 with a fixed area and a chosen rotation.
    /// Samples go through the static RegisterClick as triples of x, y and pressure, where zero
    /// pressure lifts the pen and negative pressure erases. TestScreen.RunDemo then runs DemoLoop,
    /// grabs the screen and clicks Close, and the assertions look for red within 2 pixels of a
    /// point in the monitor's coordinates.
    /// </summary>
    public class FormDemoTests {
        static readonly Rectangle Area = new Rectangle(100, 50, 300, 200);

        [Fact]
        public void WindowCoversTheAreaMappedThroughTheMonitorsRotation() {
            Rectangle monitor = Screen.AllScreens[0].Bounds;
            // Traced for the area (100, 50, 300, 200): rotation 1 gives x = W − (50 + 200) = W −
            // 250 and y = 100 with the sizes swapped, rotation 2 gives (W − 400, H − 250) and
            // rotation 3 gives (50, H − 400).
            Rectangle[] expected = {
                new Rectangle(100, 50, 300, 200),
                new Rectangle(monitor.Width - 250, 100, 200, 300),
                new Rectangle(monitor.Width - 400, monitor.Height - 250, 300, 200),
                new Rectangle(50, monitor.Height - 400, 200, 300),
            };
            for (int rotation = 0; rotation < 4; rotation++) {
                using (FormDemo form = new FormDemo(Area, Monitor(rotation))) {
                    Rectangle window = expected[rotation];
                    // The expected rectangles are relative to the monitor, so they are moved by
                    // its origin first.
                    window.Offset(monitor.Location);
                    Assert.Equal(window, form.Bounds);
                    Assert.True(form.TopMost);
                    Assert.Equal(FormBorderStyle.None, form.FormBorderStyle);

                    Control panel = form.Controls[0];
                    // The panel is inset 10 pixels on each side, and the Close button sits 10
                    // pixels in from its bottom-right corner.
                    Assert.Equal(new Rectangle(10, 10, window.Width - 20, window.Height - 20), panel.Bounds);
                    Control close = (Control)form.CancelButton;
                    Assert.Same(panel, close.Parent);
                    Assert.Equal(panel.Width - 10, close.Right);
                    Assert.Equal(panel.Height - 10, close.Bottom);
                }
            }
        }

        [Fact]
        public void StrokesAreDrawnErasedLiftedAndKeptInsideThePanel() {
            FormDemo form = Show(0);
            // A segment, then the eraser over its left half.
            Register(150, 100, 5, 350, 100, 5, 0, 0, 0, 150, 100, -5, 250, 100, -5, 0, 0, 0);
            // Two strokes with a lift between them, the second going on outside the panel.
            Register(150, 150, 5, 200, 150, 5, 0, 0, 0, 300, 150, 5, 350, 150, 5, 500, 150, 5);

            Bitmap shot = TestScreen.RunDemo(form);

            Assert.True(TestScreen.RedNear(shot, 300, 100));
            // The eraser ran from 150 to 250, so red is gone there while 300 keeps it.
            Assert.False(TestScreen.RedNear(shot, 200, 100));
            Assert.True(TestScreen.RedNear(shot, 175, 150));
            Assert.True(TestScreen.RedNear(shot, 325, 150));
            // The zero-pressure sample breaks the stroke, so 200 and 300 are not joined.
            Assert.False(TestScreen.RedNear(shot, 250, 150));
            // 380 lies inside the panel, which spans 110 to 390, yet holds no red: the segment
            // toward 500 is not drawn at all, rather than clipped.
            Assert.False(TestScreen.RedNear(shot, 380, 150));
        }

        [Fact]
        public void EraserDrawsWhiteOnARotatedMonitor() {
            FormDemo form = Show(1);
            // On rotation 1 the sample (x, y) lands at (width - y, x) of the monitor.
            Register(150, 100, 5, 150, 200, 5, 0, 0, 0, 150, 100, -5, 150, 150, -5);

            Bitmap shot = TestScreen.RunDemo(form);

            int width = Screen.AllScreens[0].Bounds.Width;
            Assert.True(TestScreen.RedNear(shot, width - 175, 150));
            // The sample (150, 100) lands at (W − 100, 150), and the eraser from there to W − 150
            // clears W − 125 while W − 175 stays red.
            Assert.False(TestScreen.RedNear(shot, width - 125, 150));
        }

        [Fact]
        public void OnlyTheCloseButtonEndsTheDemo() {
            FormDemo form = Show(0);

            // What Alt+F4 does.
            form.Close();
            // Close on its own leaves the window created, and only the Close button clicked inside
            // RunDemo ends it.
            Assert.True(form.Created);

            TestScreen.RunDemo(form);
            Assert.False(form.Created);
        }

        static MonitorInfo Monitor(int rotation) {
            MonitorInfo mi = new MonitorInfo();
            mi.Index = 0;
            mi.Orientation = rotation;
            return mi;
        }

        static FormDemo Show(int rotation) {
            FormDemo form = new FormDemo(Area, Monitor(rotation));
            form.Show();
            return form;
        }

        static void Register(params int[] samples) {
            for (int i = 0; i < samples.Length; i += 3) {
                FormDemo.RegisterClick(samples[i], samples[i + 1], samples[i + 2]);
            }
        }
    }
}
