/*
 * Saves and loads the whole PanelFirmwareUpdate collection as a single XML document with
 * XmlSerializer.
 */
using System;
using System.Xml.Serialization;
using System.Collections.ObjectModel;
using System.IO;
namespace ValvaVan
{
    /// <summary>
    /// Fixes the root element name so that files written by WriteToFile can be read back by
    /// ReadFromFile.
    /// </summary>
    [XmlRoot("PanelFirmwareUpdates")]
    public class PanelFirmwareUpdates : ObservableCollection<PanelFirmwareUpdate>
    {
        public void WriteToFile(String file)
        {
            var xmlSerializer = new XmlSerializer(typeof(PanelFirmwareUpdates));
            // Opening a StreamWriter on a path replaces any earlier file there.
            using (StreamWriter writer = new StreamWriter(file))
            {
                xmlSerializer.Serialize(writer, this);
            }
        }
        public static PanelFirmwareUpdates ReadFromFile(String  file)
        {
            var xmlSerializer = new XmlSerializer(typeof(PanelFirmwareUpdates));
            using (StreamReader reader = new StreamReader(file))
            {
                return xmlSerializer.Deserialize(reader) as PanelFirmwareUpdates;
            }
        }
    }
}
