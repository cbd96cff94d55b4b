/*
 * Tests of CalibrateEngine: decoding a tablet packet, with and without coefficients, and
 * computing the coefficients from three pairs exactly and from more pairs by least squares.
 */
using DigitizerTestApp;
using Xunit;

namespace DigitizerTestApp.Tests {
    /// <summary>
    /// Checks CalibrateEngine by its results, building a fresh engine for each check, with null
    /// coefficients when only the raw decode or CalculateCoefficient is tested. One fact decodes
    /// the flags, the 24-bit little-endian coordinates and the 16-bit pressure, and checks that the
    /// calibrated pair is filled only when eight coefficients are given. The other facts solve
    /// coefficients from point sets built by Points and compare the first six to six decimal
    /// places.
    /// </summary>
    public class CalibrateEngineTests {
        // Side key and rubber set, X = 10000, Y = 5000, pressure = 0x0234 = 564.
        static readonly byte[] Packet = { 0x02, 0x06, 0x10, 0x27, 0x00, 0x88, 0x13, 0x00, 0x34, 0x02 };

        [Fact]
        public void DecodesPacketAndCalibratesOnlyWithEightCoefficients() {
            // Without coefficients only the raw fields are decoded: X comes from bytes 0x10, 0x27,
            // 0x00, which is 0x2710 = 10000, and the calibrated pair stays 0.
            CalibratedData raw = new CalibrateEngine(null).ProcessData(Packet);
            Assert.True(raw.SideKeyPressed);
            Assert.True(raw.RubberTouch);
            Assert.Equal(10000, raw.CoordinateX);
            Assert.Equal(5000, raw.CoordinateY);
            Assert.Equal(564, raw.Press);
            Assert.Equal(0, raw.CoordinateXcal);
            Assert.Equal(0, raw.CoordinateYcal);

            // Flag 0x02 on its own sets only the side key, so the rubber seen in 0x06 comes from
            // bit 0x04.
            CalibratedData side = new CalibrateEngine(null).ProcessData(new byte[] { 2, 0x02, 0, 0, 0, 0, 0, 0, 0, 0 });
            Assert.True(side.SideKeyPressed);
            Assert.False(side.RubberTouch);

            // Traced: Xcal = 0.5·10000 + 0.25·5000 + 100 = 6350 and Ycal = 0.25·10000 + 0.5·5000 −
            // 100 = 4900.
            double[] k = { 0.5, 0.25, 100, 0.25, 0.5, -100, 0, 0 };
            CalibratedData cal = new CalibrateEngine(k).ProcessData(Packet);
            Assert.Equal(6350, cal.CoordinateXcal);
            Assert.Equal(4900, cal.CoordinateYcal);

            // The same six terms without the last two are not applied, so both calibrated values
            // stay 0.
            CalibratedData six = new CalibrateEngine(new double[] { 0.5, 0.25, 100, 0.25, 0.5, -100 }).ProcessData(Packet);
            Assert.Equal(0, six.CoordinateXcal);
            Assert.Equal(0, six.CoordinateYcal);
        }

        [Fact]
        public void ThreePairsAreSolvedExactly() {
            SystemPoints samples = Points(10, 10, 110, 10, 10, 110);
            SystemPoints ideal = Points(20, 30, 220, 30, 20, 330);

            double[] k = new CalibrateEngine(null).CalculateCoefficient(ideal, samples);

            // Eight coefficients come back, though only the first six are compared.
            Assert.Equal(8, k.Length);
            AssertCoefficients(new double[] { 2, 0, 0, 0, 3, 0 }, k);
        }

        [Fact]
        public void MorePairsOfOneAffineMapGiveItBackByLeastSquares() {
            // x' = 2x + 0.5y + 7, y' = -x + 3y + 11
            int[] xs = { 100, 900, 400, 700, 250 };
            int[] ys = { 200, 150, 800, 600, 450 };
            SystemPoints samples = new SystemPoints();
            SystemPoints ideal = new SystemPoints();
            for (int i = 0; i < xs.Length; i++) {
                samples.Add(xs[i], ys[i]);
                // Every y is even, so ys[i] / 2 is exact; for example, (100, 200) maps to (307,
                // 511).
                ideal.Add(2 * xs[i] + ys[i] / 2 + 7, -xs[i] + 3 * ys[i] + 11);
            }

            double[] k = new CalibrateEngine(null).CalculateCoefficient(ideal, samples);

            AssertCoefficients(new double[] { 2, 0.5, 7, -1, 3, 11 }, k);
        }

        [Fact]
        public void UnequalOrTooFewPairsGiveNull() {
            CalibrateEngine engine = new CalibrateEngine(null);
            // Four ideal points against three samples give null, and so do just two matched pairs.
            Assert.Null(engine.CalculateCoefficient(Points(0, 0, 1, 0, 0, 1, 1, 1), Points(0, 0, 1, 0, 0, 1)));
            Assert.Null(engine.CalculateCoefficient(Points(0, 0, 1, 0), Points(0, 0, 1, 0)));
        }

        static SystemPoints Points(params int[] xy) {
            SystemPoints points = new SystemPoints();
            for (int i = 0; i < xy.Length; i += 2) {
                points.Add(xy[i], xy[i + 1]);
            }
            return points;
        }

        static void AssertCoefficients(double[] expected, double[] k) {
            for (int i = 0; i < expected.Length; i++) {
                // Six decimal places leave room for least-squares rounding.
                Assert.Equal(expected[i], k[i], 6);
            }
        }
    }
}
