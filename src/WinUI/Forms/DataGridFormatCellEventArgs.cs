/*
 * Arguments of FormatCellEventHandler: a formattable DataGrid column raises SetCellFormat before it
 * paints a cell, and paints the cell with the font and brushes the handler leaves here.
 */
using System;
using System.Drawing;

namespace IXREFEN.ALRAVIA.WinUI.Forms
{
    /// <summary>
    /// Cell position and the font and brushes to paint the cell with.
    /// </summary>
    public class DataGridFormatCellEventArgs : EventArgs
    {
        private int m_row;
        private int m_column;
        private Font m_textFont;
        private Brush m_backBrush;
        private Brush m_foreBrush;

        public DataGridFormatCellEventArgs(int row, int column, Font textFont, Brush backBrush, Brush foreBrush)
        {
            m_row = row;
            m_column = column;
            m_textFont = textFont;
            m_backBrush = backBrush;
            m_foreBrush = foreBrush;
        }

        /// <summary>
        /// Row of the cell being painted.
        /// </summary>
        public int Row
        {
            get { return m_row; }
        }

        /// <summary>
        /// Index of the cell's column in the table style.
        /// </summary>
        public int Column
        {
            get { return m_column; }
        }

        public Font TextFont
        {
            get { return m_textFont; }
            set { m_textFont = value; }
        }

        public Brush BackBrush
        {
            get { return m_backBrush; }
            set { m_backBrush = value; }
        }

        public Brush ForeBrush
        {
            get { return m_foreBrush; }
            set { m_foreBrush = value; }
        }
    }
}
