/*
 * Turns one XML file of an .olm archive into an OLMMessageInfo, choosing what to read by the root
 * element's name. Both ExtractOLMMessageNew overloads feed Parse the file's bytes, one from an
 * archive entry held in memory and one from a file on disk. Each also supplies its own way to
 * fetch attachment bytes by URL. Any exception while reading or parsing turns into a null result.
 * The CreateMapi methods then turn parsed data into Mapi items, whose Save writes MIME, vCard or
 * iCalendar text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Aspose.Email.Mapi;
using MimeKit;
using SevenZip;

namespace vsoftware_comman_api
{
    /// <summary>
    /// Reads the XML files of an .olm archive (see the root element table of the format) into
    /// OLMMessageInfo, from the archive itself or from files already extracted to disk, and turns
    /// the items into Mapi items.
    /// </summary>
    public class OLMFileReader
    {
        public string tempPath { get; set; }
        public List<OLMFileInfo> olmfileInfo { get; set; }
        public List<OLMFolderInfo> olmfolderInfo { get; set; }
        public SevenZipExtractor zipfile { get; set; }
        /// <summary>True when items are read from extracted files.</summary>
        public bool szFastConversion { get; set; }
        public OLMFolderInfo _olm_Current_selected_Folder { get; set; }

        /// <summary>Reads the entry fileName of the archive; null for a file of no known kind.</summary>
        public OLMMessageInfo ExtractOLMMessageNew(SevenZipExtractor zip, OLMEntryFile entry, string fileName)
        {
            // A missing entry, bad XML, a failed date parse or a missing attachment all come back
            // as null, the same result as a file of unknown kind, so callers cannot tell them
            // apart.
            try
            {
                // Attachment URLs are looked up as entry names in the same archive.
                return Parse(ReadEntry(zip, fileName), url => ReadEntry(zip, url));
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>Reads a file extracted from the archive; attachments are found beside it in the extracted tree.</summary>
        public OLMMessageInfo ExtractOLMMessageNew(string messageFile, bool isFiletoFolderOption)
        {
            try
            {
                return Parse(File.ReadAllBytes(messageFile), url =>
                {
                    // Walks up from the message's folder toward the drive root and takes the first
                    // dir + url that exists. For C:\t\A\m.xml and url "D\x" it tries C:\t\A\D\x,
                    // then C:\t\D\x, then C:\D\x. GetDirectoryName of a root gives null, which
                    // ends the loop.
                    for (string dir = Path.GetDirectoryName(Path.GetFullPath(messageFile)); dir != null; dir = Path.GetDirectoryName(dir))
                    {
                        if (File.Exists(Path.Combine(dir, url)))
                        {
                            return File.ReadAllBytes(Path.Combine(dir, url));
                        }
                    }
                    // Caught below, so one missing attachment drops the whole message.
                    throw new FileNotFoundException("Attachment not found", url);
                });
            }
            catch (Exception)
            {
                return null;
            }
        }

        static byte[] ReadEntry(SevenZipExtractor zip, string fileName)
        {
            using (var stream = new MemoryStream())
            {
                // The whole entry is decompressed into memory; ToArray copies the bytes out before
                // the stream is disposed.
                zip.ExtractFile(fileName, stream);
                return stream.ToArray();
            }
        }

        static OLMMessageInfo Parse(byte[] xml, Func<string, byte[]> readAttachment)
        {
            XElement root;
            using (var stream = new MemoryStream(xml))
            {
                // XDocument.Load detects the encoding from the bytes themselves, so no encoding is
                // passed.
                root = XDocument.Load(stream).Root;
            }
            var info = new OLMMessageInfo();
            // Only the local name is compared, so a namespace on the root or its children makes no
            // difference; the helpers below match the same way.
            switch (root.Name.LocalName)
            {
                case "emails":
                    // Only the first email element is read; First throws when there is none, and
                    // the caller turns that into null.
                    XElement email = Children(root, "email").First();
                    info.messagetype = "email";
                    info.Subject = Value(email, "OPFMessageCopySubject");
                    info.Body = Value(email, "OPFMessageCopyBody");
                    info.HTMLBody = Value(email, "OPFMessageCopyHTMLBody");
                    info.MessageID = Value(email, "OPFMessageCopyMessageID");
                    info.SentTime = Time(email, "OPFMessageCopySentTime");
                    info.From = Addresses(email, "OPFMessageCopyFromAddresses");
                    info.To = Addresses(email, "OPFMessageCopyToAddresses");
                    info.CC = Addresses(email, "OPFMessageCopyCCAddresses");
                    info.BCC = Addresses(email, "OPFMessageCopyBCCAddresses");
                    // A message without an attachment list yields an empty sequence here, because
                    // Child gives null and Children accepts null.
                    foreach (XElement attachment in Children(Child(email, "OPFMessageCopyAttachmentList"), "messageAttachment"))
                    {
                        // A missing content type falls back to application/octet-stream; a
                        // malformed one makes ContentType.Parse throw.
                        string contentType = (string)attachment.Attribute("OPFAttachmentContentType") ?? "application/octet-stream";
                        info.Attachments.Add(new MimePart(ContentType.Parse(contentType))
                        {
                            FileName = (string)attachment.Attribute("OPFAttachmentName"),
                            Content = new MimeContent(new MemoryStream(readAttachment((string)attachment.Attribute("OPFAttachmentURL")))),
                            ContentTransferEncoding = ContentEncoding.Base64
                        });
                    }
                    break;
                case "contacts":
                    info.messagetype = "contact";
                    // Every contact element becomes one entry; a file with none gives an empty
                    // list, not null.
                    info.ContactInfo = Children(root, "contact").Select(c => new ContactInfoData
                    {
                        DisplayName = Value(c, "OPFContactCopyDisplayName"),
                        FirstName = Value(c, "OPFContactCopyFirstName"),
                        LastName = Value(c, "OPFContactCopyLastName"),
                        Company = Value(c, "OPFContactCopyBusinessCompany"),
                        BusinessPhone = Value(c, "OPFContactCopyBusinessPhone"),
                        CellPhone = Value(c, "OPFContactCopyCellPhone"),
                        EmailAddresses = Children(Child(c, "OPFContactCopyEmailAddressList"), "contactEmailAddress")
                            .Select(a => (string)a.Attribute("OPFContactEmailAddressAddress")).ToList()
                    }).ToList();
                    break;
                case "appointments":
                    info.messagetype = "appointment";
                    info.appointmentList = Children(root, "appointment").Select(a => new AppointmentInfoData
                    {
                        Subject = Value(a, "OPFCalendarEventCopySummary"),
                        StartTime = Time(a, "OPFCalendarEventCopyStartTime"),
                        EndTime = Time(a, "OPFCalendarEventCopyEndTime"),
                        Location = Value(a, "OPFCalendarEventCopyLocation"),
                        Description = Value(a, "OPFCalendarEventCopyDescriptionPlain"),
                        Organizer = Value(a, "OPFCalendarEventCopyOrganizer")
                    }).ToList();
                    break;
                case "tasks":
                    info.messagetype = "task";
                    info.taskList = Children(root, "task").Select(t => new TaskInfoData
                    {
                        Name = Value(t, "OPFTaskCopyName"),
                        Note = Value(t, "OPFTaskCopyNotePlain"),
                        StartDate = Time(t, "OPFTaskCopyStartDateTime"),
                        DueDate = Time(t, "OPFTaskCopyDueDateTime"),
                        CompletedDate = Time(t, "OPFTaskCopyCompletedDateTime")
                    }).ToList();
                    break;
                case "notes":
                    info.messagetype = "note";
                    info.noteList = Children(root, "note").Select(n => new NoteInfoData
                    {
                        Title = Value(n, "OPFNoteCopyTitle"),
                        Text = Value(n, "OPFNoteCopyText"),
                        CreationDate = Time(n, "OPFNoteCopyCreationDate")
                    }).ToList();
                    break;
                default:
                    // An unrecognised root gives null without an exception, and the caller passes
                    // it on unchanged.
                    return null;
            }
            return info;
        }

        static IEnumerable<XElement> Children(XElement parent, string localName)
        {
            // Accepting a null parent is what lets nested lookups such as Children(Child(x,
            // "List"), "item") run safely on items that lack an element.
            return parent == null ? Enumerable.Empty<XElement>() : parent.Elements().Where(e => e.Name.LocalName == localName);
        }

        static XElement Child(XElement parent, string localName)
        {
            return Children(parent, localName).FirstOrDefault();
        }

        static string Value(XElement parent, string localName)
        {
            // Gives null when the element is missing and "" when it is empty; Value joins the text
            // of all descendants.
            return Child(parent, localName)?.Value;
        }

        /// <summary>Times are UTC, written without a zone suffix.</summary>
        static DateTime? Time(XElement parent, string localName)
        {
            string text = Value(parent, localName);
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }
            // Text with no zone is read as UTC, and text with an offset is moved to UTC, so the
            // result always has Kind Utc. Unparsable text throws, which voids the whole item.
            return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
        }

        static InternetAddressList Addresses(XElement parent, string localName)
        {
            var list = new InternetAddressList();
            foreach (XElement address in Children(Child(parent, localName), "emailAddress"))
            {
                // A missing name attribute becomes an empty display name.
                list.Add(new MailboxAddress((string)address.Attribute("OPFContactEmailAddressName") ?? "", (string)address.Attribute("OPFContactEmailAddressAddress")));
            }
            return list;
        }

        public MapiMessage CreateMapiMessage(OLMMessageInfo info)
        {
            var message = new MimeMessage();
            // The address lists start out empty in OLMMessageInfo, so an item with no senders or
            // recipients just adds nothing.
            message.From.AddRange(info.From);
            message.To.AddRange(info.To);
            message.Cc.AddRange(info.CC);
            message.Bcc.AddRange(info.BCC);
            message.Subject = info.Subject ?? "";
            if (info.SentTime.HasValue)
            {
                // The UTC DateTime turns into a DateTimeOffset with a zero offset.
                message.Date = info.SentTime.Value;
            }
            if (!string.IsNullOrEmpty(info.MessageID))
            {
                // Trim strips the surrounding angle brackets: "<a@b>" becomes "a@b".
                message.MessageId = info.MessageID.Trim('<', '>');
            }
            // With both bodies present, MimeKit makes a multipart/alternative, wrapped in
            // multipart/mixed once attachments are added.
            var body = new BodyBuilder { TextBody = info.Body, HtmlBody = info.HTMLBody };
            foreach (MimePart attachment in info.Attachments)
            {
                // The MimePart objects from parsing are moved into the message as they are, along
                // with their in-memory content streams.
                body.Attachments.Add(attachment);
            }
            message.Body = body.ToMessageBody();
            return new MapiMessage(message);
        }

        public MapiContact CreateMapiContact(ContactInfoData contact)
        {
            // The display name fills both Subject and DisplayName; MapiContact.Save writes FN from
            // DisplayName and the N line from Surname and GivenName.
            return new MapiContact
            {
                Subject = contact.DisplayName,
                DisplayName = contact.DisplayName,
                GivenName = contact.FirstName,
                Surname = contact.LastName,
                CompanyName = contact.Company,
                BusinessPhone = contact.BusinessPhone,
                MobilePhone = contact.CellPhone,
                EmailAddresses = contact.EmailAddresses
            };
        }

        public MapiCalendar CreateMapiAppointment(AppointmentInfoData appointment)
        {
            // Start and end stay nullable; MapiCalendar.Save leaves out DTSTART or DTEND when
            // either is missing.
            return new MapiCalendar
            {
                Subject = appointment.Subject,
                Body = appointment.Description,
                Location = appointment.Location,
                Organizer = appointment.Organizer,
                StartDate = appointment.StartTime,
                EndDate = appointment.EndTime
            };
        }

        public MapiTask CreateMapiTask(TaskInfoData task)
        {
            // Whether DateCompleted is set decides the status MapiTask.Save writes, COMPLETED or
            // NEEDS-ACTION.
            return new MapiTask { Subject = task.Name, Body = task.Note, StartDate = task.StartDate, DueDate = task.DueDate, DateCompleted = task.CompletedDate };
        }

        public MapiNote CreateMapiNote(NoteInfoData note)
        {
            // MapiNote.Save writes the creation date as the message Date and tags the message with
            // class IPM.StickyNote.
            return new MapiNote { Subject = note.Title, Body = note.Text, CreationDate = note.CreationDate };
        }
    }
}
