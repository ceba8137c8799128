/*
 * Shared static helpers: string-to-enum lookups for account fields, message boxes captioned with
 * the application name, checks for digits, e-mail form and XML-safe text, pruning of old files,
 * and conversion between local times and a fixed timestamp pattern. The class cannot be
 * instantiated, and its only working state is the cached application name that every message
 * helper uses as its caption.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Globalization;
using System.Collections;
using System.Security;
using System.Resources;
using System.Windows.Forms;
using System.Text.RegularExpressions;

namespace IXREFEN.ALRAVIA.Shared
{
	/// <summary>
	/// Supply common utility methods, that don't have any dependancies.
	/// Methods in this class can be used in any device.
	/// </summary>
	public sealed class GlobalUtils 
	{
		private static string m_hhcInstallDir;

		/// <summary>
		/// Matching is exact and case-sensitive; any other value, null included, falls through to
		/// Key, so "trial" gives Key.
		/// </summary>
		public static AccountType GetAccountType(String accType) 
		{
			switch (accType)
			{
				case "Key":
					return AccountType.Key;
				case "Trial":
					return AccountType.Trial;
			}
			return AccountType.Key;
		}

		/// <summary>
		/// Unknown names, null included, give BBPro, so a misspelled name such as "WMpro" is read
		/// as BBPro.
		/// </summary>
		public static AccountTypeName GetAccountTypeName(string accTypeName) 
		{
			switch (accTypeName)
			{
				case "BBEntry":
					return AccountTypeName.BBEntry;
				case "BBBasic":
					return AccountTypeName.BBBasic;
				case "BBPro":
					return AccountTypeName.BBPro;
				
				case "WMEntry":
					return AccountTypeName.WMEntry;
				case "WMBasic":
					return AccountTypeName.WMBasic;
				case "WMPro":
					return AccountTypeName.WMPro;
			
				case "iPhoneEntry":
					return AccountTypeName.iPhoneEntry;
				case "iPhoneBasic":
					return AccountTypeName.iPhoneBasic;
				case "iPhonePro":
					return AccountTypeName.iPhonePro;
				default:
					return AccountTypeName.BBPro;
			}
		}

		/// <summary>
		/// Unrecognised or null status strings are treated as Active.
		/// </summary>
		public static AccountTypeStatus GetAccountTypeStatus(String accTypeStatus) 
		{
			switch (accTypeStatus)
			{
				case "Active":
					return AccountTypeStatus.Active;
				case "Expired":
					return AccountTypeStatus.Expired;
				case "Disabled":
					return AccountTypeStatus.Disabled;
			}
			return AccountTypeStatus.Active;
		}

		/**
		 * Supply a message
		 * @param msg the message to display
		 */
		public static void Message(string msg)
		{
			// Every overload ends in the three-argument form, which shows an OK-only box; this one
			// adds the Asterisk icon and the application-name caption.
			GlobalUtils.Message(msg, MessageBoxIcon.Asterisk);
		}

		public static void Message(string msg, MessageBoxIcon msgIcon)
		{
			GlobalUtils.Message(msg, GetHHCApplicationName(), msgIcon);
		}
		

		public static void Message(string msg, string caption, MessageBoxIcon msgIcon)
		{
			MessageBox.Show(msg, caption, MessageBoxButtons.OK, msgIcon);
		}

        public static DialogResult Dialog(string msg, MessageBoxButtons btns, MessageBoxIcon msgIcon) {
            return MessageBox.Show(msg, GetHHCApplicationName(), btns, msgIcon);
        }        
        
		/**
		 * Check whether string is numeric
		 * @param str
		 */		
		public static bool isNumeric(String str)
		{
			// An empty string passes because the loop never runs; only ASCII digits count, so "-5"
			// or "1.5" fail. A null string throws.
			for (int x = 0; x < str.Length; x++)
			{
				if (str[x] < '0' || str[x] > '9')
				{
					return false;
				}
			}
			return true;
		}

        /// <summary>
        /// Check if the string passed into the function is a valid e-mail address.
        /// </summary>
        /// <param name="inputEmail"></param>
        /// <returns></returns>
        public static bool IsEmailAddress(string inputEmail)
        {
            //Remove extra whitespaces in the email to validate
            inputEmail = inputEmail.Trim();

            // The local part allows letters, digits, underscore, hyphen and dot; the domain is
            // either a bracketed numeric prefix or dot-ended labels, followed by 2 to 4 letters or
            // 1 to 3 digits and an optional closing bracket.
            String strRegex = @"^([a-zA-Z0-9_\-\.]+)@((\[[0-9]{1,3}" +
                              @"\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([a-zA-Z0-9\-]+\" +
                              @".)+))([a-zA-Z]{2,4}|[0-9]{1,3})(\]?)$";
            Regex re = new Regex(strRegex);
            if (re.IsMatch(inputEmail))
                return (true);
            else
                return (false);
        }

        /// <summary>
        /// Remove any invalid characters for the XML String
        /// </summary>
        /// <param name="strValue">String to clean</param>
        /// <returns>Cleaned string without invalid XML characters</returns>
        public static string NormalizeStringForXML(string strValue)
        {
            //See http://www.w3.org/TR/xml/#charsets for details on XML valid characters
            //NOTE! This only a partial solution which covers most common invalid characters
            string retString = "";

            for (int i = 0; i < strValue.Length; i++)
            {                
                // Characters are UTF-16 code units, so 0xFFFE and 0xFFFF are dropped while
                // surrogate halves are kept; below 0x20 only tab, line feed and carriage return
                // survive, so "A" + U+0001 + "B" becomes "AB".
                if (strValue[i] <= 0xFFFD)
                {   // valid Unicode chars

                    if ((strValue[i] >= 0x0020) ||      // above the blank character
                        (strValue[i] == 0x0009) ||      // Horizontal Tab
                        (strValue[i] == 0x000A) ||      // Line Feed
                        (strValue[i] == 0x000D))        // Carriage Return
                        retString += strValue[i];       //then add it to the final string
                }
            }

            return retString;
        }

		/**
		 * Remove messages older than 10 days
		 * @param path
		 */
		public static void RemoveFilesOlderThenNDays(string path, string searchPattern) 
		{
			try
			{
				DirectoryInfo dir = new DirectoryInfo(path);
				FileInfo[] allFiles = dir.GetFiles (searchPattern);

				int MAX_DAYS = 10;

				ArrayList fileInfoArray = new ArrayList();
				foreach (FileInfo fileInfo in allFiles)
				{                   
                    fileInfoArray.Add(fileInfo);
				}
               
				FileInfo file;
				DateTime dtCompareDate = DateTime.Now.AddDays(-1* MAX_DAYS);	// X days from now
					
				// Deletion only runs when more than 10 files match; then each file last written
				// over 10 days ago is deleted. With 12 matches of which 3 are older, those 3 go;
				// with 10 old matches, none do.
				if (fileInfoArray.Count > MAX_DAYS) 
				{
					for (int x = 0; x < fileInfoArray.Count; x++ ) 
					{
						file = (FileInfo)fileInfoArray[x];
						if (file != null) 
						{
							if (file.LastWriteTime.CompareTo (dtCompareDate) < 0) 
							{
								// A file that cannot be deleted is skipped and the loop goes on;
								// errors reading the directory are swallowed by the outer catch.
								try 
								{
									file.Delete ();
								} 
								catch (Exception ex) 
								{
									String DEBUG = String.Format ("HHC: Can not deleted file {0}. Error is:{1}",
										file.Name, ex.Message);
								}
							}
						}
					}
				}	
			}
			catch (Exception e)
			{
				
			}
		}
	
		/**
		 * Get the name of the application
		 */
		public static string GetHHCApplicationName() 
		{
			// The name is cached in a static field that starts as an empty string, so the first
			// call fills it and later calls return the cached value.
			if (m_appName == null || m_appName.Length == 0) 
			{
				try 
				{
                    m_appName = "Handheld Contact";
				} 
				catch (Exception xe) 
				{                    
					m_appName = "";
				}
			}
			return m_appName;
		}

		public static void ProcessStart(String fileName) 
		{
			// Mono's shell execute does not reach the desktop's opener: links go to xdg-open there
			if (Environment.OSVersion.Platform == PlatformID.Unix)
				Process.Start("xdg-open", fileName);
			else
				Process.Start(fileName);
		}

		public static string ConvertToMWareDateFormat (String stringDateTime) {

			String time = "";
			try 
			{
				// The input is parsed with the current culture, shifted from local time to UTC and
				// formatted with the same pattern ConvertFromACTDateFormat parses; any failure
				// reaches the caller as a plain Exception with the original message.
				CultureInfo provider = CultureInfo.CurrentCulture;		
				DateTime parsedDateTime = DateTime.Parse(stringDateTime, provider);
				time = TimeZone.CurrentTimeZone.ToUniversalTime (parsedDateTime).ToString("yyyy-M-dT1H-m-s-000");
			} 
			catch (Exception e) 
			{
				throw new Exception (e.Message);

			}
			return time;
		}

		public static DateTime ConvertFromACTDateFormat (String strActDateTime) 
		{

			/* ACT time is GMT - we have to convert it to Local time */
			DateTime actDateTime;
			try 
			{
				// The parsed value is taken as UTC and shifted to local time on return; null or
				// mismatched input is rethrown as a plain Exception.
				actDateTime =  DateTime.ParseExact (strActDateTime, "yyyy-M-dT1H-m-s-000",CultureInfo.CurrentCulture);
			} 
			catch (ArgumentNullException e) 
			{
				throw new Exception (e.Message);
			} 
			catch (FormatException e) 
			{
				throw new Exception (e.Message);
			}

			return TimeZone.CurrentTimeZone.ToLocalTime (actDateTime);
		}

		private static string m_appName = "";
		private static string m_pluginVersion = "";

		private GlobalUtils() {}
	}
}
