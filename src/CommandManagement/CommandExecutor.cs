/*
 * Base for executors that map each UI item object to its Command in a shared hashtable; subclasses
 * enable or check items and look up commands per item.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace IXREFEN.ALRAVIA.CommandManagement
{
	public abstract class CommandExecutor
	{
		public virtual void InstanceAdded(Object item, Command cmd)
		{
			hashInstances.Add(item, cmd);
		}

		public abstract void Enable(Object item, bool bEnable);
		public abstract void Check(Object item, bool bCheck);

		protected Command GetCommandForInstance(Object item)
		{
			return hashInstances[item] as Command;
		}

		protected Hashtable hashInstances = new Hashtable();
	}
}
