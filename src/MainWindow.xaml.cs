/*
 * Reads a compressed firmware image into an app_h_file struct through PanelFlashReader, shows the
 * image's model, version, date and time, and talks to a panel over TFTP through TFTPClient. The
 * window is its own DataContext, so the XAML binds to its public string properties. None of the
 * setters raise change events, so each step calls NotifyPropertyChanged by hand after assigning a
 * value. The update path runs in a fixed order: read the file, ask the panel for its version,
 * check model and version, and log in with a specially named TFTP Get. It then puts an erase
 * command file, the firmware file and a restart command file. Failures end an operation with a
 * message box showing the exception text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Shapes;
using PFPConfig;
using System.Threading;
using ValvaVan.Properties;

namespace ValvaVan
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window , INotifyPropertyChanged 
    {
		// Declare the event    
		public event PropertyChangedEventHandler PropertyChanged;
		// Create the OnPropertyChanged method to raise the event    
		public void NotifyPropertyChanged(String info)    
		{        
            // Raises PropertyChanged for the named property. Bindings refresh only when this is
            // called, because none of the properties below raise it themselves.
            if (PropertyChanged != null)        
            {            
                PropertyChanged(this, new PropertyChangedEventArgs(info));        
            }    
        }
		/// <summary>
		/// Holds the firmware file path. It is set at load and by Browse, and read by Load and
		/// Update. The setter raises no event, so each caller that changes it must notify
		/// "Filename" itself.
		/// </summary>
		private string filename;
        public string Filename
        {
            get { return filename; }
            set { filename = value; }       
        }
        /// <summary>
        /// The model, version, date and time come from the firmware header. The model is the part
        /// of app_name before the first space and the version is the second word, so "X V1.23"
        /// gives model "X" and version "V1.23".
        /// </summary>
        public string FirmwareModel { get; set; }

        public string FirmwareVersion { get; set; }

        public string FirmwareDate { get; set; }

        public string FirmwareTime { get; set; }

        /// <summary>
        /// Host name passed to every TFTPClient this window creates.
        /// </summary>
        public string URI { get; set; }
        
        /// <summary>
        /// UserName and Password are joined into the file name requested from the panel as the
        /// login step of an update.
        /// </summary>
        public string UserName { get; set; }

        public string Password { get; set; }

        /// <summary>
        /// These Status strings report the progress of Connect and Update in the window. Each is
        /// assigned and then announced with NotifyPropertyChanged.
        /// </summary>
        public string StatusPanelModel { get; set; }

        public string StatusPanelVersion{ get; set; }

        public string StatusConnectionResponse { get; set; }

        public string StatusUpdateFirmware { get; set; }

        public string StatusRestartingPanel { get; set; }

        public MainWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns the object's type name, followed by one "Name = value" line per property. Simple
        /// types are read and quoted, so an int 5 gives Count = "5". A null value gives null. Any
        /// other type is not read and gives object= plus its type name.
        /// </summary>
        private static IList<string> DumpProperties(object the_object, PropertyInfo[] properties)
        {
            List<string> property_list = new List<string>();

            // Add the object type line.
            property_list.Add(the_object.GetType().Name);

            // Add each property and its value.
            foreach (PropertyInfo prop in properties)
            {
                Type t = prop.PropertyType;

                // If the property's type is a basic type,
                // add the property and value to the list.
                string property_value;
                if ((t == typeof(int)) || (t == typeof(string)) ||
                    (t == typeof(bool)) || (t == typeof(float)) ||
                    (t == typeof(double)) || (t == typeof(uint)) ||
                    (t == typeof(ulong)) || (t == typeof(uint))||
                    (t == typeof(ushort)) || (t == typeof(DateTime)))
                {
                    var val = prop.GetValue(the_object, null);
                    if (val == null)
                    {
                        property_value = "null";
                    }
                    else 
                    {
                        property_value = string.Format("\"{0}\"", val.ToString());
                    }
                }
                else
                {
                    // This isn't a property we can display.
                    property_value = "object=" + t.ToString();
                }

                string s = string.Format("{0} = {1}",
                    prop.Name, property_value);
                property_list.Add(s);
            }

            return property_list;
        }

        /// <summary>
        /// Reads the fixed firmware path into an app_h_file and walks its fields and its header's
        /// fields. It then creates a TFTPClient for the panel host. Any failure is shown in a
        /// message box.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (MemoryStream ms = new MemoryStream(File.ReadAllBytes("C:\\src\\Fenrevel\\sm_panel.lzs")))
                {
                    app_h_file firmware = (app_h_file)PanelFlashReader.ReadStruct(ms, typeof(app_h_file));
                    
                    foreach (FieldInfo fi in firmware.GetType().GetFields())
                    {
                    }
                    foreach (FieldInfo fi in firmware.compressed_header.GetType().GetFields())
                    {
                    }
                
                }
                TFTPClient t = new TFTPClient("192.168.0.197");
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Sets the default path and host before making the window its own DataContext. This lets
        /// the first binding pass read these values without needing change notifications.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.Filename = "C:\\src\\Fenrevel\\sm_panel.lzs";
            URI = "192.168.0.197";            
            this.DataContext=this;
        }

        /// <summary>
        /// Clears the four firmware fields, then reads the file and splits the header's app_name at
        /// spaces. Word 0 becomes the model and word 1 the version. If app_name has no space, index
        /// 1 throws after the model is set, so the version, date and time stay empty and the
        /// message is shown.
        /// </summary>
        private void LoadFirmwareFile()
        {
            this.FirmwareModel="";
            this.FirmwareVersion="";
            this.FirmwareDate="";
            this.FirmwareTime = "";

            try
            {
                using (MemoryStream ms = new MemoryStream(File.ReadAllBytes(Filename)))
                {
                    app_h_file firmware = (app_h_file)PanelFlashReader.ReadStruct(ms, typeof(app_h_file));
                    this.FirmwareModel = firmware.compressed_header.app_name.Split(' ')[0];
                    this.FirmwareVersion = firmware.compressed_header.app_name.Split(' ')[1];
                    this.FirmwareDate = firmware.compressed_header.date;
                    this.FirmwareTime = firmware.compressed_header.time;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            
            // Raised after the try block, so the display updates on both success and failure.
            NotifyPropertyChanged("FirmwareModel");
            NotifyPropertyChanged("FirmwareVersion");
            NotifyPropertyChanged("FirmwareDate");
            NotifyPropertyChanged("FirmwareTime");
    }

    private void Button_Load_Click(object sender, RoutedEventArgs e)
        {
            LoadFirmwareFile();
        }

        /// <summary>
        /// Only a confirmed choice changes Filename. Cancelling the dialog keeps the old path.
        /// </summary>
        private void Button_Browse_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
            dialog.Filter = "Firmware files (*.lzs)|*.lzs";
            if (dialog.ShowDialog() == true)
            {
                Filename = dialog.FileName;
                NotifyPropertyChanged("Filename");
            }
        }


        /// <summary>
        /// Fetches a file from the panel over TFTP in octet mode and saves it as ver.txt in the
        /// current directory. It then hands the file's text to PanelVersionInfo.ParseFromString.
        /// Errors are not caught here, so they reach the caller's handler.
        /// </summary>
        private PanelVersionInfo GetPanelVersionFromPanel()
        {
            PanelVersionInfo versioninfo = new PanelVersionInfo();
 
            TFTPClient v = new TFTPClient(URI);
            string remotefilename = "foo.txt";
            
            string localfilename = "ver.txt";
            
            v.Get(remotefilename,localfilename,TFTPClient.Modes.Octet);
            
            string s = File.ReadAllText(localfilename);

            versioninfo.ParseFromString(s);

            return (versioninfo);
        }
        /// <summary>
        /// Shows the panel's model and version. If the fetch or parse fails, the status values keep
        /// their earlier contents and the message is shown.
        /// </summary>
        private void Button_Connect_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                PanelVersionInfo info = GetPanelVersionFromPanel();
                StatusPanelModel = info.Model;
                NotifyPropertyChanged("StatusPanelModel");
                StatusPanelVersion = info.Version.ToString();
                NotifyPropertyChanged("StatusPanelVersion");
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Runs the whole update on the UI thread, with DoEvents calls letting the window redraw
        /// status text between blocking steps. The five status values are cleared without
        /// notifying, so the window keeps showing old text until each is set again. The first
        /// thrown exception stops the sequence, so no later step runs after a failed check.
        /// </summary>
        private void DoPanelUpdate()
        {
            StatusPanelModel = "";
            StatusPanelVersion = "";
            StatusConnectionResponse = "";
            StatusUpdateFirmware = "";
            StatusRestartingPanel = "";

            try
            {
                app_h_file? firmware_nullable = null;
                using (MemoryStream ms = new MemoryStream(File.ReadAllBytes(Filename)))
                {
                    firmware_nullable = (app_h_file)PanelFlashReader.ReadStruct(ms, typeof(app_h_file));
                    app_h_file firmware = (app_h_file)firmware_nullable;
                    this.FirmwareModel = firmware.compressed_header.app_name.Split(' ')[0];
                    this.FirmwareVersion = firmware.compressed_header.app_name.Split(' ')[1];
                    this.FirmwareDate = firmware.compressed_header.date;
                    this.FirmwareTime = firmware.compressed_header.time;
                }

                if ( firmware_nullable == null )
                {
                    throw new Exception("Error reading firmware file:" + Filename );
                }

                this.StatusConnectionResponse = "Connecting";
                NotifyPropertyChanged("StatusConnectionResponse");
                DoEventsHelper.DoEvents();
                PanelVersionInfo info = GetPanelVersionFromPanel();
                StatusPanelModel = info.Model;
                NotifyPropertyChanged("StatusPanelModel");
                StatusPanelVersion = info.VersionAsString;
                NotifyPropertyChanged("StatusPanelVersion");
                // Removes every "V" from the file version and parses the rest with the invariant
                // culture, so "V1.23" gives 1.23. A version that is not a decimal throws before
                // "Success" is shown.
                decimal file_version = Decimal.Parse(FirmwareVersion.Replace("V", ""), System.Globalization.CultureInfo.InvariantCulture);

                this.StatusConnectionResponse = "Success";
                NotifyPropertyChanged("StatusConnectionResponse");

                // Check model
                if (FirmwareModel != info.Model)
                {
                    // The models must match exactly, letter case included. On a mismatch the
                    // status shows both models, and the same text is thrown to the message box.
                    this.StatusConnectionResponse = String.Format("Failed: Model mismatch. File model:{0} Panel model:{1}",

                        FirmwareModel, info.Model);
                    NotifyPropertyChanged("StatusConnectionResponse");
                    throw new Exception(StatusConnectionResponse);

                }

                // Check version
                bool update = false;
                // The panel is updated only when its version is lower than the file's. Equal or
                // newer versions stop here, so panel 1.23 with file 1.23 is not updated.
                if (info.Version < file_version) update = true;
                if (!update)
                {
                    throw new Exception(String.Format("Panel does not need updating. File version: {0} Panel version: {1}",
                        file_version, info.Version));
                }
                
                // Do the TFTP login

                TFTPClient client = new TFTPClient(URI);
                
                // The login request name is the user name, an underscore, the password and a fixed
                // suffix. The panel's reply is saved to loginresult.txt and read back.
                string remotefilename = UserName + "_" + Password + ".Fenrevel_update";
                string localfilename = "loginresult.txt";

                client.Get(remotefilename, localfilename, TFTPClient.Modes.Octet);

                string s = File.ReadAllText(localfilename);

                // The reply must contain the boot phrase for the update to go on. Any other reply
                // is shown as a failure and ends the update.
                if ( s.Contains("Jumping to boot") )
                {
                    this.StatusConnectionResponse = "Success: " + s;
                    NotifyPropertyChanged("StatusConnectionResponse");
                }
                else
                {
                    this.StatusConnectionResponse = "Failed: " + s;
                    NotifyPropertyChanged("StatusConnectionResponse");
                    throw new Exception(StatusConnectionResponse);
                }

                // Removes the boot phrase and splits the rest at spaces. Index 1 throws if fewer
                // than two words follow the phrase.
                string capabilities = s.Replace("Jumping to boot ", "");
                string model = capabilities.Split(' ')[0];
                string version = capabilities.Split(' ')[1];


                // Success connecting. Delay 10 seconds 

                this.StatusUpdateFirmware = "Delaying 10 seconds";
                NotifyPropertyChanged("StatusUpdateFirmware");
                DoEventsHelper.DoEvents();
                // Blocks the UI thread for ten seconds before erasing. The DoEvents call just
                // before lets the delay message appear first.
                Thread.Sleep(10000);

                // Erase the upgrade firmware area
                string erasecommands = 
                    "ESFFF80000\r\n" +
                    "ESFFF90000\r\n" +
                    "ESFFFA0000\r\n" +
                    "ESFFFB0000\r\n" +
                    "ESFFFC0000\r\n" +
                    "ESFFFD0000\r\n" +
                    "ESFFFE0000\r\n" +
                    "ESFFFE8000\r\n" ;
                // The erase commands are written to a local file and put to the panel under the
                // same name. This happens before the image upload.
                localfilename = "erase512.txt";
                remotefilename = "erase512.txt";
                File.WriteAllText(localfilename, erasecommands);
                this.StatusUpdateFirmware = "Erasing firmware";
                NotifyPropertyChanged("StatusUpdateFirmware");
                DoEventsHelper.DoEvents();
                client.Put(remotefilename, localfilename, TFTPClient.Modes.Octet,null);
                this.StatusUpdateFirmware = "Updating firmware";
                NotifyPropertyChanged("StatusUpdateFirmware");
                DoEventsHelper.DoEvents();
                // Uploads the image under its bare file name, with the local directory dropped.
                client.Put(System.IO.Path.GetFileName(Filename), Filename, TFTPClient.Modes.Octet, null);

                // Done update
                string restartstring = "JR";
                localfilename = "jr.txt";
                remotefilename = "jr.txt";
                // The restart command file is put last, only after the image upload has returned.
                File.WriteAllText(localfilename, restartstring);
                this.StatusUpdateFirmware = "Complete";
                NotifyPropertyChanged("StatusUpdateFirmware");
                this.StatusRestartingPanel = "Restarting panel";
                NotifyPropertyChanged("StatusRestartingPanel");
                DoEventsHelper.DoEvents();
                client.Put(remotefilename, localfilename, TFTPClient.Modes.Octet, null);
                this.StatusRestartingPanel = "Complete";
                NotifyPropertyChanged("StatusRestartingPanel");

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

        }
        private void Button_Update_Click(object sender, RoutedEventArgs e)
        {
            DoPanelUpdate();
        }
    }
}
