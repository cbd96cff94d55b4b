/*
 * Holds one pen sample as X, Y and pressure. An int.MinValue coordinate marks "no point", which
 * new default instances carry and IsValid tests.
 */
namespace DigitizerTestApp {
    /// <summary>
    /// Структура для хранения очередной точки от пера
    /// </summary>
    public sealed class DemoPoint {
        public DemoPoint() { }

        public DemoPoint(int x, int y, int p) {
            Set(x, y, p);
        }

        public void Set(int x, int y, int p) {
            CoordX = x;
            CoordY = y;
            Pressure = p;
        }

        /// <summary>
        /// Returns a separate instance, so two holders never share state.
        /// </summary>
        public DemoPoint Copy() {
            DemoPoint res = new DemoPoint();
            res.Set(CoordX, CoordY, Pressure);
            return res;
        }

        public bool IsValid() {
            return CoordX != int.MinValue && CoordY != int.MinValue;
        }

        public int Pressure;
        public int CoordX = int.MinValue;
        public int CoordY = int.MinValue;
    } 
}
