// Stand-in for the EWS Managed API and Exchange Online (not served here, and no outside host is reached).
// Mailboxes are stored on this machine under the folder that the program's appSettings key
// "ExchangeStoreFolder" names: a folder per mailbox, a folder per mail folder, a file per item.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;

namespace Microsoft.Exchange.WebServices.Data
{
    public enum WellKnownFolderName
    {
        MsgFolderRoot,
        Inbox,
        Contacts,
        Calendar,
        Tasks,
        Notes
    }

    public class Mailbox
    {
        public Mailbox(string smtpAddress)
        {
            Address = smtpAddress;
        }

        public string Address { get; }
    }

    public class OAuthCredentials
    {
        public OAuthCredentials(string token)
        {
            Token = token;
        }

        public string Token { get; }
    }

    public class FolderId
    {
        internal readonly WellKnownFolderName? FolderName;
        internal readonly string MailboxAddress;

        /// <summary>A mailbox's well-known folder; a null mailbox means the X-AnchorMailbox header's one.</summary>
        public FolderId(WellKnownFolderName folderName, string mailbox)
        {
            FolderName = folderName;
            MailboxAddress = mailbox;
        }

        internal FolderId(string uniqueId)
        {
            UniqueId = uniqueId;
        }

        /// <summary>The folder's path below the store folder, for a folder that was bound or created.</summary>
        internal string UniqueId { get; }

        public static implicit operator FolderId(WellKnownFolderName folderName)
        {
            return new FolderId(folderName, null);
        }
    }

    public class FolderView
    {
        public FolderView(int pageSize)
        {
            PageSize = pageSize;
        }

        public int PageSize { get; }
    }

    public class FindFoldersResults : List<Folder>
    {
    }

    public class ExchangeService
    {
        const string ClassFile = ".folderclass";

        /// <summary>
        /// This stub never reads Url or Timeout. The EWS Managed API sends each request to Url and
        /// stops waiting after Timeout milliseconds.
        /// </summary>
        public Uri Url { get; set; }

        public OAuthCredentials Credentials { get; set; }

        public Dictionary<string, string> HttpHeaders { get; } = new Dictionary<string, string>();

        public int Timeout { get; set; } = 100000;

        static string Root => Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigurationManager.AppSettings["ExchangeStoreFolder"]));

        public FindFoldersResults FindFolders(FolderId parentFolderId, FolderView view)
        {
            var results = new FindFoldersResults();
            string parent = Resolve(parentFolderId);
            foreach (string directory in Directory.GetDirectories(parent).OrderBy(d => d).Take(view.PageSize))
            {
                results.Add(Folder.Load(this, Unique(directory)));
            }
            return results;
        }

        /// <summary>The folder's directory in the store; a well-known folder is made on first use, as every mailbox has it.</summary>
        internal string Resolve(FolderId id)
        {
            if (Credentials == null || string.IsNullOrEmpty(Credentials.Token))
            {
                throw new InvalidOperationException("The request failed. The remote server returned an error: (401) Unauthorized.");
            }
            if (id.UniqueId != null)
            {
                return Path.Combine(Root, id.UniqueId);
            }
            string mailbox = id.MailboxAddress;
            if (mailbox == null && !HttpHeaders.TryGetValue("X-AnchorMailbox", out mailbox))
            {
                throw new InvalidOperationException("The SMTP address has no mailbox associated with it.");
            }
            string directory = Path.Combine(Root, mailbox);
            if (id.FolderName != WellKnownFolderName.MsgFolderRoot)
            {
                directory = Path.Combine(directory, id.FolderName.ToString());
                if (!Directory.Exists(directory))
                {
                    string folderClass = id.FolderName == WellKnownFolderName.Contacts ? "IPF.Contact"
                        : id.FolderName == WellKnownFolderName.Calendar ? "IPF.Appointment"
                        : id.FolderName == WellKnownFolderName.Tasks ? "IPF.Task"
                        : id.FolderName == WellKnownFolderName.Notes ? "IPF.StickyNote" : "IPF.Note";
                    WriteFolder(directory, folderClass);
                }
            }
            Directory.CreateDirectory(directory);
            return directory;
        }

        internal string Unique(string directory)
        {
            return directory.Substring(Root.Length).TrimStart(Path.DirectorySeparatorChar);
        }

        internal static void WriteFolder(string directory, string folderClass)
        {
            Directory.CreateDirectory(directory);
            File.WriteAllText(Path.Combine(directory, ClassFile), folderClass ?? "IPF.Note");
        }

        internal static string ReadFolderClass(string directory)
        {
            string file = Path.Combine(directory, ClassFile);
            return File.Exists(file) ? File.ReadAllText(file) : null;
        }
    }

    public class Folder
    {
        readonly ExchangeService service;

        public Folder(ExchangeService service)
        {
            this.service = service;
        }

        public FolderId Id { get; private set; }

        public string DisplayName { get; set; }

        public string FolderClass { get; set; }

        public static Folder Bind(ExchangeService service, FolderId id)
        {
            return Load(service, service.Unique(service.Resolve(id)));
        }

        internal static Folder Load(ExchangeService service, string uniqueId)
        {
            string directory = service.Resolve(new FolderId(uniqueId));
            if (!Directory.Exists(directory))
            {
                throw new InvalidOperationException("The specified folder could not be found in the store.");
            }
            return new Folder(service) { Id = new FolderId(uniqueId), DisplayName = Path.GetFileName(directory), FolderClass = ExchangeService.ReadFolderClass(directory) };
        }

        /// <summary>Creates this folder as a child of the parent folder.</summary>
        public void Save(FolderId parentFolderId)
        {
            string directory = Path.Combine(service.Resolve(parentFolderId), DisplayName);
            if (Directory.Exists(directory))
            {
                // The EWS Managed API reports an existing folder with a ServiceResponseException,
                // not an InvalidOperationException.
                throw new InvalidOperationException("A folder with the specified name already exists.");
            }
            ExchangeService.WriteFolder(directory, FolderClass);
            Id = new FolderId(service.Unique(directory));
        }
    }

    public class MimeContent
    {
        public MimeContent(string characterSet, byte[] content)
        {
            // This stub drops characterSet. The EWS Managed API keeps it in CharacterSet.
            Content = content;
        }

        public byte[] Content { get; }
    }

    /// <summary>An item is stored as one file of its MIME content in its folder.</summary>
    public abstract class Item
    {
        readonly ExchangeService service;
        readonly string extension;

        protected Item(ExchangeService service, string extension)
        {
            this.service = service;
            this.extension = extension;
        }

        public MimeContent MimeContent { get; set; }

        public void Save(FolderId parentFolderId)
        {
            string directory = service.Resolve(parentFolderId);
            File.WriteAllBytes(Path.Combine(directory, Guid.NewGuid().ToString("N") + extension), MimeContent.Content);
        }
    }

    public class EmailMessage : Item
    {
        public EmailMessage(ExchangeService service) : base(service, ".eml") { }
    }

    public class Contact : Item
    {
        public Contact(ExchangeService service) : base(service, ".vcf") { }
    }

    public class Appointment : Item
    {
        public Appointment(ExchangeService service) : base(service, ".ics") { }
    }

    public class Task : Item
    {
        public Task(ExchangeService service) : base(service, ".ics") { }
    }
}
