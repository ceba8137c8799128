/*
 * A dialog that lists the Outlook appointments or tasks that pass a sync filter, shown in a
 * read-only DataGrid. The constructor wraps each given folder path and builds one restriction
 * string from the date-mode and privacy options. Nothing is read until the form's Load event. Then
 * createTable builds the DataTable columns and the grid style and calls the calendar or task
 * loader. Each loader walks the subfolders of every root folder of the matching item class and
 * reads the filtered items through a Redemption MAPITable. It turns each row into a DataRow of
 * preformatted strings. Errors in single rows are logged and skipped, and a failure for a whole
 * root folder is reported in a message box.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using System.Web;
using System.Diagnostics;
using Microsoft.Office.Interop.Outlook;
using log4net;
using Redemption;
using IXREFEN.ALRAVIA.DomainModel;
using IXREFEN.ALRAVIA.Shared;
using IXREFEN.ALRAVIA.WinUI.BaseForms;

namespace IXREFEN.ALRAVIA.WinUI.Forms
{
	/// <summary>
	/// Summary description for ViewSyncItems.
	/// </summary>
	public	class ViewSyncItemsForm : BaseDialogForm
	{
        /// <summary>
        /// Shared add-in logger, used for progress and per-row warnings.
        /// </summary>
        private static readonly log4net.ILog log = Connect.logAddin;
        //========================================================
		private System.ComponentModel.Container components;
        /// <summary>
        /// Built once in the constructor from the non-null paths, and read again on every load.
        /// </summary>
        HHCMAPIFolder[] rootFolders;
        /// <summary>
        /// Filter passed to Items.Restrict for every folder, so all folders are filtered the same
        /// way.
        /// </summary>
        String restrict;
		private System.Windows.Forms.DataGrid dgOutlookItems;
        /// <summary>
        /// Created on load and shared by all root folders, so rows from every folder build up in
        /// one table.
        /// </summary>
        System.Data.DataTable Table;
        private DataGridTableStyle ts;
        /// <summary>
        /// Decides both the column layout and which loader runs.
        /// </summary>
        private bool isCalendarView = false;

        /// <summary>
        /// Only prepares state. Data loads later from onFormLoad, after the designer setup here has
        /// created the grid.
        /// </summary>
        public ViewSyncItemsForm(bool isCalendarView, String[] rootFoldersPaths, bool sendPrivateData, int startMode, int endMode, bool activeTasks)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
            this.rootFolders = GetRootFolders(rootFoldersPaths);
            this.isCalendarView = isCalendarView;
            if (isCalendarView)
            {
                // The appointment filter takes no activeTasks flag, so that argument only affects
                // the task view.
                this.restrict = DataFilterConfig.getAppointmentsRestrict(startMode, endMode, sendPrivateData);
            }else
            {
                this.restrict = DataFilterConfig.getTasksRestrict(startMode, endMode, activeTasks, sendPrivateData);
            }
		}

        /// <summary>
        /// Null entries are skipped, so the result can be shorter than the input, or empty, in
        /// which case nothing is loaded.
        /// </summary>
        private HHCMAPIFolder[] GetRootFolders(String[] rootFoldersPaths)
        {
            ArrayList arrFolders = new ArrayList();

            for (int i = 0; i < rootFoldersPaths.Length; i++)
            {
                if (rootFoldersPaths[i] != null)
                {
                    HHCMAPIFolder MAPIFolder = new HHCMAPIFolder(rootFoldersPaths[i]);
                    arrFolders.Add(MAPIFolder);
                }
            }
            // Passing the element type makes ArrayList return a typed HHCMAPIFolder array rather
            // than object[].
            return (HHCMAPIFolder[])(arrFolders.ToArray(typeof(HHCMAPIFolder)));
        }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ViewSyncItemsForm));
            this.dgOutlookItems = new System.Windows.Forms.DataGrid();
            this.pnlButtons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.epDialogErrorProvider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgOutlookItems)).BeginInit();
            this.SuspendLayout();
            // 
            // pnlButtons
            // 
            resources.ApplyResources(this.pnlButtons, "pnlButtons");
            // 
            // btnOKNext
            // 
            resources.ApplyResources(this.btnOKNext, "btnOKNext");
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            // 
            // dgOutlookItems
            // 
            this.dgOutlookItems.CaptionVisible = false;
            this.dgOutlookItems.DataMember = "";
            resources.ApplyResources(this.dgOutlookItems, "dgOutlookItems");
            this.dgOutlookItems.HeaderFont = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.dgOutlookItems.HeaderForeColor = System.Drawing.SystemColors.ControlText;
            this.dgOutlookItems.Name = "dgOutlookItems";
            // 
            // ViewSyncItemsForm
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.dgOutlookItems);
            this.Name = "ViewSyncItemsForm";
            this.Load += new System.EventHandler(this.onFormLoad);
            this.Controls.SetChildIndex(this.dgOutlookItems, 0);
            this.Controls.SetChildIndex(this.pnlButtons, 0);
            this.pnlButtons.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.epDialogErrorProvider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgOutlookItems)).EndInit();
            this.ResumeLayout(false);

        }
		#endregion

        /// <summary>
        /// Order matters: Table and ts must exist before addMAPIColumns fills them, and the columns
        /// must exist before a loader adds rows.
        /// </summary>
        private void createTable()
        {
            this.Table = new DataTable();
            // Turning off AllowNew keeps the grid from offering a blank row for new entries.
            Table.DefaultView.AllowNew = false;

            ts = new DataGridTableStyle();
            addMAPIColumns();   // add the data columns
            dgOutlookItems.TableStyles.Add(ts);
            if (isCalendarView)
            {
                LoadCalendar();
            }
            else
            {
                LoadTasks();
            }
        }

        private void addTableColumn(String columnName, System.Type type)
        {
            DataColumn dataColumn = new DataColumn();
            dataColumn.DataType = type;
            dataColumn.ColumnName = columnName;
            Table.Columns.Add(dataColumn);
        }

        private void addGridColumn(String mappingName, String headerText, int colWidth, bool isReadOnly)
        {
            // Every column is a FormattableTextBoxColumn and is read-only in each call made here,
            // so the grid is display-only.
            DataGridColumnStyle myColumnLocation = new FormattableTextBoxColumn();
            myColumnLocation.MappingName = mappingName; 
            myColumnLocation.HeaderText = headerText; 
            myColumnLocation.Width = colWidth;
            myColumnLocation.ReadOnly = isReadOnly;

            // The task view's Complete column holds a single "v" or a space, so it is centred.
            if (myColumnLocation.MappingName.Equals("Complete"))
            {
                myColumnLocation.Alignment = HorizontalAlignment.Center;
            }
            ts.GridColumnStyles.Add(myColumnLocation);
        }

        /// <summary>
        /// the MAPI fields columns in the grid's table
        /// </summary>
        private void addMAPIColumns()
        {
            // All table columns are strings because the loaders store preformatted text, not raw
            // dates or flags.
            if (isCalendarView)
            {
                addTableColumn("Subject", System.Type.GetType("System.String"));
                addTableColumn("StartDate", System.Type.GetType("System.String"));
                addTableColumn("Body", System.Type.GetType("System.String"));
                addTableColumn("Location", System.Type.GetType("System.String"));

                addGridColumn("Subject", "Subject", 200, true);
                addGridColumn("StartDate", "Date", 165, true);
                addGridColumn("Body", "Content", 200, true);
                addGridColumn("Location", "Location", 200, true);
            }
            else
            {
                addTableColumn("Subject", System.Type.GetType("System.String"));
                addTableColumn("StartDate", System.Type.GetType("System.String"));
                addTableColumn("DueDate", System.Type.GetType("System.String"));
                addTableColumn("Complete", System.Type.GetType("System.String"));

                addGridColumn("Subject", "Subject", 300, true);
                addGridColumn("StartDate", "Start date", 160, true);
                addGridColumn("DueDate", "Due date", 160, true);
                addGridColumn("Complete", "Complete", 100, true);
            }
            // EntryID is added to the table in both views but gets no grid column style.
            addTableColumn("EntryID", System.Type.GetType("System.String"));
        }

        /// <summary>
        /// Each root folder is loaded in turn into the same Table. Each call rebinds the grid, so
        /// it ends up showing the rows from all folders.
        /// </summary>
        private void LoadCalendar()
        {
            // Null slots are skipped here as well, even though GetRootFolders never stores one.
            for (int i = 0; i < rootFolders.Length; i++)
            {
                HHCMAPIFolder rootFolder = rootFolders[i];
                if (rootFolder != null)
                {
                    // The store ID is passed down, but the row builders do not use it when filling
                    // the table.
                    LoadCalendarFromMAPI(rootFolder, rootFolder.StoreID);
                }
            }
        }

        private void LoadCalendarFromMAPI(HHCMAPIFolder rootFolder, string storeID)
        {
            log.Debug("load calendar from MAPI");
         
            /*For internationalization*/
            Text = Connect.HHCAddin.getResourceString("view.calendar");
            // The cursor is reset on both the success path and the error path.
            Cursor.Current = Cursors.WaitCursor;

            try
            {
                object[] oNextRow;
                object[] oColumns = null;                   // Holds the MAPI Column property tags
                int cnt = 0;                                // Count the number of records processed

                MAPITable mTable = null;                    // Current MAPI table we are working with
                
                HHCOutlookAppointment hhoAppointment = null;
                HHCMAPIFolder MAPIFolder = new HHCMAPIFolder();
                
                // The table object is created by COM ProgID and reused for every subfolder of this
                // root folder.
                mTable = (MAPITable)Microsoft.VisualBasic.Interaction.CreateObject("IXREFENRedemption.J2XMAPITable");

                ArrayList arrFolders = new ArrayList();
                // Fills arrFolders with the folders the helper returns for the appointment item
                // class under rootFolder.
                HHCMAPIFolder.getHHOSubFoldersList(rootFolder, "IPM.Appointment", arrFolders);
                for (int i = 0; i < arrFolders.Count; i++)
                {
                    MAPIFolder = (HHCMAPIFolder)arrFolders[i];
                    log.Debug(string.Format("\t\tMAPITable processing: {0}; rows: {1}", MAPIFolder.FullFolderPath, MAPIFolder.MAPIFolder.Items.Count));
                    // Empty folders are skipped. This also keeps the 1-based Items[1] below from
                    // being read from an empty collection.
                    if (MAPIFolder.MAPIFolder.Items.Count > 0)
                    {
                        // The column tags are worked out once per root folder, from the first item
                        // of the first non-empty subfolder, and reused for every later subfolder.
                        if (hhoAppointment == null)
                        {
                            log.Debug("\tget hhoAppointment from folder");
                            hhoAppointment = new HHCOutlookAppointment((AppointmentItem)(MAPIFolder.MAPIFolder.Items[1]));

                            // The named-property IDs are looked up at run time through the item
                            // rather than fixed in code, then adjusted by the constants shown
                            // before being used as column tags.
                            int locationID = hhoAppointment.SafeAppointment.GetIDsFromNames("{00062002-0000-0000-C000-000000000046}", 33288) + 30;
                            int startID = hhoAppointment.SafeAppointment.GetIDsFromNames("{00062002-0000-0000-C000-000000000046}", 33293) + 64;

                            // entry id, subject, start, body, location
                            oColumns = new object[] { 268370178, 3604510, startID, 268435487, locationID };
                            log.Debug("\tget hhoAppointment from folder - MAPIColumns initialized");
                        }

                        // Item is reassigned for each folder to that folder's filtered items.
                        // Columns is then set again before reading starts.
                        mTable.Item = MAPIFolder.MAPIFolder.Items.Restrict(restrict);
                        mTable.Columns = oColumns;

                        mTable.GoToFirst();
                        // GetRow returns null once the last row has been read, which ends the
                        // loop.
                        while ((oNextRow = (object[])mTable.GetRow()) != null)
                        {

                            try
                            {
                                // A row that fails to convert is logged and left out, and reading
                                // goes on with the next row.
                                addMAPICalendarToTable(oNextRow, storeID);
                                cnt++;
                            }
                            catch (System.Exception itemEx)
                            {
                                log.Warn("\tProcessing items: "+itemEx.Message);
                            }
                        }
                        log.Debug(string.Format("\t\t/MAPITable processing: {0}", MAPIFolder.FullFolderPath));
                    }
                }
                // Marks all added rows as unchanged before the table is bound to the grid.
                Table.AcceptChanges();
                dgOutlookItems.DataSource = this.Table;

                Cursor.Current = Cursors.Default;

            }
            catch (System.Exception ex)
            {
                // Rows added to Table before the failure stay there.
                log.Warn(ex.Message);
                Cursor.Current = Cursors.Default;
                Util.MessageBox("Loading the calendar failed. Error is:" + ex.Message, MessageBoxIcon.Error);
            }
        }

        private void LoadTasks()
        {
            for (int i = 0; i < rootFolders.Length; i++)
            {
                HHCMAPIFolder rootFolder = rootFolders[i];
                if (rootFolder != null)
                {
                    LoadTasksFromMAPI(rootFolder, rootFolder.StoreID);
                }
            }
        }

        /// <summary>
        /// Follows the same steps as LoadCalendarFromMAPI, but for the task item class and the task
        /// columns.
        /// </summary>
        private void LoadTasksFromMAPI(HHCMAPIFolder rootFolder, string storeID)
        {
            log.Debug("load tasks from MAPI");
         
            /*For internationalization*/
            Text = Connect.HHCAddin.getResourceString("view.tasks");
            Cursor.Current = Cursors.WaitCursor;

            try
            {
                object[] oNextRow;
                object[] oColumns = null;                   // Holds the MAPI Column property tags
                int cnt = 0;                                // Count the number of records processed

                MAPITable mTable = null;                    // Current MAPI table we are working with
                
                
                HHCOutlookTask hhoTask = null;
                HHCMAPIFolder MAPIFolder = new HHCMAPIFolder();
                
                mTable = (MAPITable)Microsoft.VisualBasic.Interaction.CreateObject("IXREFENRedemption.J2XMAPITable");

                ArrayList arrFolders = new ArrayList();
                HHCMAPIFolder.getHHOSubFoldersList(rootFolder, "IPM.Task", arrFolders);
                for (int i = 0; i < arrFolders.Count; i++)
                {
                    MAPIFolder = (HHCMAPIFolder)arrFolders[i];
                    log.Debug(string.Format("\t\tMAPITable processing: {0}; rows: {1}", MAPIFolder.FullFolderPath, MAPIFolder.MAPIFolder.Items.Count));
                    if (MAPIFolder.MAPIFolder.Items.Count > 0)
                    {
                        if (hhoTask == null)
                        {
                            log.Debug("\tget hhoTask from folder");
                            // As in the calendar loader, the first item of the first non-empty
                            // task folder supplies the named-property IDs for every later folder.
                            hhoTask = new HHCOutlookTask((TaskItem)(MAPIFolder.MAPIFolder.Items[1]));

                            int dueDateID = hhoTask.SafeTask.GetIDsFromNames("{00062003-0000-0000-C000-000000000046}", 33029) + 64;
                            int stateDateID = hhoTask.SafeTask.GetIDsFromNames("{00062003-0000-0000-C000-000000000046}", 33028) + 64;
                            int completeId = hhoTask.SafeTask.GetIDsFromNames("{00062003-0000-0000-C000-000000000046}", 33052) + 11;

                            // entry id, subject, start date, due date, complete
                            oColumns = new object[] { 268370178, 3604510, stateDateID, dueDateID, completeId };

                            log.Debug("\tget hhoTasks from folder - MAPIColumns initialized");
                        }

                        // Uses the task restriction built in the constructor, so only tasks
                        // matching the date and completion options appear.
                        mTable.Item = MAPIFolder.MAPIFolder.Items.Restrict(restrict);
                        mTable.Columns = oColumns;
                            
                        mTable.GoToFirst();
                        while ((oNextRow = (object[])mTable.GetRow()) != null)
                        {
                            try
                            {
                                addMAPITasksToTable(oNextRow, storeID);
                                cnt++;
                            }
                            catch (System.Exception itemEx)
                            {
                                log.Warn("\tProcessing items: "+ itemEx.Message);
                            }
                        }
                        log.Debug(string.Format("\t\t/MAPITable processing: {0}" , MAPIFolder.FullFolderPath));
                    }
                }
                Table.AcceptChanges();
                dgOutlookItems.DataSource = this.Table;

                Cursor.Current = Cursors.Default;
            }
            catch (System.Exception ex)
            {
                log.Warn(ex.Message);
                Cursor.Current = Cursors.Default;
                Util.MessageBox("Loading the tasks failed. Error is:" + ex.Message, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Add a populated MAPI row to the Datatable
        /// </summary>
        /// <param name="mapiRow"></param>
        private void addMAPICalendarToTable(object[] mapiRow, string storeID)
        {
            DataRow dataRow = Table.NewRow();
            DataColumnCollection columns = Table.Columns;

            // The values in mapiRow follow the order of the column tags in oColumns.
            String entryId = DataFilterConfig.getEntryIDFromMAPI(mapiRow[1]);
            //for proxy entryIds of this format: 00 00 00 00
            if (entryId.Equals(""))
            {
                entryId = DataFilterConfig.getEntryIDFromMAPI(mapiRow[0]);
            }
            dataRow["EntryID"] = String.Format("{0}", entryId);

            dataRow["Subject"] = String.Format("{0}", mapiRow[1]);
            
            string dataTime = String.Format("{0}", mapiRow[2]);
            // Convert.ToDateTime returns a value of unspecified kind, which ToLocalTime treats as
            // UTC and shifts into the machine's time zone.
            System.DateTime dt = System.TimeZone.CurrentTimeZone.ToLocalTime(Convert.ToDateTime(dataTime));
            // Shown with a 12-hour clock, AM/PM and the weekday name. Because the column is a
            // string, the grid does not sort it by date.
            dataRow["StartDate"] = dt.ToString("yyyy/MM/dd hh:mm tt dddd");

            dataRow["Body"] = Util.returnIfExists(mapiRow[3]);
            // If the location value cannot be read, the Location cell stays empty and the row is
            // still added.
            try
            {
                dataRow["Location"] = Util.returnIfExists(mapiRow[4]);
            }
            catch (System.Exception e)
            {//Sometimes the location prop is not in the MAPI for recurring items ... so we catch
                log.Warn("Exception retrieving location:"+e.Message);
            }
            Table.Rows.Add(dataRow);
        }

        /// <summary>
        /// Add a populated MAPI row to the Datatable
        /// </summary>
        /// <param name="mapiRow"></param>
        private void addMAPITasksToTable(object[] mapiRow, string storeID)
        {
            DataRow dataRow = Table.NewRow();
            DataColumnCollection columns = Table.Columns;

            String entryId = DataFilterConfig.getEntryIDFromMAPI(mapiRow[1]);
            //for proxy entryIds of this format: 00 00 00 00
            if (entryId.Equals(""))
            {
                entryId = DataFilterConfig.getEntryIDFromMAPI(mapiRow[0]);
            }
            dataRow["EntryID"] = String.Format("{0}", entryId);

            dataRow["Subject"] = String.Format("{0}", mapiRow[1]);

            string dataTime = String.Format("{0}", mapiRow[2]);
            DateTime dt = DateTime.Now;

            // Date text that begins with a minus sign is treated as "no date" and shown as "None".
            if (dataTime.StartsWith("-"))  // no date
            {
                dataTime = "None";
                dataRow["StartDate"] = dataTime;
            }
            else
            {
                dt = System.Convert.ToDateTime(mapiRow[2]);     //  datetime
                dataRow["StartDate"] = dt.ToLongDateString();
            }

            dataTime = String.Format("{0}", mapiRow[3]);
            dt = DateTime.Now;

            if (dataTime.StartsWith("-"))  // no date
            {
                dataTime = "None";
                dataRow["DueDate"] = dataTime;
            }
            else
            {
                dt = System.Convert.ToDateTime(mapiRow[3]);     //  datetime
                dataRow["DueDate"] = dt.ToLongDateString();
            }
            // A true completion flag shows "v", and any other value shows a space.
            // Convert.ToBoolean returns false for a null value.
            if (System.Convert.ToBoolean(mapiRow[4]))
            {
                dataRow["Complete"] = "v";
            }
            else
            {
                dataRow["Complete"] = " ";
            }

            Table.Rows.Add(dataRow);
        }

		/// <summary>
		/// Loading waits for Load so the grid and its layout from InitializeComponent are already
		/// in place.
		/// </summary>
		private void onFormLoad(object sender, System.EventArgs e)
		{
			createTable();
		}
        private void btnClose_Click(object sender, System.EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Ignores cmd and always enables the OK button, so OK is never blocked by validation.
        /// </summary>
        protected override void UpdateCommandOK(IXREFEN.ALRAVIA.CommandManagement.Command cmd)
        {
            // Nothing to edit: OK only closes.
            this.btnOKNext.Enabled = true;
        }
	}

}
