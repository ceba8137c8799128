/*
 * A pie chart of Slices: the pie fills the left part of the control, each slice in proportion to
 * its value, and a legend with one colour box and label per slice stands to its right.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace IXREFEN.ALRAVIA.WinUI.UserControls
{
    /// <summary>
    /// Pie chart with a legend.
    /// </summary>
    public class PieChart : UserControl
    {
        private const int MARGIN = 4;
        private const int LEGEND_BOX = 10;

        private ArrayList m_slices = new ArrayList();

        public PieChart()
        {
            SetStyle(ControlStyles.DoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.ResizeRedraw, true);
        }

        /// <summary>
        /// Replaces all slices; null leaves the chart empty.
        /// </summary>
        public Slice[] SetArray
        {
            set
            {
                m_slices.Clear();
                if (value != null)
                {
                    m_slices.AddRange(value);
                }
                Invalidate();
            }
        }

        /// <summary>
        /// Adds a slice after the existing ones.
        /// </summary>
        public void AddSlice(Slice slice)
        {
            m_slices.Add(slice);
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            Graphics g = e.Graphics;
            int diameter = Math.Min(Width / 2, Height) - 2 * MARGIN;
            if (diameter <= 0)
            {
                return;
            }
            Rectangle pie = new Rectangle(MARGIN, (Height - diameter) / 2, diameter, diameter);

            long total = 0;
            foreach (Slice slice in m_slices)
            {
                total += Math.Max(0, slice.Value);
            }

            float start = -90f;
            int legendX = pie.Right + 3 * MARGIN;
            int legendY = MARGIN;
            foreach (Slice slice in m_slices)
            {
                using (Brush brush = new SolidBrush(slice.Color))
                {
                    if (total > 0 && slice.Value > 0)
                    {
                        float sweep = 360f * slice.Value / total;
                        g.FillPie(brush, pie, start, sweep);
                        g.DrawPie(SystemPens.ControlDark, pie, start, sweep);
                        start += sweep;
                    }

                    g.FillRectangle(brush, legendX, legendY + 2, LEGEND_BOX, LEGEND_BOX);
                    g.DrawRectangle(SystemPens.ControlDark, legendX, legendY + 2, LEGEND_BOX, LEGEND_BOX);
                }
                using (Brush textBrush = new SolidBrush(ForeColor))
                {
                    g.DrawString(slice.Label, Font, textBrush, legendX + LEGEND_BOX + MARGIN, legendY);
                }
                legendY += Math.Max(Font.Height, LEGEND_BOX) + MARGIN;
            }
        }
    }
}
