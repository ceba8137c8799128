/*
 * Routes toolbar button clicks to commands: one ButtonClick handler per toolbar finds the command
 * for the clicked button and runs it, and Enable and Check mirror command state onto the button,
 * with Check turning it into a toggle button.
 */
using System.Windows.Forms;
using Microsoft.Office.Core;
using log4net;

namespace IXREFEN.ALRAVIA.CommandManagement
{
	/// <summary>
	/// Summary description for HHCToolbarCommandExecutor.
	/// </summary>
	public class ToolbarCommandExecutor : CommandExecutor
	{
		override public void InstanceAdded(object item, Command cmd)
		{
			ToolBarButton button = (ToolBarButton)item;
			ToolBarButtonClickEventHandler handler = 
				new ToolBarButtonClickEventHandler (toolbar_ButtonClick);
			// Removing an equal delegate first keeps a single subscription when several buttons
			// share a toolbar, so each click runs its command once.
			button.Parent.ButtonClick -= handler;
			button.Parent.ButtonClick += handler;
			base.InstanceAdded(item, cmd);
		}

		override public void Enable(object item, bool bEnable)
		{
			ToolBarButton tb = (ToolBarButton)item;
			tb.Enabled = bEnable;
		}

		override public void Check(object item, bool bCheck)
		{
			ToolBarButton tb = (ToolBarButton)item;
			tb.Style = ToolBarButtonStyle.ToggleButton;
			tb.Pushed = bCheck;
		}


		private void toolbar_ButtonClick (object sender, ToolBarButtonClickEventArgs args)
		{
			
			Command cmd = this.GetCommandForInstance(args.Button);
			cmd.Execute();
		}
	}
}
