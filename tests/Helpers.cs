using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BrabeVio.Tests
{
    /// <summary>Builds small .olm archives (ZIP files of XML documents) for the tests.</summary>
    static class Olm
    {
        public static string Write(string fileName, params (string Entry, string Content)[] entries)
        {
            string path = Path.Combine(Path.GetTempPath(), "olm-tests-" + Guid.NewGuid().ToString("N"), fileName);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (ZipArchive zip = ZipFile.Open(path, ZipArchiveMode.Create))
            {
                foreach (var (entry, content) in entries)
                {
                    using (var writer = new StreamWriter(zip.CreateEntry(entry).Open()))
                    {
                        writer.Write(content);
                    }
                }
            }
            return path;
        }

        public static string Email(string subject, string attachmentUrl = null)
        {
            string attachment = attachmentUrl == null ? "" : "<OPFMessageCopyAttachmentList><messageAttachment OPFAttachmentName=\"note.txt\" "
                + "OPFAttachmentContentType=\"text/plain\" OPFAttachmentURL=\"" + attachmentUrl + "\"/></OPFMessageCopyAttachmentList>";
            return "<emails xmlns=\"http://schemas.microsoft.com/outlook/mac/2011\"><email><OPFMessageCopySubject>" + subject + "</OPFMessageCopySubject>"
                + "<OPFMessageCopyBody>Plain " + subject + "</OPFMessageCopyBody><OPFMessageCopyHTMLBody>&lt;b&gt;" + subject + "&lt;/b&gt;</OPFMessageCopyHTMLBody>"
                + "<OPFMessageCopyMessageID>&lt;" + Guid.NewGuid().ToString("N") + "@example.com&gt;</OPFMessageCopyMessageID>"
                + "<OPFMessageCopySentTime>2022-05-26T17:55:40</OPFMessageCopySentTime>"
                + "<OPFMessageCopyFromAddresses><emailAddress OPFContactEmailAddressAddress=\"carol@example.com\" OPFContactEmailAddressName=\"Carol\"/></OPFMessageCopyFromAddresses>"
                + "<OPFMessageCopyToAddresses><emailAddress OPFContactEmailAddressAddress=\"dave@example.com\" OPFContactEmailAddressName=\"Dave\"/></OPFMessageCopyToAddresses>"
                + "<OPFMessageCopyCCAddresses><emailAddress OPFContactEmailAddressAddress=\"erin@example.com\" OPFContactEmailAddressName=\"Erin\"/></OPFMessageCopyCCAddresses>"
                + attachment + "</email></emails>";
        }

        public const string Inbox = "Local/com.microsoft.__Messages/Inbox/";
        public const string Attachment = "Local/com.microsoft.__Attachments/att_0001";

        /// <summary>Mail in Inbox (two, one with an attachment) and Inbox/Work (one), and one file of each other kind.</summary>
        public static (string, string)[] AllKinds() => new[]
        {
            (Inbox + "message_00000.xml", Email("First", Attachment)),
            (Attachment, "attached text"),
            (Inbox + "message_00001.xml", Email("Second")),
            (Inbox + "Work/message_00002.xml", Email("Third")),
            ("Local/Address Book/Contacts.xml", "<contacts><contact><OPFContactCopyDisplayName>Dan Smith</OPFContactCopyDisplayName>"
                + "<OPFContactCopyFirstName>Dan</OPFContactCopyFirstName><OPFContactCopyLastName>Smith</OPFContactCopyLastName>"
                + "<OPFContactCopyBusinessCompany>Acme</OPFContactCopyBusinessCompany><OPFContactCopyCellPhone>555-0101</OPFContactCopyCellPhone>"
                + "<OPFContactCopyEmailAddressList><contactEmailAddress OPFContactEmailAddressAddress=\"dan@example.com\"/></OPFContactCopyEmailAddressList></contact>"
                + "<contact><OPFContactCopyDisplayName>Eve Jones</OPFContactCopyDisplayName></contact></contacts>"),
            ("Local/Calendar/Calendar.xml", "<appointments><appointment><OPFCalendarEventCopySummary>Team meeting</OPFCalendarEventCopySummary>"
                + "<OPFCalendarEventCopyStartTime>2022-06-01T09:00:00</OPFCalendarEventCopyStartTime><OPFCalendarEventCopyEndTime>2022-06-01T10:30:00</OPFCalendarEventCopyEndTime>"
                + "<OPFCalendarEventCopyLocation>Room 1</OPFCalendarEventCopyLocation><OPFCalendarEventCopyOrganizer>carol@example.com</OPFCalendarEventCopyOrganizer></appointment></appointments>"),
            ("Local/Tasks/Tasks.xml", "<tasks><task><OPFTaskCopyName>Pay bills</OPFTaskCopyName><OPFTaskCopyNotePlain>Before Friday</OPFTaskCopyNotePlain>"
                + "<OPFTaskCopyDueDateTime>2022-06-03T12:00:00</OPFTaskCopyDueDateTime><OPFTaskCopyCompletedDateTime>2022-06-02T08:00:00</OPFTaskCopyCompletedDateTime></task></tasks>"),
            ("Local/Notes/Notes.xml", "<notes><note><OPFNoteCopyTitle>Shopping</OPFNoteCopyTitle><OPFNoteCopyText>Milk, eggs</OPFNoteCopyText>"
                + "<OPFNoteCopyCreationDate>2022-06-04T07:00:00</OPFNoteCopyCreationDate></note></notes>")
        };

        /// <summary>A folder of n messages.</summary>
        public static (string, string)[] Messages(int n) =>
            Enumerable.Range(0, n).Select(i => (Inbox + "message_" + i.ToString("00000") + ".xml", Email("Message " + i))).ToArray();
    }

    /// <summary>Runs the dialogs on the test's thread, pumping its messages while waiting.</summary>
    static class Ui
    {
        public static void Pump(Func<bool> until, int seconds = 120)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!until())
            {
                Assert.True(DateTime.Now < end, "timed out");
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        public static T Find<T>(Control form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true).Single();
        }

        /// <summary>Clicks Import Now and waits until the button reads "Completed".</summary>
        public static void Import(Form form)
        {
            Button button = Find<Button>(form, "buttonImport");
            button.PerformClick();
            Pump(() => button.Text == "Completed");
        }
    }
}
