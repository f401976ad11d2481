// Stand-in for Aspose.Email's IMAP client and PST types (a paid library, not to be used here).
// The IMAP work is handed on to MailKit; the PST types are only declared, since nothing calls them.
using System.Collections.Generic;
using MailKit;
using MailKit.Net.Imap;
using MailKit.Security;
using MimeKit;

namespace Aspose.Email.Clients.Imap
{
    public class ImapFolderInfo
    {
        /// <summary>The folder's full path on the server.</summary>
        public string Name { get; set; }
    }

    public class ImapFolderInfoCollection : List<ImapFolderInfo>
    {
    }

    public class ImapClient
    {
        readonly MailKit.Net.Imap.ImapClient client = new MailKit.Net.Imap.ImapClient();

        /// <summary>Connects without TLS and logs in.</summary>
        public ImapClient(string host, int port, string username, string password)
        {
            client.Connect(host, port, SecureSocketOptions.None);
            client.Authenticate(username, password);
        }

        public ImapFolderInfo CurrentFolder { get; private set; }

        /// <summary>The server's hierarchy separator.</summary>
        public string Delimiter => client.PersonalNamespaces[0].DirectorySeparator.ToString();

        public bool ExistFolder(string folderName)
        {
            try
            {
                client.GetFolder(folderName);
                return true;
            }
            catch (FolderNotFoundException)
            {
                return false;
            }
        }

        /// <summary>Creates the last level of folderName under its parent, which must exist.</summary>
        public void CreateFolder(string folderName)
        {
            int cut = folderName.LastIndexOf(Delimiter);
            IMailFolder parent = cut < 0 ? client.GetFolder(client.PersonalNamespaces[0]) : client.GetFolder(folderName.Substring(0, cut));
            parent.Create(folderName.Substring(cut + 1), true);
        }

        public ImapFolderInfo GetFolderInfo(string folderName)
        {
            return new ImapFolderInfo { Name = client.GetFolder(folderName).FullName };
        }

        public void SelectFolder(string folderName)
        {
            IMailFolder folder = client.GetFolder(folderName);
            folder.Open(FolderAccess.ReadWrite);
            CurrentFolder = new ImapFolderInfo { Name = folder.FullName };
        }

        public void SubscribeFolder(string folderName)
        {
            client.GetFolder(folderName).Subscribe();
        }

        /// <summary>Appends the message saved at emlPath to the folder.</summary>
        public void AppendMessage(string folderName, string emlPath)
        {
            client.GetFolder(folderName).Append(MimeMessage.Load(emlPath));
        }
    }
}

namespace Aspose.Email.Storage.Pst
{
    public class PersonalStorage
    {
    }

    public class FolderInfo
    {
    }
}
