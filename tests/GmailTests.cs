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
        static sourceFileList Export(string archivePath, string status = "Saving process has been completed successfully")
        {
            sourceFileList row = Program.LoadArchive(archivePath, false);
            using (Form form = Program.CreateDialog("gmail", new[] { row }.ToList()))
            {
                form.Show();
                Ui.Import(form);
                Assert.StartsWith(status, Ui.Find<Label>(form, "toolStripStatusL1").Text);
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

        [Fact]
        public void AFolderTheServerRefusesIsReportedAndTheNextFolderKeepsItsPlace()
        {
            string tooLong = new string('L', 300);
            sourceFileList row = Export(Olm.Write("r" + System.Guid.NewGuid().ToString("N").Substring(0, 8) + ".olm",
                (Olm.Inbox + tooLong + "/message_00000.xml", Olm.Email("Refused")), (Olm.Inbox + "Work/message_00001.xml", Olm.Email("Kept"))),
                "Saving process has been completed with errors: ");
            using (ImapClient client = Connect())
            {
                Assert.Equal(new[] { "Kept" }, Messages(client, row.FileName + "/Inbox/Work").Select(m => m.Subject));
                Assert.DoesNotContain(client.GetFolders(client.PersonalNamespaces[0]), f => f.FullName.Contains("Inbox/Inbox/" + row.FileName));
            }
        }

        [Fact]
        public void ARunThatStopsShowsItsErrorAndCanStartAgain()
        {
            sourceFileList row = Program.LoadArchive(Olm.Write("s.olm", Olm.Messages(1)), false);
            row.olmfolderInfo = null;
            using (Form form = Program.CreateDialog("gmail", new[] { row }.ToList()))
            {
                form.Show();
                Button import = Ui.Find<Button>(form, "buttonImport");
                Label status = Ui.Find<Label>(form, "toolStripStatusL1");
                string before = status.Text;
                import.PerformClick();
                Ui.Pump(() => status.Text != before, 30);
                Assert.True(import.Enabled);
                Assert.Equal("Import Now", import.Text);
                Assert.Equal("Exit", Ui.Find<Button>(form, "buttonCancel").Text);
            }
        }
    }
}
