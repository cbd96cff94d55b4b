/*
 * Holds plain data used by the calibration code: the decoded fields of one tablet packet, tablet
 * constants, and a store of coordinate pairs. SystemPoints keeps its pairs in one flat list, with
 * X at even and Y at odd positions, so point i sits at entries 2i and 2i + 1.
 */
namespace DigitizerTestApp {
    /// <summary>
    /// Данная структура хранит данные, полученные с планшета: состояние кнопок,
    /// исходные координаты, откалиброванные координаты и давление пера.
    /// </summary>
    public sealed class CalibratedData {
        public bool SideKeyPressed;
        public bool RubberTouch;
        public int CoordinateX;
        public int CoordinateY;
        public int CoordinateXcal;
        public int CoordinateYcal;
        public int Press;
    }

    /// <summary>
    /// Константы планшета
    /// </summary>
    public sealed class CalibrateConst {
        public const int CoordCoef = 1 << 25;
        public const int CoordOffset = 1 << 13;
        public const int PressCoef = 1 << 17;
        public const int XMax = 8000;
        public const int YMax = 6000;
        public const int PMax = 1024;

        // Линии на дюйм (Lines Per Inch)
        public const int LPI = 600;
    }

    /// <summary>
    /// Хранилище репер-точек и координат, выбранных на планшете.
    /// </summary>
    public sealed class SystemPoints {
        /// <summary>
        /// Values are stored boxed, so the getters unbox them with an int cast.
        /// </summary>
        private System.Collections.ArrayList m_data = new System.Collections.ArrayList();

        /// <summary>
        /// Удаление всех точек из хранилища
        /// </summary>
        public void Clear() {
            // Все время переприсваиваем. Экономит кучу нервов.
            m_data = new System.Collections.ArrayList();
        }

        /// <summary>
        /// Размер набора (количество точек).
        /// </summary>
        public int Size() {
            // Each point takes two entries, so 6 entries give a size of 3.
            return m_data.Count / 2;
        }

        /// <summary>
        /// Добавляет в хранилище очередную калибровочную точку
        /// </summary>
        public void Add(int CoordinateX, int CoordinateY) {
            m_data.Add(CoordinateX);
            m_data.Add(CoordinateY);
        }

        /// <summary>
        /// Позволяет извлечь из хранилища данные по номеру набора. Номер стандартный
        /// программный. Начинается с нуля
        /// </summary>
        public int getCoordinateX(int index) {
            // An index at or beyond Size() reaches past the list, and the ArrayList indexer throws
            // ArgumentOutOfRangeException.
            return (int)m_data[2 * index];
        }
        public int getCoordinateY(int index) {
            return (int)m_data[2 * index + 1];
        }

        public void setCoordinateX(int index, int v) {
            // The setters only overwrite an existing pair and cannot grow the store, so Add must
            // create the point first.
            m_data[2 * index] = v;
        }
        public void setCoordinateY(int index, int v) {
            m_data[2 * index + 1] = v;
        }
    } 
}
