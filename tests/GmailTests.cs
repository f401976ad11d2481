using System.Configuration;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using MailKit;
using MailKit.Net.Imap;
using MailKit.Security;
using MimeKit;
using vsoftware_comman_api;
using Xunit;

namespace BrabeVio.Tests
{
    /// <summary>Export to the local IMAP server that stubs/imap-server.sh starts.</summary>
    public class GmailTests
    {
        static sourceFileList Export(string archivePath)
        {
            sourceFileList row = Program.LoadArchive(archivePath, false);
            using (Form form = Program.CreateDialog("gmail", new[] { row }.ToList()))
            {
                form.Show();
                Ui.Import(form);
                Assert.Equal("Saving process has been completed successfully", Ui.Find<Label>(form, "toolStripStatusL1").Text);
            }
            return row;
        }

        static ImapClient Connect()
        {
            var settings = ConfigurationManager.AppSettings;
            var client = new ImapClient();
            client.Connect(settings["ImapHost"], int.Parse(settings["ImapPort"]), SecureSocketOptions.None);
            client.Authenticate(settings["ImapUser"], settings["ImapPassword"]);
            return client;
        }

        static MimeMessage[] Messages(ImapClient client, string folderName)
        {
            IMailFolder folder = client.GetFolder(folderName);
            folder.Open(FolderAccess.ReadOnly);
            return Enumerable.Range(0, folder.Count).Select(i => folder.GetMessage(i)).ToArray();
        }

        [Fact]
        public void ImportNowUploadsEachFolderUnderTheFileName()
        {
            sourceFileList row = Export(Olm.Write("g" + System.Guid.NewGuid().ToString("N").Substring(0, 8) + ".olm", Olm.AllKinds()));
            Assert.Equal("Completed", row.Status);
            using (ImapClient client = Connect())
            {
                MimeMessage[] inbox = Messages(client, row.FileName + "/Inbox");
                Assert.Equal(new[] { "First", "Second" }, inbox.Select(m => m.Subject).OrderBy(s => s));
                MimePart attachment = inbox.Single(m => m.Subject == "First").Attachments.OfType<MimePart>().Single();
                Assert.Equal("note.txt", attachment.FileName);
                Assert.Equal(new[] { "Third" }, Messages(client, row.FileName + "/Inbox/Work").Select(m => m.Subject));
            }
        }

        [Fact]
        public void TheTrialUploadsThirtyMessagesOfAFolder()
        {
            sourceFileList row = Export(Olm.Write("t" + System.Guid.NewGuid().ToString("N").Substring(0, 8) + ".olm", Olm.Messages(31)));
            using (ImapClient client = Connect())
            {
                Assert.Equal(30, Messages(client, row.FileName + "/Inbox").Length);
            }
        }
    }
}
