/*
 * Saves and loads a list of firmware update jobs as XML through XmlSerializer, and declares an
 * observable collection type for those jobs.
 */
using System.Collections.ObjectModel;
using System.IO;
using System.Net.Sockets;
using System.Windows;
using System.Xml.Serialization;

namespace ValvaVan
{
    public class FirmwareJobFileUtils
    {
        public static void WriteToFile(ObservableCollection<FirmwareUpdateJob> jobs, string file) {
            XmlSerializer xs = new XmlSerializer(typeof(ObservableCollection<FirmwareUpdateJob>));
            // StreamWriter replaces any existing file contents with the serialized list.
            using (StreamWriter wr = new StreamWriter(file)) {
                xs.Serialize(wr, jobs);
            }
        }

        public static ObservableCollection<FirmwareUpdateJob> ReadFromFile(string file) {
            ObservableCollection<FirmwareUpdateJob> jobs = null;
            XmlSerializer xs = new XmlSerializer(typeof(ObservableCollection<FirmwareUpdateJob>));
            using (StreamReader rd = new StreamReader(file)) {
                // The as cast yields null if the XML deserializes to some other type; malformed
                // XML throws instead.
                jobs = xs.Deserialize(rd) as ObservableCollection<FirmwareUpdateJob>;
            }
            return jobs;
        }

    }
    public class FirmwareUpdateJobs : ObservableCollection<FirmwareUpdateJob>
    {
        public FirmwareUpdateJobs()
          : base() {
        }
    }

}
