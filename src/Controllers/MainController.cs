/*
 * Keeps one shared controller for the process, created on first request under a lock. It holds
 * flags for sync, review and unsaved-data state. It passes configuration-updated notifications on
 * to registered handlers. It forwards subscriber attach, detach and publish calls to an event
 * channel that it creates on first use. The dirty flag is set each time a configuration-updated
 * notification goes out. It is cleared by SetDataSaved or when the add-in's settings raise
 * ConfigurationSaved, which the constructor subscribes to through HHCAddin.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;

namespace IXREFEN.ALRAVIA.Controllers
{
	public class MainController : IDisposable
	{
		#region Singleton implementation and constructor

		private static readonly object padlock = new object();
		
		private static MainController mcSingleInstance = null;

		private MainController()
		{
			// Reading HHCAddin here fetches and caches the add-in instance, so the first
			// GetInstance call also obtains the add-in before subscribing to its settings.
			HHCAddin.AddinSettings.ConfigurationSaved += new DelegateConfigurationSaved(OnConfigurationSaved);
		}

		public static MainController GetInstance () 
		{
			// The check and the creation sit inside the lock, so concurrent first callers cannot
			// each build an instance and subscribe twice to ConfigurationSaved.
			lock (padlock) 
			{
				if (mcSingleInstance == null) 
				{
					mcSingleInstance = new MainController ();
				}
				return mcSingleInstance;
			}
		}
		#endregion

		#region IDisposable Members

		public void Dispose()
		{
		}

		#endregion

		#region Public Methods

		public void SetSyncInProcess(bool inProcess)
		{
			m_isSyncInProcess = inProcess;
		}

		public void SetReviewInProcess(bool inProcess)
		{
			m_isReviewInProcess = inProcess;
		}
		#endregion

		#region Delegate ConfigurationUpdated and event ConfigurationUpdated
		public event DelegateConfigurationUpdated ConfigurationUpdated
		{
			// Synchronized accessors serialize the delegate combine and remove, so concurrent
			// subscribe and unsubscribe calls cannot lose a handler.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add{ m_configurationUpdated += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove{ m_configurationUpdated -= value; }
		}

		private DelegateConfigurationUpdated m_configurationUpdated;

		/// <summary>
		/// Handlers run before the dirty flag is set, so a handler reading IsDataDirty still sees
		/// the previous value; the flag is set even when nobody is subscribed.
		/// </summary>
		public void OnConfigurationUpdated(ControllerDataUpdatedArgs e)
		{
			if (m_configurationUpdated != null)
				m_configurationUpdated(this,e);

			m_isDataDirty = true;
		}
		#endregion

		#region Delegated Methods - Attach/Detach event channel
		public void AttachSubscriber(IXREFEN.ALRAVIA.Shared.Publisher.ISubscriber subscriber)
		{
			EventChannel.AttachSubscriber(subscriber);
		}
		
		public void DetachSubscriber(IXREFEN.ALRAVIA.Shared.Publisher.ISubscriber subscriber)
		{
			EventChannel.DetachSubscriber(subscriber);
		}

		public void PublishEvent(IXREFEN.ALRAVIA.Shared.Publisher.PublisherEvent newEvent)
		{
			EventChannel.PublishEvent(newEvent);
		}

		/// <summary>
		/// Created on first use, so attach, detach and publish all go to the same channel instance
		/// for this controller.
		/// </summary>
		private Shared.Publisher.EventChannel EventChannel
		{
			get
			{
				if (m_eventChannel == null)
				{
					m_eventChannel = new Shared.Publisher.EventChannel();
				}
				return m_eventChannel;
			}
		}
		IXREFEN.ALRAVIA.Shared.Publisher.EventChannel m_eventChannel;
		#endregion

		#region Public Properties
		public Addin HHCAddin
		{
			get
			{
				if(m_hhcAddin == null)
				{
					m_hhcAddin = Addin.GetInstance ();
				}
				return m_hhcAddin;
			}
		}


		public bool IsReviewInProcess
		{
			get
			{
				return m_isReviewInProcess;
			}
		}

		public bool IsSyncInProcess
		{
			get
			{
				return m_isSyncInProcess;
			}
		}

		public bool IsDataDirty
		{
			get 
			{ 
				return m_isDataDirty; 
			}
		}
		#endregion

		#region Controller impl (code created by refactor "extract method", "refactor field to local variable")

		public void CancelReviewData()
		{
		}

		public void SyncNow(ArrayList dbNamesList, ArrayList userNamesList)
		{
		}
		private void UpdateSyncDisplay()
		{
		}

		public void SendAll(ArrayList dbNamesList, ArrayList userNamesList)
		{
		}
		public void EraseData(ArrayList dbNamesList, ArrayList userNamesList)
		{
		}
		#endregion

		/// <summary>
		/// Has the same effect as SetDataSaved, but is triggered by the settings object rather than
		/// by a caller.
		/// </summary>
		private void OnConfigurationSaved(object sender, ConfigurationSavedArgs e)
		{
			m_isDataDirty = false;
		}		

		private bool m_isReviewInProcess = false;
		private bool m_isSyncInProcess = false;
		private bool m_isDataDirty = false;

		public void SetDataSaved()
		{
			m_isDataDirty = false;
		}

		Addin m_hhcAddin;
	}
}
