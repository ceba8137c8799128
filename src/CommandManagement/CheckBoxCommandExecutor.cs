/*
 * Carries a check box's state into its command: each change of the box sets the command's Checked,
 * and Enable and Check are empty, so command state is never pushed back to the box.
 */
using System;
using System.Windows.Forms;
using Microsoft.Office.Core;

namespace IXREFEN.ALRAVIA.CommandManagement
{
	/// <summary>
	/// Summary description for HHCCheckBoxCommandExecutor.
	/// </summary>
	public class CheckBoxCommandExecutor : CommandExecutor
	{
		override public void InstanceAdded(object item, Command cmd)
		{
			CheckBox cb = (CheckBox)item;
			cb.CheckedChanged += new EventHandler(cb_CheckedChanged);

			base.InstanceAdded(item, cmd);
		}

		override public void Enable(object item, bool bEnable) { }

		override public void Check(object item, bool bCheck) { }

		private void cb_CheckedChanged(object sender, EventArgs e)
		{
			CheckBox cb = (CheckBox)sender;
			Command cmd = this.GetCommandForInstance(sender);
			cmd.Checked = cb.Checked;
		}
	} 
}
