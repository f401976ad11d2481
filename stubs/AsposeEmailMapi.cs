// Stand-in for Aspose.Email's MAPI item classes (a paid library, not to be used here).
// Each item carries its fields and writes itself in the standard text form an upload needs:
// a message or note as MIME (by MimeKit), a contact as vCard, a calendar item or task as iCalendar.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using MimeKit;

namespace Aspose.Email
{
    public class SaveOptions
    {
        /// <summary>
        /// In this stub SaveOptions carries no settings, so DefaultEml is no different from any new
        /// instance; in Aspose.Email it selects EML output.
        /// </summary>
        public static SaveOptions DefaultEml { get; } = new SaveOptions();
    }
}

namespace Aspose.Email.Mapi
{
    public abstract class MapiMessageItemBase
    {
        public string Subject { get; set; }

        public string Body { get; set; }

        /// <summary>Writes the item in its standard text form.</summary>
        public abstract void Save(Stream stream);

        protected static void WriteText(Stream stream, params string[] lines)
        {
            byte[] data = Encoding.UTF8.GetBytes(string.Join("\r\n", lines) + "\r\n");
            stream.Write(data, 0, data.Length);
        }

        protected static string Escape(string text)
        {
            return (text ?? "").Replace("\\", "\\\\").Replace(";", "\\;").Replace(",", "\\,").Replace("\r\n", "\\n").Replace("\n", "\\n");
        }

        protected static string IcalTime(DateTime? time)
        {
            return time.HasValue ? time.Value.ToUniversalTime().ToString("yyyyMMdd'T'HHmmss'Z'", CultureInfo.InvariantCulture) : null;
        }

        protected static string[] Calendar(string component, params string[] properties)
        {
            var lines = new List<string> { "BEGIN:VCALENDAR", "VERSION:2.0", "PRODID:-//BrabeVio//OLM export//EN", "BEGIN:" + component, "UID:" + Guid.NewGuid() };
            for (int i = 0; i + 1 < properties.Length; i += 2)
            {
                if (properties[i + 1] != null)
                {
                    lines.Add(properties[i] + ":" + properties[i + 1]);
                }
            }
            lines.Add("END:" + component);
            lines.Add("END:VCALENDAR");
            return lines.ToArray();
        }
    }

    public class MapiMessage : MapiMessageItemBase
    {
        readonly MimeMessage message;

        public MapiMessage(MimeMessage message)
        {
            this.message = message;
            Subject = message.Subject;
        }

        public string MessageClass { get; set; } = "IPM.Note";

        /// <summary>
        /// Writes MIME in this stub, whereas Aspose.Email's MapiMessage.Save(Stream) writes an
        /// Outlook MSG file.
        /// </summary>
        public override void Save(Stream stream)
        {
            message.WriteTo(stream);
        }

        /// <summary>
        /// The options argument is ignored in this stub, and the message is always written as MIME;
        /// Aspose.Email writes the format the options name.
        /// </summary>
        public void Save(string path, SaveOptions options)
        {
            using (FileStream stream = File.Create(path))
            {
                Save(stream);
            }
        }
    }

    public class MapiContact : MapiMessageItemBase
    {
        public string DisplayName { get; set; }
        public string GivenName { get; set; }
        public string Surname { get; set; }
        public string CompanyName { get; set; }
        public string BusinessPhone { get; set; }
        public string MobilePhone { get; set; }
        public List<string> EmailAddresses { get; set; } = new List<string>();

        public override void Save(Stream stream)
        {
            var lines = new List<string> { "BEGIN:VCARD", "VERSION:3.0", "FN:" + Escape(DisplayName), "N:" + Escape(Surname) + ";" + Escape(GivenName) + ";;;" };
            if (!string.IsNullOrEmpty(CompanyName)) lines.Add("ORG:" + Escape(CompanyName));
            if (!string.IsNullOrEmpty(BusinessPhone)) lines.Add("TEL;TYPE=WORK:" + Escape(BusinessPhone));
            if (!string.IsNullOrEmpty(MobilePhone)) lines.Add("TEL;TYPE=CELL:" + Escape(MobilePhone));
            foreach (string address in EmailAddresses)
            {
                lines.Add("EMAIL;TYPE=INTERNET:" + address);
            }
            lines.Add("END:VCARD");
            WriteText(stream, lines.ToArray());
        }
    }

    public class MapiCalendar : MapiMessageItemBase
    {
        public string Location { get; set; }
        public string Organizer { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }

        public override void Save(Stream stream)
        {
            WriteText(stream, Calendar("VEVENT", "SUMMARY", Escape(Subject), "DTSTART", IcalTime(StartDate), "DTEND", IcalTime(EndDate),
                "LOCATION", Escape(Location), "DESCRIPTION", Escape(Body), "ORGANIZER", string.IsNullOrEmpty(Organizer) ? null : "mailto:" + Organizer));
        }
    }

    public class MapiTask : MapiMessageItemBase
    {
        public DateTime? StartDate { get; set; }
        public DateTime? DueDate { get; set; }
        public DateTime? DateCompleted { get; set; }

        public override void Save(Stream stream)
        {
            WriteText(stream, Calendar("VTODO", "SUMMARY", Escape(Subject), "DESCRIPTION", Escape(Body), "DTSTART", IcalTime(StartDate),
                "DUE", IcalTime(DueDate), "COMPLETED", IcalTime(DateCompleted), "STATUS", DateCompleted.HasValue ? "COMPLETED" : "NEEDS-ACTION"));
        }
    }

    public class MapiNote : MapiMessageItemBase
    {
        public DateTime? CreationDate { get; set; }

        /// <summary>A note goes up as a message of class IPM.StickyNote.</summary>
        public override void Save(Stream stream)
        {
            var note = new MimeMessage { Subject = Subject ?? "", Body = new TextPart("plain") { Text = Body ?? "" } };
            note.Headers.Add("X-Message-Class", "IPM.StickyNote");
            if (CreationDate.HasValue)
            {
                note.Date = CreationDate.Value;
            }
            note.WriteTo(stream);
        }
    }
}
