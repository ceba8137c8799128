/*
 * Runs a command when its button is clicked and copies the command's enabled state onto the
 * button; Check does nothing because a plain button has no checked state.
 */
using System;
using System.Windows.Forms;
using Microsoft.Office.Core;

namespace IXREFEN.ALRAVIA.CommandManagement
{
	/// <summary>
	/// Summary description for HHCButtonCommandExecutor.
	/// </summary>
	public class ButtonCommandExecutor : CommandExecutor
	{
		override public void InstanceAdded(object item, Command cmd)
		{
			Button btn = (Button)item;
			btn.Click += new EventHandler(onClick);

			base.InstanceAdded(item, cmd);
		}

		override public void Enable(object item, bool bEnable)
		{
			Button btn = (Button)item;
			btn.Enabled = bEnable;
		}

		override public void Check(object item, bool bCheck)
		{
		}

		/// <summary>
		/// The sender is the clicked button, which is the key for the command lookup.
		/// </summary>
		private void onClick(object sender, EventArgs e)
		{
			Command cmd = this.GetCommandForInstance(sender);
			cmd.Execute();
		}
	} 
}
