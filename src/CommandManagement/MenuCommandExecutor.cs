/*
 * Connects Windows Forms menu items to commands: each added item gets a Click handler that finds
 * its command through GetCommandForInstance and runs it, while Enable and Check copy command state
 * onto the item.
 */
using System;
using System.Windows.Forms;
using Microsoft.Office.Core;

namespace IXREFEN.ALRAVIA.CommandManagement
{
	/// <summary>
	/// Summary description for HHCMenuCommandExecutor.
	/// </summary>
	public class MenuCommandExecutor : CommandExecutor
	{
		override public void InstanceAdded(object item, Command cmd)
		{
			MenuItem mi = (MenuItem)item;
			mi.Click += new EventHandler(menuItem_Click);

			base.InstanceAdded(item, cmd);
		}




		override public void Enable(object item, bool bEnable)
		{
            MenuItem mi = (MenuItem)item;
            // A null item, or one not yet placed in a menu so that its Index is below zero, is
            // skipped.
            if (mi != null && mi.Index >= 0)
            {
                mi.Enabled = bEnable;
            }
		}

		override public void Check(object item, bool bCheck)
		{
			MenuItem mi = (MenuItem)item;
			mi.Checked = bCheck;
		}

		private void menuItem_Click(object sender, EventArgs e)
		{
			Command cmd = this.GetCommandForInstance(sender);
			cmd.Execute();
		}
	} 
}
