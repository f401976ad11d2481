/*
 * Checks the mailbox column of the dialog that Program.CreateDialog builds for a list of loaded
 * archives, both as filled in on load and after the user changes one row. Rows writes and loads
 * one single-message archive per file name. Each test shows the form and pumps pending messages
 * before reading the FastObjectListView named objectListView1. The second test opens the per-row
 * mapping dialog by invoking the list's protected OnClick. It then answers that dialog from a
 * timer tick, because the assertions after the click expect it to have been answered already.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BrightIdeasSoftware;
using vsoftware_comman_api;
using Xunit;

namespace BrabeVio.Tests
{
    public class MappingTests
    {
        /// <summary>
        /// Each name becomes an archive holding one message, loaded with false as the second
        /// argument; results keep the order of the names.
        /// </summary>
        static List<sourceFileList> Rows(params string[] fileNames)
        {
            return fileNames.Select(name => Program.LoadArchive(Olm.Write(name, Olm.Messages(1)), false)).ToList();
        }

        [Theory]
        [InlineData("gmail")]
        [InlineData("office365")]
        public void OnLoadEachRowWithoutMailboxGetsTheMatchingOneOrTheDefault(string mode)
        {
            // The first two rows start with no mailbox; the third gets one before the dialog
            // opens, so it must keep it.
            List<sourceFileList> rows = Rows("BOB@old-host.olm", "archive.olm", "kept@x.olm");
            rows[2].Mailbox = "carol@contoso.example";
            using (Form form = Program.CreateDialog(mode, rows))
            {
                form.Show();
                Application.DoEvents();
                var list = Ui.Find<FastObjectListView>(form, "objectListView1");
                // For each of the first three items, takes every sub-item's text in column order:
                // file path, mailbox, status.
                string[][] cells = Enumerable.Range(0, 3).Select(i => list.Items[i].SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text).ToArray()).ToArray();
                // "BOB@old-host.olm" is expected to map to the mailbox with the same local part in
                // lower case.
                Assert.Equal(new[] { rows[0].FilePath, "bob@contoso.example", "Pending" }, cells[0]);
                Assert.Equal(new[] { rows[1].FilePath, "alice@contoso.example", "Pending" }, cells[1]);
                Assert.Equal("carol@contoso.example", cells[2][1]);
            }
        }

        [Fact]
        public void ClickingARowAndChoosingAnotherMailboxChangesThatRow()
        {
            List<sourceFileList> rows = Rows("one.olm", "two.olm");
            using (Form form = Program.CreateDialog("office365", rows))
            {
                form.Show();
                Application.DoEvents();
                var list = Ui.Find<FastObjectListView>(form, "objectListView1");
                list.Items[1].Selected = true;
                // Polls every 50 ms while the click is running, and stops itself once the dialog
                // is visible so it answers only once.
                var timer = new Timer { Interval = 50 };
                timer.Tick += delegate
                {
                    EWS_Mapping dialog = Application.OpenForms.OfType<EWS_Mapping>().FirstOrDefault();
                    if (dialog != null && dialog.Visible)
                    {
                        timer.Stop();
                        // The dialog must have been opened for the selected second row, not the
                        // first.
                        Assert.Equal(rows[1].FilePath, dialog.CurrentPSTFile);
                        Ui.Find<ComboBox>(dialog, "comboMailbox").SelectedItem = "bob@contoso.example";
                        Ui.Find<Button>(dialog, "buttonOK").PerformClick();
                    }
                };
                timer.Start();
                // OnClick is protected on Control, so it is called through reflection to raise
                // Click as a real click would.
                typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(list, new object[] { System.EventArgs.Empty });
                // Row 0 keeps the default it got on load; only row 1 changes, both in its Mailbox
                // property and in the displayed cell.
                Assert.Equal(new[] { "alice@contoso.example", "bob@contoso.example" }, rows.Select(r => r.Mailbox));
                Assert.Equal("bob@contoso.example", list.Items[1].SubItems[1].Text);
            }
        }
    }
}
