/*
 * Checks how OLMFileReader parses one generated archive that holds every item kind plus an extra
 * Categories.xml, and how the Create methods turn parsed items into MAPI objects. Read loads the
 * archive as zip entries by default. With fileToFolder set, it instead finds the item among the
 * files listed per folder and reads it from disk. Each kind's test converts the parsed item and
 * saves it, then asserts on the EML, vCard or iCalendar text. Mail is parsed back with MimeKit.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Aspose.Email;
using Aspose.Email.Mapi;
using MimeKit;
using vsoftware_comman_api;
using Xunit;

namespace BrabeVio.Tests
{
    /// <summary>Reads an archive's items as the dialogs do: the folder's files through OLMFileReader, then its Create methods.</summary>
    public class ReaderTests
    {
        /// <summary>
        /// Written once for the class; Categories.xml is added so that a file of no known kind can
        /// be checked.
        /// </summary>
        static readonly string ArchivePath = Olm.Write("kinds.olm", Olm.AllKinds().Concat(new[] { ("Local/Categories.xml", "<categories><category/></categories>") }).ToArray());

        /// <summary>
        /// Loads the archive afresh on each call, so no reader state carries over between reads.
        /// </summary>
        static OLMMessageInfo Read(string entryPath, bool fileToFolder = false)
        {
            sourceFileList row = Program.LoadArchive(ArchivePath, fileToFolder);
            // The zip and the szFastConversion flag both come from the same mode, so the reader
            // reads the way the row was loaded.
            var reader = new OLMFileReader { zipfile = row.zipfile, szFastConversion = fileToFolder };
            if (fileToFolder)
            {
                // Backslashes are turned into slashes so that disk paths can be matched against
                // the entry path; Single fails if no file or several files match.
                string file = row.olmfolderInfo.SelectMany(f => f.message_fileList).Single(f => f.Replace('\\', '/').EndsWith(entryPath));
                return reader.ExtractOLMMessageNew(file, true);
            }
            // In zip mode the entry's FileName must equal the path exactly.
            OLMEntryFile entry = row.olmfileInfo.Single(f => f.entry.FileName == entryPath).entry;
            return reader.ExtractOLMMessageNew(row.zipfile, entry, entry.FileName);
        }

        /// <summary>
        /// Saves with the item's default format and decodes the bytes as UTF-8: vCard for contacts,
        /// iCalendar for appointments and tasks, and MIME for notes, as the tests below expect.
        /// </summary>
        static string Text(MapiMessageItemBase item)
        {
            using (var stream = new MemoryStream())
            {
                item.Save(stream);
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void MailComesBackWithItsFieldsAndItsAttachmentInBothModes(bool fileToFolder)
        {
            // Olm.Inbox is the folder prefix, so this is the first message in the Inbox.
            OLMMessageInfo info = Read(Olm.Inbox + "message_00000.xml", fileToFolder);
            Assert.Equal("email", info.messagetype);
            // The parsed time must be UTC, and the EML Date header must carry the same instant
            // with a zero offset.
            Assert.Equal(new DateTime(2022, 5, 26, 17, 55, 40, DateTimeKind.Utc), info.SentTime);

            string eml = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".eml");
            // A fresh reader with no zip set is enough, since conversion works only from the
            // parsed info.
            MapiMessage mapi = new OLMFileReader().CreateMapiMessage(info);
            Assert.Equal("IPM.Note", mapi.MessageClass);
            mapi.Save(eml, SaveOptions.DefaultEml);
            MimeMessage message = MimeMessage.Load(eml);
            Assert.Equal("First", message.Subject);
            Assert.Equal("carol@example.com", message.From.Mailboxes.Single().Address);
            Assert.Equal("dave@example.com", message.To.Mailboxes.Single().Address);
            Assert.Equal("erin@example.com", message.Cc.Mailboxes.Single().Address);
            Assert.Equal(new DateTimeOffset(2022, 5, 26, 17, 55, 40, TimeSpan.Zero), message.Date);
            Assert.Equal("Plain First", message.TextBody.Trim());
            Assert.Equal("<b>First</b>", message.HtmlBody.Trim());
            // Exactly one MimePart attachment is expected; DecodeTo undoes its transfer encoding
            // before the text is compared.
            MimePart attachment = message.Attachments.OfType<MimePart>().Single();
            Assert.Equal("note.txt", attachment.FileName);
            using (var content = new MemoryStream())
            {
                attachment.Content.DecodeTo(content);
                Assert.Equal("attached text", Encoding.UTF8.GetString(content.ToArray()));
            }
        }

        [Fact]
        public void ContactsComeBackAsAListAndBecomeVCards()
        {
            OLMMessageInfo info = Read("Local/Address Book/Contacts.xml");
            Assert.Equal("contact", info.messagetype);
            // One Contacts.xml yields two contacts, in file order.
            Assert.Equal(new[] { "Dan Smith", "Eve Jones" }, info.ContactInfo.Select(c => c.DisplayName));
            MapiContact contact = new OLMFileReader().CreateMapiContact(info.ContactInfo[0]);
            Assert.Equal("Dan Smith", contact.Subject);
            string vcard = Text(contact);
            Assert.StartsWith("BEGIN:VCARD", vcard);
            // The N field puts the family name first: "Dan Smith" becomes "Smith;Dan;;;".
            Assert.Contains("N:Smith;Dan;;;", vcard);
            Assert.Contains("ORG:Acme", vcard);
            Assert.Contains("TEL;TYPE=CELL:555-0101", vcard);
            Assert.Contains("EMAIL;TYPE=INTERNET:dan@example.com", vcard);
        }

        [Fact]
        public void AppointmentsBecomeEventsInUtc()
        {
            OLMMessageInfo info = Read("Local/Calendar/Calendar.xml");
            Assert.Equal("appointment", info.messagetype);
            MapiCalendar appointment = new OLMFileReader().CreateMapiAppointment(info.appointmentList.Single());
            Assert.Equal("Team meeting", appointment.Subject);
            string ics = Text(appointment);
            Assert.Contains("BEGIN:VEVENT", ics);
            // The trailing Z shows the start and end are written in UTC.
            Assert.Contains("DTSTART:20220601T090000Z", ics);
            Assert.Contains("DTEND:20220601T103000Z", ics);
            Assert.Contains("LOCATION:Room 1", ics);
            Assert.Contains("ORGANIZER:mailto:carol@example.com", ics);
        }

        [Fact]
        public void TasksBecomeTodos()
        {
            OLMMessageInfo info = Read("Local/Tasks/Tasks.xml");
            Assert.Equal("task", info.messagetype);
            MapiTask task = new OLMFileReader().CreateMapiTask(info.taskList.Single());
            Assert.Equal("Pay bills", task.Subject);
            string ics = Text(task);
            Assert.Contains("BEGIN:VTODO", ics);
            Assert.Contains("DESCRIPTION:Before Friday", ics);
            Assert.Contains("DUE:20220603T120000Z", ics);
            Assert.Contains("STATUS:COMPLETED", ics);
        }

        [Fact]
        public void NotesBecomeStickyNoteMessages()
        {
            OLMMessageInfo info = Read("Local/Notes/Notes.xml");
            Assert.Equal("note", info.messagetype);
            MapiNote note = new OLMFileReader().CreateMapiNote(info.noteList.Single());
            // The saved note is parsed as a MIME message; its MAPI class travels in the
            // X-Message-Class header.
            MimeMessage message = MimeMessage.Load(new MemoryStream(Encoding.UTF8.GetBytes(Text(note))));
            Assert.Equal("Shopping", message.Subject);
            Assert.Equal("Milk, eggs", message.TextBody.Trim());
            Assert.Equal("IPM.StickyNote", message.Headers["X-Message-Class"]);
        }

        [Fact]
        public void BothModesGiveTheSameItems()
        {
            sourceFileList archive = Program.LoadArchive(ArchivePath, false);
            // Only .xml entries are compared; the null-conditional accesses let a file that parses
            // to null match null in both modes.
            foreach (OLMFileInfo file in archive.olmfileInfo.Where(f => f.FileName.EndsWith(".xml")))
            {
                OLMMessageInfo fromArchive = Read(file.entry.FileName), fromDisk = Read(file.entry.FileName, true);
                Assert.Equal(fromArchive?.messagetype, fromDisk?.messagetype);
                Assert.Equal(fromArchive?.Subject, fromDisk?.Subject);
                Assert.Equal(fromArchive?.ContactInfo?.Count, fromDisk?.ContactInfo?.Count);
                Assert.Equal(fromArchive?.appointmentList?.Count, fromDisk?.appointmentList?.Count);
                Assert.Equal(fromArchive?.taskList?.Count, fromDisk?.taskList?.Count);
                Assert.Equal(fromArchive?.noteList?.Count, fromDisk?.noteList?.Count);
            }
        }

        [Fact]
        public void AnXmlFileOfNoKnownKindGivesNull()
        {
            // Categories.xml is none of the known kinds, so the reader returns null instead of
            // throwing.
            Assert.Null(Read("Local/Categories.xml"));
        }
    }
}
