/*
 * Brings a local folder into line with a remote patch manifest on a background thread.
 * DownloadStartAsync starts a thread that runs HashInspector, which loads the manifest, deletes
 * local files whose names it does not list, compares the MD5 hashes of listed files and queues the
 * missing or differing ones. DownloadPatchFile then fetches the queue one file at a time, each
 * completion starting the next. Progress goes out through DownloadTracker using one shared
 * event-args object, so subscribers see its fields change between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Security.Cryptography;
using System.Net;
using System.Xml;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Security.Policy;
using static System.Net.Mime.MediaTypeNames;
using System.Windows.Forms;

namespace GarviNor
{
    class DownloadHandler
    {
        /// <summary>
        /// Raised from the worker thread and from WebClient callbacks, so handlers must marshal any
        /// UI work themselves.
        /// </summary>
        public event EventHandler<DownloadHandlerEventArgs> DownloadTracker;
        public class DownloadHandlerEventArgs : EventArgs
        {
            public string File;  //current file / hash ... you know It!
            public string Directory; //if an curent file is wrapped to a dir
            public double Size; //size of current file
            public int Percentage; // 0-100 !
            public DownloadStatusFlags DownloadStatus;
        }

        public enum DownloadStatusFlags
        {
            Waiting,
            Hashing,
            Downloading,
            Finished,
            Failed
        }
        /// <summary>
        /// One instance is reused for every event, so a handler keeping a reference sees later
        /// changes. Directory and Size are set only in DownloadPatchFile.
        /// </summary>
        DownloadHandlerEventArgs TrackingArgs = new DownloadHandlerEventArgs();

        public Thread DownloadThread = null;
        private XmlDocument Xml = new XmlDocument();
        private XmlNodeList XmlPatchFiles;
        private string DownloadLink = string.Empty;  //General path
        private string PatchLink = string.Empty;  //General path
        private string SavePath = string.Empty;   //General set folder
        private double PatchSize = 0; //Size of a whole patch change
        private double TotalBytesConfirmed = 0;  //Total (actually downloaded bytes)


        private struct PatchFiles
        {
            public string File;
            public string Directory;
            public string Path;
            public string Hash;
            public double Size;
        }
        /// <summary>
        /// Files to fetch, in manifest order; HashInspector fills the list and DownloadPatchFile
        /// walks it by index.
        /// </summary>
        private List<PatchFiles> PatchFileList = new List<PatchFiles>();
        public struct ExceptionFiles
        {
            public string File;
        }
        /// <summary>
        /// Names listed here are neither deleted nor downloaded. Matching uses the bare file name
        /// only, and the list must be filled before DownloadStartAsync to take effect.
        /// </summary>
        public List<ExceptionFiles> ExceptionFileList = new List<ExceptionFiles>();


        public DownloadHandler(string DownloadLink, string PatchLink, string SavePath)
        {
            this.DownloadLink = DownloadLink;
            this.PatchLink = PatchLink;
            this.SavePath = SavePath;

            // Creating the folder first lets DeleteUnnecessaryFiles enumerate it without a
            // missing-directory exception.
            if (!Directory.Exists(SavePath)) Directory.CreateDirectory(SavePath);
            // This sets the protocol for later requests across the whole process, not just for
            // this handler.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                                                                               /* Protocl selection */
        }

        private void HashInspector()
        {
            // The manifest must be loaded before DeleteUnnecessaryFiles, which reads
            // XmlPatchFiles.
            Xml.Load(PatchLink);
            XmlPatchFiles = Xml.GetElementsByTagName("File");
            DeleteUnnecessaryFiles();
            // The first attribute of the first PatchSize element is the denominator of every
            // percentage; for example, 250 of 1000 confirmed bytes gives 25.
            this.PatchSize = long.Parse(Xml.GetElementsByTagName("PatchSize")[0].Attributes[0].InnerText);

            PatchFiles PFile;
            TrackingArgs.DownloadStatus = DownloadStatusFlags.Hashing; //beginning of a hashing event
            foreach (XmlNode FileNode in XmlPatchFiles)
            {
                PFile.File = FileNode.Attributes[0].InnerText; //Patch file ( not a patch ,yep ! )
                PFile.Directory = FileNode.Attributes[1].InnerText; // in case dir is empty , wen set a root of an app as default
                // For example, Directory "data" and File "a.dat" give "data\a.dat" relative to
                // SavePath, while an empty Directory keeps the bare name.
                PFile.Path = string.IsNullOrEmpty(PFile.Directory) ? PFile.File : Path.Combine(PFile.Directory, PFile.File);
                PFile.Hash = FileNode.Attributes[2].InnerText; //Hash of a file & Patch
                PFile.Size = double.Parse(FileNode.Attributes[3].InnerText); // actual size of a file for both patch and new file

                if (!string.IsNullOrEmpty(PFile.Directory)) //if a file should be in a custom dir
                {
                    if (!Directory.Exists(Path.Combine(SavePath, PFile.Directory))) Directory.CreateDirectory(Path.Combine(SavePath, PFile.Directory));

                }

                if (File.Exists(Path.Combine(SavePath, PFile.Path)))
                {
                    using (MD5 md5 = MD5.Create())
                    {
                        using (FileStream fStream = File.OpenRead(Path.Combine(SavePath, PFile.Path)))
                        {
                            // A file counts as current only when its MD5, written as uppercase hex
                            // without dashes, equals the manifest hash exactly. The comparison is
                            // case-sensitive, so a lowercase manifest hash never matches.
                            byte[] hashBytes = md5.ComputeHash(fStream);
                            string hash = BitConverter.ToString(hashBytes).Replace("-", string.Empty);
                            if (!hash.Equals(PFile.Hash))
                            {
                                PatchFileList.Add(PFile);
                            }
                            else
                            {//When we did not download a file that means
                             // We have to increase our Size and Percentage for a side! :)
                                TotalBytesConfirmed += PFile.Size;
                                if (this.DownloadTracker != null)
                                {
                                    TrackingArgs.File = PFile.File;
                                    // For example, a matching 300-byte file in a 1200-byte patch
                                    // adds 25 to the percentage.
                                    TrackingArgs.Percentage = Convert.ToInt32((TotalBytesConfirmed / PatchSize) * 100);
                                    this.DownloadTracker.Invoke(this, TrackingArgs);
                                }
                            }
                        }
                    }
                }
                else PatchFileList.Add(PFile);
            }
            // With an empty queue, Finished is reported straight from the worker thread and
            // nothing is downloaded; the percentage stays where the hash pass left it.
            if (PatchFileList.Count == 0)
            {
                if (this.DownloadTracker != null)
                {
                    TrackingArgs.DownloadStatus = DownloadStatusFlags.Finished;
                    this.DownloadTracker.Invoke(this, TrackingArgs);
                }
            }
            else
            {  //We have to notificate that downloading has  started!
                if (this.DownloadTracker != null)
                {
                    TrackingArgs.DownloadStatus = DownloadStatusFlags.Downloading;
                    this.DownloadTracker.Invoke(this, TrackingArgs);
                }
                DownloadPatchFile();
            }
        }

        /// <summary>
        /// Each call handles one queue entry. The next call is made from the completion callback,
        /// so files download strictly one after another and the index travels through the closures.
        /// </summary>
        private void DownloadPatchFile(int index = 0) // The download logix is here 
        {
            TrackingArgs.File = PatchFileList[index].File;
            TrackingArgs.Directory = PatchFileList[index].Directory;
            TrackingArgs.Size = PatchFileList[index].Size;


            // An excepted entry is skipped by calling directly for the next index. If it is the
            // last entry, Finished is reported with the percentage forced to 100.
            foreach (ExceptionFiles eFile in ExceptionFileList)
            {
                if (PatchFileList[index].File.Equals(eFile.File))
                {
                    if (index + 1 < PatchFileList.Count)
                        DownloadPatchFile(++index);
                    else
                    {
                        if (this.DownloadTracker != null)
                        {
                            TrackingArgs.DownloadStatus = DownloadStatusFlags.Finished;
                            TrackingArgs.Percentage = 100;

                            this.DownloadTracker.Invoke(this, TrackingArgs);
                        }
                    }
                    return;
                }
            }
            // Holds the bytes this file has reported so far, so each progress event adds only the
            // increase to the shared total; events at 400 and then 1000 bytes add 400 and then
            // 600.
            long LastBytesReceived = 0;
            WebClient WC = new WebClient();
            /* No caching */
            WC.CachePolicy = new System.Net.Cache.RequestCachePolicy(System.Net.Cache.RequestCacheLevel.NoCacheNoStore);
            WC.DownloadFileCompleted += (s, e) => //Completed
            {
                // An error or a cancellation ends the chain: no later entries are attempted and
                // Failed is reported.
                if (e.Error != null || e.Cancelled)
                {
                    if (this.DownloadTracker != null)
                    {
                        TrackingArgs.DownloadStatus = DownloadStatusFlags.Failed;
                        this.DownloadTracker.Invoke(this, TrackingArgs);
                    }
                }
                else if (index + 1 < PatchFileList.Count)
                    DownloadPatchFile(++index); // restarts downloading method
                else
                {

                    if (this.DownloadTracker != null)
                    {
                        TrackingArgs.DownloadStatus = DownloadStatusFlags.Finished;
                        this.DownloadTracker.Invoke(this, TrackingArgs);
                    }
                }
            };
            WC.DownloadProgressChanged += (s, e) => //Downloading
            {
                this.TotalBytesConfirmed += e.BytesReceived - LastBytesReceived;
                LastBytesReceived = e.BytesReceived;
                if (this.DownloadTracker != null)
                {
                    TrackingArgs.Percentage = Convert.ToInt32((TotalBytesConfirmed / PatchSize) * 100);
                    this.DownloadTracker.Invoke(this, TrackingArgs);
                }
            };

            // Backslashes in the relative path become forward slashes for the URL, which
            // Path.Combine joins with DownloadLink. The target file keeps the local path under
            // SavePath.
            WC.DownloadFileAsync(new Uri(Path.Combine(this.DownloadLink,
                PatchFileList[index].Path.Replace("\\", "/"))), Path.Combine(SavePath, PatchFileList[index].Path));
        }

        /// <summary>
        /// Deletes each file under SavePath and all its subfolders whose bare name matches no
        /// manifest File attribute and no exception entry. Folders are ignored, so a same-named
        /// file elsewhere survives. With no File entries the inner loop never runs, so every file
        /// is deleted, exception names included.
        /// </summary>
        private void DeleteUnnecessaryFiles()
        {
            //Deleting Unnecessary files
            foreach (var UnnecessaryFile in
                new DirectoryInfo(SavePath).GetFiles("*.*", SearchOption.AllDirectories))
            {
                bool valid = false;
                foreach (XmlNode validFile in XmlPatchFiles)
                {
                    bool isExcFile = false;
                    foreach (ExceptionFiles eFile in ExceptionFileList)
                    {
                        if (eFile.File.Equals(UnnecessaryFile.Name))
                        {
                            isExcFile = true;
                            break;
                        }
                    }
                    if (isExcFile) { valid = true; break; }
                    else if (UnnecessaryFile.Name == validFile.Attributes[0].InnerText)
                    {
                        valid = true;
                        break;
                    }
                }
                if (!valid) File.Delete(UnnecessaryFile.FullName);
            }
        }
        public void DownloadStartAsync()
        {
            DownloadThread = new Thread(
                //Anonymous Delegate
                () =>
                { //Begin Hashing FIles ;D
                    // Exceptions from the manifest load, parsing, hashing or deletion are reported
                    // as Failed. Errors raised later inside WebClient callbacks happen after this
                    // try block has exited.
                    try
                    {
                        HashInspector();
                    }
                    catch
                    {
                        if (this.DownloadTracker != null)
                        {
                            TrackingArgs.DownloadStatus = DownloadStatusFlags.Failed;
                            this.DownloadTracker.Invoke(this, TrackingArgs);
                        }
                    }
                });
            // Returns at once. The thread is a foreground thread, so it keeps the process alive
            // until the hash pass ends.
            DownloadThread.Start();
        }

    }
}
