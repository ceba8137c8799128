/*
 * Lets the user choose which contacts in one or more contact folder trees are marked syncable,
 * shown as a checkbox per row in a DataGrid. On load, a DataTable is built with a boolean
 * "selected" column, six contact text columns and a hidden entry ID. A background thread then
 * reads each root folder's contact subfolders through a MAPI table, adding rows and posting
 * progress to the UI with BeginInvoke. After the last folder it accepts changes and binds the
 * table on the UI thread. From then on, only rows the user edits show in the ModifiedCurrent view.
 * Clicks, "check all" and "check highlighted" change the boolean column, and Apply starts another
 * thread that writes each changed flag back to its contact and then closes the form.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using System.Data;
using log4net;

using IXREFEN.ALRAVIA.DomainModel;
using IXREFEN.ALRAVIA.Shared;
using IXREFEN.ALRAVIA.WinUI.Forms;

namespace IXREFEN.ALRAVIA.WinUI.Forms {
	/// <summary>
	/// Dialog that loads contacts in the background, lets the user tick rows and writes the changed
	/// ticks back on Apply.
	/// </summary>
	public class ContactSelectorForm : Form {
		private static readonly ILog log = Connect.logAddin;
		
		/// <summary>
		/// Exposed so the nested select worker can reach the grid and its data source.
		/// </summary>
		public DataGrid ContactSelectorGrid {
			get { return dgContactSelector; }
		}

		/// <summary>
		/// Set to true by the select worker at the end of each run.
		/// </summary>
		public bool ApplyButtonState {
			get { return m_applyButtonState; }
			set { m_applyButtonState = value; }
		}
						
		/// <summary>
		/// Created in the constructor so worker threads can marshal these calls onto the form's
		/// thread with BeginInvoke.
		/// </summary>
		public ShowProgressDelegate ProgressDelegate;
		public ResetFormStateAfterThreadDelegate ResetFormDelegate;
		public CloseFormDelegate CloseDelegate;
		public SetSelectedDelegate SelectedDelegate;

		/// <summary>
		/// Index 0 and the name refer to the same column because createTable adds "selected" first
		/// to both the table and the grid style.
		/// </summary>
		public const int COLUMN_INDEX_SELECTED = 0;
		public const string COLUMN_NAME_SELECTED = "selected";		
		
		/// <summary>
		/// Refreshed by setContactsCountLabel.
		/// </summary>
		public int syncableContactsNumber;
		public int totalContactsNumber;

		/// <summary>
		/// Holds the most recently started worker; Cancel aborts it while it is alive.
		/// </summary>
		private Thread tTableThread;

		/// <summary>
		/// Null until onFormLoad runs createTable; onClosing returns early while it is null.
		/// </summary>
		private DataTable Table = null;

		private DataGridTableStyle ts;

		/// <summary>
		/// Filter from DataFilterConfig, applied both when counting items and when reading them, so
		/// the progress total matches the rows read.
		/// </summary>
		private string restrict;

		/// <summary>
		/// Built once in the constructor from the non-null paths.
		/// </summary>
		private HHCMAPIFolder[] rootContactFolders = null;

		/// <summary>
		/// Set by onCurrentCellChanged and cleared after every click, so onClick toggles a checkbox
		/// only when the click also moved the current cell.
		/// </summary>
		private bool isAfterCurrentCellChanged;
		/// <summary>
		/// Limits onBoolValueChanged's repaint and Apply enabling to the first value change after
		/// each click.
		/// </summary>
		private bool isAfterBoolValueChanged;

		/// <summary>
		/// Set by onApply so the caller can tell Apply from Cancel.
		/// </summary>
		public bool isExitWithOK;
		/// <summary>
		/// Set when Cancel aborts a running worker; onClosing then returns at once.
		/// </summary>
		private bool isAborted = false;

		private bool m_applyButtonState;

		/// <summary>
		/// Created in onFormLoad, used by onSetCellFormat and released in Dispose.
		/// </summary>
		private Brush disabledBackBrush;
		private Brush disabledTextBrush;
		private Font currentRowFont;

		private ToolTip toolTipSelector;
		/// <summary>
		/// -1 means no row.
		/// </summary>
		private int hitRow = -1;

		/// <summary>
		/// Set by LoadData just before the last root folder is read; loadDataTableFromMAPI binds
		/// the grid only when it is set.
		/// </summary>
		private bool bIsLastFolder;
		private bool bIsLastItem;

		private DataGrid dgContactSelector;
		private Label lblSelected;
		private Label lblNumSelectedContacts;
		private CheckBox cbCheckAll;
		private CheckBox cbCheckHighlighted;
		private Button btnOKNext;
		private Button btnCancel;
		private ProgressBar pBarContactSelector;
		private System.ComponentModel.Container components;
		
		/// <summary>
		/// Null paths are dropped. The restrict filter depends on sendPrivateData, and the
		/// delegates are bound to this form's methods for worker threads to invoke.
		/// </summary>
		public ContactSelectorForm(string[] rootContactFolderPaths, bool sendPrivateData) {
			InitializeComponent();
			
			rootContactFolders = GetRootFolders(rootContactFolderPaths);
		
			restrict = DataFilterConfig.getContactRestrict(sendPrivateData);
		
			ResetFormDelegate = new ResetFormStateAfterThreadDelegate(setFormStateAfterThread);
			ProgressDelegate = new ShowProgressDelegate(showProgress);
			CloseDelegate = new CloseFormDelegate(this.Close);
			SelectedDelegate = new SetSelectedDelegate(setSelected);
		}
		
		/// <summary>
		/// Wraps each non-null path in a folder object, so {"a", null, "b"} yields two folders and
		/// an empty array yields an empty result.
		/// </summary>
		private HHCMAPIFolder[] GetRootFolders(string[] rootFoldersPaths) {
			ArrayList rootFolders = new ArrayList();
			
			for (int i = 0; i < rootFoldersPaths.Length; i++) {
				if (rootFoldersPaths[i] != null) {
					HHCMAPIFolder rootFolder = new HHCMAPIFolder(rootFoldersPaths[i]);
					rootFolders.Add(rootFolder);
				}				
			}
			
			return (HHCMAPIFolder[])rootFolders.ToArray(typeof(HHCMAPIFolder));
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if( components != null ) {
					components.Dispose();
				}
				// The brushes and font are created together in onFormLoad, so checking the back
				// brush covers all three.
				if (disabledBackBrush != null) {
					disabledBackBrush.Dispose();
					disabledTextBrush.Dispose();
					currentRowFont.Dispose();
				}
			}
			
			base.Dispose( disposing );
		}
		
		/// <summary>
		/// Builds the controls and wires their events. Text, size and placement come from the
		/// form's resources. Enter triggers Apply, and Cancel's DialogResult closes the dialog when
		/// it is shown modally.
		/// </summary>
		private void InitializeComponent() {
			ComponentResourceManager resources = new ComponentResourceManager(typeof(ContactSelectorForm));
			this.dgContactSelector = new System.Windows.Forms.DataGrid();
			this.lblNumSelectedContacts = new System.Windows.Forms.Label();
			this.lblSelected = new System.Windows.Forms.Label();
            this.cbCheckAll = new System.Windows.Forms.CheckBox();
			this.cbCheckHighlighted = new System.Windows.Forms.CheckBox();
            this.btnOKNext = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.pBarContactSelector = new System.Windows.Forms.ProgressBar();
			((System.ComponentModel.ISupportInitialize)(this.dgContactSelector)).BeginInit();
			this.SuspendLayout();
			// 
			// dgContactSelector
			// 
			this.dgContactSelector.AlternatingBackColor = System.Drawing.SystemColors.Info;
			this.dgContactSelector.BackColor = System.Drawing.SystemColors.InactiveCaptionText;
			this.dgContactSelector.CaptionVisible = false;
			this.dgContactSelector.DataMember = "";
			resources.ApplyResources(this.dgContactSelector, "dgContactSelector");
			this.dgContactSelector.GridLineColor = System.Drawing.SystemColors.Desktop;
			this.dgContactSelector.HeaderBackColor = System.Drawing.SystemColors.Desktop;
			this.dgContactSelector.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.dgContactSelector.Name = "dgContactSelector";
			this.dgContactSelector.ParentRowsBackColor = System.Drawing.SystemColors.Desktop;
			// 
			// lblNumSelectedContacts
			// 
			this.lblNumSelectedContacts.FlatStyle = System.Windows.Forms.FlatStyle.System;
			resources.ApplyResources(this.lblNumSelectedContacts, "lblNumSelectedContacts");
			this.lblNumSelectedContacts.Name = "lblNumSelectedContacts";
			// 
			// lblSelected
			// 
			this.lblSelected.FlatStyle = System.Windows.Forms.FlatStyle.System;
			resources.ApplyResources(this.lblSelected, "lblSelected");
			this.lblSelected.Name = "lblSelected";
			// 
			// cbCheckAll
			// 
			resources.ApplyResources(this.cbCheckAll, "cbCheckAll");
			this.cbCheckAll.Name = "cbCheckAll";
			this.cbCheckAll.UseVisualStyleBackColor = true;
			this.cbCheckAll.CheckedChanged += new System.EventHandler(this.OnCheckAllCheckedChanged);
			// 
			// cbCheckHighlighted
			// 
			resources.ApplyResources(this.cbCheckHighlighted, "cbCheckHighlighted");
			this.cbCheckHighlighted.Name = "cbCheckHighlighted";
			this.cbCheckHighlighted.UseVisualStyleBackColor = true;
			this.cbCheckHighlighted.CheckedChanged += new System.EventHandler(this.OnCheckHighlightedCheckedChanged);
			// 
			// btnOKNext
			// 
			resources.ApplyResources(this.btnOKNext, "btnOKNext");
			this.btnOKNext.Name = "btnOKNext";
			this.btnOKNext.UseVisualStyleBackColor = true;
			this.btnOKNext.Click += new System.EventHandler(this.onApply);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			resources.ApplyResources(this.btnCancel, "btnCancel");
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			this.btnCancel.Click += new System.EventHandler(this.OnCancel_Click);
			// 
			// pBarContactSelector
			// 
			resources.ApplyResources(this.pBarContactSelector, "pBarContactSelector");
			this.pBarContactSelector.Name = "pBarContactSelector";
			// 
			// ContactSelectorForm
			// 
			this.AcceptButton = this.btnOKNext;
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.pBarContactSelector);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOKNext);
			this.Controls.Add(this.cbCheckHighlighted);
			this.Controls.Add(this.cbCheckAll);
			this.Controls.Add(this.lblSelected);
			this.Controls.Add(this.lblNumSelectedContacts);
			this.Controls.Add(this.dgContactSelector);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ContactSelectorForm";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.Load += new System.EventHandler(this.onFormLoad);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.onClosing);
			((System.ComponentModel.ISupportInitialize)(this.dgContactSelector)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}		
		
		/// <summary>
		/// The order matters: "selected" is added first so it sits at index 0. The style is
		/// attached before loading starts, and the checkboxes are disabled before LoadData starts
		/// on a background thread.
		/// </summary>
		private void createTable() {
			this.Table = new DataTable();

			// Stops the grid from showing a blank row for adding new records.
			Table.DefaultView.AllowNew = false;
	
			this.ts = new DataGridTableStyle();			
			
			string headerTextSelected = Connect.HHCAddin.getResourceString("contact.selector.header.select");

			addTableColumn(COLUMN_NAME_SELECTED, System.Type.GetType("System.Boolean"));
			// Only this 60-pixel checkbox column is editable.
			addGridColumn(true, COLUMN_NAME_SELECTED, headerTextSelected, 60, false);

			addMAPIColumns();

			this.dgContactSelector.TableStyles.Add(ts);
			
			setFormStateBeforeThread(" Loading ... ");
			
			runContactSelectorThread(new ThreadStart(this.LoadData));
		}
		
		/// <summary>
		/// Add column to DataTable
		/// </summary>
		private void addTableColumn(string columnName, System.Type type) {
			DataColumn col = new DataColumn();			
			col.DataType  = type;
			col.ColumnName = columnName;			

			Table.Columns.Add(col);
		}
		
		/// <summary>
		/// Checkbox columns get the format and value-changed handlers, and AllowNull false keeps
		/// them to two states; text columns get only the format handler. mappingName must equal the
		/// table column name for the grid to show the data.
		/// </summary>
		private void addGridColumn(bool isBoolean, string mappingName, string headerText, int colWidth, bool isReadOnly) {
			DataGridColumnStyle col;
			
			if (isBoolean) {
				col = new FormattableBooleanColumn();

				((FormattableBooleanColumn)col).AllowNull = false;
				((FormattableBooleanColumn)col).SetCellFormat += new FormatCellEventHandler(onSetCellFormat);

				((FormattableBooleanColumn)col).BoolValueChanged += new BoolValueChangedEventHandler(onBoolValueChanged);
			} else {
				col = new FormattableTextBoxColumn();
				
				((FormattableTextBoxColumn)col).SetCellFormat += new FormatCellEventHandler(onSetCellFormat);
			}

			col.MappingName = mappingName;
			col.HeaderText = headerText;
			col.Width = colWidth;
			col.ReadOnly = isReadOnly;

			ts.GridColumnStyles.Add(col);
		}
		
		/// <summary>
		/// The six text columns go into both the table and the grid, at grid indexes 1 to 6.
		/// EntryID goes into the table only, so it stays hidden but is still available to Apply.
		/// </summary>
		private void addMAPIColumns() {
			addTableColumn("FirstName", System.Type.GetType("System.String"));
			addTableColumn("LastName", System.Type.GetType("System.String"));
			addTableColumn("CompanyName", System.Type.GetType("System.String"));
			addTableColumn("BusinessTelephoneNumber", System.Type.GetType("System.String"));
			addTableColumn("Email1Address", System.Type.GetType("System.String"));
			addTableColumn("Categories", System.Type.GetType("System.String"));

			// Header texts here are literal strings, unlike the resource-based checkbox header.
			addGridColumn(false, "FirstName", "FirstName", 120, true);
			addGridColumn(false, "LastName", "LastName", 120, true);
			addGridColumn(false, "CompanyName", "CompanyName", 120, true);	
			addGridColumn(false, "BusinessTelephoneNumber", "Phone", 120, true);
			addGridColumn(false, "Email1Address", "Email", 120, true);
			addGridColumn(false, "Categories", "Categories", 180, true);
			
			addTableColumn("EntryID",System.Type.GetType("System.String"));
		}
		
		/// <summary>
		/// The mapiRow positions follow the columns array built in loadDataTableFromMAPI: indexes 0
		/// and 1 are entry ID sources, 2 to 5 are first name, last name, company and phone, 6 is
		/// email and 7 is categories.
		/// </summary>
		private void addMAPIContactToTable(object[] mapiRow, string storeID) {
			DataRow row = Table.NewRow();
			
			DataColumnCollection columns = Table.Columns;

			// Prefers the value at index 1, and falls back to index 0 when that gives an empty
			// string.
			string entryID = DataFilterConfig.getEntryIDFromMAPI(mapiRow[1]);
			if (entryID.Equals("")) {
				entryID = DataFilterConfig.getEntryIDFromMAPI(mapiRow[0]);
			}		
			
			// Formatting with "{0}" turns a null value into an empty string instead of failing.
			row["EntryID"] = string.Format("{0}", entryID);
			row["FirstName"] = string.Format("{0}", mapiRow[2]);
			row["LastName"] = string.Format("{0}", mapiRow[3]);
			row["CompanyName"] = string.Format("{0}", mapiRow[4]);
			row["BusinessTelephoneNumber"] = Util.returnIfExists(mapiRow[5]);
			// An email or categories failure is logged and leaves that column unset, but the row
			// is still added.
			try	{
				row["Email1Address"] = Util.returnIfExists(mapiRow[6]);
			}
			catch (Exception ex) {
				log.Warn("Exception retrieving email1:" + ex.Message);
			}
			// Starts empty so the selected flag below can still be computed when category
			// extraction fails.
			string categories = "";
			try {
				categories = DataFilterConfig.getCategoriesAsStringFromMAPI(mapiRow[7]);
				row["Categories"] = categories;
			}
			catch (Exception ex) {
				log.Warn("Exception retrieving categories:" + ex.Message);
			}
			
			// The initial tick comes from the same categories test that updateSyncableContacts
			// uses to decide whether a row needs writing.
			row[COLUMN_NAME_SELECTED] = HHCOutlookContact.isSyncable(categories);

			Table.Rows.Add(row);
		}
		
		/// <summary>
		/// Runs on the form's thread through BeginInvoke. The Click handler is hooked only after
		/// binding, so clicks before loading finishes are not handled.
		/// </summary>
		private void DataBindToDataGrid() {
			this.dgContactSelector.DataSource = this.Table;

			setFormStateAfterThread();
			
			this.ContactSelectorGrid.Click += new System.EventHandler(this.onClick);
		}	
		
		/// <summary>
		/// The percent argument is a fraction, so 37 of 200 gives 0.185, which truncates to 18 on a
		/// 0–100 bar.
		/// </summary>
		public void showProgress(double percent) {
			pBarContactSelector.Value = (int)(percent * 100);				
		}
		
		// thread
		private void runContactSelectorThread(ThreadStart threadStart) {
			// A background thread does not keep the process alive when the form's thread ends.
			tTableThread = new Thread(threadStart);
			tTableThread.Name = "TableThread";
			tTableThread.IsBackground = true;
			tTableThread.Start();
		}
		
		/// <summary>
		/// Runs on the worker thread. bIsLastFolder is set before the final folder is loaded, so
		/// only that call binds the grid.
		/// </summary>
		private void LoadData()	{						
			Cursor.Current = Cursors.WaitCursor;
			for (int i = 0; i < rootContactFolders.Length; i++) {
				HHCMAPIFolder contactsFolder = rootContactFolders[i];
				if (i == rootContactFolders.Length - 1) {
					this.bIsLastFolder = true;
				}
				if (contactsFolder != null) {
					loadDataTableFromMAPI(contactsFolder, contactsFolder.StoreID);
				}
			}
			Cursor.Current = Cursors.Default;
		}	
		
		
		/// <summary>
		/// Lists every contact subfolder under the root and counts their filtered items for the
		/// progress total. It then reads each non-empty folder's filtered items row by row through
		/// a MAPI table. The column tags are resolved once per call from the first item of the
		/// first non-empty folder and reused for later folders. An exception outside a row stops
		/// this root folder, logs it and shows a message box. Binding still happens afterwards if
		/// this is the last folder.
		/// </summary>
		private void loadDataTableFromMAPI(HHCMAPIFolder rootContactFolder, string storeID) {
			log.Debug("load Table from MAPI");
			try {					
				Object[] row;
				Object[] columns = null;
				Redemption.MAPITable mapiTable = null;
				HHCOutlookContact hhoContact = null;
				HHCMAPIFolder f = new HHCMAPIFolder();
				
				mapiTable = (Redemption.MAPITable)Microsoft.VisualBasic.Interaction.CreateObject("IXREFENRedemption.J2XMAPITable");
				
				ArrayList subFolders = new ArrayList();
				HHCMAPIFolder.getHHOSubFoldersList(rootContactFolder, "IPM.Contact", subFolders);
				int contactsInFoldersCount = countContactsInFolders(subFolders);
				int curPosition = 0;				
				
				for (int i = 0; i < subFolders.Count; i++) {
					f = (HHCMAPIFolder)subFolders[i];									
					log.Debug(string.Format("\t\tMAPITable processing: {0}; rows: {1}", f.FullFolderPath, f.MAPIFolder.Items.Count));
					// Items.Count is unfiltered, so a folder is skipped only when it has no items
					// at all.
					if (f.MAPIFolder.Items.Count > 0) {
						// create columns array
						if (hhoContact == null) {
							log.Debug("\tget hhoContact from folder");
							// Outlook item collections are 1-based, so index 1 is the first item.
							hhoContact = new HHCOutlookContact((Microsoft.Office.Interop.Outlook.ContactItem)f.MAPIFolder.Items[1]);
							int iCategoriesNameToID = hhoContact.SafeContact.GetIDsFromNames("{00020329-0000-0000-C000-000000000046}", "Keywords");
							int iCategories = iCategoriesNameToID + 4126;

							int iEmailNameToID = hhoContact.SafeContact.GetIDsFromNames("{00062004-0000-0000-C000-000000000046}", 32899);
							int iEmail = iEmailNameToID + 30;

							columns = new Object[] {
							    268370178,
								1718616322,
								973471775,
								974192670,
								974520351,
								973602847,
								iEmail,
								iCategories
							};
							log.Debug("\tget hhoContact from folder - MAPIColumns initialized");
						}
						
						mapiTable.Item = f.MAPIFolder.Items.Restrict(restrict);
						mapiTable.Columns = columns;					
						// GetRow returns null once the rows are used up, which ends the loop
						// below.
						mapiTable.GoToFirst();
				
						// process table rows					
						while ((row = (Object[])mapiTable.GetRow()) != null) {
							try {
								addMAPIContactToTable(row, storeID);							
								curPosition++;														
								
								// Only rows added without error advance the counter, so 50 of 200
								// posts 0.25.
								BeginInvoke(ProgressDelegate, new object[] {(double)curPosition/contactsInFoldersCount});
							}
							catch (Exception ex) {
								log.Warn("\tProcessing items: " + ex.Message);
							}
						}
						log.Debug(string.Format("\t\t/MAPITable processing: {0}", f.FullFolderPath));
					}
				}
				
			}
			catch (Exception ex) {
				log.Warn(ex.Message);
				Util.MessageBox("Loading the contacts failed. Error is:" + ex.Message, MessageBoxIcon.Error);
			}
			// the grid is bound once, after the last folder (also after a failed one), so no row is
			// added to the bound table from this thread
			if (this.bIsLastFolder) {
				// After AcceptChanges every loaded row counts as unchanged, so the ModifiedCurrent
				// views later list only rows edited by the user.
				Table.AcceptChanges();

				BindToDataGridDelegate dl = new BindToDataGridDelegate(this.DataBindToDataGrid);
				this.BeginInvoke(dl);
			}
		}
		
		/// <summary>
		/// Runs on the worker started by onApply. Each store is processed in turn, then the form is
		/// closed on its own thread.
		/// </summary>
		public void updateContacts() {
			for (int i = 0; i < rootContactFolders.Length; i++) {
				HHCMAPIFolder contactsFolder = rootContactFolders[i];
				if (contactsFolder != null) {
					updateSyncableContacts(contactsFolder.StoreID);
				}
			}
			BeginInvoke(CloseDelegate);
		}
		
		/// <summary>
		/// Each call walks all modified rows and looks them up in the given store. It writes only
		/// when the tick differs from what the categories say. For example, a contact loaded as
		/// syncable and then unticked writes false and saves. A row ticked twice stays Modified but
		/// matches its categories, so it is skipped.
		/// </summary>
		public void updateSyncableContacts(string storeID) {
			log.Debug("updating syncable contacts");
			try {
				DataRowCollection rows = Table.Rows;
			
				HHCOutlookContact contact = null;
				string entryID;
				bool isSyncable;

				DataView modifiedView = new DataView(Table, null, null, DataViewRowState.ModifiedCurrent);
				int total = modifiedView.Count;
				int current = 0;
				
				DataRow row;
				int gcCount= 0;
				for (int i = 0; i < modifiedView.Count; i++) {
					row = modifiedView[i].Row;

					entryID = (string)row["EntryID"];
					isSyncable = (bool)row[COLUMN_NAME_SELECTED];
				
					bool isSyncableCategories = HHCOutlookContact.isSyncable(Util.returnIfExists(row["Categories"]));

					if (isSyncableCategories != isSyncable) {
						try {
							contact = (HHCOutlookContact)(HHCOutlookItem.getHHOItem(entryID, storeID));
							log.Debug("Changed syncable contact: " + contact.ContactItem.LastNameAndFirstName);

							contact.IsSyncable = isSyncable;
							contact.ContactItem.Save();					
						}
						catch (Exception ex) {
							log.Warn("Error getting HHOItem: " + ex.Message);
						}
						// Called after each write attempt, keeping the returned counter; a final
						// call with -1 follows the loop.
						gcCount = Util.refreshGC(gcCount);
					}

					current++;

					// total is at least 1 inside the loop, so the division is safe.
					BeginInvoke(ProgressDelegate, new object[] {(double)current/total});
				}

				Util.refreshGC(-1);
			}
			catch (Exception ex) {
				log.Warn(ex.Message);
				Util.MessageBox("Updating failed. Error is:" + ex.Message, MessageBoxIcon.Error);
			}
			log.Debug("/updating syncable contacts");
		}
		
		/// <summary>
		/// Runs on the form's thread, posted by toggleHighlighted. Grid row indexes match
		/// DefaultView indexes because the grid shows the table's default view.
		/// </summary>
		private void setSelected(int rowIndex, bool selected) {
			this.ContactSelectorGrid[rowIndex, COLUMN_INDEX_SELECTED] = selected;
			// the grid leaves the row in edit, and Apply writes committed changes only
			Table.DefaultView[rowIndex].EndEdit();
			this.ContactSelectorGrid.UnSelect(rowIndex);
		}		
				
		/// <summary>
		/// Shows ticked over total, for example "12/80".
		/// </summary>
		private void setContactsCountLabel() {
			log.Debug("setSyncableContactsLabel");
			syncableContactsNumber = countSelected();
			totalContactsNumber = Table.Rows.Count;
			lblNumSelectedContacts.Text = string.Format("{0}/{1}", syncableContactsNumber, Table.Rows.Count);
			log.Debug("/setSyncableContactsLabel");
		}	
		
		/// <summary>
		/// Sums the filtered item counts of all folders; an empty list gives 0.
		/// </summary>
		private int countContactsInFolders(ArrayList foldersList) {
			int count = 0;
			HHCMAPIFolder f = new HHCMAPIFolder();
			for (int i = 0; i < foldersList.Count; i++) {
				f = (HHCMAPIFolder)foldersList[i];
				count = count + f.MAPIFolder.Items.Restrict(restrict).Count;
				
			}
			return count;
		}
		
	
		/// <summary>
		/// Stops at the second highlighted row, so true means at least two rows are highlighted.
		/// </summary>
		private bool isMultipleSelected() {
			int count = 0;
			
			CurrencyManager cm = (CurrencyManager)this.BindingContext[Table];
				
			for (int i = 0; i < cm.Count; i++) {
				if (ContactSelectorGrid.IsSelected(i)) {		
		    	   	count++;
		    	   	if (count > 1) {
		    	   		return true;
		    	   	}
				}
			}
			return false;
		}
		
		/// <summary>
		/// Returns 0 before the grid is bound; afterwards it reads each row's tick through the
		/// grid.
		/// </summary>
		private int countSelected() {
			if (ContactSelectorGrid.DataSource == null) {
				return 0;
			}
			int count = 0;		
			for (int i = 0; i < (ContactSelectorGrid.DataSource as DataTable).Rows.Count; i++) {
				if ((bool)ContactSelectorGrid[i, COLUMN_INDEX_SELECTED]) {
					count++;
				}
			}
			return count;			
		}				
		
		/// <summary>
		/// Disables both selection checkboxes while a worker runs; setFormStateAfterThread
		/// re-enables them.
		/// </summary>
		private void setFormStateBeforeThread(string statusMsg) {
			disableAllButtons();
		}
		
		/// <summary>
		/// Runs on the form's thread after loading or a select run: it re-enables the checkboxes,
		/// recounts and highlights the current row.
		/// </summary>
		private void setFormStateAfterThread() {
			restoreAllButtonsState();
			
			setContactsCountLabel();
			
			this.dgContactSelector.Select(dgContactSelector.CurrentRowIndex);
		}
		
		private void disableAllButtons() {						
			cbCheckAll.Enabled = false;
			cbCheckHighlighted.Enabled = false;
		}
		
		private void restoreAllButtonsState() {
			cbCheckAll.Enabled = true;
			cbCheckHighlighted.Enabled = true;
		}
		
		private void toggleSelectionButtons(bool isMultipleSelected) {			
			cbCheckHighlighted.Enabled = isMultipleSelected;			
		}
		
		/// <summary>
		/// None returns without starting a worker. Every other mode disables the checkboxes and
		/// runs the select worker in the background.
		/// </summary>
		private void confirmExecuteSelectMode(string resourceString, ContactSelectorMode mode) {
			const string UNCHECK_ALL = "Unchecking all contacts ...";
			const string CHECK_ALL = "Checking all contacts ...";
			const string CHECK_HIGHLIGHTED = "Checking highlighted contacts ...";
			const string UNCHECK_HIGHLIGHTED = "Unchecking highlighted contacts ...";
			string statusMsg = "";								
			switch (mode) {
				case ContactSelectorMode.None: {
					statusMsg = "";
					return;
				}
				case ContactSelectorMode.SelectAll: {
					statusMsg = CHECK_ALL;
					break;
				}
				case ContactSelectorMode.DeselectAll: {
					statusMsg = UNCHECK_ALL;
					break;
				}
				case ContactSelectorMode.SelectHighlighted: {
					statusMsg = CHECK_HIGHLIGHTED;
					break;
				}
				case ContactSelectorMode.DeselectHighlighted: {
					statusMsg = UNCHECK_HIGHLIGHTED;
					break;
				}				
			}
			
			setFormStateBeforeThread(statusMsg);
			
			ContactSelectorSelectThread selectThread = new ContactSelectorSelectThread(mode, this);
			runContactSelectorThread(new ThreadStart(selectThread.executeSelect));			
		}

		/// <summary>
		/// Invalidates from the right edge of column 0 across the grid width, so the text cells
		/// repaint with the new style while the checkbox cell is left alone.
		/// </summary>
		private void refreshRow(int row) {
			Rectangle rcCurrentRow = this.ContactSelectorGrid.GetCellBounds(row, 0);
			rcCurrentRow = new Rectangle(rcCurrentRow.Right, rcCurrentRow.Top, this.ContactSelectorGrid.Width, rcCurrentRow.Height);
			this.ContactSelectorGrid.Invalidate(rcCurrentRow);		
		}
		
		#region driven by events		
		
		/// <summary>
		/// The brushes and font must exist before binding, because onSetCellFormat uses them. Apply
		/// stays disabled until the first edit, and the checkboxes stay disabled until loading
		/// finishes.
		/// </summary>
		private void onFormLoad(object sender, EventArgs e) {	
			disabledBackBrush = new SolidBrush(SystemColors.ControlLightLight);
			disabledTextBrush = new SolidBrush(SystemColors.GrayText);
			currentRowFont = new Font(dgContactSelector.Font.Name, dgContactSelector.Font.Size, FontStyle.Bold);
			hitRow = -1;			
			
			createTable();
			this.dgContactSelector.CurrentCellChanged += new EventHandler(this.onCurrentCellChanged);
					
			toggleSelectionButtons(false);
			btnOKNext.Enabled = false;
			cbCheckAll.Enabled = false;
		}

		/// <summary>
		/// Forces the current cell back to the checkbox column and highlights the row. It also arms
		/// onClick and enables "check highlighted" only when at least two rows are highlighted.
		/// </summary>
		private void onCurrentCellChanged(object sender, EventArgs e) {
			this.ContactSelectorGrid.CurrentCell = new DataGridCell(this.ContactSelectorGrid.CurrentRowIndex, 0);
			this.ContactSelectorGrid.Select(this.ContactSelectorGrid.CurrentRowIndex);
			
			isAfterCurrentCellChanged = true;
			
			bool isSelected = isMultipleSelected();
			
			toggleSelectionButtons(isSelected);			
		}
	
		/// <summary>
		/// A click toggles the tick only when it lands on a checkbox cell right after a
		/// current-cell change. Both flags are cleared after every click, handled or not.
		/// </summary>
		private void onClick(object sender, EventArgs e) {
			Point loc = dgContactSelector.PointToClient(MousePosition);
			DataGrid.HitTestInfo hit = dgContactSelector.HitTest(loc);
				
			BindingManagerBase cm = this.BindingContext[dgContactSelector.DataSource, dgContactSelector.DataMember];

			if (isAfterCurrentCellChanged && hit.Type == DataGrid.HitTestType.Cell && hit.Column == COLUMN_INDEX_SELECTED) {
				bool isSelected = !(bool)dgContactSelector[hit.Row, COLUMN_INDEX_SELECTED];
				dgContactSelector[hit.Row, COLUMN_INDEX_SELECTED] = isSelected;

				// Index COLUMN_INDEX_SELECTED + 1 is the first-name column.
				log.Debug(string.Format("onClick-isSelected: {0} selected:{1}", isSelected, dgContactSelector[hit.Row, COLUMN_INDEX_SELECTED + 1]));
				setContactsCountLabel();
				
				btnOKNext.Enabled = true;
				
				log.Debug("/onClick");
				
				refreshRow(hit.Row);
			}
			isAfterCurrentCellChanged = false;
			isAfterBoolValueChanged = false;
		}

		/// <summary>
		/// The checkbox column keeps its default look. Ticked rows are drawn bold, and unticked
		/// rows use the grey brushes.
		/// </summary>
		private void onSetCellFormat(object sender, DataGridFormatCellEventArgs e) {
			if (e.Column == COLUMN_INDEX_SELECTED) {
				return;
			}
			
			bool isSelected = (bool)dgContactSelector[e.Row, 0];
			if (isSelected) {
				e.TextFont = currentRowFont;
			}
			else {
				e.BackBrush = disabledBackBrush;
				e.ForeBrush = disabledTextBrush;
			}
		}
		/// <summary>
		/// Deactivates an active tooltip when the pointer moves onto a cell of a row other than
		/// hitRow.
		/// </summary>
		private void onMouseMove(object sender, System.Windows.Forms.MouseEventArgs e) {
       		if (dgContactSelector.DataSource == null) {
				return;	
			}
			
			DataGrid.HitTestInfo hit = dgContactSelector.HitTest(new Point(e.X, e.Y));
   	
 			BindingManagerBase cm = this.BindingContext[dgContactSelector.DataSource, dgContactSelector.DataMember];
 		
			if (hit.Row < cm.Count && hit.Type == DataGrid.HitTestType.Cell && hit.Row != hitRow && toolTipSelector != null && toolTipSelector.Active) {
				toolTipSelector.Active = false;
    		}
    	}

		/// <summary>
		/// Runs updateContacts in the background, and that worker closes the form when it ends.
		/// </summary>
		private void onApply(object sender, EventArgs e) {
			isExitWithOK = true;
			
			setFormStateBeforeThread("Applying changes...");
			
			runContactSelectorThread(new ThreadStart(updateContacts));
		}
			
		
		/// <summary>
		/// Returns early after an abort or before the table exists.
		/// </summary>
		private void onClosing(object sender, CancelEventArgs e) {
			if (isAborted) {
				return;	
			}
			if (Table == null) {
				return;
			}
			
			DataView modifiedView = new DataView(Table, null, null, DataViewRowState.ModifiedCurrent);
			
			int total = modifiedView.Count;
		}
		#endregion

		#region FormattableBooleanColumn driven by events
		/// <summary>
		/// Commits the checkbox edit at once, getting whether it was committed. The first change
		/// since the last click repaints the row and enables Apply. Editing is then reopened so the
		/// cell stays live.
		/// </summary>
		private void onBoolValueChanged(object sender, BoolValueChangedEventArgs e) {
			bool valueChanged = dgContactSelector.EndEdit(dgContactSelector.TableStyles[0].GridColumnStyles[COLUMN_NAME_SELECTED], e.Row, false);			
			
			if (!isAfterBoolValueChanged) {
				isAfterBoolValueChanged = true;
				refreshRow(e.Row);
			
				btnOKNext.Enabled = true;
			}
			if (valueChanged) {
				setContactsCountLabel();	
			}
			dgContactSelector.BeginEdit(dgContactSelector.TableStyles[0].GridColumnStyles[COLUMN_NAME_SELECTED], e.Row);
		}
		
		#endregion
		
		#region enhanced selection buttons
		/// <summary>
		/// Lets the loader post DataBindToDataGrid to the form's thread.
		/// </summary>
		private delegate void BindToDataGridDelegate();
		
		/// <summary>
		/// Carries a selection mode and the form into a worker thread started by
		/// confirmExecuteSelectMode.
		/// </summary>
		private class ContactSelectorSelectThread {
			private ContactSelectorMode selectorMode;
			private ContactSelectorForm selectorForm;
			
			public ContactSelectorSelectThread(ContactSelectorMode selectorMode, ContactSelectorForm selectorForm) {
				this.selectorMode = selectorMode;
				this.selectorForm = selectorForm;
			}
			
			/// <summary>
			/// None returns without re-enabling the form. Every other mode updates the ticks, then
			/// posts ResetFormDelegate to re-enable the checkboxes and recount.
			/// </summary>
			public void executeSelect() {
				switch (selectorMode) {
					case ContactSelectorMode.None:
						return;
					
					case ContactSelectorMode.SelectAll:
						toggleAll(true);
						break;
	
	    	       	case ContactSelectorMode.DeselectAll:
						toggleAll(false);
						break;
					     	
	    	       	case ContactSelectorMode.SelectHighlighted:
	    	       		toggleHighlighted(true);
	    	       		break;
	    	       		
	    	       	case ContactSelectorMode.DeselectHighlighted:
	    	       		toggleHighlighted(false);
	    	       		break;
				}
	    	    
	    	    selectorForm.ApplyButtonState = true;
	    	    
		        selectorForm.BeginInvoke(selectorForm.ResetFormDelegate);				
	       	}

	    	/// <summary>
	    	/// Column 0 of every row is written inside one Invoke, so the worker waits until all
	    	/// rows are done. The edited rows become Modified and are picked up by Apply.
	    	/// </summary>
	    	private void toggleAll(bool isChecked) {
	    	   	DataTable tbl = (DataTable)selectorForm.ContactSelectorGrid.DataSource;
       			int count = 0;
       			int total = tbl.Rows.Count;
       			
       			try {		
					// the grid shows this table: its rows change on the form's thread
					selectorForm.Invoke((MethodInvoker)delegate {
						for (int i = 0; i < total; i++) {
							tbl.Rows[i][0] = isChecked;
							count++;
						}
					});
	       		}
	    	   	catch(Exception ex) {
					ContactSelectorForm.log.Error(ex.Message);
				}
	    	}
	
	    	/// <summary>
	    	/// Reads the highlights from the worker thread and posts one setSelected call per
	    	/// highlighted row. These calls are posted before executeSelect posts the form reset.
	    	/// </summary>
	    	private void toggleHighlighted(bool isChecked) {
	    	   	DataTable tbl = (DataTable)selectorForm.ContactSelectorGrid.DataSource;
       			int count = 0;
       			int total = tbl.Rows.Count;

       			try {
		   	   		for (int i = 0; i < total; i++) {
						if (selectorForm.ContactSelectorGrid.IsSelected(i)) {
							selectorForm.BeginInvoke(selectorForm.SelectedDelegate, new object[] {i, isChecked});
						}   
						
						count++;
					}
	       		}
	    	   	catch(Exception ex) {
					ContactSelectorForm.log.Error(ex.Message);
				}
	    	}
        }
		
		/// <summary>
		/// Checked means "select all", and the caption flips to offer the opposite action. Either
		/// way Apply is enabled.
		/// </summary>
		private void OnCheckAllCheckedChanged(object sender, EventArgs e) {
			
			if (cbCheckAll.Checked) {
				this.confirmExecuteSelectMode("contact.selector.contacts.select.all",ContactSelectorMode.SelectAll);
				cbCheckAll.Text = "Uncheck all";
			} else {
				this.confirmExecuteSelectMode("contact.selector.contacts.select.all",ContactSelectorMode.DeselectAll);
				cbCheckAll.Text = "Check all";
			}
			
			btnOKNext.Enabled = true;			
		}		

		/// <summary>
		/// Same as check all, but only for highlighted rows.
		/// </summary>
		private void OnCheckHighlightedCheckedChanged(object sender, EventArgs e) {

			if (cbCheckHighlighted.Checked) {
				this.confirmExecuteSelectMode("contact.selector.contacts.select.all",ContactSelectorMode.SelectHighlighted);
				cbCheckHighlighted.Text = "Uncheck highlighted";
			} else {
				this.confirmExecuteSelectMode("contact.selector.contacts.select.all",ContactSelectorMode.DeselectHighlighted);
				cbCheckHighlighted.Text = "Check highlighted";
			}
			
			btnOKNext.Enabled = true;
		}

		/// <summary>
		/// Aborts a running worker and records it so onClosing returns early; the button's
		/// DialogResult closes the dialog.
		/// </summary>
		private void OnCancel_Click(object sender, EventArgs e) {
			if (tTableThread.IsAlive) {
				if (tTableThread.IsAlive) {
					tTableThread.Abort();
				}
				isAborted = true;
			}
		}
		
		
		#endregion
	
	}
}
