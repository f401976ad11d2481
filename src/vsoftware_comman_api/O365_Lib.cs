/*
 * Uploads items from one archive row into one Office 365 mailbox over EWS. The constructor keeps
 * the service and the target mailbox, and it records that mailbox on the shared AccessParameters.
 * InitFolderPathID binds the mailbox's default folders and finds or builds the target folder path.
 * Each Import method wraps a new EWS item and hands it to Upload. Upload turns the MAPI source
 * into MIME and saves it, and it reports the outcome as a string instead of throwing.
 */
using System;
using System.IO;
using System.Linq;
using Aspose.Email.Mapi;
using Microsoft.Exchange.WebServices.Data;

namespace vsoftware_comman_api
{
    /// <summary>Uploads the items of one archive row into one Office 365 mailbox over EWS.</summary>
    public class O365_Lib
    {
        readonly string mailbox;

        public ExchangeService exservices { get; set; }
        public Folder EWS_CurrentFolder { get; set; }
        public Folder EWS_ContactCurrentFolder { get; set; }
        public Folder EWS_CalendarCurrentFolder { get; set; }
        public Folder EWS_TaskCurrentFolder { get; set; }
        public Folder EWS_NotesCurrentFolder { get; set; }

        public O365_Lib(ExchangeService service, AccessParameters access_paramiter, string mailbox)
        {
            exservices = service;
            this.mailbox = mailbox;
            // The token status line names the mailbox being worked on.
            access_paramiter.currentmailbox = mailbox;
        }

        /// <summary>
        /// Resolves the folder path (levels split on "\" and "/") under the mailbox's message root,
        /// creating missing levels, and binds the mailbox's Contacts, Calendar, Tasks and Notes
        /// folders. A path naming contacts, a calendar or tasks gives that default folder.
        /// </summary>
        public Folder InitFolderPathID(string folderPath, string folderType)
        {
            try
            {
                EWS_ContactCurrentFolder = Folder.Bind(exservices, new FolderId(WellKnownFolderName.Contacts, mailbox));
                EWS_CalendarCurrentFolder = Folder.Bind(exservices, new FolderId(WellKnownFolderName.Calendar, mailbox));
                EWS_TaskCurrentFolder = Folder.Bind(exservices, new FolderId(WellKnownFolderName.Tasks, mailbox));
                EWS_NotesCurrentFolder = Folder.Bind(exservices, new FolderId(WellKnownFolderName.Notes, mailbox));
                // The lowercased test matches anywhere in the path. For example, "Archive/Old
                // Contacts" returns the default Contacts folder, and "MyTasks" returns Tasks. A
                // path naming Notes is not redirected and is built like any other path.
                string path = folderPath.ToLower();
                if (path.Contains("contact")) return EWS_ContactCurrentFolder;
                if (path.Contains("calendar")) return EWS_CalendarCurrentFolder;
                if (path.Contains("task")) return EWS_TaskCurrentFolder;

                Folder parentFolder = Folder.Bind(exservices, new FolderId(WellKnownFolderName.MsgFolderRoot, mailbox));
                foreach (string name in folderPath.Split(new[] { "\\", "/" }, StringSplitOptions.RemoveEmptyEntries))
                {
                    // Only the direct children of parentFolder are searched. The match on
                    // DisplayName is case-sensitive, and when several children match, the last one
                    // is taken.
                    Folder found = exservices.FindFolders(parentFolder.Id, new FolderView(int.MaxValue)).LastOrDefault(f => f.DisplayName == name);
                    if (found == null)
                    {
                        // A non-empty folderType sets the class of every level that has to be
                        // created. Without one, each level's class comes from its own name.
                        found = new Folder(exservices) { DisplayName = name, FolderClass = string.IsNullOrEmpty(folderType) ? FolderClassOf(name) : folderType };
                        found.Save(parentFolder.Id);
                    }
                    parentFolder = found;
                }
                return parentFolder;
            }
            catch (Exception)
            {
                // Any failure returns null, including a failure to bind one of the four default
                // folders, so callers have to check the result.
                return null;
            }
        }

        /// <summary>With no type given, a few well-known names give their class; any other name is a mail folder.</summary>
        static string FolderClassOf(string name)
        {
            // The match is exact and case-sensitive. For example, "contacts" gives "IPF.Note".
            switch (name)
            {
                case "Contacts": return "IPF.Contact";
                case "Calendar": return "IPF.Appointment";
                case "Journal": return "IPF.Activity";
                case "Notes": return "IPF.StickyNote";
                case "Tasks": return "IPF.Task";
                default: return "IPF.Note";
            }
        }

        public string ImportOffice365Server(string messageClass, MapiMessage message)
        {
            // EWS_CurrentFolder is read before Upload's try block runs. If it was never assigned,
            // the exception leaves this method instead of coming back as an "Error --" string.
            return Upload(new EmailMessage(exservices), EWS_CurrentFolder.Id, message);
        }

        public string ImportContactItems(FolderId folderId, MapiContact contact)
        {
            return Upload(new Contact(exservices), folderId, contact);
        }

        public string ImportAppointmentItems(FolderId folderId, MapiCalendar appointment)
        {
            return Upload(new Appointment(exservices), folderId, appointment);
        }

        public string ImportTaskItems(FolderId folderId, MapiTask task)
        {
            return Upload(new Microsoft.Exchange.WebServices.Data.Task(exservices), folderId, task);
        }

        public string ImportStickyNoteItems(FolderId folderId, MapiNote note)
        {
            // A note is uploaded as an EmailMessage that carries the note's MIME content.
            return Upload(new EmailMessage(exservices), folderId, note);
        }

        /// <summary>Saves the item's MIME form into the folder; a failure gives "Error -- reason".</summary>
        string Upload(Item item, FolderId folderId, MapiMessageItemBase source)
        {
            try
            {
                using (var stream = new MemoryStream())
                {
                    source.Save(stream);
                    // The MIME bytes are labelled with the UTF-8 character set.
                    item.MimeContent = new MimeContent("UTF-8", stream.ToArray());
                }
                // The save happens after the stream is disposed, because the bytes were already
                // copied out by ToArray.
                item.Save(folderId);
                return "Saved";
            }
            catch (Exception ex)
            {
                // Callers can tell success from failure by comparing against "Saved" or by
                // checking for the "Error -- " prefix.
                return "Error -- " + ex.Message;
            }
        }
    }
}
