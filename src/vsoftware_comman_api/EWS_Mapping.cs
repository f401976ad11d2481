/*
 * A small fixed dialog for reassigning one archive's mailbox. The caller sets CurrentPSTFile,
 * MailBoxList and OutlookMappingText before showing it, and Load fills the list and preselects the
 * current mapping. After it closes, the caller reads OutlookMappingText and changeAction to learn
 * whether the choice changed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Exchange.WebServices.Data;

namespace vsoftware_comman_api
{
    /// <summary>Lets the user pick the mailbox that one archive goes to.</summary>
    public class EWS_Mapping : Form
    {
        readonly Label labelFile = new Label { Location = new Point(12, 12), Size = new Size(400, 20) };
        readonly ComboBox comboMailbox = new ComboBox { Name = "comboMailbox", DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(12, 40), Size = new Size(400, 24) };
        readonly Button buttonOK = new Button { Name = "buttonOK", Text = "OK", Location = new Point(256, 76), Size = new Size(75, 28) };
        readonly Button buttonCancel = new Button { Name = "buttonCancel", Text = "Cancel", Location = new Point(337, 76), Size = new Size(75, 28) };

        public string CurrentPSTFile { get; set; }
        public string OutlookMappingText { get; set; }
        public List<string> MailBoxList { get; set; }
        public ExchangeService destination_exchange_client_ews { get; set; }
        /// <summary>True when OK was pressed with a mailbox other than the current one.</summary>
        public bool changeAction { get; set; }

        public EWS_Mapping()
        {
            Text = "Map File to Office 365 Mailbox";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ClientSize = new Size(424, 116);
            Controls.AddRange(new Control[] { labelFile, comboMailbox, buttonOK, buttonCancel });
            AcceptButton = buttonOK;
            CancelButton = buttonCancel;
            buttonOK.Click += buttonOK_Click;
            // Cancel only closes, leaving OutlookMappingText and changeAction as they were.
            buttonCancel.Click += delegate { Close(); };
            Load += EWS_Mapping_Load;
        }

        void EWS_Mapping_Load(object sender, EventArgs e)
        {
            labelFile.Text = CurrentPSTFile;
            // MailBoxList must be set before the form is shown; Load runs once, on first show, so
            // the items are added once.
            comboMailbox.Items.AddRange(MailBoxList.ToArray());
            // If the current mapping is not one of the items, nothing is selected, and OK then
            // changes nothing.
            comboMailbox.SelectedItem = OutlookMappingText;
        }

        void buttonOK_Click(object sender, EventArgs e)
        {
            string selected = comboMailbox.SelectedItem as string;
            // Choosing the mailbox that was already mapped is not a change, and changeAction is
            // never set back to false here.
            if (selected != null && selected != OutlookMappingText)
            {
                OutlookMappingText = selected;
                changeAction = true;
            }
            Close();
        }
    }
}
