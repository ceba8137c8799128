// Stand-in host part (the Outlook program's message store): reads a mailbox file into the
// stand-in object model and writes it back, deterministically, so an unchanged mailbox is written
// back byte-identical.
//
// Format:
//   <Mailbox>
//     <Store Name="Personal Folders" EntryID="..." StoreID="...">
//       <Folder Name="Contacts" EntryID="..." DefaultMessageClass="IPM.Contact">
//         <Item Class="IPM.Contact" EntryID="..." CreationTime="2024-01-10T09:00:00" LastModificationTime="...">
//           <FirstName>Anna</FirstName>            one element per property set on the item (sorted by name);
//           ...                                    dates yyyy-MM-ddTHH:mm:ss[.fffffff] local time, enums by name
//           <Recurrence RecurrenceType="olRecursWeekly" Interval="1" DayOfWeekMask="8" DayOfMonth="0"
//                       MonthOfYear="0" Instance="0" Regenerate="False" PatternStartDate="..." PatternEndDate="...">
//             <Exception OriginalDate="..." Deleted="True" />
//             <Exception OriginalDate="..." Deleted="False"> properties of the changed occurrence </Exception>
//           </Recurrence>
//         </Item>
//         <Folder ...> subfolders </Folder>
//       </Folder>
//     </Store>
//   </Mailbox>
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml;
using Microsoft.Office.Interop.Outlook;
using Exception = Microsoft.Office.Interop.Outlook.Exception;

namespace OutlookHost
{
    /// <summary>Loads and saves a mailbox file</summary>
    public static class Mailbox
    {
        private const string DateFormat = "yyyy-MM-ddTHH:mm:ss.FFFFFFF";

        #region Load

        /// <summary>An application whose session holds the stores, folders and items of the file</summary>
        public static Application Load(string path)
        {
            XmlDocument doc = new XmlDocument();
            doc.PreserveWhitespace = true;
            doc.Load(path);
            Application application = new Application();
            foreach (XmlElement storeNode in Children(doc.DocumentElement, "Store"))
            {
                MAPIFolder store = application.Session.Folders.Add(storeNode.GetAttribute("Name"));
                if (storeNode.HasAttribute("EntryID"))
                {
                    store.EntryID = storeNode.GetAttribute("EntryID");
                }
                if (storeNode.HasAttribute("StoreID"))
                {
                    store.StoreID = storeNode.GetAttribute("StoreID");
                }
                LoadFolderContent(store, storeNode);
            }
            return application;
        }

        private static void LoadFolderContent(MAPIFolder folder, XmlElement node)
        {
            foreach (XmlElement child in Children(node, null))
            {
                if (child.Name == "Folder")
                {
                    MAPIFolder sub = folder.Folders.Add(child.GetAttribute("Name"), child.GetAttribute("DefaultMessageClass"));
                    if (child.HasAttribute("EntryID"))
                    {
                        sub.EntryID = child.GetAttribute("EntryID");
                    }
                    LoadFolderContent(sub, child);
                }
                else if (child.Name == "Item")
                {
                    folder.ItemList.Add(LoadItem(folder, child));
                }
            }
        }

        private static OutlookItem LoadItem(MAPIFolder folder, XmlElement node)
        {
            OutlookItem item = folder.CreateItem(node.GetAttribute("Class"));
            item.SetStored(node.GetAttribute("EntryID"),
                ParseDate(node.GetAttribute("CreationTime")), ParseDate(node.GetAttribute("LastModificationTime")));
            XmlElement recurrence = null;
            foreach (XmlElement child in Children(node, null))
            {
                if (child.Name == "Recurrence")
                {
                    recurrence = child;
                }
                else
                {
                    item.Values[child.Name] = ParseValue(item, child);
                }
            }
            if (recurrence != null)
            {
                LoadRecurrence(item, recurrence);
            }
            return item;
        }

        private static void LoadRecurrence(OutlookItem item, XmlElement node)
        {
            RecurrencePattern pattern = item is AppointmentItem
                ? ((AppointmentItem)item).GetRecurrencePattern() : ((TaskItem)item).GetRecurrencePattern();
            pattern.RecurrenceType = (OlRecurrenceType)Enum.Parse(typeof(OlRecurrenceType), node.GetAttribute("RecurrenceType"));
            pattern.Interval = int.Parse(node.GetAttribute("Interval"), CultureInfo.InvariantCulture);
            pattern.DayOfWeekMask = (OlDaysOfWeek)int.Parse(node.GetAttribute("DayOfWeekMask"), CultureInfo.InvariantCulture);
            pattern.DayOfMonth = int.Parse(node.GetAttribute("DayOfMonth"), CultureInfo.InvariantCulture);
            pattern.MonthOfYear = int.Parse(node.GetAttribute("MonthOfYear"), CultureInfo.InvariantCulture);
            pattern.Instance = int.Parse(node.GetAttribute("Instance"), CultureInfo.InvariantCulture);
            pattern.Regenerate = bool.Parse(node.GetAttribute("Regenerate"));
            pattern.PatternStartDate = ParseDate(node.GetAttribute("PatternStartDate"));
            pattern.PatternEndDate = ParseDate(node.GetAttribute("PatternEndDate"));
            foreach (XmlElement child in Children(node, "Exception"))
            {
                DateTime originalDate = ParseDate(child.GetAttribute("OriginalDate"));
                AppointmentItem occurrence = null;
                bool deleted = bool.Parse(child.GetAttribute("Deleted"));
                if (!deleted)
                {
                    occurrence = ((AppointmentItem)item).CreateOccurrence(originalDate);
                    occurrence.Values.Clear();
                    foreach (XmlElement property in Children(child, null))
                    {
                        occurrence.Values[property.Name] = ParseValue(occurrence, property);
                    }
                }
                pattern.InsertException(new Exception(originalDate, deleted, occurrence));
            }
        }

        /// <summary>The element's text in the type of the item's property of that name</summary>
        private static object ParseValue(OutlookItem item, XmlElement node)
        {
            string text = node.InnerText;
            PropertyInfo property = item.GetType().GetProperty(node.Name, BindingFlags.Public | BindingFlags.Instance);
            Type type = property != null ? property.PropertyType : typeof(string);
            if (type == typeof(DateTime))
            {
                return ParseDate(text);
            }
            if (type.IsEnum)
            {
                return Enum.Parse(type, text);
            }
            if (type == typeof(string))
            {
                return text;
            }
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        private static DateTime ParseDate(string text)
        {
            return DateTime.ParseExact(text, DateFormat, CultureInfo.InvariantCulture);
        }

        private static IEnumerable<XmlElement> Children(XmlNode node, string name)
        {
            foreach (XmlNode child in node.ChildNodes)
            {
                if (child is XmlElement && (name == null || child.Name == name))
                {
                    yield return (XmlElement)child;
                }
            }
        }

        #endregion

        #region Save

        /// <summary>Writes the application's stores, folders and items to the file</summary>
        public static void Save(Application application, string path)
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.IndentChars = "  ";
            settings.NewLineChars = "\n";
            settings.NewLineHandling = NewLineHandling.Entitize;
            settings.Encoding = new UTF8Encoding(false);
            string temp = path + ".tmp";
            using (XmlWriter writer = XmlWriter.Create(temp, settings))
            {
                writer.WriteStartDocument();
                writer.WriteComment(" Mailbox of the stand-in Outlook host (stubs/OutlookHost): stores, folders, items. ");
                writer.WriteStartElement("Mailbox");
                foreach (MAPIFolder store in application.Session.Folders)
                {
                    writer.WriteStartElement("Store");
                    writer.WriteAttributeString("Name", store.Name);
                    writer.WriteAttributeString("EntryID", store.EntryID);
                    writer.WriteAttributeString("StoreID", store.StoreID);
                    WriteFolderContent(writer, store);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
                writer.WriteEndDocument();
            }
            File.AppendAllText(temp, "\n");
            if (File.Exists(path))
            {
                File.Delete(path);
            }
            File.Move(temp, path);
        }

        private static void WriteFolderContent(XmlWriter writer, MAPIFolder folder)
        {
            foreach (OutlookItem item in folder.ItemList.ToArray())
            {
                writer.WriteStartElement("Item");
                writer.WriteAttributeString("Class", item.MessageClass);
                writer.WriteAttributeString("EntryID", item.EntryID);
                writer.WriteAttributeString("CreationTime", FormatDate(item.CreationTime));
                writer.WriteAttributeString("LastModificationTime", FormatDate(item.LastModificationTime));
                WriteValues(writer, item);
                RecurrencePattern pattern = null;
                if (item is AppointmentItem && ((AppointmentItem)item).IsRecurring)
                {
                    pattern = ((AppointmentItem)item).GetRecurrencePattern();
                }
                else if (item is TaskItem && ((TaskItem)item).IsRecurring)
                {
                    pattern = ((TaskItem)item).GetRecurrencePattern();
                }
                if (pattern != null)
                {
                    WriteRecurrence(writer, pattern);
                }
                writer.WriteEndElement();
            }
            foreach (MAPIFolder sub in folder.Folders)
            {
                writer.WriteStartElement("Folder");
                writer.WriteAttributeString("Name", sub.Name);
                writer.WriteAttributeString("EntryID", sub.EntryID);
                writer.WriteAttributeString("DefaultMessageClass", sub.DefaultMessageClass);
                WriteFolderContent(writer, sub);
                writer.WriteEndElement();
            }
        }

        private static void WriteRecurrence(XmlWriter writer, RecurrencePattern pattern)
        {
            writer.WriteStartElement("Recurrence");
            writer.WriteAttributeString("RecurrenceType", pattern.RecurrenceType.ToString());
            writer.WriteAttributeString("Interval", pattern.Interval.ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString("DayOfWeekMask", ((int)pattern.DayOfWeekMask).ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString("DayOfMonth", pattern.DayOfMonth.ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString("MonthOfYear", pattern.MonthOfYear.ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString("Instance", pattern.Instance.ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString("Regenerate", pattern.Regenerate.ToString());
            writer.WriteAttributeString("PatternStartDate", FormatDate(pattern.PatternStartDate));
            writer.WriteAttributeString("PatternEndDate", FormatDate(pattern.PatternEndDate));
            foreach (Exception exception in pattern.Exceptions)
            {
                writer.WriteStartElement("Exception");
                writer.WriteAttributeString("OriginalDate", FormatDate(exception.OriginalDate));
                writer.WriteAttributeString("Deleted", exception.Deleted.ToString());
                if (!exception.Deleted)
                {
                    WriteValues(writer, exception.AppointmentItem);
                }
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        private static void WriteValues(XmlWriter writer, OutlookItem item)
        {
            foreach (KeyValuePair<string, object> pair in new List<KeyValuePair<string, object>>(item.Values))
            {
                writer.WriteElementString(pair.Key, FormatValue(pair.Value));
            }
        }

        private static string FormatValue(object value)
        {
            if (value is DateTime)
            {
                return FormatDate((DateTime)value);
            }
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        private static string FormatDate(DateTime date)
        {
            return date.ToString(DateFormat, CultureInfo.InvariantCulture);
        }

        #endregion
    }
}
