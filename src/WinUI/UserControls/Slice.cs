/*
 * One slice of a PieChart: its legend text, its value and the colour it is drawn in.
 */
using System.Drawing;

namespace IXREFEN.ALRAVIA.WinUI.UserControls
{
    /// <summary>
    /// A labelled value of a pie chart.
    /// </summary>
    public class Slice
    {
        private string m_label;
        private int m_value;
        private Color m_color;

        public Slice(string label, int value, Color color)
        {
            m_label = label;
            m_value = value;
            m_color = color;
        }

        public string Label
        {
            get { return m_label; }
        }

        public int Value
        {
            get { return m_value; }
        }

        public Color Color
        {
            get { return m_color; }
        }
    }
}
