// Stand-in for the Redemption library (namespace Redemption) under the add-in's own ProgIDs:
// MAPIUtils, MAPITable over an Outlook Items collection, and the "safe" contact, appointment and
// task items, which read and write the Outlook item they wrap.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Outlook;

namespace Redemption
{
    /// <summary>MAPI helpers</summary>
    [ComVisible(true), ProgId("IXREFENRedemption.J2XMAPIUtils")]
    public class MAPIUtils
    {
        public MAPIUtils()
        {
        }

        /// <summary>Whether both entry IDs name the same item; false for an empty one</summary>
        public bool CompareIDs(string ID1, string ID2)
        {
            if (ID1 == null || ID2 == null || ID1.Length == 0 || ID2.Length == 0)
            {
                return false;
            }
            return string.Equals(ID1, ID2, StringComparison.OrdinalIgnoreCase);
        }

        public void Cleanup()
        {
        }
    }

    /// <summary>
    /// A table over an Items collection: one row per item, the cells the property tags in Columns
    /// name, in that order.
    /// </summary>
    [ComVisible(true), ProgId("IXREFENRedemption.J2XMAPITable")]
    public class MAPITable
    {
        private List<object> m_rows = new List<object>();
        private object m_item;
        private int[] m_columns = new int[0];
        private int m_position;

        public MAPITable()
        {
        }

        /// <summary>The Outlook Items (or MAPIFolder) the table reads</summary>
        public object Item
        {
            get { return m_item; }
            set
            {
                m_item = value;
                m_rows = new List<object>();
                IEnumerable items = value is MAPIFolder ? ((MAPIFolder)value).Items : value as IEnumerable;
                if (items != null)
                {
                    foreach (object item in items)
                    {
                        m_rows.Add(item);
                    }
                }
                m_position = 0;
            }
        }

        /// <summary>The property tags of the row cells (object[] of int)</summary>
        public object Columns
        {
            get
            {
                object[] columns = new object[m_columns.Length];
                for (int i = 0; i < m_columns.Length; i++)
                {
                    columns[i] = m_columns[i];
                }
                return columns;
            }
            set
            {
                List<int> columns = new List<int>();
                foreach (object tag in (IEnumerable)value)
                {
                    columns.Add(Convert.ToInt32(tag, CultureInfo.InvariantCulture));
                }
                m_columns = columns.ToArray();
            }
        }

        public int RowCount { get { return m_rows.Count; } }

        public void GoToFirst()
        {
            m_position = 0;
        }

        public void GoToLast()
        {
            m_position = Math.Max(0, m_rows.Count - 1);
        }

        /// <summary>The next row as object[] in Columns order, null after the last one</summary>
        public object GetRow()
        {
            if (m_position >= m_rows.Count)
            {
                return null;
            }
            object item = m_rows[m_position++];
            object[] row = new object[m_columns.Length];
            for (int i = 0; i < m_columns.Length; i++)
            {
                row[i] = PropTags.GetCell(item, m_columns[i]);
            }
            return row;
        }
    }

    /// <summary>Property tags and named properties mapped onto the Outlook items' properties</summary>
    internal static class PropTags
    {
        private const int PT_SHORT = 0x0002, PT_LONG = 0x0003, PT_DOUBLE = 0x0005, PT_BOOLEAN = 0x000B,
            PT_STRING8 = 0x001E, PT_UNICODE = 0x001F, PT_SYSTIME = 0x0040, PT_BINARY = 0x0102,
            PT_MV_STRING8 = 0x101E, PT_MV_UNICODE = 0x101F;

        private const string PS_PUBLIC_STRINGS = "{00020329-0000-0000-C000-000000000046}";
        private const string PSETID_Appointment = "{00062002-0000-0000-C000-000000000046}";
        private const string PSETID_Task = "{00062003-0000-0000-C000-000000000046}";
        private const string PSETID_Address = "{00062004-0000-0000-C000-000000000046}";

        /// <summary>Fixed property ids (below 0x8000) → item property</summary>
        private static readonly Dictionary<int, string> s_fixed = new Dictionary<int, string>
        {
            { 0x0FFF, "EntryID" },              // PR_ENTRYID
            { 0x6670, "EntryID" },              // PR_LONGTERM_ENTRYID_FROM_TABLE
            { 0x3007, "CreationTime" },         // PR_CREATION_TIME
            { 0x3008, "LastModificationTime" }, // PR_LAST_MODIFICATION_TIME
            { 0x001A, "MessageClass" },         // PR_MESSAGE_CLASS
            { 0x0037, "Subject" },              // PR_SUBJECT
            { 0x1000, "Body" },                 // PR_BODY
            { 0x0E08, "Size" },                 // PR_MESSAGE_SIZE
            { 0x0036, "Sensitivity" },          // PR_SENSITIVITY
            { 0x0017, "Importance" },           // PR_IMPORTANCE
            { 0x3001, "FullName" },             // PR_DISPLAY_NAME
            { 0x3A05, "Suffix" },               // PR_GENERATION
            { 0x3A06, "FirstName" },            // PR_GIVEN_NAME
            { 0x3A08, "BusinessTelephoneNumber" },
            { 0x3A09, "HomeTelephoneNumber" },
            { 0x3A11, "LastName" },             // PR_SURNAME
            { 0x3A16, "CompanyName" },
            { 0x3A17, "JobTitle" },             // PR_TITLE
            { 0x3A18, "Department" },           // PR_DEPARTMENT_NAME
            { 0x3A19, "OfficeLocation" },
            { 0x3A1B, "Business2TelephoneNumber" },
            { 0x3A1C, "MobileTelephoneNumber" },
            { 0x3A24, "BusinessFaxNumber" },
            { 0x3A44, "MiddleName" },
            { 0x3A45, "Title" },                // PR_DISPLAY_NAME_PREFIX
            { 0x3A4F, "NickName" },
        };

        /// <summary>Named properties the stand-in knows: (set GUID, name or id) → item property</summary>
        private static readonly string[,] s_known = new string[,]
        {
            { PS_PUBLIC_STRINGS, "Keywords", "Categories" },
            { PSETID_Address, "0x8083", "Email1Address" },
            { PSETID_Address, "0x8093", "Email2Address" },
            { PSETID_Address, "0x80A3", "Email3Address" },
            { PSETID_Address, "0x8062", "IMAddress" },
            { PSETID_Appointment, "0x8208", "Location" },
            { PSETID_Appointment, "0x820D", "Start" },
            { PSETID_Appointment, "0x820E", "End" },
            { PSETID_Appointment, "0x8213", "Duration" },
            { PSETID_Appointment, "0x8215", "AllDayEvent" },
            { PSETID_Appointment, "0x8205", "BusyStatus" },
            { PSETID_Appointment, "0x8223", "IsRecurring" },
            { PSETID_Task, "0x8101", "Status" },
            { PSETID_Task, "0x8102", "PercentComplete" },
            { PSETID_Task, "0x8104", "StartDate" },
            { PSETID_Task, "0x8105", "DueDate" },
            { PSETID_Task, "0x810F", "DateCompleted" },
            { PSETID_Task, "0x811C", "Complete" },
        };

        private const int FirstNamedID = 0x8501;
        private static readonly List<string> s_namedKeys = new List<string>();
        private static readonly Dictionary<int, string> s_named = new Dictionary<int, string>();

        static PropTags()
        {
            for (int i = 0; i < s_known.GetLength(0); i++)
            {
                Register(Key(s_known[i, 0], s_known[i, 1]), s_known[i, 2]);
            }
        }

        private static string Key(string guid, string name)
        {
            return guid.ToUpperInvariant() + "/" + name.ToUpperInvariant();
        }

        private static int Register(string key, string property)
        {
            int id = FirstNamedID + s_namedKeys.Count;
            s_namedKeys.Add(key);
            s_named[id] = property;
            return id;
        }

        /// <summary>The tag (type bits 0) of a named property; the same pair gives the same tag</summary>
        internal static int GetIDsFromNames(string guid, object nameOrId)
        {
            string name = nameOrId is string ? (string)nameOrId
                : "0x" + Convert.ToInt32(nameOrId, CultureInfo.InvariantCulture).ToString("X4", CultureInfo.InvariantCulture);
            lock (s_namedKeys)
            {
                string key = Key(guid, name);
                int index = s_namedKeys.IndexOf(key);
                int id = index >= 0 ? FirstNamedID + index : Register(key, null);
                return unchecked((int)((uint)id << 16));
            }
        }

        /// <summary>The cell of one item for one tag, typed by the tag; null when absent (an absent date: the error code)</summary>
        internal static object GetCell(object item, int tag)
        {
            int id = (int)((uint)tag >> 16);
            int type = tag & 0xFFFF;
            string property;
            if (id >= 0x8000)
            {
                lock (s_namedKeys)
                {
                    s_named.TryGetValue(id, out property);
                }
            }
            else
            {
                s_fixed.TryGetValue(id, out property);
            }
            if (property == null)
            {
                return null;
            }
            PropertyInfo info = item.GetType().GetProperty(property, BindingFlags.Public | BindingFlags.Instance);
            if (info == null)
            {
                return null;
            }
            object value = info.GetValue(item, null);
            if (value == null)
            {
                return null;
            }
            switch (type)
            {
                case PT_BINARY:
                    return HexToBytes(Convert.ToString(value, CultureInfo.InvariantCulture));
                case PT_SYSTIME:
                    if (!(value is DateTime) || ((DateTime)value).Year >= 4500)
                    {
                        return unchecked((int)0x8004010F); // no date: MAPI's error cell, MAPI_E_NOT_FOUND
                    }
                    return ((DateTime)value).ToUniversalTime();
                case PT_STRING8:
                case PT_UNICODE:
                    {
                        string text = value is DateTime ? ((DateTime)value).ToString(CultureInfo.InvariantCulture) : Convert.ToString(value, CultureInfo.InvariantCulture);
                        return text.Length == 0 ? null : text;
                    }
                case PT_MV_STRING8:
                case PT_MV_UNICODE:
                    {
                        List<string> parts = new List<string>();
                        foreach (string part in Convert.ToString(value, CultureInfo.InvariantCulture).Split(',', ';'))
                        {
                            if (part.Trim().Length > 0)
                            {
                                parts.Add(part.Trim());
                            }
                        }
                        return parts.Count == 0 ? null : parts.ToArray();
                    }
                case PT_BOOLEAN:
                    return Convert.ToBoolean(value, CultureInfo.InvariantCulture);
                case PT_LONG:
                    return Convert.ToInt32(value, CultureInfo.InvariantCulture);
                case PT_SHORT:
                    return Convert.ToInt16(value, CultureInfo.InvariantCulture);
                case PT_DOUBLE:
                    return Convert.ToDouble(value, CultureInfo.InvariantCulture);
            }
            return null;
        }

        private static byte[] HexToBytes(string hex)
        {
            if (hex.Length == 0 || hex.Length % 2 != 0)
            {
                return hex.Length == 0 ? null : new byte[0];
            }
            byte[] bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] = byte.Parse(hex.Substring(2 * i, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            }
            return bytes;
        }
    }

    /// <summary>
    /// A contact read and written without Outlook's security prompts: after Item is set, every
    /// ContactItem property (get and set, also late-bound) reaches the wrapped contact.
    /// </summary>
    [ComVisible(true), ProgId("IXREFENRedemption.IXREFENSafeContactItem")]
    public class SafeContactItem : ContactItem
    {
        private object m_item;

        public SafeContactItem()
        {
        }

        /// <summary>The Outlook ContactItem this safe item wraps</summary>
        public object Item
        {
            get { return m_item; }
            set { m_item = value; ShareStateOf((OutlookItem)value); }
        }

        public int GetIDsFromNames(string guid, object nameOrId)
        {
            return PropTags.GetIDsFromNames(guid, nameOrId);
        }
    }

    /// <summary>An appointment read and written without security prompts (Body among others)</summary>
    [ComVisible(true), ProgId("IXREFENRedemption.IXREFENSafeAppointmentItem")]
    public class SafeAppointmentItem : AppointmentItem
    {
        private object m_item;

        public SafeAppointmentItem()
        {
        }

        /// <summary>The Outlook AppointmentItem this safe item wraps</summary>
        public object Item
        {
            get { return m_item; }
            set { m_item = value; ShareStateOf((OutlookItem)value); }
        }

        public int GetIDsFromNames(string guid, object nameOrId)
        {
            return PropTags.GetIDsFromNames(guid, nameOrId);
        }
    }

    /// <summary>A task read and written without security prompts (Body among others)</summary>
    [ComVisible(true), ProgId("IXREFENRedemption.IXREFENSafeTaskItem")]
    public class SafeTaskItem : TaskItem
    {
        private object m_item;

        public SafeTaskItem()
        {
        }

        /// <summary>The Outlook TaskItem this safe item wraps</summary>
        public object Item
        {
            get { return m_item; }
            set { m_item = value; ShareStateOf((OutlookItem)value); }
        }

        public int GetIDsFromNames(string guid, object nameOrId)
        {
            return PropTags.GetIDsFromNames(guid, nameOrId);
        }
    }
}
