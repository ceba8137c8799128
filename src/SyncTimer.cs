using System;
using System.Timers;
using log4net;

using IXREFEN.ALRAVIA.Shared;

namespace IXREFEN.ALRAVIA
{
	/// <summary>
	/// Class which implements a timer that launches the synchronization process
	/// periodically (it fires every 15 min.)
	/// Using System.Timers instead of System.Windows.Forms because of a problem with C++ DLL 
	/// importing.
	/// </summary>
	public class SyncTimer
	{
		private static readonly ILog log = Connect.logAddin;
		private Timer syncTimer;
		private Addin hhc;
		// set by stopSyncTimer, so that a running timer sync does not re-enable the timer
		private bool m_isStopped = true;

		public SyncTimer()
		{
			// Timer fires every 15 mins
			double interval = 900000;		// 15 minutes = 900 000 miliseconds.
			syncTimer = new Timer(interval);
			syncTimer.Elapsed +=new ElapsedEventHandler(timer_Elapsed);
			hhc = Connect.HHCAddin;
		}

		~SyncTimer()
		{
			syncTimer.Dispose();
			syncTimer = null;
		}

		public void startSyncTimer()
		{
			lock (this)
			{
				m_isStopped = false;
				syncTimer.Start();
			}
			log.Debug("\tTimer started ");
		}

		public void stopSyncTimer()
		{
			lock (this)
			{
				m_isStopped = true;
				syncTimer.Stop();
			}
			log.Debug("\tTimer stopped ");
		}

		/// <summary>
		/// If synchronization is switched on, runs it when it is scheduled;
		/// otherwise the timer is not needed so it is stopped.
		/// </summary>
		private void timer_Elapsed(object sender, ElapsedEventArgs ea)
		{
			log.Debug("\tTimer fired ");
			try
			{
				if(hhc.AddinSettings.SyncON)
				{
					try
					{
						syncTimer.Enabled = false;

						if(isSyncScheduled(DateTime.Now))
						{
							hhc.syncNOW();
						}
					}
					finally
					{
						lock (this)
						{
							if (!m_isStopped)
								syncTimer.Enabled = true;
						}
					}
				}
				else
				{
					stopSyncTimer();
				}
			}
			catch(Exception e)
			{
				log.Debug("Timer-elapsed error: " + e.Message);
			}
		}

		/// <summary>
		/// This method checks if the synchronization is scheduled.
		/// The interval is taken from the schedule for the current time slot
		/// (weekday morning, weekday evening or weekend); the synchronization is due
		/// when the interval is positive and at least that many minutes have
		/// passed since the last sync.
		/// </summary>
		/// <returns>boolean</returns>
		private bool isSyncScheduled(DateTime currentTime) 
		{
			bool isScheduled = false;
			int currentSchedule = Util.checkSyncSchedule(DateTime.Now);
			DateTime lastSync = hhc.AddinSettings.LastTimeSync;

			int scheduleInterval;
			if (currentSchedule == (int)SyncSchedule.WeekdayDay) 
			{
				scheduleInterval = hhc.AddinSettings.ConfigData.SyncSchedule.WeekdayMorn;
			} 
			else if (currentSchedule == (int)SyncSchedule.WeekdayNight) 
			{
				scheduleInterval = hhc.AddinSettings.ConfigData.SyncSchedule.WeekdayEve;
			} 
			else 
			{
				scheduleInterval = hhc.AddinSettings.ConfigData.SyncSchedule.Weekend;
			}

			System.TimeSpan sinceLastSync = currentTime - lastSync;    // difference between current time and last sync
			if (scheduleInterval > 0 && sinceLastSync.TotalMinutes >= scheduleInterval) 
			{
				isScheduled = true;
			}

			return isScheduled;

		}
	}
}
