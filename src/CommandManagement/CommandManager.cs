/*
 * Holds the commands of one dialog and one executor per control type (button, check box, radio
 * button, menu item, toolbar button). While the application is idle it runs every command's
 * update handler; it stops once all controls of its commands have been disposed, that is, when
 * the owning form is gone.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using log4net;

namespace IXREFEN.ALRAVIA.CommandManagement
{
	/// <summary>
	/// Commands of a form and their update on idle.
	/// </summary>
	public class CommandManager
	{
		#region Fields

		private CommandList m_commands;
		private Hashtable m_executors;
		private bool m_isIdleHooked = false;

		private static readonly ILog log = Connect.logAddin;

		#endregion

		#region Constructor

		public CommandManager()
		{
			m_commands = new CommandList(this);

			m_executors = new Hashtable();
			m_executors.Add(typeof(Button), new ButtonCommandExecutor());
			m_executors.Add(typeof(CheckBox), new CheckBoxCommandExecutor());
			m_executors.Add(typeof(RadioButton), new RadioButtonCommandExecutor());
			m_executors.Add(typeof(MenuItem), new MenuCommandExecutor());
			m_executors.Add(typeof(ToolBarButton), new ToolbarCommandExecutor());
		}

		#endregion

		#region Properties and Methods

		public CommandList Commands
		{
			get { return m_commands; }
		}

		/// <summary>
		/// Executor for the type of the instance or its nearest base type; null if there is none.
		/// </summary>
		public CommandExecutor GetCommandExecutor(object instance)
		{
			for (Type type = instance.GetType(); type != null; type = type.BaseType)
			{
				CommandExecutor executor = m_executors[type] as CommandExecutor;
				if (executor != null)
				{
					return executor;
				}
			}
			return null;
		}

		/// <summary>
		/// Called when a command is added: the updates start with the first one.
		/// </summary>
		private void onCommandAdded()
		{
			if (!m_isIdleHooked)
			{
				Application.Idle += new EventHandler(OnIdle);
				m_isIdleHooked = true;
			}
		}

		private void OnIdle(object sender, EventArgs e)
		{
			if (areInstancesDisposed())
			{
				Application.Idle -= new EventHandler(OnIdle);
				m_isIdleHooked = false;
				return;
			}

			foreach (Command cmd in m_commands)
			{
				try
				{
					cmd.ProcessUpdates();
				}
				catch (Exception ex)
				{
					log.Debug(String.Format("Update of command {0} failed: {1}", cmd.ID, ex.Message));
				}
			}
		}

		/// <summary>
		/// True, if the commands have controls and all of them are disposed.
		/// </summary>
		private bool areInstancesDisposed()
		{
			bool hasControls = false;
			foreach (Command cmd in m_commands)
			{
				foreach (object instance in cmd.CommandInstances)
				{
					Control control = instance as Control;
					if (control != null)
					{
						if (!control.IsDisposed)
						{
							return false;
						}
						hasControls = true;
					}
				}
			}
			return hasControls;
		}

		#endregion

		#region CommandList

		/// <summary>
		/// The commands of a manager, by id
		/// </summary>
		public class CommandList : IEnumerable
		{
			private CommandManager m_manager;
			private ArrayList m_commandList = new ArrayList();

			internal CommandList(CommandManager manager)
			{
				m_manager = manager;
			}

			public void Add(Command command)
			{
				m_commandList.Add(command);
				command.Manager = m_manager;
				m_manager.onCommandAdded();
			}

			/// <summary>
			/// The command with the id; null if there is none.
			/// </summary>
			public Command this[string strID]
			{
				get
				{
					foreach (Command command in m_commandList)
					{
						if (command.ID == strID)
						{
							return command;
						}
					}
					return null;
				}
			}

			public int Count
			{
				get { return m_commandList.Count; }
			}

			public IEnumerator GetEnumerator()
			{
				return m_commandList.GetEnumerator();
			}
		}

		#endregion
	}
}
