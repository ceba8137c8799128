/*
 * Event payload that carries a subject name and, optionally, a data object; Data stays null when
 * the one-argument constructor is used.
 */
using System;
namespace IXREFEN.ALRAVIA.Controllers
{
	public class ControllerDataUpdatedArgs : EventArgs
	{
		#region Fields

		public object Data;

		public string SubjectName = string.Empty;

		#endregion Fields

		#region Constructors and Destructors

		public ControllerDataUpdatedArgs(string subjectName)
		{
			this.SubjectName = subjectName;
		}

		public ControllerDataUpdatedArgs(string subjectName, object data)
		{
			this.SubjectName = subjectName;
			this.Data = data;
		}

		#endregion Constructors and Destructors
	}
}
