/*
 * Maps each source file in sourceFileListData to an Office 365 mailbox, then uploads the checked
 * folders of every file through Exchange Web Services. Load guesses each mailbox from the file
 * name, and a click or Enter on a row opens a mapping dialog whose result ChangeMappingField
 * writes back. Import Now runs LoadData on a background worker. LoadData loads each file's data
 * into one shared OLMFileReader, creates the target folder through a new O365_Lib for each file,
 * then converts and imports each extracted item with throttling retries. ReportingMessage shows
 * progress and checks the access token on every call, and the shared exservices and ews_refresh
 * fields tie token refresh to the upload.
 */
using Microsoft.Exchange.WebServices.Data;
using vsoftware_comman_api;
using BrightIdeasSoftware;
using Microsoft.Identity.Client;
using SevenZip;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using System.IO;
using System;
using System.ComponentModel.Design;
using System.Windows.Forms.VisualStyles;
using System.Linq;

namespace BrabeVio
{
    public partial class ExportToOffice365 : System.Windows.Forms.Form
    {
        public System.Windows.Forms.TreeView treeView { get; set; }
        /// <summary>
        /// Any value other than "full", compared without case, caps each folder's upload at 30
        /// items in LoadData. It must not be null when an import runs, since LoadData calls ToLower
        /// on it.
        /// </summary>
        public string SoftwareAs { get; set; }
        /// <summary>
        /// Scratch folder for the reader. LoadData replaces it with each source file's own tempPath
        /// and wipes it with EraseDirectory before every checked folder, so nothing kept there
        /// survives from one folder to the next.
        /// </summary>
        public string tempPath { get; set; }
        public string DestinationStoreName { get; set; }
        public vsoftware_comman_api.Lisense lc { get; set; }
        /// <summary>
        /// Load reads pd.pd_title as its first step, outside its try block, so this must be set
        /// before the form is shown.
        /// </summary>
        public Product pd { get; set; }
        /// <summary>
        /// Mailbox that Load gives to every unmapped file whose name matches no entry in
        /// MailBoxList.
        /// </summary>
        public string defaultusername { get; set; }
        /// <summary>
        /// Checked between source files and between items. When it is set, LoadData leaves its
        /// loops and closes the form at the end. Both buttonImport_click and LoadData reset it to
        /// false before work starts.
        /// </summary>
        private bool cancel_process = false;
        private Microsoft.Exchange.WebServices.Data.Folder CurrentFolder;
        /// <summary>
        /// These three are handed to the reader in Load, then overwritten for each source file in
        /// LoadData, so after an import they hold the last file's data.
        /// </summary>
        public List<OLMFolderInfo> olmfolderInfo { get; set; }
        public List<OLMFileInfo> olmfileInfo { get; set; }
        public SevenZip.SevenZipExtractor zipfile { get; set; }
        /// <summary>
        /// A single reader shared by all source files. It is created in Load, and LoadData points
        /// it at each file's folders, file entries, archive and temp path before that file's
        /// folders are read.
        /// </summary>
        private OLMFileReader olmreader;
        /// <summary>
        /// Rows shown in the list view. Load fills in empty Mailbox values, the mapping dialog
        /// changes them, and LoadData walks them in order and sets each Status to Running and then
        /// Completed.
        /// </summary>
        public List<sourceFileList> sourceFileListData { get; set; }
        public string SERVER { get; set; }
        public bool connecting_thread { get; set; }
        /// <summary>
        /// Holds only the latest error seen during an import. LoadData clears it at the start, and
        /// whether it is empty decides between the success message and the with-errors message at
        /// the end.
        /// </summary>
        string errormessage = "";
        /// <summary>
        /// Archive folder path of the folder being read, passed to getOLMCurrentFolderFileList.
        /// </summary>
        string foldername = "";
        /// <summary>
        /// EWS service used for uploads. A token refresh replaces it or gives it new credentials
        /// and copies it into o365_Lib, so both use the same token.
        /// </summary>
        public ExchangeService exservices { get; set; }
        /// <summary>
        /// Mailbox addresses offered for mapping. Load matches file names against the part before
        /// '@', and ColumnMapping and ChangeMappingField do nothing while the list is empty.
        /// </summary>
        public System.Collections.Generic.List<string> MailBoxList { get; set; }
        private string pd_title;
        /// <summary>
        /// Non-null only while the mapping dialog is open. ColumnMapping opens a new dialog only
        /// when this is null, and the dialog's FormClosed handler sets it back to null.
        /// </summary>
        EWS_Mapping mappingForm;
        /// <summary>
        /// CreateFolder binds these three to the mailbox's well-known Contacts, Calendar and Tasks
        /// folders on every call, whether or not the path needs them.
        /// </summary>
        Microsoft.Exchange.WebServices.Data.Folder ContactCurrentFolder;
        Microsoft.Exchange.WebServices.Data.Folder CalendarCurrentFolder;
        Microsoft.Exchange.WebServices.Data.Folder TaskCurrentFolder;
        /// <summary>
        /// Created fresh for each source file in LoadData. When it is not null, a token refresh
        /// swaps in the refreshed service, so uploads already under way pick up the new
        /// credentials.
        /// </summary>
        vsoftware_comman_api.O365_Lib o365_Lib;
        /// <summary>
        /// Sign-in state shared with the token refresh methods: login type, client and tenant ids,
        /// expiry time, the current auth result and the service built from it. It must be set
        /// before an import, because RefreshTokan and LoadData read its members directly.
        /// </summary>
        public AccessParameters _access_paramiter { get; set; }
        /// <summary>
        /// Target mailbox of the source file being imported. When it is empty, CreateFolder binds
        /// folders of the signed-in account instead of a named mailbox.
        /// </summary>
        string currentmailbox = "";
        /// <summary>
        /// True while a token refresh is in progress. LoadData waits on it when it starts with no
        /// service.
        /// </summary>
        private bool ews_refresh = false;
        /// <summary>
        /// Folder node that LoadData is reading. In file-to-folder mode,
        /// getOLMCurrentFolderFileList takes the message file list from this node and ignores its
        /// path argument.
        /// </summary>
        private OLMFolderInfo _olm_Current_selected_Folder { get; set; } = null;

        /// <summary>
        /// Starts as an empty entry so getOLMCurrentFolderFileList can read its flags before any
        /// import runs. LoadData points it at each source file in turn.
        /// </summary>
        sourceFileList currentSourceFile = new sourceFileList();
 
        /// <summary>
        /// Only builds the controls. The caller sets the public properties, above all pd,
        /// sourceFileListData, MailBoxList and _access_paramiter, which Load and the import read
        /// without creating them.
        /// </summary>
        public ExportToOffice365()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Fills in a mailbox for each source file that has none, then shows all files and sets up
        /// the shared reader. A file name is compared with each mailbox by the text before its
        /// first '@', ignoring case: file name "sales@old" and mailbox "Sales@new" both give
        /// "sales" and match, and the first match wins. A file name without '@' is compared whole.
        /// A mailbox without '@' yields an empty name, so it can match only an empty file name.
        /// Files that match nothing get defaultusername.
        /// </summary>
        private void ExportToOffice365_Load(object sender, EventArgs e)
        {
            pd_title = pd.pd_title;
            try
            {
                if (sourceFileListData != null)
                {
                    foreach (sourceFileList m in sourceFileListData)
                    {
                        if (string.IsNullOrEmpty(m.Mailbox))
                        {
                            try
                            {
                                // Only rows that arrive without a mailbox are marked Pending. Rows
                                // that already have one keep their existing status.
                                m.Status = "Pending";
                                bool isMail = false;
                                string fileName = m.FileName;
                                string[] parts = fileName.Split(new char[] { '@' });
                                if (parts.Count() > 1)
                                {
                                    fileName = parts[0];
                                }
                                foreach (string user in MailBoxList)
                                {
                                    try
                                    {
                                        string userName = "";
                                        string[] userparts = user.Split(new char[] { '@' });
                                        if (userparts.Count() > 1)
                                        {
                                            userName = userparts[0];
                                        }

                                        if (fileName.ToLower() == userName.ToLower())
                                        {

                                            isMail = true;
                                            m.Mailbox = user;
                                            break;
                                        }
                                    }
                                    catch
                                    {
                                    }

                                }
                                if (!isMail)
                                {
                                    m.Mailbox = defaultusername;
                                }
                            }
                            catch
                            {

                            }
                        }
                    }

                }
            }
            catch
            {

            }

            objectListView1.AddObjects(sourceFileListData);
            // The reader starts with the form-level data, and LoadData overwrites each of these
            // four values for every source file before it reads anything.
            olmreader = new OLMFileReader();
            olmreader.tempPath = tempPath;
            olmreader.olmfileInfo = olmfileInfo;
            olmreader.olmfolderInfo = olmfolderInfo;
            olmreader.zipfile = zipfile;

        }
        private void button2_Click(object sender, EventArgs e)
        {
            this.Close();
        }
        /// <summary>
        /// The Cancel button closes the form directly and does not set cancel_process.
        /// </summary>
        private void button5_Click(object sender, EventArgs e)
        {

            this.Close();

        }
        /// <summary>
        /// Deletes the files in folderPath, then, if recursive is set, each subfolder through this
        /// same method, then the folder itself. It returns false only when the folder does not
        /// exist. Every failed delete is swallowed and the result is still true, so true does not
        /// mean the folder is gone.
        /// </summary>
        public static bool EraseDirectory(string folderPath, bool recursive)
        {
            if (!Directory.Exists(folderPath))
            {
                return false;
            }

            // Delete the files within the directory first
            try
            {
                // Files go first because Directory.Delete below is non-recursive and throws on a
                // folder that is not empty. That exception is swallowed, leaving the folder in
                // place.
                foreach (string file in Directory.GetFiles(folderPath))
                {
                    try
                    {
                        File.Delete(file);
                    }
                    catch
                    {
                    }
                }
            }
            catch
            {
            }

            // Recursively erase the subfolders if the option is specified
            if (recursive)
            {
                try
                {
                    foreach (string subFolder in Directory.GetDirectories(folderPath))
                    {
                        try
                        {
                            EraseDirectory(subFolder, recursive);
                        }
                        catch
                        {
                        }
                    }
                }
                catch
                {
                }
            }
            // Remove the folder
            try
            {
                Directory.Delete(folderPath);
            }
            catch
            {
            }
            return true;
        }

        private bool IsValidEmail(string email)
        {
            try
            {
                var addr = new System.Net.Mail.MailAddress(email);
                return addr.Address == email;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Lists the items of one folder in one of two ways, chosen by the current source file.
        /// Without the file-to-folder option, it keeps every archive entry whose FolderPath equals
        /// folderpath exactly and whose file name contains ".xml" in any case. With the option, it
        /// takes the message files of _olm_Current_selected_Folder that still exist on disk and
        /// ignores folderpath. On an exception it returns the items gathered so far, and an empty
        /// list makes LoadData skip the folder.
        /// </summary>
        private List<OLMFolderFiles> getOLMCurrentFolderFileList(string folderpath)
        {
            List<OLMFolderFiles> olmCurrentFolderpaths = new List<OLMFolderFiles>();
            try
            {
                if (!currentSourceFile.isFiletoFolderOption)
                {
                    if (currentSourceFile.olmfileInfo != null)
                    {
                        foreach (OLMFileInfo objx in currentSourceFile.olmfileInfo)
                        {
                            if (folderpath == objx.FolderPath && objx.FileName.ToLower().Contains(".xml"))
                            {
                                OLMFolderFiles objtemp = new OLMFolderFiles();
                                objtemp.entry = objx.entry;
                                olmCurrentFolderpaths.Add(objtemp);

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
                            foreach (var message_file in _olm_Current_selected_Folder.message_fileList)
                            {
                                if (File.Exists(message_file))
                                {
                                    OLMFolderFiles objtemp = new OLMFolderFiles();
                                    objtemp.message_file = message_file;
                                    olmCurrentFolderpaths.Add(objtemp);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {


            }

            return olmCurrentFolderpaths;


        }
        /// <summary>
        /// Returns the EWS folder for folderPath in currentmailbox, or in the signed-in mailbox
        /// when that is empty, creating missing folders on the way. A path containing "contact",
        /// "calendar" or "task" in any case returns the well-known Contacts, Calendar or Tasks
        /// folder at once, checked in that order, so "Multitasking" also lands in Tasks. Any other
        /// path is walked segment by segment, split on either slash, and each folder is created
        /// when missing. The method returns null if binding the root or the well-known folders
        /// fails.
        /// </summary>
        private Folder CreateFolder(string folderPath, string FolderType)
        {
            try
            {
                bool isContact = false;
                bool isCalendar = false;
                string[] folarr = folderPath.Split(new string[] { @"\", @"/" }, StringSplitOptions.None);
                // Known type words, in either listed spelling, become folder class names. Any
                // other non-empty value passes through unchanged and becomes the class of every
                // folder this call creates.
                if (FolderType == "Appointment" || FolderType == "calendar")
                {
                    FolderType = "IPF.Appointment";
                }
                else if (FolderType == "Activity" || FolderType == "journal")
                {
                    FolderType = "IPF.Activity";
                }
                else if (FolderType == "Task" || FolderType == "task")
                {
                    FolderType = "IPF.Task";
                }
                else if (FolderType == "Notes" || FolderType == "note")
                {
                    FolderType = "IPF.StickyNote";
                }
                else if (FolderType == "Contact" || FolderType == "contact")
                {
                    FolderType = "IPF.Contact";
                }
                if (folderPath.ToLower().Contains("contact"))
                {
                    isContact = true;
                }
                else if (folderPath.ToLower().Contains("calendar"))
                {
                    isCalendar = true;
                }
                Folder parentFolder = null;
                FolderId parentfolderId = null;
                // A FolderId built from a mailbox address needs no server call. The signed-in
                // user's root has to be bound to get its id.
                if (!string.IsNullOrEmpty(currentmailbox))
                {
                    parentfolderId = new FolderId(WellKnownFolderName.MsgFolderRoot, currentmailbox);
                }
                else
                {
                    parentFolder = Folder.Bind(exservices, WellKnownFolderName.MsgFolderRoot);
                    parentfolderId = parentFolder.Id;
                }

                // All three well-known folders are bound on every call, so a mailbox that cannot
                // be opened fails here and the method returns null.
                if (!string.IsNullOrEmpty(currentmailbox))
                {
                    ContactCurrentFolder = Microsoft.Exchange.WebServices.Data.Folder.Bind(exservices, new Microsoft.Exchange.WebServices.Data.FolderId(Microsoft.Exchange.WebServices.Data.WellKnownFolderName.Contacts, currentmailbox));
                    CalendarCurrentFolder = Microsoft.Exchange.WebServices.Data.Folder.Bind(exservices, new Microsoft.Exchange.WebServices.Data.FolderId(Microsoft.Exchange.WebServices.Data.WellKnownFolderName.Calendar, currentmailbox));
                    TaskCurrentFolder = Microsoft.Exchange.WebServices.Data.Folder.Bind(exservices, new Microsoft.Exchange.WebServices.Data.FolderId(Microsoft.Exchange.WebServices.Data.WellKnownFolderName.Tasks, currentmailbox));

                }
                else
                {
                    ContactCurrentFolder = Microsoft.Exchange.WebServices.Data.Folder.Bind(exservices, Microsoft.Exchange.WebServices.Data.WellKnownFolderName.Contacts);
                    CalendarCurrentFolder = Microsoft.Exchange.WebServices.Data.Folder.Bind(exservices, Microsoft.Exchange.WebServices.Data.WellKnownFolderName.Calendar);
                    TaskCurrentFolder = Microsoft.Exchange.WebServices.Data.Folder.Bind(exservices, Microsoft.Exchange.WebServices.Data.WellKnownFolderName.Tasks);

                }
                if (folderPath.ToLower().Contains("contact"))
                {
                    if (!string.IsNullOrEmpty(currentmailbox))
                    {
                        parentfolderId = new FolderId(WellKnownFolderName.Contacts, currentmailbox);
                        parentFolder = Folder.Bind(exservices, parentfolderId);
                        return parentFolder;
                    }
                    else
                    {
                        parentFolder = Folder.Bind(exservices, WellKnownFolderName.Contacts);
                        return parentFolder;

                    }
                }
                else if (folderPath.ToLower().Contains("calendar"))
                {
                    if (!string.IsNullOrEmpty(currentmailbox))
                    {
                        parentfolderId = new FolderId(WellKnownFolderName.Calendar, currentmailbox);
                        parentFolder = Folder.Bind(exservices, parentfolderId);
                        return parentFolder;
                    }
                    else
                    {
                        parentFolder = Folder.Bind(exservices, WellKnownFolderName.Calendar);
                        return parentFolder;

                    }
                }
                else if (folderPath.ToLower().Contains("task"))
                {
                    if (!string.IsNullOrEmpty(currentmailbox))
                    {
                        parentfolderId = new FolderId(WellKnownFolderName.Tasks, currentmailbox);
                        parentFolder = Folder.Bind(exservices, parentfolderId);
                        return parentFolder;
                    }
                    else
                    {
                        parentFolder = Folder.Bind(exservices, WellKnownFolderName.Tasks);
                        return parentFolder;

                    }
                }

                // parentfolderId always points at the deepest folder found or created so far, and
                // that folder is what the method returns. Empty segments, such as those from a
                // leading or doubled separator, are skipped.
                foreach (string foldname in folarr)
                {
                    if (!string.IsNullOrEmpty(foldname))
                    {
                        if (exservices != null)
                        {
                            try
                            {
                                // Lists only the direct children of the current parent. If several
                                // children share the segment's name, the last one listed wins,
                                // because the loop does not stop at a match.
                                FindFoldersResults findFolderResults = this.exservices.FindFolders(parentfolderId, new FolderView(int.MaxValue));
                                bool found = false;
                                foreach (Microsoft.Exchange.WebServices.Data.Folder objFolder in findFolderResults)
                                {
                                    if (isContact)
                                    {
                                        if (objFolder.FolderClass == "IPF.Contact")
                                        {
                                            ContactCurrentFolder = objFolder;
                                        }
                                    }
                                    else if (isCalendar)
                                    {
                                        if (objFolder.FolderClass == "IPF.Appointment")
                                        {
                                            CalendarCurrentFolder = objFolder;
                                        }
                                    }
                                    if (objFolder.DisplayName == foldname)
                                    {
                                        found = true;
                                        parentFolder = objFolder;
                                        parentfolderId = objFolder.Id;
                                    }
                                }
                                // When no type was passed in, the type is picked from the name of
                                // the first missing segment and kept for every deeper missing
                                // folder. For "Journal\Old" with neither folder present, both get
                                // IPF.Activity. For "Archive\Inbox" with nothing present,
                                // "Archive" falls to IPF.Note and "Inbox" inherits it.
                                if (!found)
                                {
                                    if (FolderType == "")
                                    {
                                        if (foldname == "Inbox")
                                        {
                                            FolderType = "IPF.Note";
                                        }
                                        else if (foldname == "Contacts")
                                        {
                                            FolderType = "IPF.Contact";
                                        }
                                        else if (foldname == "Calendar")
                                        {
                                            FolderType = "IPF.Appointment";
                                        }
                                        else if (foldname == "Journal")
                                        {
                                            FolderType = "IPF.Activity";
                                        }
                                        else if (foldname == "Notes")
                                        {
                                            FolderType = "IPF.StickyNote";
                                        }
                                        else if (foldname == "Tasks")
                                        {
                                            FolderType = "IPF.Task";
                                        }
                                        else
                                        {
                                            FolderType = "IPF.Note";
                                        }
                                    }
                                    Folder folder = new Folder(exservices)
                                    {
                                        DisplayName = foldname,
                                        FolderClass = FolderType
                                    };
                                    folder.Save(parentfolderId);
                                    parentFolder = folder;
                                    parentfolderId = folder.Id;
                                }
                            }
                            catch (Exception ex)
                            {
                                // A failed lookup or save for one segment is only written to the
                                // console. The walk goes on under the last folder found or
                                // created.
                                Console.WriteLine(ex.Message);
                            }
                        }
                    }

                }
                // If every segment was skipped or failed, this is the root bound above when
                // currentmailbox was empty. It is null when a mailbox address was given, because
                // only an id was built in that case.
                return parentFolder;

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Wraps CreateFolder. If CreateFolder throws, the message is shown and the signed-in
        /// user's Inbox is returned instead, whatever mailbox was targeted. A null result from
        /// CreateFolder is passed through unchanged.
        /// </summary>
        private Microsoft.Exchange.WebServices.Data.Folder InitFolderPathID(string folderpath, string folderType)
        {
            try
            {
                return CreateFolder(folderpath, folderType);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return Microsoft.Exchange.WebServices.Data.Folder.Bind(exservices, Microsoft.Exchange.WebServices.Data.WellKnownFolderName.Inbox);
            }
        }

        /// <summary>
        /// Sets the token label from any thread, going through Invoke when the caller is not on the
        /// UI thread. Refresh repaints the label immediately rather than waiting for the next
        /// paint.
        /// </summary>
        private void printTokenMsg(string txt)
        {
            if (labelTokan.InvokeRequired)
            {
                labelTokan.Invoke((MethodInvoker)delegate
                {
                    labelTokan.Text = txt;
                    labelTokan.Refresh();
                });
            }
            else
            {
                labelTokan.Text = txt;
                labelTokan.Refresh();
            }
        }


        /// <summary>
        /// Keeps the access token usable, and acts only for the "MFA" login type. When a service
        /// exists, it renews the token if fewer than ten minutes remain and puts the new
        /// credentials on the shared service. When none exists, it signs in, builds a service and
        /// probes it. It ends by writing the mailbox and expiry to the token label and clearing
        /// ews_refresh. Being async void, it returns to its caller at its first await that does not
        /// complete at once, so callers can only wait on it through ews_refresh.
        /// </summary>
        private async void RefreshTokan()
        {
            if (_access_paramiter._login_type != "MFA")
            {
                return;
            }

            // end is the moment of the call, and the remaining minutes are measured from it both
            // before and after any refresh.
            string TokanStatus = "Please wait ....";
            double TimeRemain = 0;
            System.DateTime end = DateTime.Now;
            if (_access_paramiter != null)
            {
                // A refresh with no mailbox of its own shows the form's current target mailbox in
                // the status text.
                if (_access_paramiter.currentmailbox == null)
                {
                    _access_paramiter.currentmailbox = currentmailbox;
                }
            }
            if (_access_paramiter.exservices != null)
            {
                try
                {
                    TokanStatus = _access_paramiter.currentmailbox + " Tokan Expire Time : " + _access_paramiter.session_expire_time.LocalDateTime.ToString();
                    // Example: expiry at 10:30 local time and a call at 10:22:30 give TimeRemain
                    // 7.5, which is under 10 and triggers a refresh. If reading the expiry throws,
                    // TimeRemain stays 0 and a refresh is attempted as well.
                    TimeRemain = _access_paramiter.session_expire_time.LocalDateTime.Subtract(end).TotalMinutes;
                    TokanStatus = TokanStatus + " (Minute :" + TimeRemain.ToString() + ")";

                }
                catch
                {

                }

                try
                {
                    if (TimeRemain < 10)
                    {
                        // The flag is set before the refresh and cleared at the end of this method,
                        // whatever the outcome. LoadData polls this flag while it waits for a service.
                        ews_refresh = true;
                        printTokenMsg("Please wait -- refresh access token");
                        if (_access_paramiter != null)
                        {
                            try
                            {
                                AuthenticationResult authResult = null;
                                // The null authResult is passed in as the starting value. The
                                // result is stored on _access_paramiter before it is checked, so a
                                // null result also replaces any earlier one.
                                _access_paramiter.authResult = authResult = await _access_paramiter.RefreshAccessToken(authResult, _access_paramiter);
                                if (authResult != null)
                                {

                                    {
                                        // Only the credentials change; the same ExchangeService
                                        // object, with its URL and headers, is kept. The form and
                                        // o365_Lib are pointed at it so later calls use the new
                                        // token.
                                        _access_paramiter.exservices.Credentials = new OAuthCredentials(authResult.AccessToken);
                                        exservices = _access_paramiter.exservices;
                                        if (o365_Lib != null)
                                        {
                                            o365_Lib.exservices = exservices;
                                        }
                                    }
                                }
                                printTokenMsg("Refresh tokan Successfully: " + _access_paramiter.authResult.Account.Username);
                                ews_refresh = false;
                            }
                            catch (MsalException ex)
                            {
                                printTokenMsg("Error acquiring access token: " + ex.Message);
                            }

                        }
                    }
                }
                catch (Exception ex)
                {
                    printTokenMsg(ex.Message);
                }
            }
            else
            {
                // With no service yet, the method signs in from scratch against the common
                // authority of the public cloud, using the stored client and tenant ids.
                try
                {

                    printTokenMsg("Please wait -- refresh access token");
                    if (_access_paramiter == null)
                    {
                        _access_paramiter = new AccessParameters();
                    }
                    try
                    {
                        AuthenticationResult authResult = null;
                        try
                        {
                            ews_refresh = true;
                            var options = new PublicClientApplicationOptions
                            {
                                ClientId = _access_paramiter.enterprise_client_id,
                                TenantId = _access_paramiter.enterprise_tenant_id,
                            };
                            var _TenantType = "common";
                            _access_paramiter.Tenant_type = _TenantType;
                            var publicClientApp = PublicClientApplicationBuilder.CreateWithApplicationOptions(options)
                                .WithAuthority(AzureCloudInstance.AzurePublic, _TenantType, validateAuthority: true)
                                .Build();
                            if (_access_paramiter._delete_action)
                            {
                                // _delete_action selects GetAccessToken instead of
                                // RefreshAccessToken. Both are awaited by blocking on Result, so
                                // this branch runs to the end before returning to the caller.
                                _access_paramiter.authResult = authResult = _access_paramiter.GetAccessToken(_access_paramiter).Result;
                            }
                            else
                            {
                                _access_paramiter.authResult = authResult = _access_paramiter.RefreshAccessToken(authResult, _access_paramiter).Result;
                            }
                            var accounts = publicClientApp.GetAccountsAsync().Result;
                            ews_refresh = false;
                        }
                        catch (MsalException ex)
                        {
                            printTokenMsg("Error acquiring access token: " + ex.Message);
                            MessageBox.Show("Error acquiring access token: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                        try
                        {
                            if (authResult != null)
                            {
                                // Builds a new service for the fixed Office 365 EWS endpoint, with
                                // the token as OAuth credentials. X-AnchorMailbox names the
                                // signed-in account so requests are routed to its mailbox.
                                _access_paramiter.exservices = new Microsoft.Exchange.WebServices.Data.ExchangeService();
                                _access_paramiter.exservices.Url = new Uri("https://outlook.office365.com/EWS/Exchange.asmx");
                                _access_paramiter.exservices.Credentials = new Microsoft.Exchange.WebServices.Data.OAuthCredentials(authResult.AccessToken);
                                string login_user = authResult.Account.Username;
                                _access_paramiter.exservices.HttpHeaders.Add("X-AnchorMailbox", login_user);
                                try
                                {
                                    // FindFolders on the message root works as a probe. If the
                                    // token or endpoint cannot be used, it throws here and the
                                    // timeout is never raised. The timeout of 900000 ms is 15
                                    // minutes.
                                    Microsoft.Exchange.WebServices.Data.FolderView fldrvw = new Microsoft.Exchange.WebServices.Data.FolderView(int.MaxValue);
                                    _access_paramiter.exservices.FindFolders(Microsoft.Exchange.WebServices.Data.WellKnownFolderName.MsgFolderRoot, fldrvw);
                                    _access_paramiter.exservices.Timeout = 900000;

                                }
                                catch (Exception ex)
                                {
                                    printTokenMsg(ex.Message);
                                    MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                }

                            }
                        }
                        catch (MsalException ex)
                        {
                            printTokenMsg("Error acquiring access token: " + ex.Message);
                            MessageBox.Show("Error acquiring access token: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }

                    }
                    catch (Exception ex)
                    {
                        printTokenMsg(ex.Message);
                        MessageBox.Show(ex.Message);
                    }

                    // A service built above replaces the form's service and o365_Lib's, even if
                    // the probe failed.
                    if (_access_paramiter.exservices != null)
                    {
                        exservices = _access_paramiter.exservices;
                        if (o365_Lib != null)
                        {
                            o365_Lib.exservices = exservices;
                        }
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
            // Recomputes the status after any refresh so the label shows the new expiry. If this
            // fails, the earlier status or the wait text stays.
            try
            {
                TokanStatus = _access_paramiter.currentmailbox + " Tokan Expire Time : " + _access_paramiter.session_expire_time.LocalDateTime.ToString();
                TimeRemain = _access_paramiter.session_expire_time.LocalDateTime.Subtract(end).TotalMinutes;
                TokanStatus = TokanStatus + " (Minute :" + TimeRemain.ToString() + ")";
                
            }
            catch
            {

            }
            printTokenMsg(TokanStatus);
            // Cleared on every path, which is what ends the polling loop in LoadData.
            ews_refresh = false;

        }

        /// <summary>
        /// A variant that runs for any login type and sets ews_refresh at once. With an existing
        /// service, it refreshes the token only when forceRefresh is true, regardless of time left.
        /// Without one, it signs in and builds and probes a service the same way as the other
        /// overload. Status text goes straight to labelTokan, through Invoke where needed, and
        /// ews_refresh is cleared at the end.
        /// </summary>
        private async void RefreshTokan(bool forceRefresh)
        {

            ews_refresh = true;

            string TokanStatus = "Please wait ....";
            double TimeRemain = 0;
            System.DateTime end = DateTime.Now;
            if (_access_paramiter != null)
            {
                if (_access_paramiter.currentmailbox == null)
                {
                    _access_paramiter.currentmailbox = currentmailbox;
                }
            }
            if (_access_paramiter.exservices != null)
            {
                try
                {
                    TokanStatus = _access_paramiter.currentmailbox + " Tokan Expire Time : " + _access_paramiter.session_expire_time.LocalDateTime.ToString();
                    TimeRemain = _access_paramiter.session_expire_time.LocalDateTime.Subtract(end).TotalMinutes;
                    TokanStatus = TokanStatus + " (Minute :" + TimeRemain.ToString() + ")";
                }
                catch
                {

                }

                try
                {
                    // With a service in place and forceRefresh false, the method only reports the
                    // current expiry.
                    if (forceRefresh)
                    {
                        ews_refresh = true;
                        if (labelTokan.InvokeRequired)
                        {
                            labelTokan.Invoke((MethodInvoker)delegate
                            {
                                labelTokan.Text = "Please wait -- refresh access token";

                            });


                        }
                        else
                        {
                            labelTokan.Text = "Please wait -- refresh access token";
                        }
                        if (_access_paramiter != null)
                        {
                            try
                            {
                                AuthenticationResult authResult = null;
                                _access_paramiter.authResult = authResult = await _access_paramiter.RefreshAccessToken(authResult, _access_paramiter);
                                if (authResult != null)
                                {

                                    {
                                        _access_paramiter.exservices.Credentials = new OAuthCredentials(authResult.AccessToken);
                                        exservices = _access_paramiter.exservices;
                                        if (o365_Lib != null)
                                        {
                                            o365_Lib.exservices = exservices;
                                        }
                                    }
                                }


                                if (labelTokan.InvokeRequired)
                                {
                                    labelTokan.Invoke((MethodInvoker)delegate
                                    {
                                        labelTokan.Text = "Refresh tokan Successfully: " + _access_paramiter.authResult.Account.Username;

                                    });


                                }
                                else
                                {
                                    labelTokan.Text = "Refresh tokan Successfully: " + _access_paramiter.authResult.Account.Username;
                                }

                                ews_refresh = false;

                            }
                            catch (MsalException ex)
                            {
                                labelTokan.Text = "Error acquiring access token: " + ex.Message;
                            }

                        }
                    }
                }
                catch (Exception ex)
                {
                    labelTokan.Text = ex.Message;
                }
            }
            else
            {
                try
                {
                    if (labelTokan.InvokeRequired)
                    {
                        labelTokan.Invoke((MethodInvoker)delegate
                        {
                            labelTokan.Text = "Please wait -- refresh access token";

                        });


                    }
                    else
                    {
                        labelTokan.Text = "Please wait -- refresh access token";
                    }

                    if (_access_paramiter == null)
                    {
                        _access_paramiter = new AccessParameters();
                    }
                    try
                    {
                        AuthenticationResult authResult = null;
                        try
                        {
                            ews_refresh = true;
                            var options = new PublicClientApplicationOptions
                            {
                                ClientId = _access_paramiter.enterprise_client_id,
                                TenantId = _access_paramiter.enterprise_tenant_id,
                            };
                            var _TenantType = "common";
                            _access_paramiter.Tenant_type = _TenantType;
                            var publicClientApp = PublicClientApplicationBuilder.CreateWithApplicationOptions(options)
                                .WithAuthority(AzureCloudInstance.AzurePublic, _TenantType, validateAuthority: true)
                                .Build();
                            if (_access_paramiter._delete_action)
                            {
                                // Same choice as the other overload: GetAccessToken when
                                // _delete_action is set, otherwise RefreshAccessToken, both
                                // blocking on Result.
                                _access_paramiter.authResult = authResult = _access_paramiter.GetAccessToken(_access_paramiter).Result;
                            }
                            else
                            {
                                _access_paramiter.authResult = authResult = _access_paramiter.RefreshAccessToken(authResult, _access_paramiter).Result;
                            }
                            var accounts = publicClientApp.GetAccountsAsync().Result;
                            ews_refresh = false;
                        }
                        catch (MsalException ex)
                        {
                            MessageBox.Show("Error acquiring access token: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                        try
                        {
                            if (authResult != null)
                            {
                                _access_paramiter.exservices = new Microsoft.Exchange.WebServices.Data.ExchangeService();
                                _access_paramiter.exservices.Url = new Uri("https://outlook.office365.com/EWS/Exchange.asmx");
                                _access_paramiter.exservices.Credentials = new Microsoft.Exchange.WebServices.Data.OAuthCredentials(authResult.AccessToken);
                                string login_user = authResult.Account.Username;
                                _access_paramiter.exservices.HttpHeaders.Add("X-AnchorMailbox", login_user);
                                try
                                {
                                    // Same probe as the other overload: the 15-minute timeout is
                                    // set only after FindFolders on the root succeeds.
                                    Microsoft.Exchange.WebServices.Data.FolderView fldrvw = new Microsoft.Exchange.WebServices.Data.FolderView(int.MaxValue);
                                    _access_paramiter.exservices.FindFolders(Microsoft.Exchange.WebServices.Data.WellKnownFolderName.MsgFolderRoot, fldrvw);
                                    _access_paramiter.exservices.Timeout = 900000;

                                }
                                catch (Exception ex)
                                {
                                    MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                }

                            }
                        }
                        catch (MsalException ex)
                        {
                            MessageBox.Show("Error acquiring access token: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }

                    }
                    catch (Exception ex)
                    {

                        MessageBox.Show(ex.Message);
                    }

                    if (_access_paramiter.exservices != null)
                    {
                        exservices = _access_paramiter.exservices;
                        if (o365_Lib != null)
                        {
                            o365_Lib.exservices = exservices;
                        }
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
            try
            {
                TokanStatus = _access_paramiter.currentmailbox + " Tokan Expire Time : " + _access_paramiter.session_expire_time.LocalDateTime.ToString();
                TimeRemain = _access_paramiter.session_expire_time.LocalDateTime.Subtract(end).TotalMinutes;
                TokanStatus = TokanStatus + " (Minute :" + TimeRemain.ToString() + ")";
            }
            catch
            {

            }
            if (labelTokan.InvokeRequired)
            {
                labelTokan.Invoke((MethodInvoker)delegate
                {
                    labelTokan.Text = TokanStatus;

                });


            }
            else
            {
                labelTokan.Text = TokanStatus;

            }
            // Cleared on every path, as in the parameterless overload, so a LoadData that is
            // waiting always resumes.
            ews_refresh = false;

        }
        /// <summary>
        /// Shows a status line and moves the progress bar from any thread. It first calls
        /// RefreshTokan, so every progress report is also a token check that renews an MFA token
        /// within ten minutes of expiry. A null message leaves the text as it was. index is applied
        /// only when it is positive and below Maximum. With Maximum 100, index 40 shows 40 and
        /// index 0 changes nothing. With Maximum 250, the final index 250 is skipped and the bar
        /// stays at 249.
        /// </summary>
        private void ReportingMessage(string message, int index)
        {
            try
            {
                RefreshTokan();

                if (toolStripStatusL1.InvokeRequired)
                {
                    toolStripStatusL1.Invoke((MethodInvoker)delegate
                    {
                        if (message!=null)
                        {
                            toolStripStatusL1.Text = message;
                            toolStripStatusL1.Refresh();

                        }
                     
                        if(index > 0)
                        {
                            if (progressBar1.Maximum > index)
                            {
                                progressBar1.Value = index;
                            }
                        }

                    });


                }
                else
                {
                    if (message!=null)
                    {
                        toolStripStatusL1.Text = message;
                        toolStripStatusL1.Refresh();

                    }
                   

                    if (index > 0 && progressBar1.Maximum > index)
                    {
                        progressBar1.Value = index;
                    }
                }
            }
            catch
            {

            }
        }


        /// <summary>
        /// Runs the whole import on the BackgroundWorker thread, so every control change goes
        /// through Invoke. For each source file in order, it loads that file's data into the shared
        /// reader, sets currentmailbox, builds a new O365_Lib and marks the row Running. For each
        /// checked folder, it ensures the target folder exists, lists the folder's items, extracts
        /// each one and uploads it by type; then it marks the row Completed. At the end it
        /// re-enables the import button with the text Completed, shows a summary, and closes the
        /// form if cancelled.
        /// </summary>
        private async void LoadData(object sender, DoWorkEventArgs doWorkEventArgs)
        {

           
            // Without a service it first borrows the one on the access parameters. Failing that,
            // it starts a token refresh and polls every second until the refresh flag clears. The
            // refresh clears it whatever the outcome, so a failed sign-in leaves no service.
            if (exservices == null)
            {
                // An existing service on the access parameters is reused without checking its
                // token. The first ReportingMessage call checks its expiry.
                if (_access_paramiter.exservices != null)
                {
                    exservices = _access_paramiter.exservices;
                }
                else
                {
                    RefreshTokan();
                    while (ews_refresh)
                    {
                        System.Windows.Forms.Application.DoEvents();
                        System.Threading.Thread.Sleep(1000);
                    }
                }
            }
            // sourceFileListData must be non-null here. With an empty list nothing is imported and
            // only the cancel check at the end runs.
            if (sourceFileListData.Count() > 0)
            {
                if (buttonImport.InvokeRequired)
                {
                    buttonImport.Invoke((MethodInvoker)delegate
                    {
                        // Disabling the button also blocks ColumnMapping, which opens the mapping
                        // dialog only while the button is enabled, so mappings cannot change
                        // during the import.
                        buttonImport.Enabled = false;
                    });
                }
                else
                {
                    buttonImport.Enabled = false;
                }
                cancel_process = false;
                errormessage = "";
                foreach (var sourceFileListObj in sourceFileListData)
                {
                    if (cancel_process)
                    {
                        break;
                    }
                    // currentSourceFile and _olm_Current_selected_Folder are read by
                    // getOLMCurrentFolderFileList, so both must be set before it is called for a
                    // folder.
                    currentSourceFile = sourceFileListObj;
                    // szFastConversion follows the file-to-folder option. The same option decides
                    // below whether items come from archive entries or from files on disk.
                    olmreader.szFastConversion = sourceFileListObj.isFiletoFolderOption;
                    olmreader.olmfolderInfo = olmfolderInfo = sourceFileListObj.olmfolderInfo;
                    olmreader.olmfileInfo = olmfileInfo = sourceFileListObj.olmfileInfo;
                    olmreader.zipfile = zipfile = sourceFileListObj.zipfile;
                    olmreader.tempPath = tempPath = sourceFileListObj.tempPath;
                    DestinationStoreName = sourceFileListObj.FileName;
                    currentmailbox = sourceFileListObj.Mailbox;
                    // A new library for each file ties the uploads to that file's mailbox. The
                    // token refresh keeps its exservices current.
                    o365_Lib = new O365_Lib(exservices, _access_paramiter, currentmailbox);
                    sourceFileListObj.Status = "Running";
                    foreach (OLMFolderInfo node in olmfolderInfo)
                    {
                        // Only folders whose tree node is checked are imported. Nodes are visited
                        // in the order of the list, not by walking the tree.
                        if (node.TreeNode.Checked)
                        {
                            try
                            {
                                // Builds the target path and strips archive-specific parts. Store
                                // name "Archive" with tree path
                                // "Local\com.microsoft.__Messages\Inbox (2)" gives
                                // "Archive\Local\com.microsoft.__Messages\Inbox (2)", then
                                // "Archive\Inbox 2". The removals are plain text replacements, so
                                // a "Local\" or "$" anywhere in a folder name is removed too.
                                string foldertreePath = PathCombine(DestinationStoreName, node.FolderTreePath);
                                foldertreePath = foldertreePath.Replace("Local\\", "");
                                foldertreePath = foldertreePath.Replace("Local/", "");
                                foldertreePath = foldertreePath.Replace("com.microsoft.__Messages\\", "");
                                foldertreePath = foldertreePath.Replace("com.microsoft.__Messages/", "");
                                foldertreePath = foldertreePath.Replace("(", "");
                                foldertreePath = foldertreePath.Replace(")", "");
                                foldertreePath = foldertreePath.Replace("$", "");
                                // The temp folder is wiped before each checked folder, so files
                                // extracted for the previous folder never mix in. It is deleted
                                // here and not recreated.
                                EraseDirectory(tempPath, true);
                                // Attachment folders are skipped, and so is a folder whose cleaned
                                // path is empty.
                                if (!node.FolderPath.Contains("com.microsoft.__Attachments") & !string.IsNullOrEmpty(foldertreePath))
                                {
                                    foldername = node.FolderPath;
                                    olmreader._olm_Current_selected_Folder = _olm_Current_selected_Folder = node;
                                    List<OLMFolderFiles> olmFolderfileList = this.getOLMCurrentFolderFileList(foldername);
                                    // A folder with no listed items gets no target folder and no
                                    // upload.
                                    int counter = olmFolderfileList.Count;
                                    if (counter > 0)
                                    {
                                        // Tries to get or create the target folder up to six
                                        // times. After a failure at attempts 0 through 4, it
                                        // raises the EWS timeout to 800000 ms (13 minutes 20
                                        // seconds) and waits about ten seconds. After the sixth
                                        // failure, at attempt 5, it gives up.
                                        int folderAttempt = 0;
                                        while (true)
                                        {
                                            if (exservices != null)
                                            {
                                                o365_Lib.EWS_CurrentFolder = o365_Lib.InitFolderPathID(foldertreePath, "");
                                            }

                                            if (o365_Lib.EWS_CurrentFolder != null || folderAttempt >= 5)
                                            {
                                                break;
                                            }
                                            else
                                            {
                                                folderAttempt = folderAttempt + 1;
                                                exservices.Timeout = 800000;
                                                ReportingMessage("Please wait - Creating Folders",0);
                                                System.Threading.Thread.Sleep(9999);
                                            }

                                        }
                                        // Without a folder the items are still extracted, but the
                                        // email uploads below are skipped because they require
                                        // EWS_CurrentFolder, and their status stays empty.
                                        if (o365_Lib.EWS_CurrentFolder == null)
                                        {
                                            errormessage = "Error -- folder not created: " + foldertreePath;
                                        }
                                        try
                                        {
                                            if (progressBar1.InvokeRequired)
                                            {
                                                progressBar1.Invoke((MethodInvoker)delegate
                                                {
                                                    objectListView1.RefreshObject(sourceFileListObj);
                                                    labelFol.Text = "Current Running Folder : " + foldertreePath;
                                                    labelFol.Refresh();

                                                    // The bar's scale is the item count, but never below
                                                    // 100. With 40 items, Maximum is 100 and the bar
                                                    // stops at 40 percent; 250 items give Maximum 250.
                                                    if (counter >= 100)
                                                    {
                                                        progressBar1.Maximum = counter;
                                                    }
                                                    else
                                                    {
                                                        progressBar1.Maximum = 100;
                                                    }
                                                });


                                            }
                                            else
                                            {
                                                objectListView1.RefreshObject(sourceFileListObj);
                                                labelFol.Text = "Current Running Folder : " + foldertreePath;
                                                labelFol.Refresh();

                                                if (counter >= 100)
                                                {
                                                    progressBar1.Maximum = counter;
                                                }
                                                else
                                                {
                                                    progressBar1.Maximum = 100;
                                                }
                                            }
                                            // itemCount restarts for each folder, so the 30-item
                                            // cap for non-full editions applies per folder, not
                                            // per file.
                                            int itemCount = 0;

                                            foreach (OLMFolderFiles folderFile in olmFolderfileList)
                                            {
                                                try
                                                {
                                                    // Checked before each item, so a cancel waits only
                                                    // for the current item and its retries.
                                                    if (cancel_process)
                                                    {
                                                        break;

                                                    }
                                                    OLMMessageInfo TempMessage;
                                                    // Archive mode reads the entry from the zip by its
                                                    // name. File-to-folder mode reads the message file
                                                    // from disk.
                                                    if (!currentSourceFile.isFiletoFolderOption)
                                                    {
                                                        OLMEntryFile entry = folderFile.entry;
                                                        TempMessage = olmreader.ExtractOLMMessageNew(olmreader.zipfile, entry, entry.FileName);
                                                    }
                                                    else
                                                    {

                                                        TempMessage = olmreader.ExtractOLMMessageNew(folderFile.message_file, currentSourceFile.isFiletoFolderOption);
                                                    }
                                                    if (TempMessage != null)
                                                    {

                                                        if (TempMessage.messagetype == "email")
                                                        {

                                                            // Non-full editions stop this folder after 30
                                                            // emails. Items with itemCount 0 to 29 are imported,
                                                            // and at 30 the break leaves the item loop.
                                                            if (SoftwareAs.ToLower() != "full")
                                                            {
                                                                if (itemCount > 29)
                                                                {
                                                                    break;
                                                                }
                                                            }

                                                            string msgsaveStatus = "";
                                                            int index = 0;
                                                            Aspose.Email.Mapi.MapiMessage TempMapiMessage;
                                                            // Retries the upload ten seconds apart only while
                                                            // the status contains both "error" and "the server
                                                            // cannot service this request right now", ignoring
                                                            // case. Any other status, whether success or a
                                                            // different error, ends the loop. The MAPI message
                                                            // is rebuilt on each attempt.
                                                            while (true)
                                                            {
                                                                TempMapiMessage = olmreader.CreateMapiMessage(TempMessage);
                                                                if (o365_Lib.exservices != null)
                                                                {
                                                                    if (o365_Lib.EWS_CurrentFolder != null)
                                                                    {
                                                                        msgsaveStatus = o365_Lib.ImportOffice365Server(TempMapiMessage.MessageClass, TempMapiMessage);
                                                                    }
                                                                }
                                                                if (!msgsaveStatus.ToLower().Contains("error") ||
                                                              !msgsaveStatus.ToLower().Contains("the server cannot service this request right now"))
                                                                {
                                                                    break;
                                                                }
                                                                else
                                                                {
                                                                    index++;
                                                                    string mssgdisplay = "Please wait - uploading again - Attept - " + index.ToString() +Environment.NewLine;
                                                                    // The "--" separators in the status become line
                                                                    // breaks, so the server's detail shows on separate
                                                                    // lines.
                                                                    mssgdisplay += msgsaveStatus.Replace("--",Environment.NewLine);
                                                                    ReportingMessage(mssgdisplay,itemCount);
                                                                    System.Threading.Thread.Sleep(10000);
                                                                }
                                                            }
                                                            // Only statuses beginning with "Error", in that
                                                            // exact case, are recorded, and each one replaces
                                                            // the previous one.
                                                            if (msgsaveStatus.StartsWith("Error"))
                                                            {
                                                                errormessage = msgsaveStatus;
                                                            }
                                                            itemCount++;
                                                            // Progress is reported only for messages that have a
                                                            // subject, although itemCount counts every item.
                                                            if (TempMapiMessage.Subject != null)
                                                            {
                                                                string displaymsg = msgsaveStatus + " -- Saving Message " + itemCount.ToString() + "/" + counter.ToString() + ": ( " + TempMapiMessage.Subject + " )";
                                                                ReportingMessage(displaymsg, itemCount);
                                                            }

                                                        }
                                                        else if (TempMessage.messagetype == "contact")
                                                        {
                                                            try
                                                            {
                                                                // A contact item carries a list of contacts. The
                                                                // bar's Maximum becomes the size of that list, and
                                                                // itemCount and counter restart, so both the
                                                                // progress and the 30-item cap count contacts in
                                                                // this list.
                                                                if (buttonImport.InvokeRequired)
                                                                {
                                                                    buttonImport.Invoke((MethodInvoker)delegate
                                                                    {
                                                                        progressBar1.Maximum = TempMessage.ContactInfo.Count;
                                                                    });
                                                                }
                                                                else
                                                                {
                                                                    progressBar1.Maximum = TempMessage.ContactInfo.Count;
                                                                }
                                                                if (TempMessage.ContactInfo != null)
                                                                {
                                                                    itemCount = 0;
                                                                    counter = TempMessage.ContactInfo.Count;
                                                                    foreach (ContactInfoData contactInfoData in TempMessage.ContactInfo)
                                                                    {
                                                                        try
                                                                        {

                                                                            if (SoftwareAs.ToLower() != "full")
                                                                            {
                                                                                if (itemCount > 29)
                                                                                {
                                                                                    // This break leaves only the contact list; the
                                                                                    // folder's remaining items are still read.
                                                                                    break;
                                                                                }
                                                                            }
                                                                            string msgsaveStatus = "";
                                                                            int index = 0;
                                                                            Aspose.Email.Mapi.MapiContact TempMapiMessage;
                                                                            while (true)
                                                                            {
                                                                                TempMapiMessage = olmreader.CreateMapiContact(contactInfoData);
                                                                                if (o365_Lib.exservices != null)
                                                                                {
                                                                                    if (o365_Lib.EWS_ContactCurrentFolder != null)
                                                                                    {
                                                                                        // Contacts go to the library's contact folder rather
                                                                                        // than EWS_CurrentFolder, with the same throttling
                                                                                        // retry as emails.
                                                                                        msgsaveStatus = o365_Lib.ImportContactItems(o365_Lib.EWS_ContactCurrentFolder.Id, TempMapiMessage);
                                                                                    }
                                                                                }
                                                                                if (!msgsaveStatus.ToLower().Contains("error") ||
                                                                               !msgsaveStatus.ToLower().Contains("the server cannot service this request right now"))
                                                                                {
                                                                                    break;
                                                                                }
                                                                                else
                                                                                {
                                                                                    index++;
                                                                                    string mssgdisplay = "Please wait - uploading again - Attept - " + index.ToString() + Environment.NewLine;
                                                                                    mssgdisplay += msgsaveStatus.Replace("--", Environment.NewLine);
                                                                                    ReportingMessage(mssgdisplay, itemCount);
                                                                                    System.Threading.Thread.Sleep(10000);
                                                                                }
                                                                            }
                                                                            if (msgsaveStatus.StartsWith("Error"))
                                                                            {
                                                                                errormessage = msgsaveStatus;
                                                                            }
                                                                            itemCount++;
                                                                            if (TempMapiMessage.Subject != null)
                                                                            {
                                                                                string displaymsg = msgsaveStatus + " -- Saving Message " + itemCount.ToString() + "/" + counter.ToString() + ": ( " + TempMapiMessage.Subject + " )";
                                                                                ReportingMessage(displaymsg, itemCount);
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
                                                        else if (TempMessage.messagetype == "appointment")
                                                        {

                                                            // Appointments go to the library's calendar folder.
                                                            // counter becomes the size of this list for the
                                                            // progress text, but itemCount is not reset and
                                                            // continues from the folder's earlier items: after 5
                                                            // emails, the first of 3 appointments shows 6/3.
                                                            if (TempMessage.appointmentList != null)
                                                            {
                                                                counter = TempMessage.appointmentList.Count;



                                                                foreach (AppointmentInfoData objtempAppointmentInfo in TempMessage.appointmentList)
                                                                {
                                                                    try
                                                                    {

                                                                        if (SoftwareAs.ToLower() != "full")
                                                                        {
                                                                            if (itemCount > 29)
                                                                            {
                                                                                break;
                                                                            }
                                                                        }
                                                                        string msgsaveStatus = "";
                                                                        int index = 0;
                                                                        Aspose.Email.Mapi.MapiCalendar TempMapiMessage;
                                                                        while (true)
                                                                        {
                                                                            TempMapiMessage = olmreader.CreateMapiAppointment(objtempAppointmentInfo);
                                                                            if (o365_Lib.exservices != null)
                                                                            {
                                                                                if (o365_Lib.EWS_CalendarCurrentFolder != null)
                                                                                {
                                                                                    msgsaveStatus = o365_Lib.ImportAppointmentItems(o365_Lib.EWS_CalendarCurrentFolder.Id,TempMapiMessage);
                                                                                }
                                                                            }
                                                                            if (!msgsaveStatus.ToLower().Contains("error") ||
                                                                           !msgsaveStatus.ToLower().Contains("the server cannot service this request right now"))
                                                                            {
                                                                                break;
                                                                            }
                                                                            else
                                                                            {
                                                                                index++;
                                                                                string mssgdisplay = "Please wait - uploading again - Attept - " + index.ToString() + Environment.NewLine;
                                                                                mssgdisplay += msgsaveStatus.Replace("--", Environment.NewLine);
                                                                                ReportingMessage(mssgdisplay, itemCount);
                                                                                System.Threading.Thread.Sleep(10000);
                                                                            }
                                                                        }
                                                                        if (msgsaveStatus.StartsWith("Error"))
                                                                        {
                                                                            errormessage = msgsaveStatus;
                                                                        }
                                                                        itemCount++;
                                                                        if (TempMapiMessage.Subject != null)
                                                                        {
                                                                            string displaymsg = msgsaveStatus + " -- Saving Message " + itemCount.ToString() + "/" + counter.ToString() + ": ( " + TempMapiMessage.Subject + " )";
                                                                            ReportingMessage(displaymsg, itemCount);
                                                                        }
                                                                    }
                                                                    catch (Exception ex)
                                                                    {

                                                                    }

                                                                }

                                                            }
                                                        }
                                                        else if (TempMessage.messagetype == "task")
                                                        {
                                                            // Tasks follow the appointment pattern. They go to
                                                            // the library's task folder, counter becomes the
                                                            // size of this list, and itemCount continues without
                                                            // a reset.
                                                            if (TempMessage.taskList != null)
                                                            {
                                                                counter = TempMessage.taskList.Count;

                                                                foreach (TaskInfoData objtempTaskInfo in TempMessage.taskList)
                                                                {
                                                                    try
                                                                    {
                                                                        if (SoftwareAs.ToLower() != "full")
                                                                        {
                                                                            if (itemCount > 29)
                                                                            {
                                                                                break;
                                                                            }
                                                                        }
                                                                        string msgsaveStatus = "";
                                                                        int index = 0;
                                                                        Aspose.Email.Mapi.MapiTask TempMapiMessage;
                                                                        while (true)
                                                                        {
                                                                            TempMapiMessage = olmreader.CreateMapiTask(objtempTaskInfo);
                                                                            if (o365_Lib.exservices != null)
                                                                            {
                                                                                if (o365_Lib.EWS_TaskCurrentFolder != null)
                                                                                {
                                                                                    msgsaveStatus = o365_Lib.ImportTaskItems(o365_Lib.EWS_TaskCurrentFolder.Id, TempMapiMessage);
                                                                                }
                                                                            }
                                                                            if (!msgsaveStatus.ToLower().Contains("error") ||
                                                                           !msgsaveStatus.ToLower().Contains("the server cannot service this request right now"))
                                                                            {
                                                                                break;
                                                                            }
                                                                            else
                                                                            {
                                                                                index++;
                                                                                string mssgdisplay = "Please wait - uploading again - Attept - " + index.ToString() + Environment.NewLine;
                                                                                mssgdisplay += msgsaveStatus.Replace("--", Environment.NewLine);
                                                                                ReportingMessage(mssgdisplay, itemCount);
                                                                                System.Threading.Thread.Sleep(10000);
                                                                            }
                                                                        }
                                                                        if (msgsaveStatus.StartsWith("Error"))
                                                                        {
                                                                            errormessage = msgsaveStatus;
                                                                        }
                                                                        itemCount++;
                                                                        if (TempMapiMessage.Subject != null)
                                                                        {
                                                                            string displaymsg = msgsaveStatus + " -- Saving Message " + itemCount.ToString() + "/" + counter.ToString() + ": ( " + TempMapiMessage.Subject + " )";
                                                                            ReportingMessage(displaymsg, itemCount);
                                                                        }
                                                                    }
                                                                    catch
                                                                    {

                                                                    }

                                                                }
                                                            }

                                                        }
                                                        else if (TempMessage.messagetype == "note")
                                                        {
                                                            // Notes follow the same pattern, going to the
                                                            // library's notes folder through
                                                            // ImportStickyNoteItems.
                                                            if (TempMessage.noteList != null)
                                                            {
                                                                counter = TempMessage.noteList.Count;

                                                                foreach (NoteInfoData noteInfoData in TempMessage.noteList)
                                                                {
                                                                    try
                                                                    {

                                                                        if (SoftwareAs.ToLower() != "full")
                                                                        {
                                                                            if (itemCount > 29)
                                                                            {
                                                                                break;
                                                                            }
                                                                        }
                                                                        string msgsaveStatus = "";
                                                                        int index = 0;
                                                                        Aspose.Email.Mapi.MapiNote TempMapiMessage;
                                                                        while (true)
                                                                        {
                                                                            TempMapiMessage = olmreader.CreateMapiNote(noteInfoData);
                                                                            if (o365_Lib.exservices != null)
                                                                            {
                                                                                if (o365_Lib.EWS_NotesCurrentFolder != null)
                                                                                {
                                                                                    msgsaveStatus = o365_Lib.ImportStickyNoteItems(o365_Lib.EWS_NotesCurrentFolder.Id, TempMapiMessage);
                                                                                }
                                                                            }
                                                                            if (!msgsaveStatus.ToLower().Contains("error") ||
                                                                           !msgsaveStatus.ToLower().Contains("the server cannot service this request right now"))
                                                                            {
                                                                                break;
                                                                            }
                                                                            else
                                                                            {
                                                                                index++;
                                                                                string mssgdisplay = "Please wait - uploading again - Attept - " + index.ToString() + Environment.NewLine;
                                                                                mssgdisplay += msgsaveStatus.Replace("--", Environment.NewLine);
                                                                                ReportingMessage(mssgdisplay, itemCount);
                                                                                System.Threading.Thread.Sleep(10000);
                                                                            }
                                                                        }
                                                                        if (msgsaveStatus.StartsWith("Error"))
                                                                        {
                                                                            errormessage = msgsaveStatus;
                                                                        }
                                                                        itemCount++;
                                                                        if (TempMapiMessage.Subject != null)
                                                                        {
                                                                            string displaymsg = msgsaveStatus + " -- Saving Message " + itemCount.ToString() + "/" + counter.ToString() + ": ( " + TempMapiMessage.Subject + " )";
                                                                            ReportingMessage(displaymsg, itemCount);
                                                                        }

                                                                    }
                                                                    catch
                                                                    {

                                                                    }

                                                                }
                                                            }

                                                        }

                                                        // Releases the extracted item before the next one is
                                                        // read.
                                                        TempMessage = null;
                                                    }
                                                }
                                                catch
                                                {


                                                }
                                            }
                                        }
                                        catch
                                        {

                                        }
                                    }
                                }

                            }
                            catch (Exception ex)
                            {
                                // A failure anywhere in a folder is recorded, and the loop moves
                                // on to the next checked folder.
                                errormessage = ex.Message;
                            }
                        }
                    }
                    sourceFileListObj.Status = "Completed"; // Task Completed
                    // Refreshes the row on the UI thread so the new status shows. Completed is set
                    // even when the file had errors or the run was cancelled.
                    if (buttonImport.InvokeRequired)
                    {
                        buttonImport.Invoke((MethodInvoker)delegate
                        {
                            objectListView1.RefreshObject(sourceFileListObj);
                            
                        });
                    }
                    else
                    {
                        objectListView1.RefreshObject(sourceFileListObj);
                     
                    }


                }


                if (buttonImport.InvokeRequired)
                {
                    buttonImport.Invoke((MethodInvoker)delegate
                    {
                        {
                            labelFol.Text = "----------";
                            labelFol.Refresh();
                            buttonImport.Enabled = true;
                            progressBar1.Value = 0;
                            // The new text changes what the button does: buttonImport_click starts
                            // an import only while the text is "Import Now", so the next click
                            // closes the form.
                            buttonImport.Text = "Completed";
                            // The summary names only the last error recorded.
                            toolStripStatusL1.Text = errormessage == "" ? "Saving process has been completed successfully" : "Saving process has been completed with errors: " + errormessage;
                        }
                    });
                }
                else
                {
                    {
                        labelFol.Text = "----------";
                        labelFol.Refresh();
                        buttonImport.Enabled = true;
                        progressBar1.Value = 0;
                        buttonImport.Text = "Completed";
                        toolStripStatusL1.Text = errormessage == "" ? "Saving process has been completed successfully" : "Saving process has been completed with errors: " + errormessage;
                    }
                }

            }
            // cancel_process is read after the file loop, so a cancelled run closes the form
            // through the UI thread.
            if (cancel_process)
            {
                if (progressBar1.InvokeRequired)
                {
                    progressBar1.Invoke((MethodInvoker)delegate
                    {
                        Close();
                    });
                }
                else
                {
                    this.Close();
                }
            }
        }

        /// <summary>
        /// Appends the backslash-separated parts of append to sourcePath one at a time with
        /// Path.Combine, dropping empty parts: "Archive" and "\Local\\Inbox" give
        /// "Archive\Local\Inbox" on Windows. Forward slashes are not split and stay inside a part.
        /// A null or empty append returns sourcePath unchanged.
        /// </summary>
        private String PathCombine(String sourcePath, String append)
        {
            if (!string.IsNullOrEmpty(append))
            {
                string[] folders = append.Split(@"\".ToCharArray());
                foreach (string s in folders)
                {
                    if (!string.IsNullOrEmpty(s))
                    {
                        sourcePath = Path.Combine(sourcePath, s);
                    }
                }
            }
            return sourcePath;
        }
        /// <summary>
        /// Returns the first entry whose FilePath equals filepath exactly, or a new empty entry
        /// when none does. Callers never get null, but they cannot tell a miss from an empty row.
        /// </summary>
        public sourceFileList getSourceFileNode(string filepath)
        {
            sourceFileList tempobj = new sourceFileList();
            foreach (sourceFileList soFileList in sourceFileListData)
            {
                try
                {
                    if (soFileList.FilePath == filepath)
                    {
                        tempobj = soFileList;
                        break;
                    }

                }

                catch
                {


                }
            }

            return tempobj;
        }
        /// <summary>
        /// Writes the chosen mailbox into every row with that FilePath, so duplicate paths all
        /// change together, and redraws each one. Does nothing while MailBoxList is empty.
        /// </summary>
        public void ChangeMappingField(string source, string destination)
        {
            if (this.MailBoxList.Count > 0)
            {
                foreach (sourceFileList listObject in this.sourceFileListData)
                {
                    if (listObject.FilePath == source)
                    {
                        listObject.Mailbox = destination;
                        objectListView1.RefreshObject(listObject);
                    }
                }

            }
        }
        /// <summary>
        /// Opens the mapping dialog for the selected row, selecting the first row when none is
        /// selected, but only while rows exist and the import button is enabled. It reads the file
        /// path from the row text and the mailbox from the second column. It needs a non-empty path
        /// and a non-empty MailBoxList, and it opens no second dialog while mappingForm is set.
        /// ShowDialog blocks until the dialog closes; its FormClosed handler applies the choice
        /// through ChangeMappingField when changeAction is set, then clears mappingForm.
        /// </summary>
        public void ColumnMapping()
        {
            if (objectListView1.Items.Count > 0 && buttonImport.Enabled == true)
            {
                if (objectListView1.SelectedItem == null)
                {

                    objectListView1.Items[0].Selected = true;
                    objectListView1.Select();

                }
                if (objectListView1.SelectedItem != null)
                {
                    string filePath = objectListView1.SelectedItem.Text;
                    string mailbox = objectListView1.SelectedItem.SubItems[1].Text;

                    if (filePath != "" && this.MailBoxList.Count > 0)
                    {
                        if (this.mappingForm == null)
                        {
                            {
                                sourceFileList sourceFileListObj = this.getSourceFileNode(filePath);
                                this.mappingForm = new EWS_Mapping();
                                this.mappingForm.Owner = this;
                                this.mappingForm.CurrentPSTFile = filePath;
                                this.mappingForm.OutlookMappingText = mailbox;
                                this.mappingForm.MailBoxList = this.MailBoxList;
                                this.mappingForm.destination_exchange_client_ews = this.exservices;

                                this.mappingForm.StartPosition = FormStartPosition.CenterParent;
                                this.mappingForm.FormClosed += delegate
                                {
                                    if (this.mappingForm != null)
                                    {
                                        if (this.mappingForm.changeAction)
                                        {
                                            string source = this.mappingForm.CurrentPSTFile;
                                            string destination = this.mappingForm.OutlookMappingText;
                                            this.ChangeMappingField(source, destination);
                                        }
                                    }
                                    this.mappingForm = null;
                                    this.Enabled = true;
                                };
                                this.mappingForm.ShowDialog();
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Pressing Enter in the list opens the mapping dialog for the selected row.
        /// </summary>
        private void objectListView1_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == Convert.ToChar(Keys.Return))
            {

                this.ColumnMapping();
            }
        }


        /// <summary>
        /// Any click in the list opens the mapping dialog, including on a row that is already
        /// mapped.
        /// </summary>
        private void objectListView1_Click(object sender, EventArgs e)
        {
            this.ColumnMapping();
        }
        /// <summary>
        /// Starts LoadData on a new BackgroundWorker while the button reads "Import Now". Once
        /// LoadData has changed the text to "Completed", the same button closes the form. LoadData
        /// disables the button once it finds the list is non-empty, so later clicks cannot start a
        /// second import while it runs.
        /// </summary>
        private void buttonImport_click(object sender, EventArgs e)
        {
            cancel_process = false;
            if (buttonImport.Text == "Import Now")
            {
                try
                {
                    BackgroundWorker actionprogress = new BackgroundWorker();
                    actionprogress.DoWork += this.LoadData;
                    actionprogress.RunWorkerAsync();
                }
                catch
                {

                }


            }
            else
            {
                Close();
            }

        }

        private void objectListView1_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Opens a fixed help page in the default browser. The button sits beside the label about
        /// the server-busy error that the upload loops retry on.
        /// </summary>
        private void button2_Click_1(object sender, EventArgs e)
        {
            System.Diagnostics.Process.Start("https://www.vendor.example/setting/disable-ews-throttling-in-exchange-online.html");
        }
    }

}
