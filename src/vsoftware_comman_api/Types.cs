using System;
using System.Collections.Generic;
using System.Windows.Forms;
using MimeKit;
using SevenZip;

namespace vsoftware_comman_api
{
    public class Product
    {
        public string pd_title { get; set; }
    }

    public class Lisense
    {
    }

    public class clsFolderList
    {
    }

    /// <summary>One row of the dialogs' list: one archive and the mailbox it goes to.</summary>
    public class sourceFileList
    {
        public string FilePath { get; set; }
        /// <summary>The file name with its extension.</summary>
        public string FileName { get; set; }
        public string Mailbox { get; set; }
        public string Status { get; set; }
        /// <summary>True when the archive was extracted to disk and its items are read from there.</summary>
        public bool isFiletoFolderOption { get; set; }
        public List<OLMFolderInfo> olmfolderInfo { get; set; }
        public List<OLMFileInfo> olmfileInfo { get; set; }
        public SevenZipExtractor zipfile { get; set; }
        public string tempPath { get; set; }
    }

    public class OLMEntryFile
    {
        /// <summary>The entry's path inside the archive.</summary>
        public string FileName { get; set; }
    }

    /// <summary>One entry of the archive.</summary>
    public class OLMFileInfo
    {
        /// <summary>The entry's folder inside the archive, "/" separated.</summary>
        public string FolderPath { get; set; }
        public string FileName { get; set; }
        public OLMEntryFile entry { get; set; }
    }

    /// <summary>One folder of the archive.</summary>
    public class OLMFolderInfo
    {
        public string FolderPath { get; set; }
        /// <summary>FolderPath with "\" separators.</summary>
        public string FolderTreePath { get; set; }
        /// <summary>Checked when the folder is to be exported.</summary>
        public TreeNode TreeNode { get; set; }
        /// <summary>File-to-folder mode: the paths of the folder's extracted message files.</summary>
        public List<string> message_fileList { get; set; }
    }

    public class OLMFolderFiles
    {
        public OLMEntryFile entry { get; set; }
        public string message_file { get; set; }
    }

    /// <summary>What one XML file of the archive holds: a mail message, or a list of contacts, appointments, tasks or notes.</summary>
    public class OLMMessageInfo
    {
        /// <summary>"email", "contact", "appointment", "task" or "note".</summary>
        public string messagetype { get; set; }
        public string Subject { get; set; }
        public InternetAddressList From { get; set; } = new InternetAddressList();
        public InternetAddressList To { get; set; } = new InternetAddressList();
        public InternetAddressList CC { get; set; } = new InternetAddressList();
        public InternetAddressList BCC { get; set; } = new InternetAddressList();
        /// <summary>UTC.</summary>
        public DateTime? SentTime { get; set; }
        public string Body { get; set; }
        public string HTMLBody { get; set; }
        public string MessageID { get; set; }
        public List<MimePart> Attachments { get; set; } = new List<MimePart>();
        public List<ContactInfoData> ContactInfo { get; set; }
        public List<AppointmentInfoData> appointmentList { get; set; }
        public List<TaskInfoData> taskList { get; set; }
        public List<NoteInfoData> noteList { get; set; }
    }

    public class ContactInfoData
    {
        public string DisplayName { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Company { get; set; }
        public string BusinessPhone { get; set; }
        public string CellPhone { get; set; }
        public List<string> EmailAddresses { get; set; } = new List<string>();
    }

    public class AppointmentInfoData
    {
        public string Subject { get; set; }
        public DateTime? StartTime { get; set; }
        public DateTime? EndTime { get; set; }
        public string Location { get; set; }
        public string Description { get; set; }
        public string Organizer { get; set; }
    }

    public class TaskInfoData
    {
        public string Name { get; set; }
        public string Note { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? DueDate { get; set; }
        public DateTime? CompletedDate { get; set; }
    }

    public class NoteInfoData
    {
        public string Title { get; set; }
        public string Text { get; set; }
        public DateTime? CreationDate { get; set; }
    }
}
