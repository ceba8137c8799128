/*
 * Event data sent when settings are saved, telling handlers which action saved them and whether
 * review data logging is on; the constructor fills both values, but they stay public fields that
 * handlers can change.
 */
using System;

namespace IXREFEN.ALRAVIA
{
	/// <summary>
	/// Summary description for ConfigurationSavedArgs.
	/// </summary>
	public class ConfigurationSavedArgs : EventArgs
	{
		/// <summary>
		/// Saved By Configuration or Change Password
		/// </summary>
		public ConfigurationSavedBy ConfigSavedBy;

		/// <summary>
		/// Indicates whether the Review Class Log is enabled
		/// </summary>
		public bool IsReviewData;

		/// <summary>
		/// Constructor for the event arguments
		/// </summary>
		/// <param name="cfgSavedBy">Enum indicating who saved - Configuration or Change Password</param>
		/// <param name="reviewData">Whether Review Data is enabled</param>
		public ConfigurationSavedArgs (ConfigurationSavedBy cfgSavedBy, bool reviewData)
		{
			this.ConfigSavedBy = cfgSavedBy;
			this.IsReviewData = reviewData;
		}
	}
}
