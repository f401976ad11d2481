/*
 * Reads the checked folders of each queued source file and uploads their email messages to folders
 * on an IMAP server, one destination tree per file. On load, each file without a mailbox is
 * matched to an entry of MailBoxList by the part of its name before '@'. If nothing matches, it
 * gets defaultusername. The import button runs LoadData on a BackgroundWorker. For each folder,
 * LoadData creates the destination path through InitFolderPathID and CreateFolder and selects it.
 * Each message then passes through olmreader into a MapiMessage, and ImportMailItems appends it to
 * the client's selected folder by way of a temporary .eml file. cancel_process, errormessage,
 * CurrentFolder, currentSourceFile and _olm_Current_selected_Folder are fields shared between
 * these methods, and every control update from the worker goes through Invoke.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using Aspose.Email;
using Aspose.Email.Mapi;
using System.Linq;
using Aspose.Email.Clients.Imap;
using System.Windows.Forms;
using BrabeVio;
using Aspose.Email.Storage.Pst;
using vsoftware_comman_api;

namespace BrabeVio
{
    /// <summary>
    /// Description of GMailMigrator.
    /// </summary>
    public partial class GMailMigrator : System.Windows.Forms.Form
    {
        /// <summary>
        /// LoadData compares this with "full", ignoring case; any other value limits each folder to
        /// 30 counted messages, so it must be set before an import reaches its first email.
        /// </summary>
        public string SoftwareAs { get; set; }
        public Product pd { get; set; }
        public Lisense lc { get; set; }
        public bool connecting_thread { get; set; }
        public TreeView treeView { get; set; }
        public string tempPath { get; set; }
        public string DestinationStoreName { get; set; }
        public string SourceOSTPath { get; set; }
        PersonalStorage personalStorage;
        public string defaultusername { get; set; }
        private PersonalStorage pst;
        public List<clsFolderList> FolderList { get; set; }
        public List<OLMFolderInfo> olmfolderInfo { get; set; }
        public List<OLMFileInfo> olmfileInfo { get; set; }
        public SevenZip.SevenZipExtractor zipfile { get; set; }
        public List<sourceFileList> sourceFileListData { get; set; }
        /// <summary>
        /// Destination folder of the folder now being imported, set by InitFolderPathID in
        /// LoadData; ImportImapServer only tests it for null, while the upload itself targets
        /// imapclientservices.CurrentFolder.
        /// </summary>
        ImapFolderInfo CurrentFolder;
        FolderInfo currentFolder;
        OLMFileReader olmreader;
        string pd_title;
        /// <summary>
        /// Holds the message of the most recent caught exception, so a later error overwrites an
        /// earlier one; LoadData clears it at the start of a run and uses it to pick the final
        /// status text.
        /// </summary>
        private string errormessage = "";
        public ImapClient imapclientservices { get; set; }
        /// <summary>
        /// Folder being processed, assigned in LoadData before getOLMCurrentFolderFileList runs,
        /// which reads its message_fileList when the file-to-folder option is on.
        /// </summary>
        private OLMFolderInfo _olm_Current_selected_Folder { get; set; }
        /// <summary>
        /// Searched by InitFolderPathID for a folder named "Inbox" when folder creation fails;
        /// while it is null that fallback finds nothing and null is returned.
        /// </summary>
        ImapFolderInfoCollection folderInfoColl;

        public GMailMigrator()
        {
            //
            // The InitializeComponent() call is required for Windows Forms designer support.
            //
            InitializeComponent();
        }

        /// <summary>
        /// pd must be set before the form loads, since pd.pd_title is read first and a null pd
        /// throws before the list is filled.
        /// </summary>
        private void GMailMigrator_Load(object sender, EventArgs e)
        {
            pd_title = pd.pd_title;

            // One reader serves the whole form; LoadData later points its folder list, file list,
            // zip and temp path at each source file in turn.
            olmreader = new OLMFileReader();
            olmreader.tempPath = tempPath;
            olmreader.olmfileInfo = olmfileInfo;
            olmreader.olmfolderInfo = olmfolderInfo;
            olmreader.zipfile = zipfile;

            try
            {
                foreach (var item in sourceFileListData)
                {
                    // Only files with no mailbox yet are mapped; a mailbox already present is
                    // kept, and that item's Status is left as it was.
                    if(string.IsNullOrEmpty(item.Mailbox))
                    {
                        try
                        {
                            item.Status = "Pending";

                            bool gotEmailAddress = false;
                           
                            string sourcefilename = item.FileName;
                            string[] arrfile = sourcefilename.Split(new char[] { '@' });
                            if (arrfile.Count() > 1)
                            {
                                sourcefilename = arrfile[0];
                            }


                            foreach (string email in MailBoxList)
                            {
                                try
                                {
                                    string destemail = "";
                                    string[] arrdest = email.Split(new char[] { '@' });
                                    if (arrdest.Count() > 1)
                                    {
                                        destemail = arrdest[0];
                                    }

                                    // Case is ignored through ToLower, and the first match in
                                    // MailBoxList order wins. If MailBoxList is null, the foreach
                                    // throws into the catch below, leaving the item "Pending" with
                                    // no mailbox.
                                    if (sourcefilename.ToLower() == destemail.ToLower())
                                    {
                                        gotEmailAddress = true;
                                        item.Mailbox = email;
                                        break;
                                    }
                                }
                                catch
                                {

                                }
                            }

                            // With no match, the default account is used; if defaultusername is
                            // null or empty, the item stays unmapped and is mapped again on the
                            // next load.
                            if(!gotEmailAddress)
                            {
                                item.Mailbox = defaultusername;
                            }
                        }
                        catch { }
                    }                    
                }
            }
            catch { }



            // Added after the mapping loop, so the list already shows each assigned mailbox and
            // the "Pending" status.
            objectListView1.AddObjects(sourceFileListData);
        }

        List<TreeNode> ListTreeNode = new List<TreeNode>();
        /// <summary>
        /// Adds every descendant of Node depth-first, parents before their children, but not Node
        /// itself, e.g. A with children B (child C) and D yields B, C, D.
        /// </summary>
        public void BuildTreeNodeList(List<TreeNode> Nodes, TreeNode Node)
        {
            foreach (TreeNode childNod in Node.Nodes)
            {
                Nodes.Add(childNod);
                BuildTreeNodeList(Nodes, childNod);
            }
        }

        /// <summary>
        /// Only the first node in ListTreeNode whose FullPath equals fullpath exactly
        /// (case-sensitive) decides: its Checked state is returned. If no node matches, the result
        /// is false.
        /// </summary>
        private bool CheckFolderForSave(string fullpath)
        {
            bool active = false;
            foreach (TreeNode curTrenode in ListTreeNode)
            {
                if (curTrenode.FullPath == fullpath)
                {
                    if (curTrenode.Checked)
                    {
                        active = true;
                        break;
                    }
                    else
                    {
                        active = false;
                        break;
                    }
                }
            }
            return active;
        }



        void Button2Click(object sender, EventArgs e)
        {
            Close();
        }



        /// <summary>
        /// The same button serves as Exit and Cancel. LoadData sets its text to "Cancel" during a
        /// run, so a click then only raises cancel_process. The worker stops at its next check,
        /// between files, folders or messages. Otherwise the form closes.
        /// </summary>
        void Button5Click(object sender, EventArgs e)
        {
            if (buttonCancel.Text == "Cancel")
            {
                cancel_process = true;
            }
            else
            {
                Close();
            }

        }

        #region IMAP Operation

        /// <summary>
        /// this method is used to check email address validate or not.
        /// </summary>
        /// <param name="email"></param>
        /// <returns></returns>
        private bool IsValidEmail(string email)
        {
            try
            {
                System.Net.Mail.MailAddress addr = new System.Net.Mail.MailAddress(email);
                return addr.Address == email;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Creates each missing level of folderPath on the server and returns the folder info for
        /// the full path, or null after recording the exception message when any step outside the
        /// per-level handler fails.
        /// </summary>
        private ImapFolderInfo CreateFolder(string folderPath, string FolderType)
        {
            try
            {

                int counter = 0;
                prefixInbox = false;
                // The replacement is case-sensitive and applies anywhere in the path, so a path
                // beginning with "INBOX\" is seen by the StartsWith check below and does not get a
                // second "Inbox\" prefix.
                folderPath = folderPath.Replace("INBOX", "Inbox");
                ImapFolderInfo currentfolder = null;

                string destpath = "";
                // Each failed folder creation sets prefixInbox and restarts the whole path with
                // "Inbox\" in front, once: a path that already starts with it is kept, and each
                // call starts again without the prefix. counter allows six
                // restarts (0 to 5); after that a failing level is skipped and the next level is
                // tried.
                while (true)
                {
                    // Remove wrong characters                
                    if (prefixInbox && !folderPath.StartsWith("Inbox\\"))
                    {
                        folderPath = "Inbox\\" + folderPath;
                    }
                    // Forward slashes become spaces before the split, so only backslashes separate
                    // levels, and square brackets are removed, e.g. "Sent [A]/B" becomes "Sent A
                    // B".
                    folderPath = folderPath.Replace("/", " ");
                    folderPath = folderPath.Replace("[", "");
                    folderPath = folderPath.Replace("]", "");

                    destpath = "";
                    bool retry = false;
                    try
                    {
                        // Levels are joined with the server's delimiter, and ExistFolder is
                        // checked before each CreateFolder so existing levels are reused, e.g.
                        // "Box\Inbox\Work" with delimiter "/" builds "Box/", "Box/Inbox/",
                        // "Box/Inbox/Work/".
                        foreach (string dir in folderPath.Split(new[] { "\\", "/" }, StringSplitOptions.RemoveEmptyEntries))
                        {
                            try
                            {
                                if (!string.IsNullOrEmpty(dir))
                                {
                                    destpath += dir;
                                    if (!imapclientservices.ExistFolder(destpath))
                                    {
                                        imapclientservices.CreateFolder(destpath);
                                    }

                                    // The delimiter follows every level, and the Substring below
                                    // removes exactly one trailing character, which matches a
                                    // one-character delimiter.
                                    destpath += imapclientservices.Delimiter;
                                }
                            }
                            catch (Exception)
                            {
                                if (counter <= 5)
                                {
                                    prefixInbox = true;
                                    counter += 1;
                                    retry = true;
                                    break;
                                }
                                counter += 1;
                            }
                        }
                        if (retry)
                        {
                            continue;
                        }
                        break;
                    }
                    catch { break; }
                }

                // If no level was added, destpath is empty and Substring(0, -1) throws
                // ArgumentOutOfRangeException, which the catch turns into a null result.
                folderPath = destpath.Substring(0, destpath.Length - 1);

                // The server is queried once more for the full path, and the folder is created
                // here if it is still missing, so the info returned describes the final path.
                if (imapclientservices.ExistFolder(folderPath))
                {
                    currentfolder = imapclientservices.GetFolderInfo(folderPath);
                }
                else
                {
                    imapclientservices.CreateFolder(folderPath);
                    currentfolder = imapclientservices.GetFolderInfo(folderPath);
                }

                return currentfolder;

            }
            catch (Exception ex)
            {
                errormessage = ex.Message;
                return null;
            }

        }

        /// <summary>
        /// Returns CreateFolder's result. When that is null or throws, it returns the first entry
        /// of folderInfoColl named exactly "Inbox", or null if there is none. folderType is passed
        /// through unchanged.
        /// </summary>
        ImapFolderInfo InitFolderPathID(string folderpath, string folderType)
        {

            ImapFolderInfo folderID = null;
            try
            {
                folderID = CreateFolder(folderpath, folderType);

                if (folderID == null)
                {
                    if (folderInfoColl != null)
                    {
                        foreach (ImapFolderInfo foldercurrent in folderInfoColl)
                        {
                            if (foldercurrent.Name == "Inbox")
                            {
                                folderID = foldercurrent;
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                if (folderInfoColl != null)
                {
                    foreach (ImapFolderInfo foldercurrent in folderInfoColl)
                    {
                        if (foldercurrent.Name == "Inbox")
                        {
                            folderID = foldercurrent;
                            break;
                        }
                    }
                }
            }
            return folderID;
        }


        /// <summary>
        /// Lists the messages of one folder for currentSourceFile, in one of two modes, and returns
        /// whatever was gathered before any exception.
        /// </summary>
        List<OLMFolderFiles> getOLMCurrentFolderFileList(string folderpath)
        {
            List<OLMFolderFiles> folderPIResultList = new List<OLMFolderFiles>();
            try
            {


                // Archive mode keeps entries whose FolderPath equals folderpath exactly and whose
                // lower-cased FileName contains ".xml" anywhere. The other mode ignores folderpath
                // and keeps the selected folder's message files that exist on disk.
                if (!currentSourceFile.isFiletoFolderOption)
                {

                    if (currentSourceFile.olmfileInfo != null)
                    {
                        foreach (OLMFileInfo objFolderPI in currentSourceFile.olmfileInfo)
                        {
                            if (folderpath == objFolderPI.FolderPath)
                            {
                                if (objFolderPI.FileName.ToLower().Contains(".xml"))
                                {
                                    OLMFolderFiles folderPIResult = new OLMFolderFiles();
                                    folderPIResult.entry = objFolderPI.entry;
                                    folderPIResultList.Add(folderPIResult);
                                }

                            }
                        }
                    }
                }
                else
                {
                    if (_olm_Current_selected_Folder != null)
                    {
                        if (_olm_Current_selected_Folder.message_fileList != null)
                        {
                            foreach (string repfile in _olm_Current_selected_Folder.message_fileList)
                            {
                                if (System.IO.File.Exists(repfile))
                                {
                                    OLMFolderFiles folderPIResult = new OLMFolderFiles();
                                    folderPIResult.message_file = repfile;
                                    folderPIResultList.Add(folderPIResult);
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception)
            {
            }

            return folderPIResultList;
        }

        /// <summary>
        /// Replaced by each source file in turn in LoadData; getOLMCurrentFolderFileList and the
        /// extraction step read its isFiletoFolderOption.
        /// </summary>
        sourceFileList currentSourceFile = new sourceFileList();
        string rootFolder = "Inbox";
        bool cancel_process = false;
        /// <summary>
        /// Set by CreateFolder when a folder level fails, for the rest of that call.
        /// </summary>
        bool prefixInbox = false;
        /// <summary>
        /// Runs on a BackgroundWorker thread, so every control change checks InvokeRequired. With
        /// an empty sourceFileListData nothing happens and the buttons stay as they are.
        /// </summary>
        void LoadData(object sender, DoWorkEventArgs doWorkEventArgs)
        {

            if (sourceFileListData.Count != 0)
            {
                try
                {

                    // Switching the text to "Cancel" makes Button5Click only raise cancel_process
                    // instead of closing, and disabling Import keeps a second worker from
                    // starting.
                    if (buttonImport.InvokeRequired)
                    {
                        buttonImport.Invoke(new MethodInvoker(delegate
                        {

                            buttonCancel.Text = "Cancel";
                            buttonImport.Enabled = false;
                        }));
                    }
                    else
                    {
                        buttonCancel.Text = "Cancel";
                        buttonImport.Enabled = false;
                    }


                    // Cleared here so that a cancel or error from an earlier run does not stop or
                    // mark this one.
                    cancel_process = false;
                    errormessage = "";

                    foreach (sourceFileList sourceFileListObj in sourceFileListData)
                    {

                        if (cancel_process == true) { break; }

                        currentSourceFile = sourceFileListObj;

                        // The reader and the form fields are repointed at this file's folders, zip
                        // and temp path; ImportMailItems writes its .eml files under the tempPath
                        // set here.
                        olmreader.szFastConversion = sourceFileListObj.isFiletoFolderOption;
                        olmreader.olmfolderInfo = olmfolderInfo = sourceFileListObj.olmfolderInfo;
                        olmreader.olmfileInfo = olmfileInfo = sourceFileListObj.olmfileInfo;
                        olmreader.zipfile = zipfile = sourceFileListObj.zipfile;
                        olmreader.tempPath = tempPath = sourceFileListObj.tempPath;

                        // The source file name becomes the first level of every destination path,
                        // so each file's folders land under their own top folder on the server.
                        DestinationStoreName = sourceFileListObj.FileName;
                        sourceFileListObj.Status = "Running";

                        // A null folder list throws here and the outer catch ends the whole run,
                        // not just this file.
                        foreach (OLMFolderInfo objFolderPI in olmfolderInfo)
                        {
                            if (cancel_process == true) { break; }
                            // Only folders whose tree node is checked are imported, so each entry
                            // needs a non-null TreeNode.
                            if (objFolderPI.TreeNode.Checked == true)
                            {
                                if (cancel_process == false)
                                {
                                    // Example: file "mail.olm" and tree path
                                    // "Local\com.microsoft.__Messages\Inbox (2)" give
                                    // "mail.olm\Inbox 2". The removals apply anywhere in the
                                    // string, the file name included.
                                    string path = DestinationStoreName + "\\" + objFolderPI.FolderTreePath;
                                    path = path.Replace("Local\\", "");
                                    path = path.Replace("Local/", "");
                                    path = path.Replace("com.microsoft.__Messages\\", "");
                                    path = path.Replace("com.microsoft.__Messages/", "");
                                    path = path.Replace("(", "");
                                    path = path.Replace(")", "");
                                    path = path.Replace("$", "");

                                    if (!objFolderPI.FolderPath.Contains("com.microsoft.__Attachments") & !string.IsNullOrEmpty(path))
                                    {
                                        // Both the form and the reader need this folder:
                                        // getOLMCurrentFolderFileList reads the form field, and
                                        // the reader uses its own copy while extracting.
                                        olmreader._olm_Current_selected_Folder = _olm_Current_selected_Folder = objFolderPI;

                                        List<OLMFolderFiles> folderPIResultList = getOLMCurrentFolderFileList(objFolderPI.FolderPath);
                                        int counter = folderPIResultList.Count;

                                        // Folder creation happens only inside this branch, so
                                        // source folders with no listed messages produce no folder
                                        // on the server.
                                        if (counter > 0)
                                        {
                                            try
                                            {
                                                // A null folder makes SelectFolder throw, and the
                                                // catch swallows it. The messages are still read and
                                                // counted, but ImportImapServer uploads nothing
                                                // while CurrentFolder is null.
                                                CurrentFolder = InitFolderPathID(path, "");
                                                imapclientservices.SelectFolder(CurrentFolder.Name);

                                                // Subscribes to the folder that SelectFolder just
                                                // made current on the client, so it is the same
                                                // folder the uploads target.
                                                imapclientservices.SubscribeFolder(imapclientservices.CurrentFolder.Name);
                                            }
                                            catch (Exception) { }

                                            try
                                            {

                                                if (buttonImport.InvokeRequired)
                                                {
                                                    buttonImport.Invoke(new MethodInvoker(delegate
                                                        {

                                                            objectListView1.RefreshObject(sourceFileListObj);
                                                            // Maximum is the number of listed files, and
                                                            // itemCount grows by at most one per file, so the
                                                            // Value assigned later never exceeds it.
                                                            progressBar1.Maximum = counter;
                                                            labelFol.Text = "Current Running Folder : " + path;
                                                        }));
                                                }
                                                else
                                                {
                                                    objectListView1.RefreshObject(sourceFileListObj);
                                                    progressBar1.Maximum = counter;
                                                    labelFol.Text = "Current Running Folder : " + path;
                                                }

                                                if (folderPIResultList.Count > 0)
                                                {


                                                    int itemCount = 0;
                                                    foreach (OLMFolderFiles folderFile in folderPIResultList)
                                                    {
                                                        try
                                                        {
                                                            if (cancel_process == true)
                                                                break;

                                                            OLMMessageInfo olmMessage = null;

                                                            // Archive mode extracts the entry from the open zip,
                                                            // while the file-to-folder mode reads the message
                                                            // file from disk.
                                                            if (!currentSourceFile.isFiletoFolderOption)
                                                            {
                                                                olmMessage = olmreader.ExtractOLMMessageNew(olmreader.zipfile, folderFile.entry, folderFile.entry.FileName);
                                                            }
                                                            else
                                                            {
                                                                olmMessage = olmreader.ExtractOLMMessageNew(folderFile.message_file, currentSourceFile.isFiletoFolderOption);
                                                            }

                                                            // Null results and any messagetype other than
                                                            // "email" are skipped without increasing itemCount.
                                                            if (olmMessage != null && olmMessage.messagetype == "email")
                                                            {
                                                                // Any SoftwareAs other than "full" (any case) caps
                                                                // each folder at 30 messages: the check runs before
                                                                // a message is handled, so itemCount values 0 to 29
                                                                // pass. A null SoftwareAs throws here, and the
                                                                // message is dropped by the outer catch.
                                                                if (SoftwareAs.ToLower() != "full")
                                                                {
                                                                    if (itemCount > 29)
                                                                    {
                                                                        break;
                                                                    }
                                                                }

                                                                try
                                                                {
                                                                    // The nested checks are case-insensitive substring
                                                                    // tests, so "IPM.Note" is uploaded while classes
                                                                    // containing "contact", "appointment", "task",
                                                                    // "activity", "stickynote" or "distlist" are passed
                                                                    // over.
                                                                    MapiMessage message = olmreader.CreateMapiMessage(olmMessage);                                                                    
                                                                    if (!message.MessageClass.ToLower().Contains("activity"))
                                                                    {
                                                                        if (!message.MessageClass.ToLower().Contains("contact"))
                                                                        {
                                                                            if (!message.MessageClass.ToLower().Contains("appointment"))
                                                                            {
                                                                                if(!message.MessageClass.ToLower().Contains("task"))
                                                                                {
                                                                                    if(!message.MessageClass.ToLower().Contains("stickynote"))
                                                                                    {
                                                                                        if(!message.MessageClass.ToLower().Contains("distlist"))
                                                                                        {                                                                                           
                                                                                            ImportImapServer(message.MessageClass, message);
                                                                                        }
                                                                                    }
                                                                                }                                                                               
                                                                            }
                                                                        }
                                                                    }

                                                                    // itemCount also counts items that the class filters
                                                                    // above skipped, so the trial cap and the progress
                                                                    // count include them. Messages whose conversion
                                                                    // threw are not counted.
                                                                    itemCount += 1;

                                                                    // Invoke blocks until the UI thread has run the
                                                                    // delegate, so the itemCount and message it reads
                                                                    // still belong to this iteration. A null Subject
                                                                    // leaves the text unchanged, though the bar still
                                                                    // moves, e.g. "(3/40 Items)".
                                                                    if (buttonImport.InvokeRequired)
                                                                    {
                                                                        buttonImport.Invoke(new MethodInvoker(delegate
                                                                            {
                                                                                progressBar1.Value = itemCount;


                                                                                if (message.Subject != null)
                                                                                {
                                                                                    string retText = "Please wait Saving Message : (" + itemCount.ToString() + "/" + counter.ToString() + " Items) " + Environment.NewLine + message.Subject;
                                                                                    toolStripStatusL1.Text = retText;
                                                                                }

                                                                            }));
                                                                    }
                                                                    else
                                                                    {
                                                                        if (message.Subject != null)
                                                                        {
                                                                            string retText = "Please wait Saving Message : (" + itemCount.ToString() + "/" + counter.ToString() + " Items) " + Environment.NewLine + message.Subject;
                                                                            toolStripStatusL1.Text = retText;
                                                                        }
                                                                    }
                                                                }
                                                                catch (Exception ex)
                                                                {
                                                                    errormessage = ex.Message;
                                                                }

                                                            }

                                                        }
                                                        catch
                                                        {

                                                        }
                                                    }



                                                }

                                            }
                                            catch
                                            {
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // Set once the folder loop ends, including for the file that was running
                        // when cancel was pressed and for files whose messages failed; files after
                        // a cancel keep their earlier status.
                        sourceFileListObj.Status = "Completed";
                        if (buttonImport.InvokeRequired)
                        {
                            buttonImport.Invoke(new MethodInvoker(delegate
                            {
                                objectListView1.RefreshObject(sourceFileListObj);
                            }));
                        }
                        else
                        {
                            objectListView1.RefreshObject(sourceFileListObj);
                        }
                    }



                    // Import's text becomes "Completed", so a later click on it closes the form
                    // rather than starting another run.
                    if (buttonImport.InvokeRequired)
                    {
                        buttonImport.Invoke(new MethodInvoker(delegate
                            {
                                buttonImport.Enabled = true;
                                progressBar1.Value = 0;

                                buttonImport.Text = "Completed";
                                buttonCancel.Text = "Exit";

                                labelFol.Text = "--------";
                                toolStripStatusL1.Text = errormessage == "" ? "Saving process has been completed successfully" : "Saving process has been completed with errors: " + errormessage;
                            }));
                    }
                    else
                    {
                        buttonImport.Enabled = true;
                        progressBar1.Value = 0;

                        buttonImport.Text = "Completed";
                        buttonCancel.Text = "Exit";

                        labelFol.Text = "--------";
                        toolStripStatusL1.Text = errormessage == "" ? "Saving process has been completed successfully" : "Saving process has been completed with errors: " + errormessage;
                    }
                }
                catch (Exception ex)
                {
                    // The run stopped: the error is shown and the buttons are given back, so
                    // another run can start.
                    buttonImport.Invoke(new MethodInvoker(delegate
                    {
                        buttonImport.Enabled = true;
                        buttonCancel.Text = "Exit";
                        toolStripStatusL1.Text = ex.Message;
                    }));
                }
            }
        }

        /// <summary>
        /// Uploads only while a destination folder is set; every item class reaches
        /// ImportMailItems, so itemType does not change the call made, and exceptions are swallowed
        /// here.
        /// </summary>
        private void ImportImapServer(string itemType, MapiMessage message)
        {
            try
            {
                if (CurrentFolder != null)
                {
                    try
                    {
                        if (itemType == "IPF.Note" || itemType == "IPM.Note")
                        {


                            ImportMailItems(message);
                        }
                        else
                        {
                            ImportMailItems(message);
                        }
                    }
                    catch (Exception)
                    {
                    }

                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Splits append on backslashes, drops empty parts and joins the rest onto sourcePath. For
        /// example, "C:\tmp" plus "\temp-1A2B.eml" gives "C:\tmp\temp-1A2B.eml", where a direct
        /// Path.Combine with the rooted "\temp-1A2B.eml" would return only that. A null sourcePath
        /// makes Path.Combine throw.
        /// </summary>
        private string PathCombine(string sourcePath, string append)
        {

            if (!string.IsNullOrEmpty(append))
            {
                foreach (string dir in append.Split(new[] { '\\' }))
                {
                    if (!string.IsNullOrEmpty(dir))
                    {
                        sourcePath = Path.Combine(sourcePath, dir);
                    }
                }
            }
            return sourcePath;
        }

        /// <summary>
        /// This method is used to import Item to the IMAP server.
        /// </summary>
        /// <param name="message"></param>
        private void ImportMailItems(MapiMessage message)
        {
            try
            {
                // Each message gets its own temp file name from GetFormNumber, and the message is
                // written to disk as EML so its path can be handed to AppendMessage.
                string tempsavepath1 = PathCombine(tempPath, "\\temp-" + GetFormNumber() + ".eml");
                message.Save(tempsavepath1, SaveOptions.DefaultEml);

                try
                {
                    // The target is the client's currently selected folder, set by SelectFolder in
                    // LoadData. If no folder or name is present, the file is deleted without an
                    // upload and without an error being recorded.
                    if (imapclientservices != null)
                    {
                        if (imapclientservices.CurrentFolder != null)
                        {
                            if (imapclientservices.CurrentFolder.Name != null)
                            {
                                imapclientservices.AppendMessage(imapclientservices.CurrentFolder.Name, tempsavepath1);// add item to the IMAP folder
                            }
                        }
                    }
                    // Reached only if AppendMessage did not throw; otherwise the catch deletes
                    // the .eml file.
                    File.Delete(tempsavepath1);
                }
                catch (Exception ex)
                {
                    File.Delete(tempsavepath1);
                    errormessage = ex.Message;
                }

            }
            catch (Exception ex)
            {
                // Reached when building the path or saving the .eml fails, for example with a null
                // tempPath; no file has been written, so nothing is deleted.
                errormessage = ex.Message;
            }
        }

        /// <summary>
        /// XORs the four 32-bit words of a new Guid into one uint and formats it as uppercase hex
        /// without padding, so the result has 1 to 8 characters, e.g. 0x00AB12CD gives "AB12CD".
        /// </summary>
        public string GetFormNumber()
        {
            byte[] buffer = Guid.NewGuid().ToByteArray();
            uint finalGuid = BitConverter.ToUInt32(buffer, 0) ^ BitConverter.ToUInt32(buffer, 4) ^ BitConverter.ToUInt32(buffer, 8) ^ BitConverter.ToUInt32(buffer, 12);
            return finalGuid.ToString("X");
        }

        /// <summary>
        /// A new worker starts only while the text reads "Import Now". During a run the button is
        /// disabled, and afterward its text is "Completed", so the next click closes the form.
        /// </summary>
        void buttonImport_Click(object sender, EventArgs e)
        {
            cancel_process = false;
            if (buttonImport.Text == "Import Now")
            {
                try
                {
                    BackgroundWorker worker = new BackgroundWorker();
                    worker.DoWork += LoadData;
                    worker.RunWorkerAsync();
                }
                catch (Exception)
                {

                }
            }
            else
            {
                Close();
            }

        }

        #endregion
    }
}
