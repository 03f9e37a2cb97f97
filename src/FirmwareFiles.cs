/*
 * Builds the list of firmware choices offered for panel updates from the .lzs files in a per-user
 * folder. GetFirmwareFiles reads each file's header through ReadFirmwareFile and keeps only the
 * highest version for each software part number. FillWithAvailableFiles then turns each kept file
 * into one entry per panel model whose part number matches it. ImportFile reads a file to check
 * it, copies it into the folder and rebuilds the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.IO;

using System.Windows;
namespace ValvaVan
{
    public class FirmwareFiles : ObservableCollection<FirmwareFile>
    {
        public void FillWithAvailableFiles()
        {
            // Clearing first makes each call, including the one after an import, replace the list
            // rather than append to it.
            Clear();
            GetFirmwareFiles().ForEach((file) => 
            {

                // This is a reverse lookup over the model-to-part-number dictionary, so every
                // model sharing the file's part number matches; a file with part number 5670060
                // matches PFC6500 and PFC6500R and yields two entries.
                var matchedModels = SoftwarePartNumbers.ModelsToSoftwarePartNumbers.Where(n => n.Value == file.PanelVersionInfo.SoftwarePartNumber).ToList();

                matchedModels.ForEach((model) =>
                {
                    // 6127 version 1 panels don't support serialc2par data, so do not add these items for valid choices on panel updates...
                    bool skipAdd = false;
                    // Decimal equality is numeric, so a parsed 1.00 also counts as 1.0; a null
                    // Version never equals it, so that file is kept.
                    if ((model.Key == "PFC6127" || model.Key == "PFC6127R") && file.PanelVersionInfo.Version == (decimal)1.0)
                        skipAdd = true;

                    if(!skipAdd)
                    {
                        // Each model needs its own copy because Model is set per entry; setting it
                        // on the shared object would leave every added entry showing the last
                        // model.
                        FirmwareFile temp = Utils.DeepCopy(file);
                        temp.PanelVersionInfo.Model = model.Key;
                        Add(temp);
                    }
                });
            }
                );
        }
        public  void ImportFile(String   file)
        {
            try
            {
                // The read makes an unreadable file throw before it is copied into the folder; its
                // result is not kept.
                ReadFirmwareFile(file);
                string filename = Path.GetFileName(file);
                string toUse = System.IO.Path.Combine(FirmwareFileFolderPath, filename );
                // Overwrite is on, so importing a file with a name already in the folder replaces
                // that file.
                File.Copy(file, toUse, true);
                FillWithAvailableFiles();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        public static FirmwareFile ReadFirmwareFile(String  filename)
        {
            FirmwareFile ret = null;
            try
            {
                // The whole file is loaded into memory and the header struct is read from its
                // start.
                using (MemoryStream mem = new MemoryStream(File.ReadAllBytes(filename)))
                {
                    var firmware = (app_h_file)PDOlzsFile.ReadStruct(mem, typeof(app_h_file));// gets the firmware file data file
                    ret = new FirmwareFile();
                    ret.PanelVersionInfo = new PanelVersionInfo();
                    String partNumberString = "";
                    String versionString = "";
                    // Only the part number from this call is used; the version comes from parsing
                    // the header's app_name below.
                    PDOlzsFile.ReadSoftwarePartNumberAndVersion(firmware, out partNumberString, out versionString);
                    ret.PanelVersionInfo.ParseFromVersionString(firmware.compressed_header.app_name);
                    ret.PanelVersionInfo.SoftwarePartNumber = partNumberString;
                    ret.Date = firmware.compressed_header.date;
                    ret.Time = firmware.compressed_header.time;
                    ret.FilePath = filename;
                }
            }
            catch (Exception)
            {
                ret = null;
                // Callers handle the failure: GetFirmwareFiles reports the file and skips it,
                // while ImportFile passes the exception on.
                throw;
            }
            return ret;
        }

        /// <summary>
        /// Resolves to the same folder as Utils.FirmwareFileFolderPath and creates it if it is
        /// missing.
        /// </summary>
        public static String FirmwareFileFolderPath
        { 
            get 
            { 
                string ret = Utils.FirmwareFileFolderPath;
                if (!Directory.Exists(ret))
                {
                    Directory.CreateDirectory(ret);
                }
                return ret;
                
            } 
            
        }
        public static List<FirmwareFile> GetFirmwareFiles()
        {
            List<FirmwareFile> ret = new List<FirmwareFile>();
            Directory.GetFiles(FirmwareFileFolderPath, "*.lzs").ToList().ForEach((filename) =>
            {
                try
                {
                    FirmwareFile newFile = ReadFirmwareFile(filename);
                    ret.Add(newFile);
                }
                catch (Exception )
                {
                    // A bad file gets one message box, is left out, and the scan goes on to the
                    // next file.
                    MessageBox.Show("Error reading firmware file: " + filename);
                }
            }
                );

            // Files are grouped by part number and only the highest Version is kept; with 1.0 and
            // 1.2 for one part number only 1.2 survives. Null versions sort last in descending
            // order, and OrderByDescending is stable, so among equal versions the first file read
            // wins.
            IEnumerable<FirmwareFile> query = (from x in ret
                     group x by x.PanelVersionInfo.SoftwarePartNumber
                      into g
                      select g.OrderByDescending(x => x.PanelVersionInfo.Version).First());
            ret = query.ToList();

            return ret;
        }
    }
}
