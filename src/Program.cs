/*
 * Starts the demo: reads the tablet's raw report stream named on the command line, calibrates the
 * tablet's area (CalibrateConst) onto the primary monitor and draws what the pen sends in
 * FormDemo until the user closes the window with its Close button or ESC.
 */
using System;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace DigitizerTestApp {
    public static class Program {
        /// <summary>
        /// Длина пакета планшета, которую читает ProcessData.
        /// </summary>
        public const int PacketSize = 10;

        [STAThread]
        public static int Main(string[] args) {
            if (args.Length != 1) {
                Console.Error.WriteLine("Usage: DigitizerTestApp.exe TABLET");
                Console.Error.WriteLine("  TABLET: the tablet's raw report stream (hidraw node, FIFO or file of packets)");
                return 2;
            }
            Start(args[0]).DemoLoop();
            return 0;
        }

        /// <summary>
        /// Shows the demo window over the whole primary monitor and starts the thread that reads
        /// the tablet's packets from path into it.
        /// </summary>
        public static FormDemo Start(string path) {
            MonitorInfo mi = new MonitorInfo();
            while (!Screen.AllScreens[mi.Index].Primary) {
                mi.Index++;
            }
            mi.Orientation = (int)SystemInformation.ScreenOrientation;

            // The area is the monitor in its unrotated frame, as FormDemo.Normalize expects.
            Rectangle bounds = Screen.AllScreens[mi.Index].Bounds;
            bool turned = mi.Orientation == 1 || mi.Orientation == 3;
            int width = turned ? bounds.Height : bounds.Width;
            int height = turned ? bounds.Width : bounds.Height;

            CalibrateEngine engine = new CalibrateEngine(Calibrate(width, height));
            FormDemo form = new FormDemo(new Rectangle(0, 0, width, height), mi);
            form.Show();
            // Under Mono, Show does not activate the window, so ESC would not reach it.
            form.Activate();

            Thread reader = new Thread(() => {
                using (Stream stream = File.OpenRead(path)) {
                    ReadPackets(stream, engine, form);
                }
            });
            // A background thread does not keep the program alive once the window is closed.
            reader.IsBackground = true;
            reader.Start();
            return form;
        }

        /// <summary>
        /// Coefficients that map the tablet's corners (0, 0), (XMax, 0) and (0, YMax) onto the
        /// corners (0, 0), (width, 0) and (0, height) of the drawing area.
        /// </summary>
        public static double[] Calibrate(int width, int height) {
            SystemPoints ideal = new SystemPoints();
            ideal.Add(0, 0);
            ideal.Add(width, 0);
            ideal.Add(0, height);

            SystemPoints samples = new SystemPoints();
            samples.Add(0, 0);
            samples.Add(CalibrateConst.XMax, 0);
            samples.Add(0, CalibrateConst.YMax);

            return new CalibrateEngine(null).CalculateCoefficient(ideal, samples);
        }

        /// <summary>
        /// Reads packets until the stream ends or the window is closed, and queues each sample
        /// on the window's thread. The rubber's pressure is negated, so that it draws white.
        /// </summary>
        public static void ReadPackets(Stream stream, CalibrateEngine engine, FormDemo form) {
            byte[] packet = new byte[PacketSize];
            while (true) {
                int read = 0;
                while (read < PacketSize) {
                    int n = stream.Read(packet, read, PacketSize - read);
                    if (n == 0) {
                        return;
                    }
                    read += n;
                }

                CalibratedData data = engine.ProcessData(packet);
                int pressure = data.RubberTouch ? -data.Press : data.Press;
                try {
                    form.BeginInvoke(new Action(() =>
                        FormDemo.RegisterClick(data.CoordinateXcal, data.CoordinateYcal, pressure)));
                } catch (InvalidOperationException) {
                    // Окно закрыто: больше некому рисовать
                    return;
                }
            }
        }
    }
}
