/*
 * A DataGrid text column whose cells are painted with the font and brushes a SetCellFormat
 * handler chooses per cell.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace IXREFEN.ALRAVIA.WinUI.Forms
{
    /// <summary>
    /// Text column with per-cell formatting.
    /// </summary>
    public class FormattableTextBoxColumn : DataGridTextBoxColumn
    {
        /// <summary>
        /// Raised before each cell of the column is painted.
        /// </summary>
        public event FormatCellEventHandler SetCellFormat;

        protected override void Paint(Graphics g, Rectangle bounds, CurrencyManager source, int rowNum,
            Brush backBrush, Brush foreBrush, bool alignToRight)
        {
            Font gridFont = this.DataGridTableStyle.DataGrid.Font;
            DataGridFormatCellEventArgs e = new DataGridFormatCellEventArgs(rowNum,
                this.DataGridTableStyle.GridColumnStyles.IndexOf(this), gridFont, backBrush, foreBrush);
            if (SetCellFormat != null)
            {
                SetCellFormat(this, e);
            }

            base.Paint(g, bounds, source, rowNum, e.BackBrush, e.ForeBrush, alignToRight);

            // The base class writes the text in the grid's font; another font means writing it again.
            if (e.TextFont != null && e.TextFont != gridFont)
            {
                Rectangle textBounds = new Rectangle(bounds.X, bounds.Y, bounds.Width - 1, bounds.Height - 1);
                g.FillRectangle(e.BackBrush, textBounds);

                object value = GetColumnValueAtRow(source, rowNum);
                string text = (value == null || value == DBNull.Value) ? NullText : value.ToString();

                using (StringFormat format = new StringFormat(StringFormatFlags.NoWrap))
                {
                    if (Alignment == HorizontalAlignment.Center)
                    {
                        format.Alignment = StringAlignment.Center;
                    }
                    else if ((Alignment == HorizontalAlignment.Right) != alignToRight)
                    {
                        format.Alignment = StringAlignment.Far;
                    }
                    textBounds.Inflate(-2, -1);
                    g.DrawString(text, e.TextFont, e.ForeBrush, textBounds, format);
                }
            }
        }
    }
}
