/*
 * Declares delegate types for form callbacks and events: row selection, bool value changes, grid
 * cell formatting, cancel presses, post-thread reset, form close and progress updates.
 */
using System;
using System.Windows.Forms;

namespace IXREFEN.ALRAVIA.WinUI.Forms
{
    public delegate void SetSelectedDelegate(int rowIndex, bool selected);

    /// <summary>
    /// Follows the sender-and-args event pattern, with its own event args type.
    /// </summary>
    public delegate void BoolValueChangedEventHandler(object sender, BoolValueChangedEventArgs e);

    public delegate void FormatCellEventHandler(object sender, DataGridFormatCellEventArgs e);

    public delegate void CancelButtonPushedEventHandler(object sender, EventArgs e);

    public delegate void ResetFormStateAfterThreadDelegate();

    public delegate void CloseFormDelegate();

    /// <summary>
    /// Receives the progress as a double percentage.
    /// </summary>
    public delegate void ShowProgressDelegate(double percent);

    public delegate void UpdateProgressFormDelegate(string[] args);
}
