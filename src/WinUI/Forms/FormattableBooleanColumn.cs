/*
 * A DataGrid check box column whose cells are painted with the brushes a SetCellFormat handler
 * chooses per cell, and which raises BoolValueChanged when the user toggles the check box of the
 * cell being edited, by mouse or with the space bar. The column watches the grid's mouse and key
 * events to tell when that happened, writes the toggled value and raises the event.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace IXREFEN.ALRAVIA.WinUI.Forms
{
    /// <summary>
    /// Check box column with per-cell formatting and a toggle event.
    /// </summary>
    public class FormattableBooleanColumn : DataGridBoolColumn
    {
        /// <summary>
        /// Raised before each cell of the column is painted.
        /// </summary>
        public event FormatCellEventHandler SetCellFormat;

        /// <summary>
        /// Raised after the user toggled the check box of the edited cell; the new value is already
        /// in the data source.
        /// </summary>
        public event BoolValueChangedEventHandler BoolValueChanged;

        private DataGrid m_grid;
        private int m_editRow = -1;
        private int m_mouseDownRow = -1;
        private object m_mouseDownValue;
        private CurrencyManager m_source;

        protected override void Paint(Graphics g, Rectangle bounds, CurrencyManager source, int rowNum,
            Brush backBrush, Brush foreBrush, bool alignToRight)
        {
            DataGridFormatCellEventArgs e = new DataGridFormatCellEventArgs(rowNum, ColumnIndex,
                this.DataGridTableStyle.DataGrid.Font, backBrush, foreBrush);
            if (SetCellFormat != null)
            {
                SetCellFormat(this, e);
            }

            base.Paint(g, bounds, source, rowNum, e.BackBrush, e.ForeBrush, alignToRight);
        }

        protected override void Edit(CurrencyManager source, int rowNum, Rectangle bounds, bool readOnly,
            string displayText, bool cellIsVisible)
        {
            // The base edit is left out: Mono's column paints the edited cell with the value read
            // here and writes it back on leaving, over changes made since (see OnBoolValueChanged).
            m_source = source;
            m_editRow = rowNum;
            AttachGrid(this.DataGridTableStyle.DataGrid);
        }

        protected override bool Commit(CurrencyManager dataSource, int rowNum)
        {
            // The toggle is written at once (OnBoolValueChanged); the base would write a stale value.
            Abort(rowNum);
            return true;
        }

        protected override void Abort(int rowNum)
        {
            m_editRow = -1;
            base.Abort(rowNum);
        }

        #region Private Methods

        private int ColumnIndex
        {
            get { return this.DataGridTableStyle.GridColumnStyles.IndexOf(this); }
        }

        private void AttachGrid(DataGrid grid)
        {
            if (grid == m_grid)
            {
                return;
            }
            if (m_grid != null)
            {
                m_grid.MouseDown -= new MouseEventHandler(OnGrid_MouseDown);
                m_grid.MouseUp -= new MouseEventHandler(OnGrid_MouseUp);
                m_grid.KeyUp -= new KeyEventHandler(OnGrid_KeyUp);
            }
            m_grid = grid;
            if (m_grid != null)
            {
                m_grid.MouseDown += new MouseEventHandler(OnGrid_MouseDown);
                m_grid.MouseUp += new MouseEventHandler(OnGrid_MouseUp);
                m_grid.KeyUp += new KeyEventHandler(OnGrid_KeyUp);
            }
        }

        /// <summary>
        /// Row of this column's cell under the point, or -1.
        /// </summary>
        private int HitRow(int x, int y)
        {
            DataGrid.HitTestInfo hit = m_grid.HitTest(x, y);
            if (hit.Type == DataGrid.HitTestType.Cell && hit.Column == ColumnIndex)
            {
                return hit.Row;
            }
            return -1;
        }

        /// <summary>
        /// A press on the cell already being edited toggles it; a press on another cell only
        /// moves the edit there. Mono raises the grid's Click before its MouseUp: a toggle that a
        /// Click handler already made in this click is not made again.
        /// </summary>
        private void OnGrid_MouseDown(object sender, MouseEventArgs e)
        {
            m_mouseDownRow = -1;
            if (e.Button == MouseButtons.Left && !ReadOnly && m_editRow != -1 && HitRow(e.X, e.Y) == m_editRow)
            {
                m_mouseDownRow = m_editRow;
                m_mouseDownValue = GetColumnValueAtRow(m_source, m_editRow);
            }
        }

        private void OnGrid_MouseUp(object sender, MouseEventArgs e)
        {
            int row = m_mouseDownRow;
            m_mouseDownRow = -1;
            if (row != -1 && HitRow(e.X, e.Y) == row && m_mouseDownValue.Equals(GetColumnValueAtRow(m_source, row)))
            {
                OnBoolValueChanged(row);
            }
        }

        private void OnGrid_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Space && !ReadOnly && m_editRow != -1 &&
                m_grid.CurrentCell.RowNumber == m_editRow && m_grid.CurrentCell.ColumnNumber == ColumnIndex)
            {
                OnBoolValueChanged(m_editRow);
            }
        }

        private void OnBoolValueChanged(int row)
        {
            SetColumnValueAtRow(m_source, row, TrueValue.Equals(GetColumnValueAtRow(m_source, row)) ? FalseValue : TrueValue);
            if (BoolValueChanged != null)
            {
                BoolValueChanged(this, new BoolValueChangedEventArgs(row));
            }
        }

        #endregion Private Methods
    }
}
