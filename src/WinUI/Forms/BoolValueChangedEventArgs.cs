/*
 * Arguments of BoolValueChangedEventHandler: the row whose check box the user toggled in a
 * FormattableBooleanColumn.
 */
using System;

namespace IXREFEN.ALRAVIA.WinUI.Forms
{
    /// <summary>
    /// Row of the toggled check box.
    /// </summary>
    public class BoolValueChangedEventArgs : EventArgs
    {
        private int m_row;

        public BoolValueChangedEventArgs(int row)
        {
            m_row = row;
        }

        public int Row
        {
            get { return m_row; }
        }
    }
}
