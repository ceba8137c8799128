/*
 * Wraps an Outlook appointment and converts it to and from a hashtable of string-keyed field
 * values. getValuesFromOutlook reads plain fields, recurrence settings and exception occurrences
 * into the table. setValuesToOutlook writes a table back field by field, saving plain items
 * directly and handing recurring ones to setRecurrence. setRecurrence captures existing exceptions
 * with saveExceptions, rebuilds the pattern, saves, and reapplies those exceptions through
 * restoreExceptions, keyed by original date. The body is read and written through a lazily created
 * Redemption safe item wrapping the same appointment, and Dispose releases both COM objects.
 */
using System;
using System.Collections;
using IXREFEN.ALRAVIA.Shared;
using Redemption;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace IXREFEN.ALRAVIA.DomainModel
{
	public class HHCOutlookAppointment : HHCOutlookItem
	{
		private Outlook.AppointmentItem m_olAppointment;
		/// <summary>
		/// Created on first use of SafeAppointment and released in Dispose together with the
		/// Outlook item.
		/// </summary>
		private SafeAppointmentItem m_safeAppointment;

		public static ArrayList RecExceptions = new ArrayList();

		public HHCOutlookAppointment(Outlook.AppointmentItem olAppointment)
		{
			try
			{
				m_olAppointment = olAppointment;
			}
			catch (Exception ex)
			{
				log.Debug(ex.Message);
			}
		}

		/// <summary>
		/// Maps importance text to the Outlook enum. "Medium" and any unrecognised text, including
		/// null, both yield Normal; the unrecognised case also writes a debug log.
		/// </summary>
		public Outlook.OlImportance getImportance(string importance)
		{
			if (importance == "Low")
			{
				return Outlook.OlImportance.olImportanceLow;
			}
			if (importance == "High")
			{
				return Outlook.OlImportance.olImportanceHigh;
			}
			if (importance == "Medium")
			{
				return Outlook.OlImportance.olImportanceNormal;
			}
			log.Debug("Error reading importance. Falling back to default - Normal");
			return Outlook.OlImportance.olImportanceNormal;
		}

		public Outlook.AppointmentItem AppointmentItem
		{
			get
			{
				return m_olAppointment;
			}
		}

		public SafeAppointmentItem SafeAppointment
		{
			get
			{
				// Created once through its COM ProgID and pointed at the wrapped appointment.
				// Later calls reuse the same wrapper, so the body always goes through the item
				// passed to the constructor.
				if (m_safeAppointment == null)
				{
					m_safeAppointment = (SafeAppointmentItem)Microsoft.VisualBasic.Interaction.CreateObject("IXREFENRedemption.IXREFENSafeAppointmentItem");
					m_safeAppointment.Item = m_olAppointment;
				}
				return m_safeAppointment;
			}
		}

		/// <summary>
		/// Everything runs in one try block, so the first failing read logs a warning and returns
		/// only the entries gathered so far. Exception occurrences are read with isException true,
		/// which leaves out the ID because the caller supplies its own.
		/// </summary>
		public override Hashtable getValuesFromOutlook(bool isException, HHCMAPIFolder mf)
		{
			Hashtable values = new Hashtable();
			try
			{
				string entryId = "";
				if (!isException)
				{
					entryId = AppointmentItem.EntryID;
					if (entryId != null && entryId != "")
					{
						values.Add("ID", Util.returnIfExists(entryId));
					}
				}

				DateTime creationTime = AppointmentItem.CreationTime;
				values.Add("CTime", convertToACTDateFormat(creationTime));

				DateTime modificationTime = AppointmentItem.LastModificationTime;
				values.Add("ETime", convertToACTDateFormat(modificationTime));

				DateTime startTime = AppointmentItem.Start;
				values.Add("StartTime", convertToACTDateFormat(startTime));

				int duration = AppointmentItem.Duration;
				values.Add("DurationMins", Util.returnIfExists(duration));

				bool allDay = AppointmentItem.AllDayEvent;
				values.Add("Timeless", Util.returnIfExists(allDay));

				values.Add("Type", "Meeting");

				bool reminderSet = AppointmentItem.ReminderSet;
				values.Add("AlarmOn", Util.returnIfExists(reminderSet));

				Outlook.OlSensitivity sensitivity = AppointmentItem.Sensitivity;
				// Stores the boolean from getSensitivityBool as text such as "True", which
				// setValuesToOutlook turns back with Convert.ToBoolean.
				values.Add("Public", getSensitivityBool(sensitivity).ToString());

				string body = SafeAppointment.Body;
				string truncatedMessage = Connect.HHCAddin.getResourceString("msg.data.truncated");
				if (body != null)
				{
					string details = Util.returnIfExists(body);
					// Bodies within Constants.MAX_FIELD_LENGTH pass unchanged. Longer ones keep
					// their first 980 characters, followed by the localized truncation notice.
					if (details.Length <= Constants.MAX_FIELD_LENGTH)
					{
						values.Add("Details", details);
					}
					else
					{
						values.Add("Details", details.Substring(0, 980) + truncatedMessage);
					}
				}

				int leadTime = AppointmentItem.ReminderMinutesBeforeStart;
				values.Add("LeadTimeMins", Util.returnIfExists(leadTime));

				string subject = AppointmentItem.Subject;
				if (subject != null)
				{
					values.Add("Regarding", Util.returnIfExists(subject));
				}

				string billing = AppointmentItem.BillingInformation;
				if (billing != null)
				{
					values.Add("BillingInformation", Util.returnIfExists(billing));
				}

				string mileage = AppointmentItem.Mileage;
				if (mileage != null)
				{
					values.Add("Mileage", Util.returnIfExists(mileage));
				}

				string location = AppointmentItem.Location;
				if (location != null)
				{
					values.Add("Location", Util.returnIfExists(location));
				}

				// Unrecognised Outlook statuses come back as "Busy"; see getBusyStatusString.
				string busyStatus = getBusyStatusString(AppointmentItem.BusyStatus);
				values.Add("BusyStatus", busyStatus);

				// Only a recurrence master gets pattern fields. Single items and occurrences get
				// Recurring "None" and Frequency "0", which setValuesToOutlook treats as
				// non-recurring.
				if (AppointmentItem.RecurrenceState == Outlook.OlRecurrenceState.olApptMaster)
				{
					HHCRecurrenceModel recurrenceModel = new HHCRecurrenceModel();
					recurrenceModel.setRecurrencePattern(AppointmentItem.GetRecurrencePattern());

					string recurring = recurrenceModel.Recurring;
					if (recurring != "")
					{
						values.Add("Recurring", Util.returnIfExists(recurring));
					}

					string frequency = recurrenceModel.Frequency;
					if (frequency != "")
					{
						values.Add("Frequency", Util.returnIfExists(frequency));
					}
					else
					{
						// An empty frequency from the model is sent as "1".
						values.Add("Frequency", "1");
					}

					string dow = recurrenceModel.DOW;
					if (dow != "")
					{
						values.Add("DOW", Util.returnIfExists(dow));
					}

					string dom = recurrenceModel.DOM;
					if (dom != "")
					{
						// Day and week of month pass through Util.getMask before they are stored;
						// setRecurrence reverses this with Util.setMask.
						values.Add("DOM", Util.returnIfExists(Util.getMask(dom)));
					}

					string wom = recurrenceModel.WOM;
					if (wom != "")
					{
						values.Add("WOM", Util.returnIfExists(Util.getMask(wom)));
					}

					string moy = recurrenceModel.MOY;
					if (moy != "")
					{
						values.Add("MOY", Util.returnIfExists(moy));
					}

					ArrayList exceptionsList = recurrenceModel.Exceptions;
					if (exceptionsList != null)
					{
						log.Debug("\t\treccExceptionsList");
						values.Add("Exceptions", exceptionsList);
						// The per-occurrence tables come from the Outlook pattern's own Exceptions
						// collection, and only when the model reports an exception list.
						ArrayList exceptionsValues = getExceptionsValues(recurrenceModel.RecurrencePattern.Exceptions, AppointmentItem.EntryID, mf);
						if (exceptionsValues != null)
						{
							values.Add("ExceptionsValuesList", exceptionsValues);
						}
					}

					DateTime endTime;
					// With no end date, the end combines the model's EndDate day with the
					// appointment's start hour and minute and zero seconds, so a 09:30 start ends
					// at 09:30 on that day. Otherwise the pattern's own end date is used.
					if (recurrenceModel.RecurrencePattern.NoEndDate)
					{
						endTime = new DateTime(recurrenceModel.EndDate.Year, recurrenceModel.EndDate.Month, recurrenceModel.EndDate.Day,
							AppointmentItem.Start.Hour, AppointmentItem.Start.Minute, 0);
						values.Add("EndTime", convertToACTDateFormat(endTime));
					}
					else
					{
						endTime = AppointmentItem.GetRecurrencePattern().PatternEndDate;
						values.Add("EndTime", convertToACTDateFormat(endTime));
					}
				}
				else
				{
					values.Add("Recurring", "None");
					values.Add("Frequency", "0");
				}
			}
			catch (Exception ex)
			{
				log.Warn("getValuesFromOutlook: " + ex.Message);
			}
			return values;
		}

		/// <summary>
		/// Returns one table per exception, or null when there are none. Outlook's Exceptions
		/// collection is indexed from 1 to Count.
		/// </summary>
		private ArrayList getExceptionsValues(Outlook.Exceptions exc, string parentEntryID, HHCMAPIFolder mf)
		{
			if (isLogDebug)
			{
				log.Debug("\texception values: " + Convert.ToString(exc.Count));
			}
			if (exc == null || exc.Count == 0)
			{
				return null;
			}

			ArrayList valuesList = new ArrayList();
			Hashtable exceptionValues = null;
			for (int i = 1; i <= exc.Count; i++)
			{
				if (!exc[i].Deleted)
				{
					// A live exception is read without an ID. Its values are then written into a
					// new appointment, added to mf's folder or, when mf is null, to the active
					// explorer's current folder, and that appointment is deleted again. The table
					// has no IsException entry yet, so setValuesToOutlook saves the new item
					// before the delete.
					HHCOutlookAppointment exceptionAppointment = new HHCOutlookAppointment(exc[i].AppointmentItem);
					exceptionValues = exceptionAppointment.getValuesFromOutlook(true, mf);
					getMessageClass(Outlook.OlItemType.olAppointmentItem);

					Outlook.MAPIFolder folder;
					if (mf != null)
					{
						folder = mf.MAPIFolder;
					}
					else
					{
						folder = Connect.HHCAddin.OutlookApplication.ActiveExplorer().CurrentFolder;
					}

					Outlook.AppointmentItem newItem = (Outlook.AppointmentItem)folder.Items.Add(Outlook.OlItemType.olAppointmentItem);
					HHCOutlookAppointment newAppointment = new HHCOutlookAppointment(newItem);
					newAppointment.setValuesToOutlook(exceptionValues, mf);
					newItem.Delete();
					newAppointment.Dispose();

					// Hashtable.Add throws on an existing key, so each key is removed first;
					// Remove on a missing key does nothing.
					exceptionValues.Remove("ID");
					exceptionValues.Add("ID", createExceptionID(exceptionAppointment.EntryID, exc[i].OriginalDate));
					exceptionAppointment.Dispose();
				}
				else
				{
					log.Debug("\t\tException is deleted");
					// A deleted occurrence yields only exceptionDeleted and the parent's ID, since
					// no appointment is read for it.
					exceptionValues = new Hashtable();
					exceptionValues.Add("exceptionDeleted", "true");
					exceptionValues.Remove("ID");
					exceptionValues.Add("ID", createExceptionID(parentEntryID, exc[i].OriginalDate));
				}
				// Every entry, live or deleted, is marked IsException "True".
				exceptionValues.Remove("IsException");
				exceptionValues.Add("IsException", "True");
				valuesList.Add(exceptionValues);
			}

			if (isLogDebug)
			{
				log.Debug("\t/exception values");
			}
			if (valuesList.Count > 0)
			{
				return valuesList;
			}
			return null;
		}

		private string createExceptionID(string entryID, DateTime originalDate)
		{
			return entryID;
		}

		/// <summary>
		/// Replaces SyncedFieldsValues with the given table and then applies it.
		/// </summary>
		public void setValuesToOutlook(Hashtable htProperties, HHCMAPIFolder mf)
		{
			SyncedFieldsValues = htProperties;
			setValuesToOutlook(mf);
		}

		/// <summary>
		/// Each field is written in its own try block, so a bad or unconvertible value logs a
		/// warning naming the Outlook property and the remaining fields are still applied. A
		/// missing key leaves its Outlook property unchanged.
		/// </summary>
		public override void setValuesToOutlook(HHCMAPIFolder mf)
		{
			object value = null;
			Hashtable properties = SyncedFieldsValues;

			if (isLogDebug)
			{
				log.Debug("\tsetValuesToOutlook - Appointment:" + AppointmentItem.Subject);
			}

			try
			{
				value = properties["StartTime"];
				if (value != null)
				{
					// Start is assigned only when it differs from the parsed value.
					DateTime start = AppointmentItem.Start;
					if (start != convertFromACTDateFormat((string)value))
					{
						AppointmentItem.Start = convertFromACTDateFormat((string)value);
					}
				}
			}
			catch (Exception ex)
			{
				log.Warn(logMessage("Start", value, ex.Message));
			}

			try
			{
				value = properties["AlarmOn"];
				if (value != null)
				{
					AppointmentItem.ReminderSet = Convert.ToBoolean(value);
				}
			}
			catch (Exception ex)
			{
				log.Warn(logMessage("ReminderSet", value, ex.Message));
			}

			try
			{
				value = properties["Details"];
				if (value != null)
				{
					SafeAppointment.Body = (string)value;
				}
			}
			catch (Exception ex)
			{
				log.Warn(logMessage("Body", value, ex.Message));
			}

			try
			{
				value = properties["LeadTimeMins"];
				if (value != null)
				{
					AppointmentItem.ReminderMinutesBeforeStart = Convert.ToInt16(value);
				}
			}
			catch (Exception ex)
			{
				log.Warn(logMessage("ReminderMinutesBeforeStart", value, ex.Message));
			}

			// A missing IsException converts to false, so sensitivity is applied to ordinary items
			// and skipped for occurrence exceptions.
			object otherValue = properties["IsException"];
			if (!Convert.ToBoolean(otherValue))
			{
				try
				{
					value = properties["Public"];
					if (value != null && AppointmentItem.Sensitivity != getSensitivity(Convert.ToBoolean(value)))
					{
						AppointmentItem.Sensitivity = getSensitivity(Convert.ToBoolean(value));
					}
				}
				catch (Exception ex)
				{
					log.Warn(logMessage("Sensitivity", value, ex.Message));
				}
			}

			try
			{
				value = properties["Regarding"];
				if (value != null)
				{
					AppointmentItem.Subject = (string)value;
				}
			}
			catch (Exception ex)
			{
				log.Warn(logMessage("Subject", value, ex.Message));
			}

			try
			{
				value = properties["BillingInformation"];
				if (value != null)
				{
					AppointmentItem.BillingInformation = (string)value;
				}
			}
			catch (Exception ex)
			{
				log.Warn(logMessage("BillingInformation", value, ex.Message));
			}

			try
			{
				value = properties["Mileage"];
				if (value != null)
				{
					AppointmentItem.Mileage = (string)value;
				}
			}
			catch (Exception ex)
			{
				log.Warn(logMessage("Mileage", value, ex.Message));
			}

			try
			{
				value = properties["Location"];
				if (value != null)
				{
					AppointmentItem.Location = (string)value;
				}
			}
			catch (Exception ex)
			{
				log.Warn(logMessage("Location", value, ex.Message));
			}

			// End is taken from EndTime only when the table has no Recurring key at all. For
			// recurring items, setRecurrence uses EndTime as the pattern end instead.
			value = properties["Recurring"];
			if (value == null)
			{
				try
				{
					otherValue = properties["EndTime"];
					if (otherValue != null)
					{
						AppointmentItem.End = convertFromACTDateFormat((string)otherValue);
					}
				}
				catch (Exception ex)
				{
					log.Warn(logMessage("End", otherValue, ex.Message));
				}
			}

			try
			{
				value = properties["DurationMins"];
				if (value != null)
				{
					AppointmentItem.Duration = Convert.ToInt32(value);
				}
			}
			catch (Exception ex)
			{
				log.Warn(logMessage("Duration", value, ex.Message));
			}

			try
			{
				value = properties["Timeless"];
				if (value != null)
				{
					// AllDayEvent is set only when it changes.
					bool allDay = AppointmentItem.AllDayEvent;
					if (allDay != Convert.ToBoolean(value))
					{
						AppointmentItem.AllDayEvent = Convert.ToBoolean(value);
					}
				}
			}
			catch (Exception ex)
			{
				log.Warn(logMessage("AllDayEvent", value, ex.Message));
			}

			try
			{
				// Unrecognised text maps to olBusy through getBusyStatus.
				value = properties["BusyStatus"];
				if (value != null)
				{
					AppointmentItem.BusyStatus = getBusyStatus((string)value);
				}
			}
			catch (Exception ex)
			{
				log.Warn(logMessage("BusyStatus", value, ex.Message));
			}

			value = properties["Recurring"];
			otherValue = properties["IsException"];
			// Non-recurring ordinary items are saved here. Exception occurrences are saved by
			// restoreExceptions, and recurring items are saved in setRecurrence after their
			// pattern is applied.
			if (value == null || value.ToString() == "None")
			{
				if (!Convert.ToBoolean(otherValue))
				{
					log.Debug("EntryID before saving: " + AppointmentItem.EntryID);
					AppointmentItem.Save();
					log.Debug("EntryID after saving: " + AppointmentItem.EntryID);
					log.Debug("\tParent saved: " + AppointmentItem.Subject);
				}
			}

			// Runs for every table, but changes nothing unless Recurring is present and not
			// "None".
			setRecurrence(properties, mf);
			log.Debug("\t/setValuesToOutlook ");
		}

		/// <summary>
		/// Each field group has its own try, so one bad value does not stop the others. The outer
		/// catch means a failure in saveExceptions or in Save skips the rest of the method with a
		/// warning.
		/// </summary>
		private void setRecurrence(Hashtable ht, HHCMAPIFolder mf)
		{
			object recurring = null;
			object value = null;
			log.Debug("setRecurrence");
			try
			{
				recurring = ht["Recurring"];
				// GetRecurrencePattern makes a single appointment recurring
				if (recurring != null && (string)recurring != "None")
				{
					log.Debug("\tRecurring: " + (string)recurring);
					HHCRecurrenceModel recurrenceModel = new HHCRecurrenceModel(AppointmentItem.GetRecurrencePattern());
					// Existing exceptions are captured before the pattern is changed, so they can
					// be reapplied by original date after the save.
					Hashtable savedExceptions = saveExceptions(recurrenceModel, mf);

					if ((string)recurring != "None")
					{
						if ((string)recurring == "Daily")
						{
							try
							{
								recurrenceModel.setRecurrenceType(Outlook.OlRecurrenceType.olRecursDaily);
								value = ht["Frequency"];
								if (value != null)
								{
									int interval = Convert.ToInt16(value);
									recurrenceModel.setRecurrenceInterval(interval);
								}
							}
							catch (Exception ex)
							{
								log.Warn("\tDaily - interval: " + ex.Message);
							}
							try
							{
								value = ht["DOW"];
								if (value != null)
								{
									// When the mask from Util.setDaysOfWeek equals 62, the daily
									// rule is switched to weekly before the mask is applied.
									long daysOfWeek = Util.setDaysOfWeek(value);
									if (daysOfWeek == 62L)
									{
										recurrenceModel.setRecurrenceType(Outlook.OlRecurrenceType.olRecursWeekly);
									}
									recurrenceModel.setDOW(daysOfWeek);
								}
							}
							catch (Exception ex)
							{
								log.Warn("\tWeekly - DOW: " + ex.Message);
							}
						}
						else if ((string)recurring == "Weekly")
						{
							try
							{
								recurrenceModel.setRecurrenceType(Outlook.OlRecurrenceType.olRecursWeekly);
								value = ht["Frequency"];
								if (value != null)
								{
									int interval = Convert.ToInt16(value);
									recurrenceModel.setRecurrenceInterval(interval);
								}
							}
							catch (Exception ex)
							{
								log.Warn("\tWeekly - interval: " + ex.Message);
							}
							try
							{
								value = ht["DOW"];
								if (value != null)
								{
									long daysOfWeek = Util.setDaysOfWeek(value);
									recurrenceModel.setDOW(daysOfWeek);
								}
							}
							catch (Exception ex)
							{
								log.Warn("\tWeekly - DOW: " + ex.Message);
							}
						}
						else if ((string)recurring == "Monthly")
						{
							// A WOM entry selects the nth-weekday form; without one the rule is
							// plain monthly.
							bool hasWeekOfMonth = false;
							try
							{
								value = ht["WOM"];
								if (value != null)
								{
									hasWeekOfMonth = true;
								}
							}
							catch (Exception ex)
							{
								log.Warn("\tInstance (WOM) : " + ex.Message);
							}
							try
							{
								if (hasWeekOfMonth)
								{
									recurrenceModel.setRecurrenceType(Outlook.OlRecurrenceType.olRecursMonthNth);
									// value still holds the WOM entry read above. Frequency is
									// read only after this, so the two steps must stay in this
									// order.
									int weekOfMonth = Util.setMask(value);
									recurrenceModel.setWOM(weekOfMonth);
								}
								else
								{
									recurrenceModel.setRecurrenceType(Outlook.OlRecurrenceType.olRecursMonthly);
								}
								value = ht["Frequency"];
								if (value != null)
								{
									int interval = Convert.ToInt16(value);
									recurrenceModel.setRecurrenceInterval(interval);
								}
							}
							catch (Exception ex)
							{
								log.Warn("\tMonthly - interval: " + ex.Message);
							}
							try
							{
								value = ht["DOW"];
								if (value != null)
								{
									long daysOfWeek = Util.setDaysOfWeek(value);
									recurrenceModel.setDOW(daysOfWeek);
								}
							}
							catch (Exception ex)
							{
								log.Warn("\tMonthly - DOW: " + ex.Message);
							}
						}
						else if ((string)recurring == "Yearly")
						{
							// For yearly rules a WOM entry selects the nth form and is applied
							// before the type is set. MOY is applied only when there is no WOM.
							bool hasWeekOfMonth = false;
							try
							{
								value = ht["WOM"];
								if (value != null)
								{
									hasWeekOfMonth = true;
									int weekOfMonth = Util.setMask(value);
									recurrenceModel.setWOM(weekOfMonth);
								}
							}
							catch (Exception ex)
							{
								log.Warn("\tInstance (WOM) : " + ex.Message);
							}

							if (hasWeekOfMonth)
							{
								recurrenceModel.setRecurrenceType(Outlook.OlRecurrenceType.olRecursYearNth);
							}
							else
							{
								recurrenceModel.setRecurrenceType(Outlook.OlRecurrenceType.olRecursYearly);
							}

							try
							{
								value = ht["DOM"];
								if (value != null)
								{
									int dayOfMonth = Util.setMask(value);
									recurrenceModel.setDOM(dayOfMonth);
								}
							}
							catch (Exception ex)
							{
								log.Warn("\tYearly - DOM: " + ex.Message);
							}

							if (!hasWeekOfMonth)
							{
								try
								{
									value = ht["MOY"];
									if (value != null)
									{
										int monthOfYear = Convert.ToInt16(value);
										recurrenceModel.setMOY(monthOfYear);
									}
								}
								catch (Exception ex)
								{
									log.Warn("\tYearly - MOY: " + ex.Message);
								}
							}
						}
						else
						{
							log.Warn("\tUnsupported Recurrence type:" + (string)recurring);
						}

						// EndTime becomes the pattern end date for every recurrence type,
						// including the unsupported ones that were only logged.
						value = ht["EndTime"];
						try
						{
							if (value != null)
							{
								DateTime patternEnd = convertFromACTDateFormat((string)value);
								recurrenceModel.setPatternEndDate(patternEnd);
							}
						}
						catch (Exception ex)
						{
							log.Warn("\tPattern end date: " + ex.Message);
						}

						// The item is saved with its new pattern before exceptions are restored,
						// because restoreExceptions looks up occurrences by original date in that
						// pattern.
						AppointmentItem.Save();
						restoreExceptions(savedExceptions, recurrenceModel);
					}
					else
					{
						log.Debug("\tItem is not recurring.");
					}
				}
			}
			catch (Exception ex)
			{
				log.Warn("\t/Error:" + ex.Message);
			}
			log.Debug("/setRecurrence");
			recurring = null;
			value = null;
		}

		/// <summary>
		/// Returns a table keyed by each exception's original date. Live exceptions map to their
		/// field table, read with isException true; deleted ones map to null. A duplicate original
		/// date would make Hashtable.Add throw, which the caller's catch logs as a warning.
		/// </summary>
		private Hashtable saveExceptions(HHCRecurrenceModel hhoRecurrenceModel, HHCMAPIFolder mf)
		{
			log.Debug("\tsaveExceptions");
			HHCOutlookAppointment exceptionAppointment = null;
			DateTime originalDate;
			Hashtable savedExceptions = new Hashtable();
			Hashtable exceptionValues = new Hashtable();

			if (hhoRecurrenceModel.RecurrencePattern.Exceptions.Count > 0)
			{
				for (int i = 1; i <= hhoRecurrenceModel.RecurrencePattern.Exceptions.Count; i++)
				{
					originalDate = hhoRecurrenceModel.RecurrencePattern.Exceptions[i].OriginalDate;
					if (!hhoRecurrenceModel.RecurrencePattern.Exceptions[i].Deleted)
					{
						exceptionAppointment = new HHCOutlookAppointment(hhoRecurrenceModel.RecurrencePattern.Exceptions[i].AppointmentItem);
						exceptionValues = exceptionAppointment.getValuesFromOutlook(true, mf);
						savedExceptions.Add(originalDate, exceptionValues);
					}
					else
					{
						log.Debug("\t\tException is deleted");
						savedExceptions.Add(originalDate, null);
					}
				}
			}
			log.Debug(string.Format("\t/saveExceptions count:{0}", savedExceptions.Count));
			return savedExceptions;
		}

		/// <summary>
		/// Applies each saved exception to the occurrence at its original date and saves it; null
		/// entries, which come from deleted exceptions, are logged and skipped. A failure for one
		/// date is logged and the loop moves on. Hashtable order means the dates are not visited in
		/// sequence.
		/// </summary>
		private void restoreExceptions(Hashtable htExceptions, HHCRecurrenceModel hhoRecurrence)
		{
			log.Debug(string.Format("restoreExceptions count: {0}", htExceptions.Count));
			DateTime originalDate;
			IDictionaryEnumerator enumerator = null;
			Hashtable exceptionValues = new Hashtable();
			HHCOutlookAppointment occurrence = null;

			if (htExceptions != null && htExceptions.Count > 0)
			{
				enumerator = htExceptions.GetEnumerator();
				while (enumerator.MoveNext())
				{
					originalDate = Convert.ToDateTime(enumerator.Key);
					exceptionValues = (Hashtable)enumerator.Value;
					occurrence = null;
					try
					{
						try
						{
							occurrence = new HHCOutlookAppointment(hhoRecurrence.RecurrencePattern.GetOccurrence(originalDate));
						}
						catch
						{
							log.Warn(string.Format("\tInstance at {0} has been deleted and could not be found.", originalDate));
						}

						if (exceptionValues != null)
						{
							occurrence.setValuesToOutlook(exceptionValues, null);
							occurrence.AppointmentItem.Save();
						}
						else
						{
							log.Debug("\tException appointment is deleted");
						}
					}
					catch (Exception ex)
					{
						log.Warn(string.Format("Appointment at {0} does not exist.Error is: {1}", originalDate, ex.Message));
					}
				}
			}
			else
			{
				log.Debug("\t\tExceptions hashtable is empty");
			}
			log.Debug("/restoreExceptions");
		}

		public override void deleteItem()
		{
			AppointmentItem.Delete();
		}

		/// <summary>
		/// Inverse of getBusyStatusString. Any other text, including null, falls back to olBusy.
		/// </summary>
		public Outlook.OlBusyStatus getBusyStatus(string status)
		{
			if (status == "Free")
			{
				return Outlook.OlBusyStatus.olFree;
			}
			if (status == "Tentative")
			{
				return Outlook.OlBusyStatus.olTentative;
			}
			if (status == "Busy")
			{
				return Outlook.OlBusyStatus.olBusy;
			}
			if (status == "Out of Office")
			{
				return Outlook.OlBusyStatus.olOutOfOffice;
			}
			log.Debug("Error getting busy status.");
			return Outlook.OlBusyStatus.olBusy;
		}

		/// <summary>
		/// Produces the text that getBusyStatus reads back; unrecognised values become "Busy".
		/// </summary>
		public string getBusyStatusString(Outlook.OlBusyStatus status)
		{
			if (status == Outlook.OlBusyStatus.olFree)
			{
				return "Free";
			}
			if (status == Outlook.OlBusyStatus.olTentative)
			{
				return "Tentative";
			}
			if (status == Outlook.OlBusyStatus.olBusy)
			{
				return "Busy";
			}
			if (status == Outlook.OlBusyStatus.olOutOfOffice)
			{
				return "Out of Office";
			}
			log.Debug("Error getting busy status.");
			return "Busy";
		}

		public override string EntryID
		{
			get
			{
				return AppointmentItem.EntryID;
			}
		}

		public override string Categories
		{
			get
			{
				return AppointmentItem.Categories;
			}
			set
			{
				AppointmentItem.Categories = value;
			}
		}

		public override int Size
		{
			get
			{
				return AppointmentItem.Size;
			}
		}

		/// <summary>
		/// A constant for this wrapper; the item is not queried.
		/// </summary>
		public override Outlook.OlItemType ItemType
		{
			get
			{
				return Outlook.OlItemType.olAppointmentItem;
			}
		}

		/// <summary>
		/// Releases the wrapped Outlook item and the safe wrapper, which is still null if the body
		/// was never accessed, then runs the base cleanup.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			Util.disposeCOMObject(m_olAppointment);
			Util.disposeCOMObject(m_safeAppointment);
			base.Dispose(disposing);
		}
	}
}
