/*
 * A progress bar for work of unknown length: a row of squares or circles in which one shape after
 * the other is drawn highlighted, so that the highlight runs across the bar once per CycleSpeed
 * milliseconds for as long as the control has a window.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace IXREFEN.ALRAVIA.Shared
{
    /// <summary>
    /// Animated progress bar without a value.
    /// </summary>
    public class TimelessProgressBar : Control
    {
        #region Private Fields

        private Border3DStyle m_borderStyle = Border3DStyle.Flat;
        private int m_cycleSpeed = 2000;
        private int m_shapeSize = 7;
        private int m_shapeSpacing = 20;
        private ElementStyle m_shapeToDraw = ElementStyle.Square;
        private int m_position;
        private Timer m_timer;

        #endregion Private Fields

        #region Constructor

        public TimelessProgressBar()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint |
                ControlStyles.DoubleBuffer | ControlStyles.ResizeRedraw, true);

            m_timer = new Timer();
            m_timer.Tick += new EventHandler(OnTimer_Tick);
            SetTimerInterval();
        }

        #endregion Constructor

        #region Properties

        /// <summary>
        /// Border drawn around the bar.
        /// </summary>
        public Border3DStyle BorderStyle
        {
            get { return m_borderStyle; }
            set
            {
                m_borderStyle = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Milliseconds the highlight takes to run once across the bar.
        /// </summary>
        public int CycleSpeed
        {
            get { return m_cycleSpeed; }
            set
            {
                m_cycleSpeed = Math.Max(1, value);
                SetTimerInterval();
            }
        }

        /// <summary>
        /// Width and height of one shape in pixels.
        /// </summary>
        public int ShapeSize
        {
            get { return m_shapeSize; }
            set
            {
                m_shapeSize = Math.Max(1, value);
                SetTimerInterval();
                Invalidate();
            }
        }

        /// <summary>
        /// Gap between two shapes in pixels.
        /// </summary>
        public int ShapeSpacing
        {
            get { return m_shapeSpacing; }
            set
            {
                m_shapeSpacing = Math.Max(0, value);
                SetTimerInterval();
                Invalidate();
            }
        }

        /// <summary>
        /// Shape drawn for each element of the bar.
        /// </summary>
        public ElementStyle ShapeToDraw
        {
            get { return m_shapeToDraw; }
            set
            {
                m_shapeToDraw = value;
                Invalidate();
            }
        }

        #endregion Properties

        #region Overrides

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            m_timer.Start();
        }

        protected override void OnHandleDestroyed(EventArgs e)
        {
            m_timer.Stop();
            base.OnHandleDestroyed(e);
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            SetTimerInterval();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.Clear(BackColor);

            int count = ShapeCount;
            int y = (Height - m_shapeSize) / 2;

            using (Brush activeBrush = new SolidBrush(ForeColor))
            using (Brush idleBrush = new SolidBrush(ControlPaint.LightLight(ForeColor)))
            {
                for (int i = 0; i < count; i++)
                {
                    Rectangle shape = new Rectangle(m_shapeSpacing / 2 + i * (m_shapeSize + m_shapeSpacing) + 2, y, m_shapeSize, m_shapeSize);
                    Brush brush = (i == m_position) ? activeBrush : idleBrush;
                    if (m_shapeToDraw == ElementStyle.Circle)
                    {
                        g.FillEllipse(brush, shape);
                    }
                    else
                    {
                        g.FillRectangle(brush, shape);
                    }
                }
            }

            ControlPaint.DrawBorder3D(g, ClientRectangle, m_borderStyle);
            base.OnPaint(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && m_timer != null)
            {
                m_timer.Stop();
                m_timer.Dispose();
                m_timer = null;
            }
            base.Dispose(disposing);
        }

        #endregion Overrides

        #region Private Methods

        /// <summary>
        /// Number of shapes that fit into the bar, at least one.
        /// </summary>
        private int ShapeCount
        {
            get { return Math.Max(1, (Width - 4) / (m_shapeSize + m_shapeSpacing)); }
        }

        /// <summary>
        /// One tick moves the highlight by one shape, so a cycle takes CycleSpeed milliseconds.
        /// </summary>
        private void SetTimerInterval()
        {
            if (m_timer != null)
            {
                m_timer.Interval = Math.Max(10, m_cycleSpeed / ShapeCount);
            }
        }

        private void OnTimer_Tick(object sender, EventArgs e)
        {
            m_position = (m_position + 1) % ShapeCount;
            Invalidate();
        }

        #endregion Private Methods
    }
}
