/*
 * A command of a dialog: an id, an execute handler run when one of its controls is used, and an
 * update handler the command manager runs while the application is idle. The controls (command
 * instances) are hooked through the executor that the manager keeps for their type; Enabled and
 * Checked are pushed to them through the same executors.
 */
using System;
using System.Collections;

namespace IXREFEN.ALRAVIA.CommandManagement
{
	/// <summary>
	/// Command with its handlers, state and instances.
	/// </summary>
	public class Command
	{
		#region Delegates

		public delegate void ExecuteHandler(Command cmd);
		public delegate void UpdateHandler(Command cmd);

		#endregion

		#region Fields

		private string m_strID;
		private bool m_enabled = true;
		private bool m_checked = false;
		private ExecuteHandler m_executeHandler;
		private UpdateHandler m_updateHandler;
		private CommandInstanceList m_commandInstances;
		private CommandManager m_manager = null;

		#endregion

		#region Constructor

		/// <summary>
		/// Either handler may be null.
		/// </summary>
		public Command(string strID, ExecuteHandler executeHandler, UpdateHandler updateHandler)
		{
			m_strID = strID;
			m_executeHandler = executeHandler;
			m_updateHandler = updateHandler;
			m_commandInstances = new CommandInstanceList(this);
		}

		#endregion

		#region Properties

		public string ID
		{
			get { return m_strID; }
		}

		/// <summary>
		/// Controls of this command
		/// </summary>
		public CommandInstanceList CommandInstances
		{
			get { return m_commandInstances; }
		}

		/// <summary>
		/// The manager holding this command; set when the command is added to its list. Instances
		/// added before are hooked then.
		/// </summary>
		public CommandManager Manager
		{
			get { return m_manager; }
			internal set
			{
				m_manager = value;
				foreach (object instance in m_commandInstances)
				{
					hookInstance(instance);
				}
			}
		}

		/// <summary>
		/// Enabled state; setting it enables or disables the instances.
		/// </summary>
		public bool Enabled
		{
			get { return m_enabled; }
			set
			{
				m_enabled = value;
				foreach (object instance in m_commandInstances)
				{
					CommandExecutor executor = getExecutor(instance);
					if (executor != null)
					{
						executor.Enable(instance, value);
					}
				}
			}
		}

		/// <summary>
		/// Checked state; setting it checks or unchecks the instances.
		/// </summary>
		public bool Checked
		{
			get { return m_checked; }
			set
			{
				m_checked = value;
				foreach (object instance in m_commandInstances)
				{
					CommandExecutor executor = getExecutor(instance);
					if (executor != null)
					{
						executor.Check(instance, value);
					}
				}
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Runs the execute handler
		/// </summary>
		public void Execute()
		{
			if (m_executeHandler != null)
			{
				m_executeHandler(this);
			}
		}

		/// <summary>
		/// Runs the update handler
		/// </summary>
		public void ProcessUpdates()
		{
			if (m_updateHandler != null)
			{
				m_updateHandler(this);
			}
		}

		private CommandExecutor getExecutor(object instance)
		{
			if (m_manager == null)
			{
				return null;
			}
			return m_manager.GetCommandExecutor(instance);
		}

		/// <summary>
		/// Lets the executor of the instance's type hook its events
		/// </summary>
		private void hookInstance(object instance)
		{
			CommandExecutor executor = getExecutor(instance);
			if (executor != null)
			{
				executor.InstanceAdded(instance, this);
			}
		}

		#endregion

		#region CommandInstanceList

		/// <summary>
		/// The controls of a command
		/// </summary>
		public class CommandInstanceList : IEnumerable
		{
			private Command m_command;
			private ArrayList m_instances = new ArrayList();

			internal CommandInstanceList(Command command)
			{
				m_command = command;
			}

			/// <summary>
			/// Adds a control, or each control of an object array.
			/// </summary>
			public void Add(object instance)
			{
				object[] instances = instance as object[];
				if (instances == null)
				{
					instances = new object[] { instance };
				}

				foreach (object item in instances)
				{
					m_instances.Add(item);
					m_command.hookInstance(item);
				}
			}

			public int Count
			{
				get { return m_instances.Count; }
			}

			public object this[int index]
			{
				get { return m_instances[index]; }
			}

			public IEnumerator GetEnumerator()
			{
				return m_instances.GetEnumerator();
			}
		}

		#endregion
	}
}
