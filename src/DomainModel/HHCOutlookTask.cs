/*
 * Wraps one Outlook task and converts it in both directions to a Hashtable of named field values
 * used by synchronization. getValuesFromOutlook reads the TaskItem and formats dates with
 * convertToACTDateFormat; for recurring tasks it reads the pattern through HHCRecurrenceModel.
 * setValuesToOutlook does the reverse from SyncedFieldsValues, then writes the recurrence through
 * setRecurrence and saves. The body is read and written through a lazily created SafeTaskItem that
 * wraps the same TaskItem. deleteItem either skips one occurrence or deletes the whole task, and
 * Dispose releases both COM objects.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections;
using Microsoft.Office.Interop.Outlook;
using IXREFEN.ALRAVIA.Shared;
using Redemption;



namespace IXREFEN.ALRAVIA.DomainModel
{
	/// Klasa koja implementira rad nad Outlook objektom vrste Task.
	/// 
	
	public class HHCOutlookTask : HHCOutlookItem
	{
		/// <summary>
		/// The wrapped Outlook task; every property and both sync directions go through it via
		/// TaskItem.
		/// </summary>
		private TaskItem m_olTask;
		// SafeItem properties
		private SafeTaskItem m_safeTask;

		/// <summary>
		/// Only stores the reference; the SafeTaskItem wrapper is not created until SafeTask is
		/// first read.
		/// </summary>
		public  HHCOutlookTask(TaskItem olTask)
		{ 
			m_olTask = olTask;
		}

		public TaskItem TaskItem 
		{
			get
			{
				return m_olTask;
			}
		}

		public SafeTaskItem SafeTask
		{
			get
			{
				// Created on first use and cached, so later reads reuse the same wrapper; its Item
				// is set to m_olTask so body access targets this task.
				if (m_safeTask == null)
				{
					// Creates the COM object registered under this ProgID and casts it to
					// SafeTaskItem; the cast throws if the object does not implement it.
					m_safeTask = (SafeTaskItem) Microsoft.VisualBasic.Interaction.CreateObject("IXREFENRedemption.IXREFENSafeTaskItem");
					m_safeTask.Item = m_olTask;
				}

				return m_safeTask;
			}
		}

		public override Hashtable getValuesFromOutlook(bool isException, HHCMAPIFolder mf)
		{
			Hashtable ht = new Hashtable();
			// One try covers all fields, so if any read throws, the fields after it are skipped
			// and the table holds only those already added.
			try
			{
				// ID
				String ID = this.TaskItem.EntryID;
				// A null or empty EntryID leaves the ID key out of the table.
				if (ID != null && ID != "")
				{
					ht.Add ("ID", Util.returnIfExists(ID));
				}

				// Created
				DateTime createdTime = this.TaskItem.CreationTime;
				ht.Add("CTime", convertToACTDateFormat(createdTime));

				// Modified
				DateTime modifiedTime = this.TaskItem.LastModificationTime;
				ht.Add("ETime", convertToACTDateFormat(modifiedTime));

				// Start Date 
				DateTime startTime = this.TaskItem.StartDate;
				// Dates are added only when isOutlookDateSet returns true, so an unset start,
				// completion, due or reminder date leaves its key absent.
				if(isOutlookDateSet(startTime)) 
				{
					ht.Add("StartTime", convertToACTDateFormat(startTime));
				}

				// Timeless 
				ht.Add("Timeless", "true");

				// Type 
				ht.Add("Type", "ToDo");

				// DateCompleted 
				DateTime completed = TaskItem.DateCompleted;
				if(isOutlookDateSet(completed)) 
				{
					ht.Add("DateCompleted", convertToACTDateFormat(completed));
				}

				// DueTime
				DateTime due = TaskItem.DueDate;
				if(isOutlookDateSet(due)) 
				{
					ht.Add("DueDate", convertToACTDateFormat(due));
				}

				// ReminderSet
				bool reminderSet = TaskItem.ReminderSet;
				ht.Add("AlarmOn", Util.returnIfExists(reminderSet));

				DateTime reminderTime = TaskItem.ReminderTime;
				if(isOutlookDateSet(reminderTime)) 
				{
					ht.Add("ReminderTime", convertToACTDateFormat(reminderTime));
				}

				// Priority
				OlImportance olImportance = TaskItem.Importance;
				// The string produced here is mapped back by getImportance in setValuesToOutlook.
				ht.Add("Priority", getImportanceString(olImportance));

				// Sensitivity
				OlSensitivity olSensitivity = TaskItem.Sensitivity;
				// Sent as bool.ToString(), so the key holds "True" or "False", which
				// Convert.ToBoolean reads back on the way in.
				ht.Add("Public", getSensitivityBool(olSensitivity).ToString());

				// Complete
				bool complete = TaskItem.Complete;
				ht.Add("Cleared", Util.returnIfExists(complete));

				// Details
				string details = this.SafeTask.Body;
				// Body is read through SafeTask rather than TaskItem, which creates the wrapper on
				// the first call.
				if (details != null)
				{
					ht.Add("Details", Util.returnIfExists(details));
				}

				// Regarding
				string regarding = TaskItem.Subject;
				if(regarding != null)
				{
					ht.Add("Regarding", Util.returnIfExists(regarding));
				}

				// BillingInformation
				string billingInfo = TaskItem.BillingInformation;
				if(billingInfo != null)
				{
					ht.Add("BillingInformation", Util.returnIfExists(billingInfo));
				}

				// Mileage
				string mileage = TaskItem.Mileage;
				if(mileage != null)
				{
					ht.Add("Mileage", Util.returnIfExists(mileage));
				}

				// ActualWork
				int actualWork = TaskItem.ActualWork;
				ht.Add("ActualWork", Util.returnIfExists(actualWork));

				// TotalWork
				int totalWork = TaskItem.TotalWork;
				ht.Add("TotalWork", Util.returnIfExists(totalWork));

				// Role
				string role = TaskItem.Role;
				if(role != null)
				{
					ht.Add("Role", Util.returnIfExists(role));
				}

				// Percent
				int percent = TaskItem.PercentComplete;
				ht.Add("PercentComplete", Util.returnIfExists(percent));

				// Status
				OlTaskStatus otStatus = TaskItem.Status;
				// getTaskStatusString and getTaskStatus use the same five strings, so a status
				// survives a round trip.
				ht.Add("Status", this.getTaskStatusString(otStatus));

				// Recurrence
				if (TaskItem.IsRecurring)
				{
					// get the recurrence model
					HHCRecurrenceModel rm = new HHCRecurrenceModel();
					// The model is filled from the task's pattern and then read as strings, one
					// per recurrence key.
					rm.setRecurrencePattern(TaskItem.GetRecurrencePattern());

					// Recurring
					string recurring = rm.Recurring;
					// Each recurrence field is sent only when the model yields a non-empty string.
					if(recurring != "")
					{
						ht.Add("Recurring", Util.returnIfExists(recurring));
					}

					// Frequency
					string frequency = rm.Frequency;
					if(frequency != "")
					{
						ht.Add("Frequency", Util.returnIfExists(frequency));
					}

					// DOW                        
					string dow = rm.DOW;
					if(dow != "")
					{
						ht.Add("DOW", Util.returnIfExists(dow));
					}

					// DOM ( converte to hex )
					string dom = rm.DOM;
					if(dom != "")
					{
						// DOM and WOM pass through Util.getMask before being added; setRecurrence
						// reads them back with Util.setMask.
						ht.Add("DOM", Util.returnIfExists(Util.getMask(dom)));
					}

					// WOM ( convert to hex )
					string wom = rm.WOM;
					if(wom != "")
					{
						ht.Add("WOM", Util.returnIfExists(Util.getMask(wom)));
					}

					// MOY
					string moy = rm.MOY;
					if(moy != "")
					{
						ht.Add("MOY", Util.returnIfExists(moy)); 
					}

					// EndTime
					if (rm.RecurrencePattern.NoEndDate) // If there's no end date, let the Enddate be the end date of the last occurrence.
					{
						// With no end date, EndTime takes the day of the model's EndDate and the
						// hour and minute of the task start, seconds zero; for example an EndDate
						// on day D and a start at 09:30 give D at 09:30:00.
						DateTime endDate = new DateTime(rm.EndDate.Year, rm.EndDate.Month, rm.EndDate.Day,
							TaskItem.StartDate.Hour, TaskItem.StartDate.Minute, 0);
						
						ht.Add("EndTime", convertToACTDateFormat(endDate)); 
					}
					else
					{
						// Add pattern's end date to ACT as end date.
						DateTime patternEndDate = TaskItem.GetRecurrencePattern().PatternEndDate;
						// Otherwise the pattern's own end date is sent, fetched with a fresh
						// GetRecurrencePattern call.
						ht.Add("EndTime", convertToACTDateFormat(patternEndDate));
					}
				}
			}
			catch (System.Exception ex)
			{
				// The error is logged and the partly filled table is still returned.
				log.Warn("HHOOutlookTask - getValuesFromOutlook: "+ex.Message);
			}
			return ht;
		}

		/// <summary>
		/// Each key has its own try, so a bad value only skips that field and is logged; a missing
		/// key leaves the Outlook value unchanged.
		/// </summary>
		public override void setValuesToOutlook(HHCMAPIFolder mf)
		{
			if(isLogDebug)
			{
				log.Debug("\tsetValuesToOutlook - Task");
			}
			object fieldValue = null;
			// The same table is passed to setRecurrence after the scalar fields.
			Hashtable fVal = SyncedFieldsValues;

			// StartTime
			try
			{
				// fieldValue lives outside each try so the catch can log the value that failed.
				fieldValue = fVal["StartTime"];
				if(fieldValue != null) 
				{
					// Date values must be strings; any other type throws InvalidCastException and
					// is logged.
					this.TaskItem.StartDate = convertFromACTDateFormat((string) fieldValue);
				}
			}
			catch(System.Exception ex) 
			{
				log.Warn(logMessage("StartDate", fieldValue, ex.Message));
			}

			// Due date
			try
			{
				fieldValue = fVal["DueDate"];
				if(fieldValue != null) 
				{
					this.TaskItem.DueDate = convertFromACTDateFormat((string) fieldValue);
				}
			}
			catch(System.Exception ex)
			{
				log.Warn(logMessage("DueDate", fieldValue, ex.Message));
			}

			// Date completed
			try
			{
				fieldValue = fVal["DateCompleted"];
				if(fieldValue != null) 
				{
					this.TaskItem.DateCompleted = convertFromACTDateFormat((string) fieldValue);
				}
			}
			catch(System.Exception ex)
			{
				log.Warn(logMessage("DateCompleted", fieldValue, ex.Message));
			}

			//ReminderTime
			try
			{
				fieldValue = fVal["ReminderTime"];
				if(fieldValue != null) 
				{
					log.Debug(String.Format("ReminderTime for Tasks is: {0}", convertFromACTDateFormat((string) fieldValue)));
					// The string is converted twice, once for the debug message and once for the
					// assignment.
					this.TaskItem.ReminderTime = convertFromACTDateFormat((string) fieldValue);
				}
				else
				{
					log.Debug("ReminderTime for Tasks is null.");
				}
			}
			catch(System.Exception ex)
			{
				log.Warn(logMessage("Reminder Time", fieldValue, ex.Message));
			}

			// AlarmOn
			try
			{
				fieldValue = fVal["AlarmOn"];
				if(fieldValue != null) 
				{
					// Convert.ToBoolean accepts a bool or "True"/"False" in any case; other
					// strings throw FormatException and are logged.
					this.TaskItem.ReminderSet = Convert.ToBoolean(fieldValue);
				}
			}
			catch(System.Exception ex)
			{
				log.Warn(logMessage("ReminderSet", fieldValue, ex.Message));
			}

			// Cleared -> Complete
			try
			{
				fieldValue = fVal["Cleared"];
				if(fieldValue != null) 
				{
					this.TaskItem.Complete = Convert.ToBoolean(fieldValue);
					// Completing a recurring task queues this wrapper on the add-in's
					// RefreshLastTimeModifiedList; a missing list is created and written back so
					// the add-in holds the instance that was appended to.
					if(this.TaskItem.IsRecurring)
					{
						log.Debug("\tTask added to RefreshLastTimeModifiedList.");
						ArrayList rltmList = Connect.HHCAddin.RefreshLastTimeModifiedList;
						if (rltmList == null) 
						{
							rltmList = new ArrayList();
						}
						rltmList.Add(this);
						Connect.HHCAddin.RefreshLastTimeModifiedList = rltmList;
					}
				}
			}
			catch(System.Exception ex)
			{
				log.Warn(logMessage("Complete", fieldValue, ex.Message));
			}

			// Details -> Body
			try
			{
				fieldValue = fVal["Details"];
				if(fieldValue != null) 
				{
                    // Written through SafeTask, matching the read path in getValuesFromOutlook.
                    this.SafeTask.Body = (string) fieldValue;
				}
			}
			catch(System.Exception ex)
			{
				log.Warn(logMessage("Body", fieldValue, ex.Message));
			}

			// Priority -> Importance
			try
			{
				fieldValue = fVal["Priority"];
				if(fieldValue != null) 
				{
					// Unrecognised priority strings fall back to normal importance inside
					// getImportance.
					this.TaskItem.Importance = getImportance((string) fieldValue);
				}
			}
			catch(System.Exception ex)
			{
				log.Warn(logMessage("Importance", fieldValue, ex.Message));
			}

			// Sensitivity
			try
			{
				fieldValue = fVal["Public"];
				if(fieldValue != null) 
				{
					this.TaskItem.Sensitivity = getSensitivity(Convert.ToBoolean(fieldValue));  // Mapping from ACT! Sensitivity to Outlook Sensitivity.
				}
			}
			catch(System.Exception ex)
			{
				log.Warn(logMessage("Sensitivity", fieldValue, ex.Message));
			}

			// Status
			try
			{
				fieldValue = fVal["Status"];
				if(fieldValue != null) 
				{
					// Unrecognised status strings become not started inside getTaskStatus.
					this.TaskItem.Status = getTaskStatus((string) fieldValue);
				}
			}
			catch(System.Exception ex)
			{
				log.Warn(logMessage("Status", fieldValue, ex.Message));
			}

			// Regarding -> Subject
			try
			{
				fieldValue = fVal["Regarding"];
				if(fieldValue != null) 
				{
					this.TaskItem.Subject = (string) fieldValue;
				}
			}
			catch(System.Exception ex)
			{
				log.Warn(logMessage("Regarding", fieldValue, ex.Message));
			}

			// BillingInformation
			try
			{
				fieldValue = fVal["BillingInformation"];
				if(fieldValue != null) 
				{
					this.TaskItem.BillingInformation = (string) fieldValue;
				}
			}
			catch(System.Exception ex)
			{
				log.Warn(logMessage("Billing Information", fieldValue, ex.Message));
			}

			// Mileage
			try
			{
				fieldValue = fVal["Mileage"];
				if(fieldValue != null) 
				{
					this.TaskItem.Mileage = (string) fieldValue;
				}
			}
			catch(System.Exception ex)
			{
				log.Warn(logMessage("Mileage", fieldValue, ex.Message));
			}

			// ActualWork
			try
			{
				fieldValue = fVal["ActualWork"];
				if(fieldValue != null) 
				{
					this.TaskItem.ActualWork = Convert.ToInt32(fieldValue);
				}
			}
			catch(System.Exception ex)
			{
				log.Warn(logMessage("ActualWork", fieldValue, ex.Message));
			}

			// Role
			try
			{
				fieldValue = fVal["Role"];
				if(fieldValue != null) 
				{
					this.TaskItem.Role = (string) fieldValue;
				}
			}
			catch(System.Exception ex)
			{
				log.Warn(logMessage("Role", fieldValue, ex.Message));
			}

			// PercentComplete
			try
			{
				fieldValue = fVal["PercentComplete"];
				if(fieldValue != null) 
				{
					// Convert.ToInt16 throws OverflowException above 32767 or below -32768, and
					// that field is skipped.
					this.TaskItem.PercentComplete = Convert.ToInt16(fieldValue);
				}
			}
			catch(System.Exception ex)
			{
				log.Warn(logMessage("PercentComplete", fieldValue, ex.Message));
			}

			// TotalWork
			try
			{
				fieldValue = fVal["TotalWork"];
				if(fieldValue != null) 
				{
					this.TaskItem.TotalWork = Convert.ToInt32(fieldValue);
				}
			}
			catch(System.Exception ex)
			{
				log.Warn(logMessage("TotalWork", fieldValue, ex.Message));
			}

			fieldValue = null;

			// Recurrence is applied after the scalar fields and before Save, so both go into the
			// same save.
			setRecurrence(fVal);

			// Save is outside any try, so a failure here reaches the caller, unlike the per-field
			// errors above.
			this.TaskItem.Save();
			if(isLogDebug)
			{
				log.Debug("\t/setValuesToOutlook - Task");
			}
		}

		/// <summary>
		/// Setting recurrence values from ACT! to Outlook
		/// </summary>
		/// <param name="ht">Hashtable with synced fields and values from ACT!</param>
		private void setRecurrence(Hashtable ht)
		{
			object fieldValue = null;
			try
			{
				// A missing Recurring key leaves the pattern untouched and only logs.
				fieldValue = ht["Recurring"];
				if(fieldValue != null) 
				{
					log.Debug("\tRecurring: " + (string) fieldValue);

					HHCRecurrenceModel rm = null;
					try
					{
						// GetRecurrencePattern makes a single task recurring
						if((string) fieldValue != "None")
						{
							// If this call throws, the warning is logged and rm stays null.
							rm = new HHCRecurrenceModel(TaskItem.GetRecurrencePattern());
						}
					}
					catch(System.Exception e)
					{
						log.Warn("\tError GetRecurrencePattern: " + e.Message);
					}

					// ako je recurring == NONE, ne postavljaj pattern
					if((string) fieldValue == "None")
					{
						log.Debug("\tItem is not recurring.");
					}
					else
					{
						log.Debug(String.Format("\tRegenerate before: {0}", rm.Regenerate));
						// Regenerate is set to false before the type and values, and its value is
						// logged before and after.
						rm.setRegenerate(false);
						log.Debug(String.Format("\tRegenerate after: {0}", rm.Regenerate));

						// Daily
						if((string) fieldValue == "Daily")
						{
							// Daily reads only Frequency; for example "3" is parsed to 3 and
							// passed to setRecurrenceInterval.
							rm.setRecurrenceType(OlRecurrenceType.olRecursDaily);
							try
							{
								// fieldValue is reused for each sub-field once the branch is
								// chosen.
								fieldValue = ht["Frequency"];
								if(fieldValue != null) 
								{
									// Non-numeric or out-of-range values throw; the interval is
									// then left unset and only a debug line is written.
									int interval = Convert.ToInt16(fieldValue);
									rm.setRecurrenceInterval(interval);
								}
							}
							catch(System.Exception e)
							{
								log.Debug("\tDaily - interval: " + e.Message);
							}
						}
						// Weekly
						else if((string) fieldValue == "Weekly")
						{
							rm.setRecurrenceType(OlRecurrenceType.olRecursWeekly);
							try
							{
								fieldValue = ht["Frequency"];
								if(fieldValue != null) 
								{
                                    int interval = Convert.ToInt16(fieldValue);
									rm.setRecurrenceInterval(interval);
								}
							}
							catch(System.Exception e)
							{
								log.Debug("\tWeekly - interval: " + e.Message);
							}
							try
							{
								fieldValue  = ht["DOW"];
								if(fieldValue != null) 
								{
									// Util.setDaysOfWeek turns the DOW value into the mask passed
									// to setDOW.
									long dow = Util.setDaysOfWeek(fieldValue);
									rm.setDOW(dow);
								}
							}
							catch(System.Exception e)
							{
								log.Debug("\tWeekly - DOW: " + e.Message);
							}
						}
						// Monthly
						else if((string) fieldValue == "Monthly")
						{
							// Monthly maps to the nth-weekday type, so the weekday mask from DOW
							// and the week from WOM together pick the day in the month.
							rm.setRecurrenceType(OlRecurrenceType.olRecursMonthNth);
							try
							{
								fieldValue = ht["Frequency"];
								if(fieldValue != null) 
								{
									int interval = Convert.ToInt16(fieldValue);
									rm.setRecurrenceInterval(interval);
								}
							}
							catch(System.Exception e)
							{
								log.Debug("\tMonthly - interval: " + e.Message);
							}
							try
							{
								fieldValue = ht["DOW"];
								if(fieldValue != null) 
								{
									long dow = Util.setDaysOfWeek(fieldValue);
									rm.setDOW(dow);
								}
							}
							catch(System.Exception e)
							{
								log.Debug("\tMonthly - DOW: " + e.Message);
							}
							try
							{
								fieldValue = ht["WOM"];
								if(fieldValue != null) 
								{
									// WOM comes back through Util.setMask, the counterpart of the
									// Util.getMask used when reading.
									int mask = Util.setMask(fieldValue);
									rm.setWOM(mask);
								}
							}
							catch(System.Exception e)
							{
								log.Debug("\tInstance: " + e.Message);
							}
						}
						// Yearly
						else if((string) fieldValue == "Yearly")
						{
							// Yearly reads DOM through Util.setMask and MOY as a number, and does
							// not read Frequency.
							rm.setRecurrenceType(OlRecurrenceType.olRecursYearly);
							try
							{
								fieldValue = ht["DOM"];
								if(fieldValue != null) 
								{
									int dom = Util.setMask(fieldValue);
									rm.setDOM(dom);
								}
							}
							catch(System.Exception e)
							{
								log.Debug("\tYearly - DOM: " + e.Message);
							}
							try
							{
								fieldValue = ht["MOY"];
								if(fieldValue != null) 
								{
									int moy = Convert.ToInt16(fieldValue);
									rm.setMOY(moy);
								}
							}
							catch(System.Exception e)
							{
								log.Debug("\tYearly - MOY: " + e.Message);
							}
						}
						else
						{
							// Any other Recurring value keeps the fetched pattern with only
							// Regenerate changed, and the end date below still applies.
							log.Warn("\tUnsupported Recurrence type:" + (string) fieldValue);
						}
						// EndTime is applied for every type except "None"; getValuesFromOutlook
						// fills it from the pattern or the model's end date.
						fieldValue = ht["EndTime"];
						try
						{
							if(fieldValue != null) 
							{
								DateTime endDate = convertFromACTDateFormat((string) fieldValue);
								rm.setPatternEndDate(endDate);
							}
						}
						catch(System.Exception e)
						{
							log.Debug("\tPattern end date: " + e.Message);
						}                                             
					}
				}
				else
				{
					log.Debug("\tRecurring is null.");
				}
			}
			catch(System.Exception ex)
			{
				// Any failure outside the inner tries stops the remaining recurrence steps and is
				// logged.
				log.Warn("/tError:" + ex.Message);
			}
			fieldValue = null;
		}

		/// <summary>
		/// This method converts string based status to Outlook OlTaskStatus.
		/// </summary>
		/// <param name="status">Task status from ACT! as a string based</param>
		/// <returns>An OlTaskStatus status.</returns>
		private OlTaskStatus getTaskStatus(string status)
		{
			// Exact, case-sensitive matches; any other string, null included, logs a warning and
			// gives not started.
			if(status == "Not Started")
			{
				return OlTaskStatus.olTaskNotStarted;
			}
			else if(status == "In Progress")
			{
				return OlTaskStatus.olTaskInProgress;
			}
			else if(status == "Completed")
			{
				return OlTaskStatus.olTaskComplete;
			}
			else if(status == "Waiting")
			{
				return OlTaskStatus.olTaskWaiting;
			}
			else if(status == "Deffered")
			{
				return OlTaskStatus.olTaskDeferred;
			}
			log.Warn("Error getting task status. Falling back to default - not started");
			return OlTaskStatus.olTaskNotStarted;
		}

		/// <summary>
		/// This method converts Outlook OlTaskStatus value to a string status.
		/// </summary>
		/// <param name="status">Task status from Outlook as OlTaskStatus</param>
		/// <returns>A string status to be stored in ACT!</returns>
		public string getTaskStatusString(OlTaskStatus status)
		{
			// Any other enum value logs a debug line and returns "Not Started".
			if(status == OlTaskStatus.olTaskNotStarted)
			{
				return "Not Started";
			}
			else if(status == OlTaskStatus.olTaskInProgress)
			{
				return "In Progress";
			}
			else if(status == OlTaskStatus.olTaskComplete)
			{
				return "Completed";
			}
			else if(status == OlTaskStatus.olTaskWaiting)
			{
				return "Waiting";
			}
			else if(status == OlTaskStatus.olTaskDeferred)
			{
				return "Deffered";
			}
			log.Debug("Error getting task status.");
			return "Not Started";
		}

		/// <summary>
		/// Maps a priority string to Outlook importance, because Tasks in Outlook only support these states.
		/// </summary>
		/// <param name="importance">Priority as a string</param>
		/// <returns>The Outlook importance.</returns>
		private OlImportance getImportance(string importance)
		{
			// "Medium" maps to normal importance; any other string, null included, also does,
			// after a debug message.
			if(importance == "Low")
			{
				return OlImportance.olImportanceLow;
			}
			else if (importance == "High")
			{
				return OlImportance.olImportanceHigh;
			}
			else if (importance == "Medium")
			{
				return OlImportance.olImportanceNormal;
			}
			log.Debug("Error reading importance. Falling back to default - Normal");
			return OlImportance.olImportanceNormal;
		}

		public override void deleteItem()
		{
			// For an exception, only this occurrence is skipped and the task is queued for refresh
			// like a completed recurring task; otherwise the whole task is deleted.
			if(this.isDeletedTaskException()) // If true
			{
				log.Debug("\tTask item is exception - skipReccurrence");
				this.TaskItem.SkipRecurrence();
				ArrayList rltmList = Connect.HHCAddin.RefreshLastTimeModifiedList;
				if (rltmList == null) 
				{
					rltmList = new ArrayList();
				}
				log.Debug("\tAdd task exception to RefreshLastTimeModifiedList");
				rltmList.Add(this);
				Connect.HHCAddin.RefreshLastTimeModifiedList = rltmList;
			}
			else
			{
				log.Debug("\tDelete task item");
				this.TaskItem.Delete();
			}
		}

		private bool isDeletedTaskException()
		{
			object fieldValue = null;
			bool isSet = false;

			// Returns false when the table is null, the key is missing or the value cannot be
			// converted; conversion errors are logged.
			if(this.SyncedFieldsValues != null)
			{
				try
				{
					fieldValue = this.SyncedFieldsValues["IsException"];
					if(fieldValue != null) 
					{
						isSet = Convert.ToBoolean(fieldValue);
					}
				}
				catch(System.Exception ex)
				{
					log.Warn(logMessage("\tDeleted task exception: ", fieldValue, ex.Message));
				}
			}
			return isSet;
		}

        public override string EntryID
        {
            get { return this.TaskItem.EntryID; }
        }

        public override string Categories
        {
            get { return this.TaskItem.Categories; }
            set { this.TaskItem.Categories = value; }
        }

        public override int Size
        {
            get { return this.TaskItem.Size; }
        }

        public override OlItemType ItemType
        {
            // Fixed, since this wrapper only holds task items.
            get { return OlItemType.olTaskItem; }
        }

		protected override void Dispose(bool disposing)
		{
			// Releases both COM references before the base class disposes; m_safeTask is still
			// null if SafeTask was never read.
			Util.disposeCOMObject(this.m_olTask);
			Util.disposeCOMObject(this.m_safeTask);
			base.Dispose(disposing);
		}
	}
}
