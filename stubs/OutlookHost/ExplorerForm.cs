// Stand-in for Outlook's explorer window: the command bars the add-in added (as toolbars with
// their popup menus and buttons; a click raises the button's Click) above a read-only view of the
// stores, folders and items, refreshed when they change.
using System;
using System.Drawing;
using System.Globalization;
using System.Text;
using System.Windows.Forms;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;
using OutlookApplication = Microsoft.Office.Interop.Outlook.Application;

namespace OutlookHost
{
    public class ExplorerForm : Form
    {
        private readonly OutlookApplication m_application;
        private readonly Explorer m_explorer;
        private readonly Panel m_barsPanel = new Panel();
        private readonly TreeView m_folderTree = new TreeView();
        private readonly ListView m_itemList = new ListView();
        private readonly ToolStripStatusLabel m_status = new ToolStripStatusLabel();
        private readonly Timer m_timer = new Timer();
        private volatile bool m_barsDirty = true;
        private string m_signature = "";

        /// <summary>Raised once, when the window first shows (the host completes its start-up then)</summary>
        public event EventHandler StartupComplete;

        public ExplorerForm(OutlookApplication application, Explorer explorer, string mailboxPath, string addinStatus)
        {
            m_application = application;
            m_explorer = explorer;
            Text = "Outlook (stand-in)";
            Size = new Size(1000, 640);
            StartPosition = FormStartPosition.CenterScreen;

            SplitContainer split = new SplitContainer();
            split.Dock = DockStyle.Fill;
            m_folderTree.Dock = DockStyle.Fill;
            m_folderTree.HideSelection = false;
            m_folderTree.AfterSelect += delegate { FillItems(); };
            m_itemList.Dock = DockStyle.Fill;
            m_itemList.View = View.Details;
            m_itemList.FullRowSelect = true;
            m_itemList.GridLines = true;
            split.Panel1.Controls.Add(m_folderTree);
            split.Panel2.Controls.Add(m_itemList);
            Controls.Add(split);

            m_barsPanel.Dock = DockStyle.Top;
            m_barsPanel.Height = 0;
            Controls.Add(m_barsPanel);

            MenuStrip menu = new MenuStrip();
            ToolStripMenuItem file = new ToolStripMenuItem("&File");
            file.DropDownItems.Add(new ToolStripMenuItem("E&xit", null, delegate { Close(); }));
            ToolStripMenuItem view = new ToolStripMenuItem("&View");
            ToolStripMenuItem refresh = new ToolStripMenuItem("&Refresh", null, delegate { RefreshView(true); });
            refresh.ShortcutKeys = Keys.F5;
            view.DropDownItems.Add(refresh);
            menu.Items.Add(file);
            menu.Items.Add(view);
            Controls.Add(menu);
            MainMenuStrip = menu;

            StatusStrip statusStrip = new StatusStrip();
            m_status.Text = mailboxPath + " — " + addinStatus;
            statusStrip.Items.Add(m_status);
            Controls.Add(statusStrip);

            m_explorer.CommandBars.OnUpdate += delegate { m_barsDirty = true; };
            m_timer.Interval = 1000;
            m_timer.Tick += delegate { OnTick(); };
            Load += delegate
            {
                split.SplitterDistance = 260;
                RebuildBars();
                RefreshView(true);
                m_timer.Start();
            };
            Shown += delegate
            {
                if (StartupComplete != null)
                {
                    StartupComplete(this, EventArgs.Empty);
                }
                if (Program.CloseRequested)
                {
                    BeginInvoke((MethodInvoker)Close);
                }
            };
        }

        private void OnTick()
        {
            if (m_barsDirty)
            {
                RebuildBars();
            }
            RefreshView(false);
        }

        #region Command bars

        /// <summary>One toolstrip per visible command bar; postponed while one of its menus is open</summary>
        private void RebuildBars()
        {
            foreach (Control control in m_barsPanel.Controls)
            {
                foreach (ToolStripItem item in ((ToolStrip)control).Items)
                {
                    if (item is ToolStripDropDownItem && ((ToolStripDropDownItem)item).DropDown.Visible)
                    {
                        return;
                    }
                }
            }
            m_barsDirty = false;
            m_barsPanel.SuspendLayout();
            while (m_barsPanel.Controls.Count > 0)
            {
                Control old = m_barsPanel.Controls[0];
                m_barsPanel.Controls.Remove(old);
                old.Dispose();
            }
            int height = 0;
            try
            {
                foreach (CommandBar bar in m_explorer.CommandBars)
                {
                    if (!bar.Visible)
                    {
                        continue;
                    }
                    ToolStrip strip = new ToolStrip();
                    strip.Name = bar.Name;
                    strip.Text = bar.Name;
                    strip.GripStyle = ToolStripGripStyle.Hidden;
                    strip.Dock = DockStyle.Top;
                    strip.ShowItemToolTips = true;
                    foreach (CommandBarControl control in bar.Controls)
                    {
                        AddControl(strip.Items, control, true);
                    }
                    m_barsPanel.Controls.Add(strip);
                    height += strip.PreferredSize.Height;
                }
            }
            catch (InvalidOperationException)
            {
                m_barsDirty = true;
            }
            m_barsPanel.Height = height;
            m_barsPanel.ResumeLayout();
        }

        private static void AddControl(ToolStripItemCollection items, CommandBarControl control, bool onBar)
        {
            if (!control.Visible)
            {
                return;
            }
            if (control.BeginGroup && items.Count > 0)
            {
                items.Add(new ToolStripSeparator());
            }
            ToolStripItem item;
            CommandBarPopup popup = control as CommandBarPopup;
            if (popup != null)
            {
                ToolStripDropDownItem dropDown = onBar ? (ToolStripDropDownItem)new ToolStripDropDownButton(control.Caption) : new ToolStripMenuItem(control.Caption);
                foreach (CommandBarControl sub in popup.Controls)
                {
                    AddControl(dropDown.DropDownItems, sub, false);
                }
                item = dropDown;
            }
            else
            {
                CommandBarButton button = (CommandBarButton)control;
                bool down = button.State == MsoButtonState.msoButtonDown;
                if (onBar)
                {
                    item = new ToolStripButton(control.Caption) { Checked = down };
                }
                else
                {
                    item = new ToolStripMenuItem(control.Caption) { Checked = down };
                }
                item.Click += delegate { button.Execute(); };
            }
            item.Enabled = control.Enabled;
            item.ToolTipText = control.TooltipText;
            item.Tag = control.Tag;
            items.Add(item);
        }

        #endregion

        #region Folders and items

        /// <summary>Rebuilds the view when the mailbox changed (always when forced)</summary>
        private void RefreshView(bool force)
        {
            string signature;
            try
            {
                signature = Signature();
            }
            catch (System.Exception)
            {
                return; // the add-in is changing the mailbox right now: next tick
            }
            if (!force && signature == m_signature)
            {
                return;
            }
            m_signature = signature;
            string selected = m_folderTree.SelectedNode != null ? ((MAPIFolder)m_folderTree.SelectedNode.Tag).EntryID
                : (m_explorer.CurrentFolder != null ? m_explorer.CurrentFolder.EntryID : null);
            m_folderTree.BeginUpdate();
            m_folderTree.Nodes.Clear();
            TreeNode select = null;
            foreach (MAPIFolder store in m_application.Session.Folders)
            {
                TreeNode node = AddFolder(m_folderTree.Nodes, store, selected, ref select);
                node.ExpandAll();
            }
            m_folderTree.EndUpdate();
            m_folderTree.SelectedNode = select;
            FillItems();
        }

        private static TreeNode AddFolder(TreeNodeCollection nodes, MAPIFolder folder, string selected, ref TreeNode select)
        {
            int count = folder.Items.Count;
            TreeNode node = nodes.Add(count > 0 ? string.Format("{0} ({1})", folder.Name, count) : folder.Name);
            node.Tag = folder;
            if (folder.EntryID == selected)
            {
                select = node;
            }
            foreach (MAPIFolder sub in folder.Folders)
            {
                AddFolder(node.Nodes, sub, selected, ref select);
            }
            return node;
        }

        private string Signature()
        {
            StringBuilder signature = new StringBuilder();
            foreach (MAPIFolder store in m_application.Session.Folders)
            {
                AddSignature(signature, store);
            }
            return signature.ToString();
        }

        private static void AddSignature(StringBuilder signature, MAPIFolder folder)
        {
            signature.Append(folder.EntryID).Append(':');
            foreach (OutlookItem item in folder.Items)
            {
                signature.Append(item.EntryID).Append('@').Append(item.LastModificationTime.Ticks).Append(',');
            }
            foreach (MAPIFolder sub in folder.Folders)
            {
                AddSignature(signature, sub);
            }
        }

        private void FillItems()
        {
            m_itemList.BeginUpdate();
            m_itemList.Items.Clear();
            m_itemList.Columns.Clear();
            MAPIFolder folder = m_folderTree.SelectedNode != null ? (MAPIFolder)m_folderTree.SelectedNode.Tag : null;
            if (folder != null)
            {
                Text = "Outlook (stand-in) - " + folder.Name;
                m_explorer.CurrentFolder = folder;
                string[] columns;
                switch (folder.DefaultMessageClass)
                {
                    case "IPM.Contact":
                        columns = new string[] { "File as", "Company", "E-mail", "Business phone", "Categories", "Sensitivity", "Modified" };
                        break;
                    case "IPM.Appointment":
                        columns = new string[] { "Subject", "Start", "End", "Location", "Recurrence", "Categories", "Sensitivity", "Modified" };
                        break;
                    case "IPM.Task":
                        columns = new string[] { "Subject", "Start date", "Due date", "Status", "% complete", "Categories", "Sensitivity", "Modified" };
                        break;
                    default:
                        columns = new string[] { "Subject", "Class", "Modified" };
                        break;
                }
                foreach (string column in columns)
                {
                    m_itemList.Columns.Add(column, 120);
                }
                try
                {
                    foreach (OutlookItem item in folder.Items)
                    {
                        m_itemList.Items.Add(new ListViewItem(Row(item)));
                    }
                }
                catch (System.Exception)
                {
                    m_signature = ""; // changed while listed: again next tick
                }
            }
            m_itemList.EndUpdate();
        }

        private static string[] Row(OutlookItem item)
        {
            string modified = Date(item.LastModificationTime);
            string sensitivity = item.Sensitivity == OlSensitivity.olNormal ? "" : item.Sensitivity.ToString().Substring(2);
            ContactItem contact = item as ContactItem;
            if (contact != null)
            {
                return new string[] { contact.FileAs, contact.CompanyName, contact.Email1Address, contact.BusinessTelephoneNumber, contact.Categories, sensitivity, modified };
            }
            AppointmentItem appointment = item as AppointmentItem;
            if (appointment != null)
            {
                string recurrence = "";
                if (appointment.IsRecurring)
                {
                    RecurrencePattern pattern = appointment.GetRecurrencePattern();
                    recurrence = pattern.RecurrenceType.ToString().Substring("olRecurs".Length);
                    if (pattern.Exceptions.Count > 0)
                    {
                        recurrence += string.Format(CultureInfo.InvariantCulture, ", {0} exception(s)", pattern.Exceptions.Count);
                    }
                }
                return new string[] { appointment.Subject, Date(appointment.Start), Date(appointment.End), appointment.Location, recurrence, appointment.Categories, sensitivity, modified };
            }
            TaskItem task = item as TaskItem;
            if (task != null)
            {
                return new string[] { task.Subject, Date(task.StartDate), Date(task.DueDate), task.Status.ToString().Substring("olTask".Length),
                    task.PercentComplete.ToString(CultureInfo.InvariantCulture), task.Categories, sensitivity, modified };
            }
            return new string[] { item.Subject, item.MessageClass, modified };
        }

        private static string Date(DateTime date)
        {
            return date.Year >= 4500 ? "" : date.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture);
        }

        #endregion
    }
}
