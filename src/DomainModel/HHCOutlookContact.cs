/*
 * Wraps one Outlook contact so it can be synchronized against a field map that pairs sync-side
 * field names (keys) with Outlook property names (values). getValuesFromOutlook reads mapped
 * properties into a Hashtable keyed by sync names. setValuesToOutlook runs the reverse path: it
 * routes each incoming value to a typed setter, buffers phone numbers in an HHOPhoneInfo, writes
 * the buffered phones, recomputes FileAs and saves. Email, IM and generic properties are read and
 * written through a lazily created SafeContact wrapper around the same Outlook item. IsSyncable
 * adds or removes the "HHCSync" category that marks a contact for sync.
 */
using System;
using System.Collections;
using System.Text;
using IXREFEN.ALRAVIA.Shared;
using IXREFEN.ALRAVIA.Shared.Exceptions;
using Outlook = Microsoft.Office.Interop.Outlook;
using Redemption;


namespace IXREFEN.ALRAVIA.DomainModel
{
	public class HHCOutlookContact : HHCOutlookItem
	{
		 /// <summary>
		 /// FileAs layouts selected by AddinSettings.FileAsFormat in fileAs; any other number falls
		 /// back to the Last, First layout.
		 /// </summary>
		 private const int FILE_AS_FIRST_LAST = 0;
		 private const int FILE_AS_LAST_FIRST = 1;
		 private const int FILE_AS_COMPANY = 2;
		 private const int FILE_AS_LAST_FIRST_COMPANY = 3;
		 private const int FILE_AS_COMPANY_LAST_FIRST = 4;

		 /// <summary>
		 /// Underlying Outlook item; ContactItem returns it, and SafeContact wraps the same object.
		 /// </summary>
		 private Outlook.ContactItem m_olContact;
		 /// <summary>
		 /// Created on first use of SafeContact rather than in the constructors, so contacts that
		 /// never touch email or generic properties do not create it.
		 /// </summary>
		 private SafeContactItem m_safeContact;
		 /// <summary>
		 /// Shared field map taken from the add-in: keys are sync-side names, values are Outlook
		 /// property names.
		 /// </summary>
		 private SortedList m_sortedFieldsMap;
		 private Addin hho;

		 public HHCOutlookContact(Outlook.ContactItem olContact) : base()
		 {
		  initSafeContact(olContact);
		 }

		 /// <summary>
		 /// Resolves the item by entry and store ID; the cast throws InvalidCastException if the
		 /// resolved item is not a contact.
		 /// </summary>
		 public HHCOutlookContact(string entryID, string storeID) : base()
		 {
		  initSafeContact((Outlook.ContactItem)Connect.HHCAddin.OutlookNameSpace.GetItemFromID(entryID, storeID));
		 }

		 private void initSafeContact(Outlook.ContactItem olContact)
		 {
		  try
		  {
		   // Any exception here is only logged, so the object can end up with unset fields instead
		   // of failing construction.
		   this.isLogDebug = HHCOutlookItem.log.IsDebugEnabled; 
		   this.isLogWarn = HHCOutlookItem.log.IsWarnEnabled;
		   hho = Connect.HHCAddin;
		   this.m_sortedFieldsMap = Connect.HHCAddin.SortedFieldsMap;
		   this.m_olContact = olContact;
		  }
		  catch(System.Exception inner) 
		  {
		   HHCOutlookItem.log.Warn(inner.Message);
		  }
		 }

		 /// <summary>
		 /// Builds the field map from grid rows, skipping rows whose Outlook name is empty or the
		 /// add-in's "do not map" marker. SortedList.Add throws on a repeated sync name, so two
		 /// rows with the same getBBName value end in a rethrown System.Exception carrying the same
		 /// message.
		 /// </summary>
		 public static SortedList getSortedFieldsMapFromDataGrid(ArrayList alFI)
		 {
		  try
		  {
		   DTOFieldInfo fi;
		   SortedList sortedFieldsMap = new SortedList();
		   string doNotMap = Connect.HHCAddin.getDoNotMapString();
		   for(int i=0; i<alFI.Count; i++)
		   {
		    fi = (DTOFieldInfo) alFI[i];
		     if(!fi.OutlookName.Equals(doNotMap) && !fi.OutlookName.Equals("") && fi != null)
		     {
		      sortedFieldsMap.Add(fi.getBBName(), fi.OutlookName);
		     }
		   }
		   return sortedFieldsMap;
		  }
		  catch(System.Exception inner) 
		  {
		   HHCOutlookItem.log.Warn(inner.Message);
		   throw new System.Exception(inner.Message);
		  }
		 }

		 /// <summary>
		 /// Substring test, so any category text containing "HHCSync" counts, not just an exact
		 /// category.
		 /// </summary>
		 public static bool isSyncable(string categories)
		 {
		  return !(categories.IndexOf("HHCSync")==-1);
		 }

		 public SafeContactItem SafeContact
		 {
		  get
		  {
		   if(m_safeContact == null)
		   {
			// Creates the wrapper through COM by ProgID, then attaches the Outlook contact so both
			// objects refer to the same item.
			m_safeContact = (SafeContactItem) Microsoft.VisualBasic.Interaction.CreateObject("IXREFENRedemption.IXREFENSafeContactItem");
			m_safeContact.Item = m_olContact;
		   }
		   return m_safeContact;
		  }
		 }

		 public Outlook.ContactItem ContactItem
		 {
		  get
		  {
		   return m_olContact;
		  }
		 }

		 /// <summary>
		 /// The map reference is cleared only on explicit disposal, while both COM objects are
		 /// passed to Util.disposeCOMObject on either path.
		 /// </summary>
		 protected override void Dispose(bool disposing)
		 {
		  if (disposing)
		  {
		   m_sortedFieldsMap = null;
		  }
     
		  Util.disposeCOMObject(m_olContact);
		  Util.disposeCOMObject(m_safeContact);
		  base.Dispose(disposing);
		 }

		/// <summary>
		/// Works on a copy of the field map so that entries can be removed as they are handled;
		/// whatever remains afterwards goes to the generic reader at the end. ID, CTime and ETime
		/// are always added under those fixed keys, whatever the map says. On any exception the
		/// values collected so far are returned and the error is only logged.
		/// </summary>
		override public Hashtable getValuesFromOutlook(bool isException, HHCMAPIFolder mf)
		 {
		  Hashtable values = new Hashtable();
		  // Copy, not the shared map, because RemoveAt below would otherwise shrink the add-in's
		  // map for every later contact.
		  SortedList alContactIndex = new SortedList(m_sortedFieldsMap);
		  try
		  {
		   string entryID = ContactItem.EntryID;
		   values.Add("ID", Util.returnIfExists(entryID));
		   // Removing the entry means the generic loop will not add these values again under their
		   // mapped sync name.
		   int index = alContactIndex.IndexOfValue("EntryID");
		   if(index!=-1)
		   {
		    alContactIndex.RemoveAt(index);
		   }

		   DateTime cdt = ContactItem.CreationTime;
		   values.Add("CTime", convertToACTDateFormat(cdt));
		   index = alContactIndex.IndexOfValue("CreationTime");
		   if(index!=-1)
		   {
		    alContactIndex.RemoveAt(index);
		   }

		   DateTime edt = ContactItem.LastModificationTime;
		   values.Add ("ETime", convertToACTDateFormat(edt));
		   index = alContactIndex.IndexOfValue("LastModificationTime");
		   if(index!=-1)
		   {
		    alContactIndex.RemoveAt(index);
		   }

		   // IndexOfValue finds only the first key mapped to an Outlook property; if two sync
		   // names map to FirstName, the second stays in the copy and is filled by the generic
		   // loop.
		   index = alContactIndex.IndexOfValue("FirstName");
		   if(index!=-1)
		   {
		    if(ContactItem.FirstName != null)
		    {
		     // Hashtable.Add throws if the mapped key already exists, for example a map key named
		     // "ID", which sends control to the catch and returns a partial result.
		     values.Add((string)alContactIndex.GetKey(index), ContactItem.FirstName);
		    }
		    alContactIndex.RemoveAt(index);
		   }
    
		   index = alContactIndex.IndexOfValue("LastName");
		   if(index!=-1)
		   {
		    if(ContactItem.LastName != null)
		    {
		     values.Add((string)alContactIndex.GetKey(index), ContactItem.LastName);
		    }
		    alContactIndex.RemoveAt(index);
		   }
    
		   index = alContactIndex.IndexOfValue("CompanyName");
		   if(index!=-1)
		   {
		    if(ContactItem.CompanyName != null)
		    {
		     values.Add((string)alContactIndex.GetKey(index), ContactItem.CompanyName);
		    }
		    alContactIndex.RemoveAt(index);
		   }
    
		   index = alContactIndex.IndexOfValue("JobTitle");
		   if(index!=-1)
		   {
		    if(ContactItem.JobTitle != null)
		    {
		     values.Add((string)alContactIndex.GetKey(index), ContactItem.JobTitle);
		    }
		    alContactIndex.RemoveAt(index);
		   }
    
		   index = alContactIndex.IndexOfValue("Department");
		   if(index!=-1)
		   {
		    if(ContactItem.Department != null)
		    {
		     values.Add((string)alContactIndex.GetKey(index), ContactItem.Department);
		    }
		    alContactIndex.RemoveAt(index);
		   }
    
		   index = alContactIndex.IndexOfValue("Title");
		   if(index!=-1)
		   {
		    if(ContactItem.Title != null)
		    {
		     values.Add((string)alContactIndex.GetKey(index), ContactItem.Title);
		    }
		    alContactIndex.RemoveAt(index);
		   }
  
		   // Email and IM addresses are read through SafeContact rather than ContactItem; other
		   // typed fields come from the Outlook item directly.
		   index = alContactIndex.IndexOfValue("Email1Address");
		   if(index!=-1)
		   {
		    if(SafeContact.Email1Address != null)
		    {
		     values.Add((string)alContactIndex.GetKey(index), SafeContact.Email1Address);
		    }
		    alContactIndex.RemoveAt(index);
		   }
    
		   index = alContactIndex.IndexOfValue("Email2Address");
		   if(index!=-1)
		   {
		    if(SafeContact.Email2Address != null)
		    {
		     values.Add((string)alContactIndex.GetKey(index), SafeContact.Email2Address);
		    }
		    alContactIndex.RemoveAt(index);
		   }

		   index = alContactIndex.IndexOfValue("Email3Address");
		   if(index!=-1)
		   {
		    if(SafeContact.Email3Address != null)
		    {
		     values.Add((string)alContactIndex.GetKey(index), SafeContact.Email3Address);
		    }
		    alContactIndex.RemoveAt(index);
		   }

		   index = alContactIndex.IndexOfValue("IMAddress");
		   if(index!=-1)
		   {
		    if(SafeContact.IMAddress != null)
		    {
		     values.Add((string)alContactIndex.GetKey(index), SafeContact.IMAddress);
		    }
		    alContactIndex.RemoveAt(index);
		   }
    
		   index = alContactIndex.IndexOfValue("BusinessTelephoneNumber");
		   if(index!=-1)
		   {
		    if(ContactItem.BusinessTelephoneNumber != null)
		    {
		     // Phone fields are stored without their extension; the extension is reported
		     // separately under "Ext" below.
		     values.Add((string)alContactIndex.GetKey(index), stripPhoneExtension(ContactItem.BusinessTelephoneNumber));
		    }
		    alContactIndex.RemoveAt(index);
		   }
    
		   index = alContactIndex.IndexOfValue("Business2TelephoneNumber");
		   if(index!=-1)
		   {
		    if(ContactItem.Business2TelephoneNumber != null)
		    {
		     values.Add((string)alContactIndex.GetKey(index), stripPhoneExtension(ContactItem.Business2TelephoneNumber));
		    }
		    alContactIndex.RemoveAt(index);
		   }
    
		   index = alContactIndex.IndexOfValue("HomeTelephoneNumber");
		   if(index!=-1)
		   {
		    if(ContactItem.HomeTelephoneNumber != null)
		    {
		     values.Add((string)alContactIndex.GetKey(index), stripPhoneExtension(ContactItem.HomeTelephoneNumber));
		    }
		    alContactIndex.RemoveAt(index);
		   }

		   index = alContactIndex.IndexOfValue("BusinessFaxNumber");
		   if(index!=-1)
		   {
		    if(ContactItem.BusinessFaxNumber != null)
		    {
		     values.Add((string)alContactIndex.GetKey(index), stripPhoneExtension(ContactItem.BusinessFaxNumber));
		    }
		    alContactIndex.RemoveAt(index);
		   }

		   index = alContactIndex.IndexOfValue("MobileTelephoneNumber");
		   if(index!=-1)
		   {
		    if(ContactItem.MobileTelephoneNumber != null)
		    {
		     values.Add((string)alContactIndex.GetKey(index), stripPhoneExtension(ContactItem.MobileTelephoneNumber));
		    }
		    alContactIndex.RemoveAt(index);
		   }

		   index = alContactIndex.IndexOfValue("CompanyMainTelephoneNumber");
		   if(index!=-1)
		   {
		    if(ContactItem.CompanyMainTelephoneNumber != null)
		    {
		     values.Add((string)alContactIndex.GetKey(index), stripPhoneExtension(ContactItem.CompanyMainTelephoneNumber));
		    }
		    alContactIndex.RemoveAt(index);
		   }

		   index = alContactIndex.IndexOfValue("OtherTelephoneNumber");
		   if(index!=-1)
		   {
		    if(ContactItem.OtherTelephoneNumber != null)
		    {
		     values.Add((string)alContactIndex.GetKey(index), stripPhoneExtension(ContactItem.OtherTelephoneNumber));
		    }
		    alContactIndex.RemoveAt(index);
		   }

		   index = alContactIndex.IndexOfValue("PagerNumber");
		   if(index!=-1)
		   {
		    if(ContactItem.PagerNumber != null)
		    {
		     values.Add((string)alContactIndex.GetKey(index), stripPhoneExtension(ContactItem.PagerNumber));
		    }
		    alContactIndex.RemoveAt(index);
		   }

		   index = alContactIndex.IndexOfValue("RadioTelephoneNumber");
		   if(index!=-1)
		   {
		    if(ContactItem.RadioTelephoneNumber != null)
		    {
		     values.Add((string)alContactIndex.GetKey(index), stripPhoneExtension(ContactItem.RadioTelephoneNumber));
		    }
		    alContactIndex.RemoveAt(index); 
		   }

		   index = alContactIndex.IndexOfValue("CarTelephoneNumber");
		   if(index!=-1)
		   {
		    if(ContactItem.CarTelephoneNumber != null)
		    {
		     values.Add((string)alContactIndex.GetKey(index), stripPhoneExtension(ContactItem.CarTelephoneNumber));
		    }
		    alContactIndex.RemoveAt(index);
		   }

		   
		   // Looked up by key, not value: "Ext" is a sync-side name. Its value is the text after
		   // the separator in whichever Outlook property the "Phone" key maps to, so an "Ext"
		   // entry reads from the phone mapping.
		   index = alContactIndex.IndexOfKey("Ext");
		   if(index!=-1)
		   {
			object phoneValue;
			string phoneProperty;
			phoneProperty = (string) m_sortedFieldsMap["Phone"];
			phoneValue = getPropertyValue(SafeContact, phoneProperty);
			if(phoneValue != null)
			{
				values.Add("Ext", getPhoneExtension((string) phoneValue));
			}
		     alContactIndex.RemoveAt(index);
		   }

		   index = alContactIndex.IndexOfValue("BusinessAddressStreet");
		   if(index!=-1)
		   {
		    if(ContactItem.BusinessAddressStreet != null)
		    {
		     values.Add((string)alContactIndex.GetKey(index), ContactItem.BusinessAddressStreet);
		    }
		    alContactIndex.RemoveAt(index);
		   }
    
		   index = alContactIndex.IndexOfValue("BusinessAddressCity");
		   if(index!=-1)
		   {
		    if(ContactItem.BusinessAddressCity != null)
		    {
		     values.Add((string)alContactIndex.GetKey(index), ContactItem.BusinessAddressCity);
		    }
		    alContactIndex.RemoveAt(index);
		   }
    
		   index = alContactIndex.IndexOfValue("BusinessAddressState");
		   if(index!=-1)
		   {
		    if(ContactItem.BusinessAddressState != null)
		    {
		     values.Add((string)alContactIndex.GetKey(index), ContactItem.BusinessAddressState);
		    }
		    alContactIndex.RemoveAt(index);
		   }
    
		   index = alContactIndex.IndexOfValue("BusinessAddressPostalCode");
		   if(index!=-1)
		   {
		    if(ContactItem.BusinessAddressPostalCode != null)
		    {
		     values.Add((string)alContactIndex.GetKey(index), ContactItem.BusinessAddressPostalCode);
		    }
		    alContactIndex.RemoveAt(index);
		   }
    
		   index = alContactIndex.IndexOfValue("BusinessAddressCountry");
		   if(index!=-1)
		   {
		    if(ContactItem.BusinessAddressCountry != null)
		    {
		     values.Add((string)alContactIndex.GetKey(index), ContactItem.BusinessAddressCountry);
		    }
		    alContactIndex.RemoveAt(index);
		   }

		   index = alContactIndex.IndexOfValue("HomeAddressStreet");
		   if(index!=-1)
		   {
		    if(ContactItem.HomeAddressStreet != null)
		    {
		     values.Add((string)alContactIndex.GetKey(index), ContactItem.HomeAddressStreet);
		    }
		    alContactIndex.RemoveAt(index);
		   }
    
		   index = alContactIndex.IndexOfValue("HomeAddressCity");
		   if(index!=-1)
		   {
		    if(ContactItem.HomeAddressCity != null)
		    {
		     values.Add((string)alContactIndex.GetKey(index), ContactItem.HomeAddressCity);
		    }
		    alContactIndex.RemoveAt(index);
		   }
    
		   index = alContactIndex.IndexOfValue("HomeAddressState");
		   if(index!=-1)
		   {
		    if(ContactItem.HomeAddressState != null)
		    {
		     values.Add((string)alContactIndex.GetKey(index), ContactItem.HomeAddressState);
		    }
		    alContactIndex.RemoveAt(index);
		   }
    
		   index = alContactIndex.IndexOfValue("HomeAddressPostalCode");
		   if(index!=-1)
		   {
		    if(ContactItem.HomeAddressPostalCode != null)
		    {
		     values.Add((string)alContactIndex.GetKey(index), ContactItem.HomeAddressPostalCode);
		    }
		    alContactIndex.RemoveAt(index);
		   }
    
		   index = alContactIndex.IndexOfValue("HomeAddressCountry");
		   if(index!=-1)
		   {
		    if(ContactItem.HomeAddressCountry != null)
		    {
		     values.Add((string)alContactIndex.GetKey(index), ContactItem.HomeAddressCountry);
		    }
		    alContactIndex.RemoveAt(index);
		   }

		   index = alContactIndex.IndexOfValue("OtherAddressStreet");
		   if(index!=-1)
		   {
		    if(ContactItem.OtherAddressStreet != null)
		    {
		     values.Add((string)alContactIndex.GetKey(index), ContactItem.OtherAddressStreet);
		    }
		    alContactIndex.RemoveAt(index);
		   }
    
		   index = alContactIndex.IndexOfValue("OtherAddressCity");
		   if(index!=-1)
		   {
		    if(ContactItem.OtherAddressCity != null)
		    {
		     values.Add((string)alContactIndex.GetKey(index), ContactItem.OtherAddressCity);
		    }
		    alContactIndex.RemoveAt(index);
		   }
    
		   index = alContactIndex.IndexOfValue("OtherAddressState");
		   if(index!=-1)
		   {
		    if(ContactItem.OtherAddressState != null)
		    {
		     values.Add((string)alContactIndex.GetKey(index), ContactItem.OtherAddressState);
		    }
		    alContactIndex.RemoveAt(index);
		   }
    
		   index = alContactIndex.IndexOfValue("OtherAddressPostalCode");
		   if(index!=-1)
		   {
		    if(ContactItem.OtherAddressPostalCode != null)
		    {
		     values.Add((string)alContactIndex.GetKey(index), ContactItem.OtherAddressPostalCode);
		    }
		    alContactIndex.RemoveAt(index);
		   }
    
		   index = alContactIndex.IndexOfValue("OtherAddressCountry");
		   if(index!=-1)
		   {
		    if(ContactItem.OtherAddressCountry != null)
		    {
		     values.Add((string)alContactIndex.GetKey(index), ContactItem.OtherAddressCountry);
		    }
		    alContactIndex.RemoveAt(index);
		   }

		   index = alContactIndex.IndexOfValue("Birthday");
		   if(index!=-1)
		   {
		    // DateTime.MinValue is treated as "no date", so an unset birthday adds no entry
		    // instead of a minimum date.
		    DateTime birthday = getOutlookDateAsDate(ContactItem.Birthday);
		    if(!birthday.Equals(DateTime.MinValue))
		    {
		     values.Add((string)alContactIndex.GetKey(index), convertToACTDateFormat(birthday)) ;
		    }
		    alContactIndex.RemoveAt(index);
		   }

		   index = alContactIndex.IndexOfValue("Anniversary");
		   if(index!=-1)
		   {
		    DateTime anniversary = getOutlookDateAsDate(ContactItem.Anniversary);
		    if(!anniversary.Equals(DateTime.MinValue))
		    {
		     values.Add((string)alContactIndex.GetKey(index), convertToACTDateFormat(anniversary)) ;
		    }
		    alContactIndex.RemoveAt(index);
		   }
    
		   index = alContactIndex.IndexOfValue("Account");
		   if(index!=-1)
		   {
		    if(ContactItem.Account != null)
		    {
		     values.Add((string)alContactIndex.GetKey(index), ContactItem.Account);
		    }
		    alContactIndex.RemoveAt(index);
		   }
    
		   index = alContactIndex.IndexOfValue("ManagerName");
		   if(index!=-1)
		   {
		    if(ContactItem.ManagerName != null)
		    {
		     values.Add((string)alContactIndex.GetKey(index), ContactItem.ManagerName);
		    }
		    alContactIndex.RemoveAt(index);
		   }
    
		   index = alContactIndex.IndexOfValue("GovernmentIdNumber");
		   if(index!=-1)
		   {
		    if(ContactItem.GovernmentIDNumber != null)
		    {
		     values.Add((string)alContactIndex.GetKey(index), ContactItem.GovernmentIDNumber) ;
		    }
		    alContactIndex.RemoveAt(index);
		   }
    
		   index = alContactIndex.IndexOfValue("Nickname");
		   if(index!=-1)
		   {
		    if(ContactItem.NickName != null)
		    {
		     values.Add((string)alContactIndex.GetKey(index), ContactItem.NickName);
		    }
		    alContactIndex.RemoveAt(index);
		   }
    
		   index = alContactIndex.IndexOfValue("WebPage");
		   if(index!=-1)
		   {
		    if(ContactItem.WebPage != null)
		    {
		     values.Add((string)alContactIndex.GetKey(index), ContactItem.WebPage);
		    }
		    alContactIndex.RemoveAt(index);
		   }
    
		   index = alContactIndex.IndexOfValue("Children");
		   if(index!=-1)
		   {
		    if(ContactItem.Children != null)
		    {
		     values.Add((string)alContactIndex.GetKey(index), ContactItem.Children);
		    }
		    alContactIndex.RemoveAt(index);
		   }

		   index = alContactIndex.IndexOfValue("OfficeLocation");
		   if(index!=-1)
		   {
		    if(ContactItem.OfficeLocation != null)
		    {
		     values.Add((string)alContactIndex.GetKey(index), ContactItem.OfficeLocation);
		    }
		    alContactIndex.RemoveAt(index);
		   }
    
		   index = alContactIndex.IndexOfValue("CustomerId");
		   if(index!=-1)
		   {
		    if(ContactItem.CustomerID != null)
		    {
		     values.Add((string)alContactIndex.GetKey(index), ContactItem.CustomerID);
		    }
		    alContactIndex.RemoveAt(index);
		   }    

		   index = alContactIndex.IndexOfValue("Spouse");
		   if(index!=-1)
		   {
		    if(ContactItem.Spouse != null)
		    {
		     values.Add((string)alContactIndex.GetKey(index), ContactItem.Spouse);
		    }
		    alContactIndex.RemoveAt(index);
		   }

		   string val = "";
		   string olName = "";
		   string ofName = "";
		   object outlookProperty = null;
		   // Generic pass over the unhandled entries: each Outlook name is read by name through
		   // SafeContact, and empty results are skipped. Keys already in the table are not
		   // overwritten, so the typed reads above win over this pass.
		   for(int i=0; i < alContactIndex.Count; i++)
		   {
		    olName = (string)alContactIndex.GetByIndex(i);
		    outlookProperty=getPropertyValue(SafeContact, olName);
		    val = Util.returnIfExists(outlookProperty);
		    if(!val.Equals(""))
		    {
		     ofName = (string)alContactIndex.GetKey(i);
		     if(!values.Contains(ofName))
		     {
		      values.Add(ofName,val);
		     }
		    }
		   }
		   return values;
		  }
		  catch(System.Exception inner) 
		  {
		   HHCOutlookItem.log.Warn("HHOOutlookContact - getValuesFromOutlook: " + inner.Message);
		   return values;
		  }
		 }

		 public override string EntryID
		 {
		  get
		  {
		   return ContactItem.EntryID;
		  }
		 }

		 public override string Categories
		 {
		  get
		  {
		   return ContactItem.Categories;
		  }
		  set
		  {
		   ContactItem.Categories = value;
		  }
		 }

		 /// <summary>
		 /// Sum of the string lengths of every mapped property, read by name through
		 /// getContactProperty; missing properties count as zero.
		 /// </summary>
		 public override int Size
		 {
		  get
		  {
		   int totalSize = 0;

		   for(int i=0; i < m_sortedFieldsMap.Count; i++)
		   {
		    totalSize += getContactProperty((string) m_sortedFieldsMap.GetByIndex(i)).Length;
		   }
		   return totalSize;
		  }
		 }

		 override public void deleteItem()
		 {
		  ContactItem.Delete();
		 }

		 /// <summary>
		 /// Order matters here: values are applied, then buffered phone numbers are written, then
		 /// FileAs is rebuilt from the names just set, and only then is the item saved. Any failure
		 /// is logged and rethrown as HHCException, so the item is not saved.
		 /// </summary>
		 public override void setValuesToOutlook(HHCMAPIFolder mf)
		 {
		  HHCOutlookItem.log.Debug("\tsetValuesToOutlook - Contact");
		  Hashtable values = SyncedFieldsValues;
		  HHCOutlookContact.HHOPhoneInfo phoneInfo = new HHCOutlookContact.HHOPhoneInfo();
		  try
		  {
		   // Bookkeeping keys produced by getValuesFromOutlook or the sync side, which are not
		   // written back to Outlook.
		   string[] exclusions = {"ID", "CTime", "ETime", "BBID", "Folder"};
		   for (int j=0; j < exclusions.Length; j++)
		   {
		    if(values.ContainsKey(exclusions[j]))
		    {
		     values.Remove(exclusions[j]);
		    }
		   }

		   string val;
		   IDictionaryEnumerator enumerator = values.GetEnumerator();
		   while(enumerator.MoveNext())
		   {
		    // Maps the sync name back to its Outlook property; keys with no mapping are only
		    // logged, using the add-in's resource text.
		    val = (string) m_sortedFieldsMap[enumerator.Key];
		    if(val != null)
		    {
			 HHCOutlookItem.log.Debug(string.Format("\t\tOutlookName:{0},UserName:{1}", val, enumerator.Key));
		     setContactProperty(val, enumerator.Key.ToString(), enumerator.Value.ToString(), phoneInfo);
		    }
		    else
		    {
		     HHCOutlookItem.log.Warn("\t\t" + string.Format(hho.getResourceString("exception.mapping.invalid"), enumerator.Key) );
		    }
		   }

		   savePhoneNumbers(phoneInfo);
		   fileAs();

		   ContactItem.Save();
		  }
		  catch(System.Exception inner)
		  {
		   HHCOutlookItem.log.Warn("\t\tError updateOutlook: " + inner.Message);
		   throw new HHCException(inner.Message);
		  }
		  finally 
		  {
		   phoneInfo = null;
		   HHCOutlookItem.log.Debug("\t/setValuesToOutlook - Contact");
		  }
		 }

		 override public Outlook.OlItemType ItemType
		 {
		  get { return Outlook.OlItemType.olContactItem; }
		 }

		 /// <summary>
		 /// Reads false for null categories. The setter returns early when the item is already in
		 /// the requested state; otherwise it rewrites the whole category string.
		 /// </summary>
		 public bool IsSyncable
		 {
		  get 
		  {
		   if(Categories==null)
		   {return false;}
		   return !(Categories.IndexOf("HHCSync") == -1); 
		  }
		  set 
		  {
		   bool bIsSyncable = IsSyncable;
		   if(!value && !bIsSyncable)
		   {return;}
		   if(value)
		   {
		    if(bIsSyncable)
		    {return;}
		   }
		    
		   string cats = Util.returnIfExists(Categories);
		   SortedList alCats = new SortedList();
		   string strChars = ",;";
		   char[] delimiters = strChars.ToCharArray();
		   // Splits on commas and semicolons and trims each token. Keying the SortedList by token
		   // removes duplicates and sorts the result, so "Work; HHCSync,Personal" set to false
		   // becomes "Personal,Work".
		   string[] tokens = cats.Split(delimiters);
		   for(int j=0; j<tokens.Length; j++)
		   {
		    if(tokens[j].Trim().Length > 0) alCats[tokens[j].Trim()] = tokens[j].Trim();
		   }

		   if(value)
		   {
		    if(alCats.ContainsKey("HHCSync"))
		    {return;}
		    alCats.Add("HHCSync", "HHCSync");
		   }

		   if(!value)
		   {
		    alCats.Remove("HHCSync");
		   }

		   // Rejoined with commas only, so semicolon separators in the original text are not
		   // preserved.
		   string delimiter = ",";
		   StringBuilder sb = new StringBuilder();
		   int size = alCats.Count;
		   for(int i=0; i< size; i++)
		   {
			sb.Append(alCats.GetKey(i));
			if(i < size - 1)
			{
			 sb.Append(delimiter);
			}
		   }
		   Categories = sb.ToString();
		  }
		 }

		 /// <summary>
		 /// Builds FileAs from the current name and company fields. With first "Ann", last "Lee"
		 /// and company "Acme", LAST_FIRST_COMPANY gives "Lee, Ann (Acme)". Null parts concatenate
		 /// as empty text, so a contact with only a company under LAST_FIRST gets ", ".
		 /// </summary>
		 private void fileAs()
		 {
		  try
		  {
		   int fileAsFormat = hho.AddinSettings.FileAsFormat;
		   string fileas;
		   
		   switch (fileAsFormat)
		   {
		    case FILE_AS_COMPANY:
			 fileas = Util.returnIfExists(ContactItem.CompanyName);
			 HHCOutlookItem.log.Debug("FileAs - Company:" + fileas);
		     break;
		    case FILE_AS_COMPANY_LAST_FIRST:
			 fileas = Util.returnIfExists(ContactItem.CompanyName
			  + " (" + ContactItem.LastName + ", " + ContactItem.FirstName + ")");
			 HHCOutlookItem.log.Debug("FileAs - CompanyLastFirst:" + fileas);
		     break;
		    case FILE_AS_FIRST_LAST:
			 fileas = Util.returnIfExists(ContactItem.FirstName
			  + " " + ContactItem.LastName);
			 HHCOutlookItem.log.Debug("FileAs - FirstLast:" + fileas);
		     break;
		    case FILE_AS_LAST_FIRST:
			 fileas = Util.returnIfExists(ContactItem.LastName
			  + ", " + ContactItem.FirstName);
			 HHCOutlookItem.log.Debug("FileAs - LastFirst:" + fileas);
		     break;
		    case FILE_AS_LAST_FIRST_COMPANY:
			 fileas = Util.returnIfExists(ContactItem.LastName + ", " + ContactItem.FirstName
			  + " (" + ContactItem.CompanyName + ")");
			 HHCOutlookItem.log.Debug("FileAs - LastFirstCompany:" + fileas);
		     break;
		    default:
			 fileas = Util.returnIfExists(ContactItem.LastName
			  + ", " + ContactItem.FirstName);
			 HHCOutlookItem.log.Debug("FileAs - Default(LastFirst):" + fileas);
		     break;
		   }
		   ContactItem.FileAs = fileas;
		  }
		  catch(System.Exception inner) 
		  {
		   // Failures are logged at debug level and swallowed, so the Save in setValuesToOutlook
		   // still runs with the previous FileAs.
		   HHCOutlookItem.log.Debug(inner.Message);
		  }
		 }

		 /// <summary>
		 /// Returns an empty string rather than null when the property has no value, which Size
		 /// relies on when it sums lengths.
		 /// </summary>
		 public string getContactProperty(string outlookName)
		 {
		  object outlookProperty = getPropertyValue(SafeContact, outlookName);
		  if(outlookProperty != null)
		  {
		   return outlookProperty.ToString();
		  }
		  return "";
		 }

	
		 /// <summary>
		 /// Routes one incoming value by Outlook property name. Name and company fields are set
		 /// directly; dates are parsed; phones and extensions are buffered in phoneInfo. Anything
		 /// else falls through to the generic by-name setter.
		 /// </summary>
		 private void setContactProperty(string olPropName, string actPropName, string propValue, 
									     HHCOutlookContact.HHOPhoneInfo phoneInfo)
		 {
		  if(olPropName.Equals("CompanyName"))
		  {
		   ContactItem.CompanyName = propValue;
		   return;
		  }
		  
		  if(olPropName.Equals("Department"))
		  {
		   ContactItem.Department= propValue;
		   return;
		  }

		  if(olPropName.Equals("FirstName"))
		  {
		   ContactItem.FirstName=propValue;
		   return;
		  }

		  if(olPropName.Equals("LastName"))
		  {
		   ContactItem.LastName=propValue;
		   return;
		  }
 
		  if(olPropName.Equals("JobTitle"))
		  {
		   ContactItem.JobTitle=propValue;
		   return;
		  }

		  // Buffered only when the sync name is exactly "Phone"; a different sync name mapped to
		  // the same Outlook property falls through and is written immediately by the generic
		  // setter, without the extension.
		  if(olPropName.Equals("BusinessTelephoneNumber") && actPropName.Equals("Phone"))
		  {
		   phoneInfo.setPhone(actPropName, olPropName, propValue);
		   return;
		  }

		  if(olPropName.Equals("Business2TelephoneNumber") && actPropName.Equals("Phone"))
		  {
		   phoneInfo.setPhone(actPropName, olPropName, propValue);
		   return;
		  }

			// Keyed on the Outlook-side name "Ext", so the map must pair the extension field with
			// an Outlook name of "Ext" for it to reach the buffer.
			if (olPropName.Equals("Ext"))
			{
				phoneInfo.HH_Ext = propValue;
				return;
			}

		  if(olPropName.Equals("Birthday"))
		  {
		   try
		   {
		    // A value that fails to parse leaves the existing Outlook birthday unchanged; the
		    // failure is logged only when warnings are enabled.
		    DateTime birthday = convertFromACTDateFormat(propValue);
		    ContactItem.Birthday = birthday;
		   }
		   catch (Exception ex)
		   {
			if(isLogWarn)
		    {HHCOutlookItem.log.Warn("Parsing birthday date failed. " + propValue + " " + ex.Message);}	
		   }
		   return;
		  }

		  if(olPropName.Equals("Anniversary"))
		  {
			try
			{
				DateTime anniversary = convertFromACTDateFormat(propValue);
				ContactItem.Anniversary = anniversary;
			}
		    catch (Exception ex)
		    {
			 if(isLogWarn)
		     {HHCOutlookItem.log.Warn("Parsing anniversary date failed. " + propValue + " " + ex.Message);}	
			}
			return;
	      }

		  setContactProperty(olPropName, propValue);
		  
		 }

		 /// <summary>
		 /// Generic write path: sets a property by name through SafeContact.
		 /// </summary>
		 public void setContactProperty(string propName, object propValue)
		 {
			 HHCOutlookItem.log.Debug("setContactProperty");
		  setPropertyValue(SafeContact, propName, propValue);
		 }

		 /// <summary>
		 /// Cuts at the last occurrence of the configured separator. With separator "x", "555-1234
		 /// x22" becomes "555-1234 " (the space before the separator is kept). Null or empty input
		 /// gives "", and text without the separator is returned unchanged.
		 /// </summary>
		 private string stripPhoneExtension(string phoneNo)
		 {
		  if(phoneNo==null || phoneNo.Length==0)
		  {return "";}

		  int extIdx = 0;
		  string extSeparator = Connect.HHCAddin.AddinSettings.ExtSeparator;
		  extIdx = phoneNo.LastIndexOf(extSeparator);
		  if(extIdx < 0)
		  {return phoneNo;}
		  return phoneNo.Substring(0,extIdx);
		 }

		/// <summary>
		/// Returns the text after the separator's first character. With separator "x", "555-1234
		/// x22" gives "22", which matches how createPhoneNo rebuilds "555-1234 x22". Returns ""
		/// when there is no separator.
		/// </summary>
		private string getPhoneExtension(string phoneNo)
		{
			if(phoneNo==null || phoneNo.Length==0)
			{return "";}

			int extIdx = 0;
			string extSeparator = Connect.HHCAddin.AddinSettings.ExtSeparator;
			extIdx = phoneNo.LastIndexOf(extSeparator);
			if(extIdx < 0)
			{return "";}
			return phoneNo.Substring(extIdx + 1);
		}

		 /// <summary>
		 /// Writes each buffered number through the generic setter under the Outlook name recorded
		 /// when it was buffered. A null number is skipped, so an extension with no base phone is
		 /// dropped. Errors are logged and not rethrown, so setValuesToOutlook goes on to fileAs
		 /// and Save.
		 /// </summary>
		 public void savePhoneNumbers(HHCOutlookContact.HHOPhoneInfo phoneInfo)
		 {
		  try
		  {
		   string phoneNo = phoneInfo.getPhone(); 
		   if(phoneNo != null)
		   {
			setContactProperty(phoneInfo.PhoneMapName, phoneNo);
		   }
		   phoneNo = phoneInfo.getAltPhone(); 
		   if(phoneNo != null)
		   {
			setContactProperty(phoneInfo.AltPhoneMapName, phoneNo);
		   }
		   phoneNo = phoneInfo.getAsstPhone(); 
		   if(phoneNo != null)
		   {
			setContactProperty(phoneInfo.AsstPhoneMapName, phoneNo);
		   }
		  }
		  catch(System.Exception inner) 
		  {
		   HHCOutlookItem.log.Warn(inner.Message);
		  }
		 }

		 /// <summary>
		 /// Per-call buffer holding up to three phone numbers and their extensions, so that a
		 /// number and its separately arriving extension can be joined before being written once.
		 /// </summary>
		 public class HHOPhoneInfo
		 {
		  private string m_Phone;
		  private string m_AltPhone;
		  private string m_AsstPhone;
		  public string HH_Ext;
		  public string HH_AltExt;
		  public string HH_AsstExt;
		  private string m_PhoneMapName;
		  private string m_AltPhoneMapName;
		  private string m_AsstPhoneMapName;
		  /// <summary>
		  /// Logger and separator are captured when the buffer is constructed, so a settings change
		  /// during one setValuesToOutlook call is not seen.
		  /// </summary>
		  private log4net.ILog log = Connect.logAddin;
		  private string extSeparator = Connect.HHCAddin.AddinSettings.ExtSeparator;

		  public HHOPhoneInfo() 
		  {
		   resetPhoneNumbers();
		  }

		  public void resetPhoneNumbers()
		  {
		   this.m_Phone = null;
		   this.m_AltPhone = null;
		   this.m_AsstPhone = null;
		   this.HH_Ext = null;
		   this.HH_AltExt = null;
		   this.HH_AsstExt = null;
		   this.m_PhoneMapName="";
		   this.m_AltPhoneMapName="";
		   this.m_AsstPhoneMapName="";
		  }

		  public string getPhone()
		  {
		   return createPhoneNo(m_Phone,HH_Ext);
		  }

		  /// <summary>
		  /// Stores the number only for the sync name "Phone"; any other name is just logged and
		  /// dropped.
		  /// </summary>
		  public void setPhone(string actPropName, string olPropName, string propValue)
		  {
		   if(actPropName.Equals("Phone"))
		   {
			this.m_Phone= propValue;
			this.m_PhoneMapName=olPropName;
		    return;
		   }
		   log.Warn(string.Format("\tMapped phone property {0} is not mapped in extension field.", actPropName));
		  }

		  public string getAltPhone()
		  {
		   return createPhoneNo(m_AltPhone,HH_AltExt);
		  }

		  public void setAltPhone(string hhPhone, string mapName)
		  {
		   this.m_AltPhone= hhPhone;
		   this.m_AltPhoneMapName=mapName;
		  }

		  public string getAsstPhone()
		  {
		   return createPhoneNo(m_AsstPhone,HH_AsstExt);
		  }

		  public void setAsstPhone(string hhPhone, string mapName)
		  {
		   this.m_AsstPhone= hhPhone;
		   this.m_AsstPhoneMapName=mapName;
		  }

		  /// <summary>
		  /// Joins phone and extension as phone + space + separator + ext. For example, "555-1234"
		  /// and "22" with separator "x" give "555-1234 x22". Leading plus signs are then stripped,
		  /// so "+44 20" becomes "44 20". Returns null when there is no phone, and "" if formatting
		  /// throws.
		  /// </summary>
		  private string createPhoneNo(string phone, string ext)
		  {
		   try
		   {
		    if(phone== null)
		    {return null;}
		    string fullNo;
		    if(ext==null)
		    {fullNo=phone;}else
		    {
		     fullNo=phone + " " + extSeparator + ext;
		    }
			// The check trims, but Substring removes the raw first character, so leading
			// whitespace before a "+" is removed one character per pass until the plus itself is
			// reached.
			while(fullNo.Trim().StartsWith("+"))
			{
				fullNo = fullNo.Substring(1);
			}
		    return fullNo;
		   }
		   catch (Exception ex)
		   {
		    log.Warn(string.Format("Error formating phone number: {0}. Exception is: {1}", phone, ex.Message));
		    return "";
		   }
		  }
		  
		  public string PhoneMapName{get { return m_PhoneMapName; }}
		  public string AltPhoneMapName{get { return m_AltPhoneMapName; }}
		  public string AsstPhoneMapName{get { return m_AsstPhoneMapName; }}
		    }
			
	}
}
