/*
 * Checks the command line, turns each .olm archive into a sourceFileList row and runs the Gmail or
 * Office 365 export dialog, built from App.config settings. LoadArchive lists an archive's entries
 * through the SevenZipExtractor it stores in the row. It groups those entries into one
 * OLMFolderInfo per distinct folder path, and in file-to-folder mode it also extracts everything
 * and records each folder's XML files on disk. Each row gets its own new temporary folder, and
 * file-to-folder mode takes a second one for the extraction. Every archive is loaded before the
 * dialog is built, and the dialog receives the whole list at once.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Aspose.Email.Clients.Imap;
using Microsoft.Identity.Client.Extensibility;
using SevenZip;
using vsoftware_comman_api;

namespace BrabeVio
{
    /// <summary>
    /// The start: BrabeVio.exe gmail|office365 [--file-to-folder] file.olm...
    /// opens one dialog with one row per archive.
    /// </summary>
    public static class Program
    {
        /// <summary>No licence key exists here, so this edition is always the trial.</summary>
        const string Edition = "trial";

        [STAThread]
        public static int Main(string[] args)
        {
            bool fileToFolder = args.Contains("--file-to-folder");
            // Skip(1) drops the mode word, and the flag is filtered out wherever it appears:
            // "office365 a.olm --file-to-folder b.olm" gives files a.olm and b.olm with
            // fileToFolder true.
            string[] files = args.Skip(1).Where(a => a != "--file-to-folder").ToArray();
            // All checks run before any archive is opened, so one missing file rejects the whole
            // call with exit code 2.
            if (args.Length == 0 || (args[0] != "gmail" && args[0] != "office365") || files.Length == 0 || !files.All(File.Exists))
            {
                Console.Error.WriteLine("usage: BrabeVio.exe gmail|office365 [--file-to-folder] <file.olm>...");
                return 2;
            }
            // Must run before any control is created, which happens only inside the next call.
            Application.EnableVisualStyles();
            // ToList forces every archive to be loaded, and in file-to-folder mode extracted,
            // before the form exists; Run blocks until that form closes.
            Application.Run(CreateDialog(args[0], files.Select(f => LoadArchive(f, fileToFolder)).ToList()));
            // The result is 0 whatever happened inside the dialog.
            return 0;
        }

        /// <summary>
        /// One row for an archive: its entries, its folders (all checked) and a temporary folder.
        /// In file-to-folder mode the archive is first extracted to a folder of its own, since the
        /// Office 365 dialog empties tempPath before each folder.
        /// </summary>
        public static sourceFileList LoadArchive(string path, bool fileToFolder)
        {
            var row = new sourceFileList
            {
                FilePath = Path.GetFullPath(path),
                FileName = Path.GetFileName(path),
                isFiletoFolderOption = fileToFolder,
                zipfile = new SevenZipExtractor(path),
                olmfileInfo = new List<OLMFileInfo>(),
                olmfolderInfo = new List<OLMFolderInfo>(),
                tempPath = NewTempFolder()
            };
            // A separate folder from tempPath, so that emptying tempPath cannot delete the
            // extracted files; it is null outside file-to-folder mode.
            string extracted = fileToFolder ? NewTempFolder() : null;
            if (fileToFolder)
            {
                // The paths built below expect each entry to sit under extracted at its own
                // archive path.
                row.zipfile.ExtractArchive(extracted);
            }
            // Directory entries are skipped, so a folder that holds no files gets no row.
            foreach (ArchiveFileInfo file in row.zipfile.ArchiveFileData.Where(f => !f.IsDirectory))
            {
                int cut = file.FileName.LastIndexOf('/');
                // For "A/B/m.xml" the cut falls at index 3, giving folder "A/B" and name "m.xml";
                // a root-level "m.xml" has cut -1, giving folder "" and the whole name.
                string folderPath = cut < 0 ? "" : file.FileName.Substring(0, cut);
                row.olmfileInfo.Add(new OLMFileInfo { FolderPath = folderPath, FileName = file.FileName.Substring(cut + 1), entry = new OLMEntryFile { FileName = file.FileName } });
                // Folders are matched on the exact FolderPath string, and the first file seen in a
                // folder creates its entry.
                OLMFolderInfo folder = row.olmfolderInfo.Find(f => f.FolderPath == folderPath);
                if (folder == null)
                {
                    // The tree node shows only the last segment ("B" for "A/B", "" for the root)
                    // and starts checked, so every folder is exported unless unchecked.
                    folder = new OLMFolderInfo
                    {
                        FolderPath = folderPath,
                        FolderTreePath = folderPath.Replace('/', '\\'),
                        TreeNode = new TreeNode(folderPath.Substring(folderPath.LastIndexOf('/') + 1)) { Checked = true },
                        message_fileList = new List<string>()
                    };
                    row.olmfolderInfo.Add(folder);
                }
                // Only .xml files, in any letter case, count as message files; other entries in
                // the folder are listed but not queued.
                if (fileToFolder && file.FileName.ToLower().EndsWith(".xml"))
                {
                    folder.message_fileList.Add(Path.Combine(extracted, file.FileName));
                }
            }
            return row;
        }

        static string NewTempFolder()
        {
            // The "N" format gives 32 hex digits with no hyphens, so each call makes a new, empty
            // folder.
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "BrabeVio-" + Guid.NewGuid().ToString("N"))).FullName;
        }

        /// <summary>The chosen dialog, joined to the settings in App.config.</summary>
        public static Form CreateDialog(string mode, List<sourceFileList> rows)
        {
            var settings = ConfigurationManager.AppSettings;
            // The setting must exist, or Split throws; "a@x, b@x" becomes "a@x" and "b@x", while
            // "a,,b" keeps an empty entry.
            List<string> mailboxes = settings["MailBoxList"].Split(',').Select(m => m.Trim()).ToList();
            var product = new Product { pd_title = "OLM Export" };
            if (mode == "gmail")
            {
                // Building this ImapClient connects and logs in immediately, so a wrong host, port
                // or password throws here before any window appears; a missing or non-numeric
                // ImapPort throws in int.Parse.
                return new GMailMigrator
                {
                    imapclientservices = new ImapClient(settings["ImapHost"], int.Parse(settings["ImapPort"]), settings["ImapUser"], settings["ImapPassword"]),
                    sourceFileListData = rows,
                    MailBoxList = mailboxes,
                    defaultusername = settings["DefaultUser"],
                    pd = product,
                    SoftwareAs = Edition
                };
            }
            // The same LocalSignIn object serves as both MSAL's HTTP client factory and its
            // sign-in window.
            var signIn = new LocalSignIn(settings["SignInUser"]);
            // Tenant_type stays unset, so AccessParameters builds its authority from TenantId.
            return new ExportToOffice365
            {
                _access_paramiter = new AccessParameters
                {
                    _login_type = "MFA",
                    enterprise_client_id = settings["ClientId"],
                    enterprise_tenant_id = settings["TenantId"],
                    http_client_factory = signIn,
                    custom_web_ui = signIn
                },
                sourceFileListData = rows,
                MailBoxList = mailboxes,
                defaultusername = settings["DefaultUser"],
                pd = product,
                SoftwareAs = Edition
            };
        }
    }
}
