/*
 * Decodes raw tablet packets into button flags, coordinates and pressure. When coefficients are
 * present, it maps the coordinates through x' = k0*x + k1*y + k2 and y' = k3*x + k4*y + k5.
 * CalculateCoefficient builds these coefficients from paired reference and measured points:
 * exactly three pairs are solved exactly, and more pairs are fitted by least squares. The result
 * is the eight-element array that the constructor accepts.
 */
using System;

namespace DigitizerTestApp {
    /// <summary>
    /// Класс принимает первоначальные данные с планшета и преобразовывает
    /// в положение в заданных координатах.
    /// 
    /// Класс работает в конечном итоге над задачей линейной интерполяции
    /// с коэффициентами, вычисленными методом CalculateCoefficient().
    /// </summary>
    public sealed class CalibrateEngine {
        /// <summary>
        /// A null array, or one not exactly eight long, leaves m_frgKoeficients null, and
        /// ProcessData then leaves the calibrated fields at 0.
        /// </summary>
        public CalibrateEngine(double[] koeficients) {
            // При неверном количестве коэффициентов будем работать без 
            // дополнительных калибровок
            if (koeficients != null)
                if (koeficients.Length == 8) {
                    m_frgKoeficients = koeficients;
                }
        }

        /// <summary>
        /// Метод обрабатывает необработанные данные пера в откалиброванные.
        /// </summary>
        public CalibratedData ProcessData(byte[] data) {
            CalibratedData result = new CalibratedData();

            // Bits 1 and 2 of byte 1 give SideKeyPressed and RubberTouch. The packet needs at
            // least 10 bytes, or the indexing below throws.
            byte b1 = data[1];
            result.SideKeyPressed = (b1 & (1 << 1)) > 0;
            result.RubberTouch = (b1 & (1 << 2)) > 0;

            // X and Y are 24-bit little-endian values and pressure is 16-bit little-endian. Bytes
            // 0x10, 0x27, 0x00 at offsets 2 to 4 give X = 10000.
            result.CoordinateX = data[4] * 65536 + data[3] * 256 + data[2];
            result.CoordinateY = data[7] * 65536 + data[6] * 256 + data[5];
            result.Press = data[9] * 256 + data[8];

            // Если калибровочные коэффициенты заданы, вычисляем откалиброванные координаты
            if (m_frgKoeficients != null) {
                // Convert.ToInt32 rounds to the nearest integer. With k0 = 1.45, k1 = 0, k2 = 0
                // and X = 7, this gives Convert.ToInt32(10.15) = 10.
                result.CoordinateXcal = Convert.ToInt32(m_frgKoeficients[0] * result.CoordinateX +
                                                       m_frgKoeficients[1] * result.CoordinateY
                                                       + m_frgKoeficients[2]);
                result.CoordinateYcal = Convert.ToInt32(m_frgKoeficients[3] * result.CoordinateX +
                                                       m_frgKoeficients[4] * result.CoordinateY
                                                       + m_frgKoeficients[5]);
            }

            return result;
        }

        /// <summary>
        /// Вычисление калибровочных коэффициентов по эталонным и прочитанным с планшета
        /// точкам.
        /// </summary>
        /// <param name="Ideal">Эталлонные координаты.</param>
        /// <param name="Samples">Прочитанные с планшета координаты.</param>
        /// <returns>Массив из 8 коэффициентов или null, если данные неверны.</returns>
        public double[] CalculateCoefficient(SystemPoints Ideal, SystemPoints Samples) {
            // Временные переменные для вычисления координат
            double[] Av = new double[3];
            double[] Bv = new double[3];
            double[] Cv = new double[3];
            double[] Dv = new double[3];

            // Результирующие коэффициенты
            double[] k = new double[8];

            // Проверяем что передали правильные данные
            if (Ideal.Size() != Samples.Size() || Ideal.Size() < 3) {
                // A null result is what the constructor treats as no calibration.
                return null;
            }

            // Задаем начальные значения A, B, C, D и k
            if (Ideal.Size() == 3) {
                for (int v = 0; v < Ideal.Size(); v++) {
                    // With three pairs, the measured X and Y go into Av and Bv and the reference X
                    // and Y into Cv and Dv, one point per index.
                    Av[v] = Convert.ToDouble(Samples.getCoordinateX(v));
                    Bv[v] = Convert.ToDouble(Samples.getCoordinateY(v));
                    Cv[v] = Convert.ToDouble(Ideal.getCoordinateX(v));
                    Dv[v] = Convert.ToDouble(Ideal.getCoordinateY(v));
                }
            } else {
                for (int v = 0; v < Ideal.Size(); v++) {
                    // Вычисляем суммы
                    Av[2] += Convert.ToDouble(Samples.getCoordinateX(v));
                    Bv[2] += Convert.ToDouble(Samples.getCoordinateY(v));
                    Cv[2] += Convert.ToDouble(Ideal.getCoordinateX(v));
                    Dv[2] += Convert.ToDouble(Ideal.getCoordinateY(v));

                    Av[0] += Convert.ToDouble(Samples.getCoordinateX(v)) * Convert.ToDouble(Samples.getCoordinateX(v));
                    Av[1] += Convert.ToDouble(Samples.getCoordinateX(v)) * Convert.ToDouble(Samples.getCoordinateY(v));
                    Bv[0] = Av[1];
                    Bv[1] += Convert.ToDouble(Samples.getCoordinateY(v)) * Convert.ToDouble(Samples.getCoordinateY(v));

                    Cv[0] += Convert.ToDouble(Samples.getCoordinateX(v)) * Convert.ToDouble(Ideal.getCoordinateX(v));
                    Cv[1] += Convert.ToDouble(Samples.getCoordinateY(v)) * Convert.ToDouble(Ideal.getCoordinateX(v));
                    Dv[0] += Convert.ToDouble(Samples.getCoordinateX(v)) * Convert.ToDouble(Ideal.getCoordinateY(v));
                    Dv[1] += Convert.ToDouble(Samples.getCoordinateY(v)) * Convert.ToDouble(Ideal.getCoordinateY(v));
                }

                // Нормируем суммы произведений на суммы координат
                Av[0] /= Av[2];
                // Dividing the x-weighted normal equation by the sum of x, and the y-weighted one
                // by the sum of y, gives two weighted-average pseudo-points. Dividing by N below
                // makes index 2 the centroid. All three satisfy the fitted relation, so the
                // three-point formulas give the least-squares fit. A zero sum of x or y makes
                // these divisions produce infinity or NaN.
                Av[1] /= Bv[2];
                Bv[0] /= Av[2];
                Bv[1] /= Bv[2];
                Cv[0] /= Av[2];
                Cv[1] /= Bv[2];
                Dv[0] /= Av[2];
                Dv[1] /= Bv[2];

                // Делим на N
                Av[2] /= Ideal.Size();
                Bv[2] /= Ideal.Size();
                Cv[2] /= Ideal.Size();
                Dv[2] /= Ideal.Size();
            }

            // Вычисляем коэффициенты калибровки
            k[0] = ((Cv[0] - Cv[2]) * (Bv[1] - Bv[2]) - (Cv[1] - Cv[2]) * (Bv[0] - Bv[2])) /
                   ((Av[0] - Av[2]) * (Bv[1] - Bv[2]) - (Av[1] - Av[2]) * (Bv[0] - Bv[2]));

            // k[0] and k[1] solve, by Cramer's rule, the equations formed by subtracting point 2
            // from points 0 and 1, and k[2] follows from point 2. A zero shared determinant
            // (collinear points) yields infinity or NaN, not an exception. Example: measured (10,
            // 10), (110, 10), (10, 110) with reference X 20, 220, 20 give determinant 10000, k[0]
            // = 2, k[1] = 0 and k[2] = 0.
            k[1] = ((Cv[1] - Cv[2]) * (Av[0] - Av[2]) - (Cv[0] - Cv[2]) * (Av[1] - Av[2])) /
                   ((Av[0] - Av[2]) * (Bv[1] - Bv[2]) - (Av[1] - Av[2]) * (Bv[0] - Bv[2]));

            k[2] = (Bv[0] * (Av[2] * Cv[1] - Av[1] * Cv[2])
                    + Bv[1] * (Av[0] * Cv[2] - Av[2] * Cv[0])
                    + Bv[2] * (Av[1] * Cv[0] - Av[0] * Cv[1]))
                    /
                   ((Av[0] - Av[2]) * (Bv[1] - Bv[2]) - (Av[1] - Av[2]) * (Bv[0] - Bv[2]));

            // k[3] to k[5] repeat the same solution with Dv, the reference Y, in place of Cv.
            k[3] = ((Dv[0] - Dv[2]) * (Bv[1] - Bv[2]) - (Dv[1] - Dv[2]) * (Bv[0] - Bv[2])) /
                   ((Av[0] - Av[2]) * (Bv[1] - Bv[2]) - (Av[1] - Av[2]) * (Bv[0] - Bv[2]));

            k[4] = ((Dv[1] - Dv[2]) * (Av[0] - Av[2]) - (Dv[0] - Dv[2]) * (Av[1] - Av[2])) /
                   ((Av[0] - Av[2]) * (Bv[1] - Bv[2]) - (Av[1] - Av[2]) * (Bv[0] - Bv[2]));

            k[5] = (Bv[0] * (Av[2] * Dv[1] - Av[1] * Dv[2])
                    + Bv[1] * (Av[0] * Dv[2] - Av[2] * Dv[0])
                    + Bv[2] * (Av[1] * Dv[0] - Av[0] * Dv[1]))
                    /
                   ((Av[0] - Av[2]) * (Bv[1] - Bv[2]) - (Av[1] - Av[2]) * (Bv[0] - Bv[2]));

            // Вычисляем начальные коррдинаты и сдвинутые на 1000
            double xx = k[0] * Samples.getCoordinateX(1)
                        + k[1] * Samples.getCoordinateY(1)
                        + k[2] + 0.5;

            double yy = k[3] * Samples.getCoordinateX(1)
                        + k[4] * Samples.getCoordinateY(1)
                        + k[5] + 0.5;

            // Shifting one coordinate of sample 1 by 1000 changes the mapped value by 1000*k[0] or
            // 1000*k[4]. The sample's own value and the 0.5 cancel in the differences below.
            double x1 = k[0] * (Samples.getCoordinateX(1) + 1000.0)
                        + k[1] * Samples.getCoordinateY(1)
                        + k[2] + 0.5;

            double y1 = k[3] * Samples.getCoordinateX(1)
                        + k[4] * (Samples.getCoordinateY(1) + 1000.0)
                        + k[5] + 0.5;

            // Вычисляем разрешение
            double ResolutionX = Math.Abs(x1 - xx) / 2000;
            // Each resolution is therefore |k[0]| / 2 or |k[4]| / 2, so k[0] = k[4] = 2 gives 1
            // for both.
            double ResolutionY = Math.Abs(y1 - yy) / 2000;

            // Заполняем последние коэффициенты
            k[6] = Convert.ToInt32((ResolutionX + ResolutionY) / 2);
            // k[6] holds the rounded mean of the two resolutions, 1 in that example. ProcessData
            // reads only k[0] to k[5].
            k[7] = 0.0;

            return k;
        }

        /// <summary>
        /// Null unless an eight-element array was given; ProcessData checks it before calibrating.
        /// </summary>
        double[] m_frgKoeficients;
    }
}
