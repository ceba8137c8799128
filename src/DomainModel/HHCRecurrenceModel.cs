/*
 * Converts an Outlook RecurrencePattern into string fields: recurrence kind, interval, day-of-week
 * mask, day of month, week of month and month of year. It also builds a list of converted
 * exception dates and computes an end date. setRecurrencePattern resets every derived field first
 * and then fills only those that fit the pattern's type. The setX methods write single values back
 * to the wrapped COM pattern only when they differ, and they do not refresh the derived getters.
 * Dispose releases the wrapped pattern through Shared.Util.disposeCOMObject.
 */
using System;
using System.Collections;
using Microsoft.Office.Interop.Outlook;

namespace IXREFEN.ALRAVIA.DomainModel
{
	public class HHCRecurrenceModel : IDisposable
	{
		#region Constructores
		public HHCRecurrenceModel()
		{
			init();
		}
		/// <summary>
		/// Only stores the pattern; the derived getters keep their empty values until
		/// setRecurrencePattern is called.
		/// </summary>
		public HHCRecurrenceModel(RecurrencePattern olPattern)
		{
			init();
			m_olRecurrencePattern = olPattern;
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// An empty string, or null for the exceptions list, marks a field as not applying to the
		/// current recurrence type.
		/// </summary>
		private void resetRecurrenceModel()
		{
			m_recurring = "";
			m_frequency = "";
			m_DOW = "";
			m_DOM = "";
			m_WOM = "";
			m_MOY = "";
			m_exceptions = null;
			m_regenerate = false;
		}
		private void init()
		{
			// Log levels are read once per instance and reused by setRecurrencePattern to skip
			// building messages.
			isLogDebug = log.IsDebugEnabled;
			isLogWarn = log.IsWarnEnabled;
			resetRecurrenceModel();
		}

		public void setRecurrencePattern(RecurrencePattern recurrencePattern)
		{
			try
			{
				resetRecurrenceModel();
			
				m_olRecurrencePattern = recurrencePattern;
				// startDate must be set before setEndDate runs, because an open-ended pattern
				// derives its end date from it.
				startDate = recurrencePattern.PatternStartDate;

				// This is the fallback frequency for the nth-weekday-of-month yearly case when the
				// pattern's interval is not positive.
				string olYearlyFreq = "12"; //12 months

				int interval = recurrencePattern.Interval;

				if (recurrencePattern.RecurrenceType.Equals(OlRecurrenceType.olRecursDaily))
				{
					m_recurring = "Daily";
					// A zero or negative interval leaves the frequency empty rather than storing
					// it.
					if (interval > 0)
					{
						m_frequency = recurrencePattern.Interval.ToString();
					}				
				}
				else if (recurrencePattern.RecurrenceType.Equals(OlRecurrenceType.olRecursWeekly))
				{
					m_recurring = "Weekly";
					if (interval > 0)
					{
						m_frequency = recurrencePattern.Interval.ToString();
					}
					// The day mask is stored as its integer value, so several days combine into
					// one number; for example Monday (2) plus Wednesday (8) is stored as "10"
					// under OlDaysOfWeek.
					m_DOW = ((int)recurrencePattern.DayOfWeekMask).ToString();
				}				
				else if (recurrencePattern.RecurrenceType.Equals(OlRecurrenceType.olRecursMonthly))
				{
					m_recurring = "Monthly";
					if (interval > 0)
					{
						m_frequency = recurrencePattern.Interval.ToString();
					}
					m_DOM = recurrencePattern.DayOfMonth.ToString();
				}				
				else if (recurrencePattern.RecurrenceType.Equals(OlRecurrenceType.olRecursMonthNth))
				{
					m_recurring = "Monthly";
					if (interval > 0)
					{
						m_frequency = recurrencePattern.Interval.ToString();
					}
					m_WOM = recurrencePattern.Instance.ToString();
					m_DOW = ((int)recurrencePattern.DayOfWeekMask).ToString();
				}				
				else if (recurrencePattern.RecurrenceType.Equals(OlRecurrenceType.olRecursYearly))
				{
					// The yearly case leaves the frequency empty and records only the day and
					// month.
					m_recurring = "Yearly";
					
					m_DOM = recurrencePattern.DayOfMonth.ToString();
					m_MOY = recurrencePattern.MonthOfYear.ToString();
				}				
				else if (recurrencePattern.RecurrenceType.Equals(OlRecurrenceType.olRecursYearNth))
				{ //Custom: "nth DOW of MMMM"
					// An nth-weekday-of-month yearly pattern is reported as "Monthly" with
					// frequency "12", unless a positive interval replaces that value.
					m_recurring = "Monthly";
					m_frequency = olYearlyFreq;
					if (interval > 0)
					{
						m_frequency = recurrencePattern.Interval.ToString();
					}
					m_WOM = recurrencePattern.Instance.ToString();
					m_DOW = ((int)recurrencePattern.DayOfWeekMask).ToString();
				}								
				else if (isLogWarn)
				{
					log.Warn("Unknown recurrenceType: " + recurrencePattern.RecurrenceType.ToString());
				}
				
				//exceptions
				if (recurrencePattern.Exceptions != null && recurrencePattern.Exceptions.Count > 0)
				{
					if (isLogDebug)
					{
						log.Debug(string.Format("\t\tExceptions count: {0}", recurrencePattern.Exceptions.Count));
					}
					m_exceptions = new ArrayList();
					// The Outlook collection is 1-based, so indices run from 1 to Count. Each
					// entry stores the exception's original date after
					// HHCOutlookItem.convertToACTDateFormat.
					for(int r=1; r<=recurrencePattern.Exceptions.Count; r++)
					{
						DateTime origDT = recurrencePattern.Exceptions[r].OriginalDate;
						m_exceptions.Add(HHCOutlookItem.convertToACTDateFormat(origDT));
					}
				}

				m_regenerate = recurrencePattern.Regenerate;

				
				setEndDate(recurrencePattern.PatternEndDate);
			}
			catch(System.Exception e)
			{
				// Any failure is only logged. Fields assigned before the failure keep their new
				// values, and the rest stay reset.
				log.Warn(e.Message);
			}
		}

		private void setEndDate(DateTime patternEndDate)
		{
			try 
			{
				// An empty string from getOutlookDate is treated as "no end date".
				string endDate = HHCOutlookItem.getOutlookDate(patternEndDate);

				if(endDate.Equals(""))
				{ //no end date
					// An open pattern ends 20 years after startDate, or 100 years after it for a
					// yearly pattern.
					int numOfAddingYears = 20;
					if (m_recurring.Equals("Yearly"))
					{ //yearly both limited-count and no-limited count of repetition---large
						numOfAddingYears = 100;
					}
					m_endDate = startDate.AddYears(numOfAddingYears);
				}
				else
				{
					m_endDate = patternEndDate;
				}
			}
			catch(System.Exception e)
			{
				// On failure m_endDate keeps whatever value it held before this call.
				log.Debug(e.Message);
			}
		}
		
		#endregion


		#region Properties - Getters (public) 

		public string Recurring
		{
			get
			{
				return m_recurring;
			}	
		}

		public string Frequency
		{
			get
			{
				return m_frequency;
			}	
		}

		public string DOW
		{
			get
			{
				return m_DOW;
			}	
		}

		public string DOM
		{
			get
			{
				return m_DOM;
			}	
		}

		public string WOM
		{
			get
			{
				return m_WOM;
			}	
		}

		public string MOY
		{
			get
			{
				return m_MOY;
			}	
		}

		public ArrayList Exceptions
		{
			get
			{
				return m_exceptions;
			}	
		}

		public DateTime EndDate
		{
			get
			{
				return m_endDate;
			}	
		}

		public bool Regenerate
		{
			get
			{
				return m_regenerate;
			}	
		}
		#endregion
		
		#region Properties - Setters (public)

		/// <summary>
		/// All setters below write through m_olRecurrencePattern, so a pattern must already be
		/// supplied by the constructor or by setRecurrencePattern.
		/// </summary>
		public void setRecurrenceInterval(int interval)
		{
			//Monthly --> 1...
			//Yearly  --> not supported
			if (m_olRecurrencePattern.Interval != interval)
			{
				m_olRecurrencePattern.Interval = interval;
				log.Debug(string.Format("\tinterval:{0}", interval));
			}
		}
		public void setRecurrenceType(OlRecurrenceType recType)
		{
			if (m_olRecurrencePattern.RecurrenceType != recType)
			{
				m_olRecurrencePattern.RecurrenceType = recType;
				log.Debug(string.Format("\trecurrenceType:{0}", m_olRecurrencePattern.RecurrenceType));
			}
		}
		/// <summary>
		/// Both sides are compared as int, and the Int64 argument is cast to OlDaysOfWeek when it
		/// is written.
		/// </summary>
		public void setDOW(Int64 dow)
		{
			//Monthly - 2-nd option  +  Yearly - 2-nd option
			if ((int)m_olRecurrencePattern.DayOfWeekMask != (int)dow)
			{
				m_olRecurrencePattern.DayOfWeekMask = (OlDaysOfWeek) dow;
				log.Debug(string.Format("\tDayOfWeekMask:{0}", m_olRecurrencePattern.DayOfWeekMask));
			}
		}
		public void setWOM(int wom)
		{
			//Monthly - 2-nd option  +  Yearly - 2-nd option
			if (m_olRecurrencePattern.Instance == wom){ return; }
			// Only a nonzero value up to 5 is written; for example 0 or 6 is rejected with a
			// warning and the pattern is left unchanged.
			if (wom != 0 && wom <= 5)
			{
				m_olRecurrencePattern.Instance = wom;
				log.Debug(string.Format("\tInstance - WOM:{0}", wom));
			}
			else
			{
				log.Warn(string.Format("\tWOM Mask is not valid:{0}", wom));
			}
		}
		public void setDOM(int dom)
		{
			if (m_olRecurrencePattern.DayOfMonth != dom)
			{
				m_olRecurrencePattern.DayOfMonth = dom;
				log.Debug(string.Format("\tDayOfMonth:{0}", m_olRecurrencePattern.DayOfMonth));
			}
		}
		public void setMOY(int moy)
		{
			if (m_olRecurrencePattern.MonthOfYear != moy)
			{
				m_olRecurrencePattern.MonthOfYear = moy;
				log.Debug(string.Format("\tMonthOfYear:{0}", m_olRecurrencePattern.MonthOfYear));
			}
		}
		public void setPatternEndDate(DateTime endDate)
		{
			if (DateTime.Compare(m_olRecurrencePattern.PatternEndDate, endDate) != 0)
			{
				m_olRecurrencePattern.PatternEndDate = endDate;
				log.Debug(string.Format("\tPatternEndDate: {0};", m_olRecurrencePattern.PatternEndDate));
			}
		}
		/// <summary>
		/// Unlike the other setters, this one writes without a comparison and without logging.
		/// </summary>
		public void setRegenerate(bool regenerate)
		{
				m_olRecurrencePattern.Regenerate = regenerate;
		}
		#endregion

		#region Properties - Getter (public)
		public RecurrencePattern RecurrencePattern
		{
			get
			{
				return m_olRecurrencePattern;
			}	
		}
		#endregion

		#region Private Properties
		private string m_recurring;
		private string m_frequency;
		private string m_DOW;
		private string m_DOM;
		private string m_WOM;
		private string m_MOY;
		private ArrayList m_exceptions;
	
		private DateTime startDate;
		private DateTime m_endDate;

		private bool m_regenerate;

		private RecurrencePattern m_olRecurrencePattern;
		#endregion


		#region Logging stuff
		private static readonly log4net.ILog log = Connect.logAddin;
		#endregion

		bool isLogDebug;
		bool isLogWarn;

		#region IDisposable Members
		public void Dispose()
		{
			log.Debug("Disposing RecurrencePattern");
			// Releases the wrapped COM pattern, which may have been passed in by the caller.
			Shared.Util.disposeCOMObject(m_olRecurrencePattern);	
		}
		#endregion
	}
}
