/*
 * Carries radio button state into commands; a group's selection change raises CheckedChanged on
 * the button losing the check as well as the one gaining it, so both commands get their Checked
 * updated. Enable and Check are empty.
 */
using System;
using System.Windows.Forms;
using Microsoft.Office.Core;

namespace IXREFEN.ALRAVIA.CommandManagement
{
	/// <summary>
	/// Summary description for HHCRadioButtonCommandExecutor.
	/// </summary>
	public class RadioButtonCommandExecutor : CommandExecutor
	{
		override public void InstanceAdded(object item, Command cmd)
		{
			RadioButton rb = (RadioButton)item;
			rb.CheckedChanged +=new EventHandler(rb_CheckedChanged);

			base.InstanceAdded(item, cmd);
		}

		override public void Enable(object item, bool bEnable) { }

		override public void Check(object item, bool bCheck) { }

		private void rb_CheckedChanged(object sender, EventArgs e)
		{
			RadioButton rb = (RadioButton)sender;
			Command cmd = this.GetCommandForInstance(sender);
			cmd.Checked = rb.Checked;
		}
	} 
}
