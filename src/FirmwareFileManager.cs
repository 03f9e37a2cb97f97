/*
 * Fetches firmware index (TOC) XML files and the firmware files they list from one fixed HTTP
 * server into a local firmware folder, optionally inside a subfolder. Local paths all come from
 * MakeLocalFilename, which creates the subfolder on demand and refuses names that resolve outside
 * it. GetRemoteTOC must save a subfolder's index before DownloadFilesInTOC reads it and compares
 * it with a master list by FilePath and Version. GetSerialUpdates fetches the panel-specific
 * index, keeps only entries for the given serial numbers, downloads new or newer files and
 * rewrites the caller's collection and its local copy. Failures are shown in a message box;
 * DownloadRemoteFile then rethrows, the other fetches do not.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using System.Net;
using System.Windows;
using System.Collections.Generic;

namespace ValvaVan
{
    /// <summary>
    /// Used to download remote files. 
    /// </summary>
    public class FirmwareFileManager
    {
        private string remoteServer = "https://firmware.example/panelfirmware";

        public static string FilenameTOC = "firmwareupdates_v3.xml";
        public static string FilenameSerialTOC = "panel_specific_firmwareupdates.xml";
        public static string FilenameSerialSubFolder = "panelspecificfirmwareupdates";
        /// <summary>
        /// Uses backslash separators, so paths are Windows style; creating the subfolder here is a
        /// side effect of merely asking for a name.
        /// </summary>
        public static string MakeLocalFilename(string filename, string localSubfolder = "") {
            string fullPath = Utils.FirmwareFileFolderPath;
            if (!string.IsNullOrEmpty(localSubfolder)) {
                fullPath += "\\" + localSubfolder;
                if (!Directory.Exists(fullPath))
                    Directory.CreateDirectory(fullPath);
            }
            string folder = fullPath;
            fullPath += "\\" + filename;
            // A filename such as "..\\x.bin" resolves above the folder and makes this throw, so
            // remote index entries cannot place files elsewhere.
            EnsureInsideFolder(folder, fullPath);
            return fullPath;
        }
        private static void EnsureInsideFolder(string folder, string path) {
            // The trailing separator stops a sibling folder from passing as a prefix: for root
            // "C:\fw\", the path "C:\fw2\a.bin" does not start with it and is rejected.
            string root = Path.GetFullPath(folder + "\\");
            string full = Path.GetFullPath(path);
            if (!full.StartsWith(root, StringComparison.OrdinalIgnoreCase))
                throw new ArgumentException("File name leads outside the firmware folder: " + path);
        }
        public string MakeRemoteFilename(string filename) {
            return remoteServer + "/" + filename;
        }
        public static string GetLocalTOCFilename(string localSubfolder = "") {
            return MakeLocalFilename(FilenameTOC, localSubfolder);
        }
        public static string GetLocalSerialTOCFilename() {
            return MakeLocalFilename(FilenameSerialTOC, FilenameSerialSubFolder);
        }

        /// <summary>
        /// Shows the error and rethrows it, so a caller looping over several files stops at the
        /// first failed download. The inner exception's message is appended directly after the
        /// outer one.
        /// </summary>
        public void DownloadRemoteFile(string fileRemote, string fileLocal) {
            try {
                var webClient = new WebClient();
                string urlPath = fileRemote;

                webClient.DownloadFile(urlPath, fileLocal);
            } catch (HttpListenerException hle) {
                System.Windows.MessageBox.Show(hle.Message);
                throw hle;
            } catch (Exception ex) {
                string msg = ex.Message;
                if (ex.InnerException != null)
                    msg += ex.InnerException.Message;
                System.Windows.MessageBox.Show(msg);
                throw ex;
            }
        }

        /// <summary>
        /// Errors are only displayed, so after a failure the local index may be missing or still
        /// hold an earlier copy, and later readers see that file.
        /// </summary>
        public void GetRemoteTOC(string localSubfolder = "") {
            string localFile = GetLocalTOCFilename(localSubfolder);
            string remoteFile = remoteServer + "/" + FilenameTOC;
            // Adding the current tick count makes each request URL distinct, which keeps HTTP
            // caches from returning an earlier copy of the index.
            remoteFile += "?k=" + DateTime.Now.Ticks;

            try {
                var webClient = new WebClient();
                webClient.DownloadFile(remoteFile, localFile);
            } catch (HttpListenerException hle) {
                System.Windows.MessageBox.Show(hle.Message);
            } catch (Exception ex) {
                string msg = ex.Message;
                if (ex.InnerException != null)
                    msg += ex.InnerException.Message;
                System.Windows.MessageBox.Show(msg);
            }
        }

        public void GetRemoteSerialTOC() {
            string localFile = GetLocalSerialTOCFilename();
            string remoteFile = remoteServer + "/" + FilenameSerialTOC;
            remoteFile += "?k=" + DateTime.Now.Ticks;

            try {
                var webClient = new WebClient();
                webClient.DownloadFile(remoteFile, localFile);
            } catch (HttpListenerException hle) {
                System.Windows.MessageBox.Show(hle.Message);
            } catch (Exception ex) {
                string msg = ex.Message;
                if (ex.InnerException != null)
                    msg += ex.InnerException.Message;
                System.Windows.MessageBox.Show(msg);
            }
        }
        /// <summary>
        /// Reads the index already saved in localSubfolder, so GetRemoteTOC(localSubfolder) has to
        /// run first. An entry is fetched when its FilePath is absent from updatesMaster or has a
        /// higher Version there: master a.bin v2 with index a.bin v3 downloads, index v2 skips.
        /// Files are saved in the same subfolder and their local paths returned; a failed download
        /// propagates out and nothing is returned.
        /// </summary>
        public List<string> DownloadFilesInTOC(string localSubfolder, PanelFirmwareUpdates updatesMaster) {
            List<string> newFiles = new List<string>();
            PanelFirmwareUpdates.ReadFromFile(GetLocalTOCFilename(localSubfolder)).ToList()
                .ForEach(x => {
                    bool bDownload = false;
                    if (updatesMaster.Any(n => n.FilePath == x.FilePath)) {
                        if (updatesMaster.Any(n => { if (n.FilePath == x.FilePath) return (x.Version > n.Version); else return false; } ))
                            bDownload = true;
                        PanelFirmwareUpdate pfu = updatesMaster.Where(n => n.FilePath == x.FilePath).FirstOrDefault();
                        if (pfu != null && pfu.FilePath != x.FilePath)
                            bDownload = true;
                    } else {
                        bDownload = true;
                    }
                    if (bDownload) {
                        string remoteFile = MakeRemoteFilename(x.FilePath);
                        string localFile = MakeLocalFilename(x.FilePath, localSubfolder);
                        DownloadRemoteFile(remoteFile, localFile);
                        newFiles.Add(localFile);
                    }
                });
            return newFiles;
        }

        /// <summary>
        /// Compares the raw text of the index in the "tmp" subfolder with the top-level index; both
        /// files must exist, or ReadAllText throws.
        /// </summary>
        public bool IsRefreshRequired(string localSubfolder) {
            string newTOCFile = System.IO.File.ReadAllText(GetLocalTOCFilename("tmp"));
            string oldTOCFile = System.IO.File.ReadAllText(GetLocalTOCFilename());
            bool refreshRequired = false;
            if (newTOCFile != oldTOCFile) {
                refreshRequired = true;
                PanelFirmwareUpdates updates = PanelFirmwareUpdates.ReadFromFile(GetLocalTOCFilename("tmp"));
            }
            return refreshRequired;
        }

        /// <summary>
        /// The passed collection holds the updates currently known; it is compared with the
        /// server's list and then replaced by the filtered server list.
        /// </summary>
        internal void GetSerialUpdates(List<string> serialNumbers, PanelSpecificFirmwareUpdates PanelSpecificFirmwareUpdates) {
            string remoteFile = remoteServer + "/" + FilenameSerialSubFolder + "/" + FilenameSerialTOC;
            remoteFile += "?k=" + DateTime.Now.Ticks;

            try {
                var webClient = new WebClient();
                string updateFile = webClient.DownloadString(remoteFile);
                PanelSpecificFirmwareUpdates updates = PanelSpecificFirmwareUpdates.ReadFromString(updateFile);
                if (updates.Any()) {
                    // Panel serials from the server are upper-cased, and Contains below is
                    // case-sensitive, so serialNumbers must already be upper case to match.
                    updates.ToList().ForEach(update => update.Panels = update.Panels.Select(n => n.ToUpper()).ToList());

                    foreach (PanelSpecificFirmwareUpdate specific in updates) {
                        specific.Panels.RemoveAll(n => !serialNumbers.Contains(n));
                    }
                    // ToList takes a snapshot first so entries can be removed without changing the
                    // collection while it is enumerated.
                    updates.Where(n => !n.Panels.Any()).ToList()
                        .ForEach(n => updates.Remove(n));
                    List<string> newFiles = new List<string>() { };
                    foreach (PanelSpecificFirmwareUpdate update in updates) {
                        var current = PanelSpecificFirmwareUpdates.FirstOrDefault(n => n.FilePath == update.FilePath);
                        bool bDownload = false;
                        if (current == null)
                            bDownload = true;
                        else if (current.Version < update.Version)
                            bDownload = true;
                        if (bDownload) {
                            string remoteUpdateFile = remoteServer + "/" + FilenameSerialSubFolder + "/" + update.FilePath;
                            string localFile = MakeLocalFilename(update.FilePath, FilenameSerialSubFolder);
                            // Two entries sharing one FilePath map to the same local file, which
                            // is downloaded once.
                            if (!newFiles.Contains(localFile)) {
                                DownloadRemoteFile(remoteUpdateFile, localFile);
                                newFiles.Add(localFile);
                            }
                        }
                    }
                    // Runs only after every download succeeded; if filtering left no entries the
                    // collection is cleared and an empty index written, while an empty server list
                    // leaves everything unchanged.
                    PanelSpecificFirmwareUpdates.Clear();
                    foreach (PanelSpecificFirmwareUpdate update in updates) {
                        PanelSpecificFirmwareUpdates.Add(update);
                    }
                    string localFileTOC = GetLocalSerialTOCFilename();
                    PanelSpecificFirmwareUpdates.WriteToFile(localFileTOC);
                }
            } catch (HttpListenerException hle) {
                System.Windows.MessageBox.Show(hle.Message);
            } catch (Exception ex) {
                string msg = ex.Message;
                if (ex.InnerException != null)
                    msg += ex.InnerException.Message;
                System.Windows.MessageBox.Show(msg);
            }
        }
    }
}
