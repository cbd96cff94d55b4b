/*
 * Shows a borderless, topmost window over a chosen area of the monitor the demo was started on,
 * and draws pen strokes on its white panel. The constructor sizes the window from a rectangle
 * given relative to that monitor, mapped through the monitor's rotation. Pen samples arrive
 * through the static RegisterClick queue. The caller then blocks in DemoLoop, which takes one
 * sample per pass, maps it the same way, and draws a dot plus a segment from the last drawn
 * sample. Only the Close button or ESC can close the window, because they set the flag that the
 * closing handler checks.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace DigitizerTestApp {

    /// <summary>
    /// Демонстрационное окно для полноэкранного прорисовывания траекторий.
    /// </summary>
    public class FormDemo : Form {

        /// <summary>
        /// Экземпляр класса содержит информацию о месте расположения окна и размере
        /// поля для рисования. Координаты относительно окна. Правильное взаимоположение
        /// не обязательно. Возможна прорисовка на частях монитора
        /// </summary>
        public FormDemo(Rectangle r, MonitorInfo mi) {
            // InitializeComponent must run first, so that pnPad and btClose exist before the code
            // below positions them.
            InitializeComponent();

            // Сохраним монитор на котором была запущена демонстрация и его
            // ориентацию. Верхний левый угол окна должен лежать на этом мониторе,
            // иначе все репер-точки будут испорчены
            m_StartScreenRotation = mi.Orientation;
            // Rotation and screen are stored before Normalize(r) runs, because both Normalize
            // overloads read them. mi.Index must be a valid index into Screen.AllScreens, or this
            // line throws.
            m_StartScreen = Screen.AllScreens[mi.Index];

            Rectangle rect = Normalize(r);

            // Положение на рабочем столе и размер окна
            // Размер равен размеру монитора на котором была запущена демонстрация.
            this.Width = Screen.AllScreens[mi.Index].Bounds.Width;
            // The window first takes the full size and origin of the start monitor. The
            // rectangle's offset and size then override them, so that only the chosen area is
            // covered.
            this.Height = Screen.AllScreens[mi.Index].Bounds.Height;
            this.StartPosition = FormStartPosition.Manual;
            // Положение окна устанавливается такое, чтобы оно полностью покрывало монитор
            // на котором была запущена демонстрация
            this.Location = Screen.AllScreens[mi.Index].Bounds.Location;

            // Положение области для рисования и ее размер
            this.Left += rect.Left;
            // rect is relative to the monitor's top-left corner, so it is added to the monitor
            // origin. A monitor at (1920, 0) and rect (100, 50, 800, 600) give an 800 by 600
            // window at (2020, 50).
            this.Top += rect.Top;
            this.Width = rect.Width;
            this.Height = rect.Height;

            // Окно всегда поверх всех
            this.TopMost = true;

            // Положение панели на которой рисуются линии
            // Линии не прорисовывваются за панелью, значит окно покрывает область больше чем
            // области панели
            pnPad.Left = 10;
            // The panel is inset 10 pixels, so the navy form background shows as a frame, and
            // strokes drawn through the panel's graphics are clipped to it.
            pnPad.Top = 10;
            // Размер панели, отнимаем еще 20 пикселов обрамления окна (10+10)
            pnPad.Width = this.Width - 20;
            // The 800 by 600 window from the example gets a 780 by 580 panel.
            pnPad.Height = this.Height - 20;

            // Очередное положение кнопки
            btClose.Left = pnPad.Width - btClose.Width - 10;
            // btClose is a child of the panel, so these are panel coordinates, placing it 10
            // pixels in from the panel's bottom-right corner.
            btClose.Top = pnPad.Height - btClose.Height - 10;

            // Просто очищаем панель от предыдущих запусков
            pnPad.CreateGraphics().Clear(pnPad.BackColor);

            // Очищаем очередь с координатами для рисования. Старые значения не актуальны, так
            // как могут появиться при стирании предыдущей информации
            m_Points.Clear();
        }

        /// <summary>
        /// Этот метод используется для занесения в очередь рисования очередной
        /// координаты точки на поверхности. 
        /// Координаты относительно окна.
        /// </summary>
        public static void RegisterClick(int x, int y, int p) {
            // The queue is static, so samples can be added without a reference to the window.
            // DemoLogic consumes them one per DemoLoop pass, and a pressure of 0 ends the current
            // stroke.
            m_Points.Enqueue(new DemoPoint(x, y, p));
        }

        /// <summary>
        /// Сердце модуля демонстрации. Этот метод блокирует программный поток
        /// вызвавний демонстрацию, пока пользователь не выйдет из окна демонстрации.
        /// Этот вызов неотъемлемая часть диалогового окна. Если поток закончился,
        /// то окна демонстрации не существует
        /// </summary>
        public string DemoLoop() {
            // Runs until the window handle is gone (Created turns false after Close) or m_result
            // is set, then hands m_result back to the caller.
            while (this.Created && m_result == null) {
                // Each pass takes at most one queued sample, so a burst of samples is drawn over
                // several passes.
                bool movement = DemoLogic();
                if (movement) {
                    // В агрессивных режимах команд на рисование может быть более 100 в секунду.
                    // При этом каждый вызов метода OnPaint стирает фон и прорисовывает
                    // линию сначала. Перерисовка создает эффект мерцания.
                    this.Invalidate();
                }
                // DoEvents pumps messages, so the Close button, ESC and painting keep working
                // while the caller's thread stays inside this loop.
                Application.DoEvents();
            }
            return m_result;
        }

        /// <summary>
        /// Каждая новая точка соединяется линией с предыдущей отрисованной.
        /// Если Pressure == 0, то перо оторвано от панели, и предыдущая точка
        /// в расчет больше не берется. Если Pressure &lt; 0, то рисуем белым цветом.
        /// </summary>
        /// <returns>true - если окно нужно перерисовать</returns>
        private bool DemoLogic() {
            // Если после попытки получения данных таковых нет, то просто ничего не делаем
            DemoPoint point = null;
            // Признак изменения изображения. Если старый рисунок был стерт, то окно нужно обновлять
            bool movement = false;
            // Толщина линии
            int STROKE = 1;

            // Если кому-то хочется сбросить экран, то возможно, нужно удалять из
            // очереди все эелементы, пред тем как сбросить экран
            if (m_Points.Count == 0) {
                return movement;
            }

            // Есть какие-то данные, работаем
            point = m_Points.Dequeue();

            // Если давление равно нулю, значит перо оторвано от панели.
            // Предыдущая точка в рассчет не берется.
            if (point.Pressure == 0) {
                // Resetting to the invalid sentinel makes the next sample start a new stroke
                // instead of being joined to the one before the lift.
                m_LastPainted = new DemoPoint();
                return movement;
            }

            // Нормализуем положение относительно положения монитора на котором была запущена
            // демонстрация. Мы исходим из того что прорисовывать линии можно только начиная
            // с этой точки.
            point = Normalize(point);
            // Выбираем цвет
            Color paint = point.Pressure < 0 ? Color.White : m_SelectedColor;

            // Создаем заполнение или прорисовываем линии на панели на которую нажимали пером
            Graphics g = pnPad.CreateGraphics();

            // Задаем прямоугольник для вписывания в него эллипса.
            int x = point.CoordX - STROKE / 2 - pnPad.Left - (this.Left - m_StartScreen.Bounds.X);
            // Both coordinates go from start-monitor space to panel space by removing the panel
            // offset and the window's offset from the monitor origin, and STROKE / 2 is 0 in
            // integer division. Example: monitor X 1920, window Left 2020, panel Left 10 and
            // sample X 500 give x = 500 - 0 - 10 - 100 = 390.
            int y = point.CoordY - STROKE / 2 - pnPad.Top - (this.Top - m_StartScreen.Bounds.Y);
            // Проверяем дополнительно, что перо попадает на рабочую поверхность, а не рамку
            if (x < 0 || x > pnPad.Width - 1 || y < 0 || y > pnPad.Height - 1) {
                // Координаты не попадают на область рисования. Производить никакие
                // перемещения не будем. Просто переставляем текущий маркер
                point = m_LastPainted.Copy();
            } else {
                // Only samples inside the panel get a dot. An outside sample is replaced by a copy
                // of the last drawn one, so the check below sees no change and draws no line. If
                // no stroke is in progress, that copy is the invalid sentinel and the stroke stays
                // ended.
                using (SolidBrush brush = new SolidBrush(paint)) {
                    g.FillEllipse(brush, x, y, STROKE, STROKE);
                }
            }

            // Если раше прорисовывали, то будем соединять участки линией
            if (m_LastPainted.IsValid()) {
                // Если первая координата это не повтор, то значит можно провести линию
                if (m_LastPainted.CoordX != point.CoordX || m_LastPainted.CoordY != point.CoordY) {
                    // m_LastPainted keeps monitor-space coordinates, so it goes through the same
                    // conversion as the current sample before the segment is drawn.
                    int _x = m_LastPainted.CoordX - STROKE / 2 - pnPad.Left - (this.Left - m_StartScreen.Bounds.X);
                    int _y = m_LastPainted.CoordY - STROKE / 2 - pnPad.Top - (this.Top - m_StartScreen.Bounds.Y);
                    Point p1 = new Point(_x, _y);
                    Point p2 = new Point(x, y);
                    using (Pen pen = new Pen(paint, STROKE)) {
                        g.DrawLine(pen, p1, p2);
                    }
                }
            }
            g.Dispose();

            // A copy is stored so m_LastPainted never shares an instance with another sample.
            m_LastPainted = point.Copy();

            return movement;
        }

        /// <summary>
        /// Перевод прямоугольника заданного относительно верхнего левого угла монитора
        /// на котором запущена демонстрация в положение относительно верхнего левого угла
        /// текущего окна. Повороты системы координат монитора обрабатываются при
        /// получении репер-точек и перевода их в относительное положение.
        /// </summary>
        private Rectangle Normalize(Rectangle rec) {
            // Fields the switch does not set stay zero, so a rotation outside 0 to 3 gives an
            // empty rectangle at the origin.
            Rectangle res = new Rectangle();
            switch (m_StartScreenRotation) {
                case 0:
                    res.X = rec.X;
                    res.Y = rec.Y;
                    res.Width = rec.Width;
                    res.Height = rec.Height;
                    break;
                case 1:
                    // Rotation 1 swaps width and height and measures X back from the right edge.
                    // With monitor width 1080, rec (100, 50, 800, 600) becomes (430, 100, 600,
                    // 800).
                    res.X = m_StartScreen.Bounds.Width - rec.Y - rec.Height;
                    res.Y = rec.X;
                    res.Width = rec.Height;
                    res.Height = rec.Width;
                    break;
                case 2:
                    // Rotation 2 mirrors both axes. On a 1920 by 1080 monitor, rec (100, 50, 800,
                    // 600) becomes (1020, 430, 800, 600).
                    res.X = m_StartScreen.Bounds.Width - rec.X - rec.Width;
                    res.Y = m_StartScreen.Bounds.Height - rec.Y - rec.Height;
                    res.Width = rec.Width;
                    res.Height = rec.Height;
                    break;
                case 3:
                    // Rotation 3 measures Y back from the bottom edge instead. With monitor height
                    // 1920, rec (100, 50, 800, 600) becomes (50, 1020, 600, 800).
                    res.X = rec.Y;
                    res.Y = m_StartScreen.Bounds.Height - rec.X - rec.Width;
                    res.Width = rec.Height;
                    res.Height = rec.Width;
                    break;
            }
            return res;
        }

        /// <summary>
        /// Преобразует положение на репер-манели в относительное положение на
        /// монитор, на котором запущена демонстрация с учетом поворота монитора.
        /// Относительное положение вычисляется относительно верхнего левого угла
        /// монитора.
        /// На репер-панели относительное положение уже заданно относительно верхнего
        /// левого угла монитора.
        /// </summary>
        private DemoPoint Normalize(DemoPoint dp) {
            DemoPoint res = new DemoPoint();

            // An invalid sample matches no case, so the result keeps the invalid sentinel
            // coordinates.
            int rot = dp.IsValid() ? m_StartScreenRotation : Int32.MaxValue;
            switch (rot) {
                case 0:
                    res = dp.Copy();
                    break;

                case 1:
                    // With monitor width 1080, sample (100, 200) becomes (880, 100).
                    res.CoordX = m_StartScreen.Bounds.Width - dp.CoordY;
                    res.CoordY = dp.CoordX;
                    break;

                case 2:
                    // On a 1920 by 1080 monitor, sample (100, 200) becomes (1820, 880).
                    res.CoordX = m_StartScreen.Bounds.Width - dp.CoordX;
                    res.CoordY = m_StartScreen.Bounds.Height - dp.CoordY;
                    break;

                case 3:
                    res.CoordX = dp.CoordY;
                    // With monitor height 1920, sample (100, 200) becomes (200, 1820).
                    res.CoordY = m_StartScreen.Bounds.Height - dp.CoordX;
                    break;
            }

            // The pressure is kept for every rotation, so that the eraser still draws white.
            res.Pressure = dp.Pressure;
            return res;
        }

        /// <summary>
        /// Закрытие окна запрещаем, если пользователь дергает
        /// за крестик
        /// </summary>
        private void doOnFormClose(object sender, FormClosingEventArgs e) {
            // Any close that does not come through doOnCloseButtonClick is cancelled, so Alt+F4
            // does not end the demo.
            if (!m_bEscapePressed) {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Закрытие окна по кнопке или клавише ESC
        /// </summary>
        private void doOnCloseButtonClick(object sender, EventArgs e) {
            // The flag must be set before Close, because Close raises FormClosing synchronously
            // and the handler checks the flag there.
            m_bEscapePressed = true;
            this.Close();
        }

        /// <summary>
        /// ESC clicks btClose as the CancelButton through the dialog-key step, but Mono's
        /// DoEvents, which DemoLoop pumps, skips that step, so the key is taken here as well.
        /// </summary>
        private void doOnKeyDown(object sender, KeyEventArgs e) {
            if (e.KeyCode == Keys.Escape) {
                doOnCloseButtonClick(sender, e);
            }
        }

        /// <summary>
        /// Результат демонстрации
        /// </summary>
        private string m_result = null;

        /// <summary>
        /// Очередь точек с координатами для вывода
        /// </summary>
        private static Queue<DemoPoint> m_Points = new Queue<DemoPoint>();

        /// <summary>
        /// Координаты последней отрисованной точки
        /// </summary>
        private DemoPoint m_LastPainted = new DemoPoint();

        /// <summary>
        /// Выбранный цвет для рисования
        /// </summary>
        private Color m_SelectedColor = Color.Red;

        /// <summary>
        /// Разрешение на закрытие окна
        /// </summary>
        private bool m_bEscapePressed = false;

        /// <summary>
        /// Монитор на котором была запущена демонстрация и его ориентация
        /// </summary>
        private Screen m_StartScreen;
        private int m_StartScreenRotation;

        #region Required by Designer

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel pnPad;
        private System.Windows.Forms.Button btClose;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Besides layout, this sets btClose as CancelButton, so ESC performs its click and takes
        /// the same closing path. It also removes the border and control box.
        /// </summary>
        private void InitializeComponent() {
            this.pnPad = new System.Windows.Forms.Panel();
            this.btClose = new System.Windows.Forms.Button();
            this.pnPad.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnPad
            // 
            this.pnPad.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.pnPad.BackColor = System.Drawing.Color.White;
            this.pnPad.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnPad.Controls.Add(this.btClose);
            this.pnPad.Location = new System.Drawing.Point(10, 10);
            this.pnPad.Name = "pnPad";
            this.pnPad.Size = new System.Drawing.Size(430, 430);
            this.pnPad.TabIndex = 0;
            // 
            // btClose
            // 
            this.btClose.BackColor = System.Drawing.SystemColors.Control;
            this.btClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btClose.Location = new System.Drawing.Point(310, 10);
            this.btClose.Name = "btClose";
            this.btClose.Size = new System.Drawing.Size(110, 40);
            this.btClose.TabIndex = 1;
            this.btClose.Text = "Close Demo [ESC]";
            this.btClose.UseVisualStyleBackColor = false;
            this.btClose.Click += new System.EventHandler(this.doOnCloseButtonClick);
            // 
            // FormDemo
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Navy;
            this.CancelButton = this.btClose;
            this.ClientSize = new System.Drawing.Size(450, 450);
            this.ControlBox = false;
            this.Controls.Add(this.pnPad);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "FormDemo";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "DemoForm";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.doOnFormClose);
            this.KeyPreview = true;
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.doOnKeyDown);
            this.pnPad.ResumeLayout(false);
            this.ResumeLayout(false);
            
        }

        #endregion
    }
}
