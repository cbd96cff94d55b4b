/*
 * Test of the program's start: tablet packets read from a file go through the calibration that
 * Program builds onto the primary monitor and reach the demo window, the rubber in white.
 */
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using DigitizerTestApp;
using Xunit;

namespace DigitizerTestApp.Tests {
    public class ProgramTests {
        [Fact]
        public void TabletPacketsReachTheWindowAtTheCalibratedSpot() {
            // Pen from a quarter to three quarters of the tablet's width at half its height, then
            // the rubber back over the left half.
            string path = Path.GetTempFileName();
            using (FileStream stream = File.Create(path)) {
                int x1 = CalibrateConst.XMax / 4, x2 = CalibrateConst.XMax * 3 / 4, xm = CalibrateConst.XMax / 2;
                int y = CalibrateConst.YMax / 2;
                Write(stream, 0, x1, y, 300);
                Write(stream, 0, x2, y, 300);
                Write(stream, 0, x2, y, 0);
                Write(stream, 4, x1, y, 300);
                Write(stream, 4, xm, y, 300);
            }

            FormDemo form = Program.Start(path);
            Bitmap shot = TestScreen.RunDemo(form);
            File.Delete(path);

            // The test display has one monitor, the primary one that the shot holds.
            Rectangle monitor = Screen.PrimaryScreen.Bounds;
            Assert.True(TestScreen.RedNear(shot, monitor.Width * 5 / 8, monitor.Height / 2));
            Assert.False(TestScreen.RedNear(shot, monitor.Width * 3 / 8, monitor.Height / 2));
        }

        static void Write(Stream stream, byte flags, int x, int y, int pressure) {
            byte[] packet = {
                2, flags, (byte)x, (byte)(x >> 8), (byte)(x >> 16),
                (byte)y, (byte)(y >> 8), (byte)(y >> 16), (byte)pressure, (byte)(pressure >> 8)
            };
            stream.Write(packet, 0, packet.Length);
        }
    }
}
