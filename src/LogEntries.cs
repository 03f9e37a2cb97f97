/*
 * Saves and loads the whole LogEntry collection as one XML document with XmlSerializer.
 */
using System;
using System.Xml.Serialization;
using System.Collections.ObjectModel;
using System.IO;
namespace ValvaVan
{
    /// <summary>
    /// The root name is fixed here so that WriteToFile and ReadFromFile agree on the element.
    /// </summary>
    [XmlRoot("LogEntries")]
    public class LogEntries : ObservableCollection<LogEntry>
    {
        public void WriteToFile(String file)
        {
            var xmlSerializer = new XmlSerializer(typeof(LogEntries));
            // StreamWriter on a path overwrites any existing file rather than appending to it.
            using (StreamWriter writer = new StreamWriter(file))
            {
                xmlSerializer.Serialize(writer, this);
            }
        }
        public static LogEntries ReadFromFile(String file)
        {
            var xmlSerializer = new XmlSerializer(typeof(LogEntries));
            using (StreamReader reader = new StreamReader(file))
            {
                return xmlSerializer.Deserialize(reader) as LogEntries;
            }
        }
    }
}
