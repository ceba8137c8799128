/*
 * Supplies helper types for a settings form: two read-only pairs of a name and a number, and a
 * data-grid column that edits its cells through a drop-down list. DataGridComboBoxColumn lays its
 * ComboBox over the grid's text box when Edit runs and fills it with the map options for the field
 * in the current row. It writes the chosen text back to the row on Commit or when the combo loses
 * focus. A committed selection change shows a confirmation warning outside wizard mode and
 * refreshes the row's sample Outlook data on the form.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using IXREFEN.ALRAVIA.DomainModel;
using Microsoft.Win32;
using IXREFEN.ALRAVIA.Shared;
using IXREFEN.ALRAVIA.Shared.Exceptions;

namespace IXREFEN.ALRAVIA.WinUI.Forms {
    #region Private Classes

    /// <summary>
    /// Read-only pair of display text and an integer value, both fixed at construction.
    /// </summary>
    internal class ComboDataSource
    {
        private string m_Data;
        private int m_EnumValue;

        public ComboDataSource( string n, int d )
        {
            m_Data = n;
            m_EnumValue = d;
        }

        public string Data
        {
            get{ return m_Data; }
        }

        public int EnumValue
        {
            get { return m_EnumValue; }
        }
    }

    /// <summary>
    /// Read-only pair of a name and a number of minutes, both fixed at construction.
    /// </summary>
    internal class SyncInterval
    {
        private string m_Name;
        private int m_Mins;

        public SyncInterval( string n, int d )
        {
            m_Name = n;
            m_Mins = d;
        }

        public string Name
        {
            get{ return m_Name; }
        }

        public int Minutes
        {
            get{ return m_Mins; }
        }
    }

    /// <summary>
    /// Edit, ComboStartEditing, LeaveComboBox and Commit share this state: _rowNum and _source
    /// remember the row Edit opened, _isEditing marks a selection not yet written back, and
    /// strComboBoxOldText holds the text to restore if the warning is cancelled.
    /// </summary>
    internal class DataGridComboBoxColumn : DataGridTextBoxColumn
    {
        #region Private Fields

        public ComboBox ColumnComboBox;
        private CurrencyManager _source;
        private int _rowNum;
        private bool _isEditing;
        private static readonly log4net.ILog log = Connect.logAddin;
        private SettingsForm frm;
        private DialogResult result;
        private string warnMessage;
        private Addin m_hhc;
        private MessageBoxButtons buttons = MessageBoxButtons.OKCancel;
        private string strComboBoxOldText = "";
        /// <summary>
        /// Set once the user accepts the warning and never reset in this class, so later changes
        /// made through this column are not prompted again.
        /// </summary>
        private Boolean isMappingContinued = false;
        HHCOutlookContact hhcContact;

        #endregion Private Fields

        #region Constructor
        public DataGridComboBoxColumn(SettingsForm frm)
        {
            ColumnComboBox = new System.Windows.Forms.ComboBox();
            // Leave writes any pending text back, while SelectionChangeCommitted fires only for
            // selections the user commits, not for the programmatic changes made in Edit.
            ColumnComboBox.Leave += new EventHandler(LeaveComboBox);
            ColumnComboBox.SelectionChangeCommitted += new EventHandler(ComboStartEditing);
            this.frm = frm;
            m_hhc = Connect.HHCAddin;
            warnMessage = m_hhc.getResourceString("warn.settings.fieldmap.change");
            hhcContact = this.frm.GetDefaultContact();
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Start for changing combobox
        /// </summary>
        private void ComboStartEditing(object sender, EventArgs e)
        {
            try
            {
                _isEditing = true;
                base.ColumnStartedEditing((Control)sender);

                // Before the form has finished initializing, only the editing flag and the base
                // notification take effect.
                if (frm.m_isFormInitialized)
                {
                    ArrayList searchableFields = (ArrayList)frm.dgFieldMap.DataSource;
                    DTOFieldInfo objField = (DTOFieldInfo)searchableFields[frm.dgFieldMap.CurrentRowIndex];

                    // Prompts only when the text differs from what Edit recorded, the user has not
                    // already accepted, and the form is not in wizard mode.
                    if ((ColumnComboBox.Text != strComboBoxOldText) && (!isMappingContinued) && (!frm.IsInWizardMode))
                    {
                        result = GlobalUtils.Dialog(warnMessage, buttons, MessageBoxIcon.Warning);
                        // On Cancel the previous text is restored, or the selection is cleared if
                        // the cell was empty, before the sample data is refreshed below.
                        if (result == DialogResult.OK)
                        {
                            isMappingContinued = true;
                        }
                        else
                            if (strComboBoxOldText.Equals(String.Empty))
                                ColumnComboBox.SelectedIndex = -1;
                            else
                                ColumnComboBox.Text = strComboBoxOldText;
                    }

                    // Runs after any restore, so the sample matches the text that remains in the
                    // combo.
                    objField.OutlookData = frm.GetSampleOutlookData(ColumnComboBox.Text);

                    frm.OnFormUpdated( sender, e );
                }
            }
            catch (Exception eX)
            {
                log.Debug("Error - ComboStartEditing" + eX.Message);
            }
        }


        private void LeaveComboBox(object sender, EventArgs e)
        {
            try
            {
                // Writes to the row saved by Edit; without the flag, a plain focus change leaves
                // the row untouched.
                if (_isEditing)
                {
                    SetColumnValueAtRow(_source, _rowNum, ColumnComboBox.Text);
                    _isEditing = false;
                    Invalidate();
                }
                // The combo is hidden whether or not anything was written.
                ColumnComboBox.Hide();
            }
            catch (Exception eX)
            {
                log.Warn(eX.Message);
            }            
        }

        #endregion Private Methods

        #region Protected Methods
        protected override void Edit(CurrencyManager source, int rowNum, Rectangle bounds, bool readOnly, string instantText, bool cellIsVisible)
        {
            try
            {
                base.Edit(source, rowNum, bounds, readOnly, instantText, cellIsVisible);
                _rowNum = rowNum;
                _source = source;

                ColumnComboBox.Parent = TextBox.Parent;
                ColumnComboBox.Location = TextBox.Location;
                ColumnComboBox.Size = new Size(TextBox.Size.Width, ColumnComboBox.Size.Height);
                ColumnComboBox.Text = TextBox.Text;
                // This exact-match index is set before Items.Clear empties the list; SelectedItem
                // is applied again after the list is refilled.
                ColumnComboBox.SelectedIndex = ColumnComboBox.FindStringExact(TextBox.Text);

                ColumnComboBox.Items.Clear();

                ArrayList searchableFields = (ArrayList)frm.dgFieldMap.DataSource;
                DTOFieldInfo objField = (DTOFieldInfo)searchableFields[frm.dgFieldMap.CurrentRowIndex];
                
                // The options depend on the field in the grid's current row, looked up by its
                // getBBName() key.
                ArrayList arrayOptions = (ArrayList)frm.FieldsMap.MapOptions[objField.getBBName()];
                for (int i = 0; i < arrayOptions.Count; i++)
                {
                    ColumnComboBox.Items.Add((String)arrayOptions[i]);
                }
                ColumnComboBox.SelectedItem = TextBox.Text;
                TextBox.Visible = false;
                ColumnComboBox.Visible = true;
                ColumnComboBox.BringToFront();
                ColumnComboBox.Focus();
                // Recorded last so that ComboStartEditing can tell whether the selection differs
                // from what the cell held.
                strComboBoxOldText = ColumnComboBox.Text;
            }
            catch (Exception eX)
            {
                log.Warn(eX.Message);
            }            
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "dataSource")]
        protected override bool Commit(CurrencyManager dataSource, int rowNum)
        {
            // Clears the flag before writing so LeaveComboBox will not write again; the method
            // always returns true, so the grid accepts every commit.
            if (_isEditing)
            {
                _isEditing = false;
                SetColumnValueAtRow(dataSource, rowNum, ColumnComboBox.Text);
            }
            return true;
        }

        #endregion Protected Methods
    }
    #endregion Private Classes
}
