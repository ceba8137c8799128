/*
 * Loads an XML settings file and exposes its appSettings section as a dictionary, with a string
 * indexer that never returns null. AddKey adds a setting both to that dictionary and to the
 * ConfigData.config file in the install directory.
 */
using System;
using System.Collections;
using System.Configuration;
using System.Security;
using System.Xml;

namespace IXREFEN.ALRAVIA.Shared 
{
	/// <summary>The class implements methods
	/// to open and read configuration files.
	 /// </summary>

	public class ConfigFileReader 
	{
		/// <summary>
		/// Configuration object that stores all the XML configuration information within app.settings
		/// </summary>
		private IDictionary appSettings;

		/// <summary>
		/// The actual file contents of the XML file that is used.
		/// Is accessed by the property GetConfig
		/// </summary>
		private XmlDocument cfgFile;

		/// <summary>
		/// constructor which takes the XML config filename to use as the param.
		/// </summary>
		/// <param name="cfgFileName">XML config file to read from</param>
		public ConfigFileReader (string cfgFileName) 
		{
			cfgFile = new XmlDocument ();
			// No resolver is set on the document or the reader, so external references in the file
			// are not fetched while loading.
			cfgFile.XmlResolver = null;
			XmlTextReader inStream = new XmlTextReader (cfgFileName);
			inStream.XmlResolver = null;
			
			cfgFile.Load (inStream);
			inStream.Close ();
			this.appSettings = this.GetConfig ("appSettings");
		}
		

		/// <summary>
		/// Indexer of HHCConfig applications settings program
		/// Retrieve program values based on a string key value
		/// </summary>
		public string this [string key] 
		{
			get 
			{
				string str = null;
				// A null dictionary, which happens when the file has no appSettings element, a
				// missing key or a non-string value all give an empty string.
				if (this.appSettings != null)
				{
					str = this.appSettings [key] as string;
				}
				if (str != null) 
				{
					return str;
				}
				return "";
			}
		}



		/// <summary>
		/// Property method that returns the contents of the Config file as an IDictionary (<key, string>)
		/// </summary>
		public System.Collections.IDictionary AppSettings 
		{
			get 
			{
				return this.appSettings;
			}
		}

		/// <summary>
		/// Searches for the element and returns the element as a Dictionary
		/// </summary>
		/// <param name="elementName"></param>
		public System.Collections.IDictionary GetConfig (string elementName) 
		{
			XmlNodeList elementsList;
			System.Configuration.DictionarySectionHandler handler;
			System.Collections.IDictionary iDict;

			try 
			{
				elementsList = cfgFile.GetElementsByTagName (elementName);
			
				foreach (XmlNode  xmlNode in elementsList) 
				{
					// The first element with this local name is turned into a dictionary by
					// DictionarySectionHandler, which reads its add, remove and clear children; if
					// none is found or parsing fails, null is returned.
					if (xmlNode.LocalName  == elementName) 
					{
						handler = new System.Configuration.DictionarySectionHandler  ();
						iDict =  (System.Collections.IDictionary)handler.Create 
							(null, null, xmlNode);
						return iDict;
					}			
				}
			} 
			catch
			{
                
			} 

			// there was a not a config section in the XML
			return null;
		}

		/// <summary>
		/// Adds a new key to the config file
		/// </summary>
		/// <param name="key"></param>
		/// <param name="value"></param>
		public void AddKey (string key, string value)
		{
			// Add key to in-memory dictionary of config file
			try
			{
				// The in-memory add comes first, so a duplicate key throws here and leaves the
				// file untouched; a null dictionary also stops here. All errors are swallowed.
				this.appSettings.Add (key, value);
				// The document is reloaded from the install directory file, replacing whatever the
				// constructor loaded, and the new add element goes under the first appSettings
				// element found; if the save fails, the key stays only in memory.
				cfgFile.Load (Util.getInstallDir () + "ConfigData.config");
				XmlNode nodeAppSettings = cfgFile.SelectSingleNode ("//appSettings");
				XmlElement nodeSetting = cfgFile.CreateElement ("add");
				if (nodeSetting != null)
				{	
					nodeSetting.SetAttribute ("key", key);
					nodeSetting.SetAttribute ("value", value); 
					nodeAppSettings.AppendChild (nodeSetting);
					cfgFile.Save (Util.getInstallDir () + "ConfigData.config");
				}
			}
			catch (Exception e)
			{
			}
		}
	}
}
