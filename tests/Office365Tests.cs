/*
 * Runs the "office365" export dialog end to end and inspects the folder tree it writes under the
 * configured store directory. Export clears that directory, loads one archive named after the
 * mailbox, shows the form and hands it to Ui.Import. Items then lists the files left in one folder
 * of that mailbox. Further tests reach into the form's access parameters to check token refresh
 * through the private ReportingMessage. Others check the cap of 30 uploaded messages per folder
 * and that the import button still reaches "Completed" when sign-in throws.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Identity.Client;
using Microsoft.Identity.Client.Extensibility;
using vsoftware_comman_api;
using Xunit;

namespace BrabeVio.Tests
{
    /// <summary>Export to the Exchange stand-in's store, signing in through the sign-in stand-in.</summary>
    public class Office365Tests
    {
        /// <summary>
        /// Resolved once from the ExchangeStoreFolder app setting, relative to the test binaries'
        /// folder, and shared by every test here, which is why Export deletes it first.
        /// </summary>
        static readonly string Store = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigurationManager.AppSettings["ExchangeStoreFolder"]));

        static string[] Items(string folder)
        {
            string directory = Path.Combine(Store, "bob@contoso.example", folder);
            // A missing folder gives an empty array, so a count assertion reports 0 instead of
            // throwing; files whose names start with "." are left out.
            return Directory.Exists(directory) ? Directory.GetFiles(directory).Where(f => !Path.GetFileName(f).StartsWith(".")).ToArray() : new string[0];
        }

        static ExportToOffice365 Export(params (string, string)[] entries)
        {
            // Deleting the whole tree makes every count below reflect only this run's export.
            if (Directory.Exists(Store))
            {
                Directory.Delete(Store, true);
            }
            // The archive is named after the same mailbox that Items reads from.
            var form = (ExportToOffice365)Program.CreateDialog("office365", new[] { Program.LoadArchive(Olm.Write("bob@contoso.example.olm", entries), false) }.ToList());
            form.Show();
            Ui.Import(form);
            return form;
        }

        [Fact]
        public void ImportNowPutsEveryKindIntoTheRowsMailbox()
        {
            using (ExportToOffice365 form = Export(Olm.AllKinds()))
            {
                Assert.Equal("Completed", form.sourceFileListData.Single().Status);
                Assert.Equal(2, Items("bob@contoso.example.olm/Inbox").Length);
                Assert.Contains("Subject: Third", File.ReadAllText(Items("bob@contoso.example.olm/Inbox/Work").Single()));
                Assert.Equal(2, Items("Contacts").Length);
                Assert.Contains("SUMMARY:Team meeting", File.ReadAllText(Items("Calendar").Single()));
                Assert.Contains("SUMMARY:Pay bills", File.ReadAllText(Items("Tasks").Single()));
                Assert.Contains("Subject: Shopping", File.ReadAllText(Items("Notes").Single()));
                AccessParameters access = form._access_paramiter;
                // The label starts with the mailbox, the literal " Tokan Expire Time : " and the
                // session expiry in local time.
                Assert.StartsWith("bob@contoso.example Tokan Expire Time : " + access.session_expire_time.LocalDateTime, Ui.Find<Label>(form, "labelTokan").Text);
            }
        }

        [Fact]
        public void AProgressMessageRefreshesOnlyATokenWithUnderTenMinutesLeft()
        {
            using (ExportToOffice365 form = Export(Olm.Messages(1)))
            {
                AccessParameters access = form._access_paramiter;
                // ReportingMessage is private, so it is called through reflection, here with
                // "progress" and 1.
                MethodInfo report = typeof(ExportToOffice365).GetMethod("ReportingMessage", BindingFlags.NonPublic | BindingFlags.Instance);

                string token = access.authResult.AccessToken;
                // With 30 minutes left, a progress message must not refresh: after pumping
                // messages for one second, both the expiry and the token must be unchanged.
                DateTimeOffset later = DateTimeOffset.Now.AddMinutes(30);
                access.session_expire_time = later;
                report.Invoke(form, new object[] { "progress", 1 });
                DateTime settled = DateTime.Now.AddSeconds(1);
                Ui.Pump(() => DateTime.Now > settled);
                Assert.Equal(later, access.session_expire_time);
                Assert.Equal(token, access.authResult.AccessToken);

                // Five minutes is under the ten-minute limit, so the next progress message must
                // fetch a new token. The test pumps until the token text changes, then expects an
                // expiry more than 50 minutes ahead.
                access.session_expire_time = DateTimeOffset.Now.AddMinutes(5);
                report.Invoke(form, new object[] { "progress", 1 });
                Ui.Pump(() => access.authResult.AccessToken != token, 30);
                Assert.True(access.session_expire_time > DateTimeOffset.Now.AddMinutes(50));
            }
        }

        [Fact]
        public void TheTrialUploadsThirtyMessagesOfAFolder()
        {
            // 31 messages go in and exactly 30 come out in the Inbox folder.
            using (Export(Olm.Messages(31)))
            {
                Assert.Equal(30, Items("bob@contoso.example.olm/Inbox").Length);
            }
        }

        /// <summary>A sign-in window that the user closes.</summary>
        class ClosedSignIn : ICustomWebUi
        {
            /// <summary>
            /// Throws the same exception code, authentication_canceled, that MSAL reports when the
            /// user closes its sign-in window.
            /// </summary>
            public Task<Uri> AcquireAuthorizationCodeAsync(Uri authorizationUri, Uri redirectUri, CancellationToken cancellationToken)
            {
                throw new MsalClientException("authentication_canceled", "User canceled authentication.");
            }
        }

        [Fact]
        public void ImportNowFinishesWhenTheSignInFails()
        {
            var form = (ExportToOffice365)Program.CreateDialog("office365", new[] { Program.LoadArchive(Olm.Write("bob@contoso.example.olm", Olm.Messages(1)), false) }.ToList());
            // Set before the form is shown, so the import's sign-in uses this window.
            form._access_paramiter.custom_web_ui = new ClosedSignIn();
            using (form)
            {
                form.Show();
                Button button = Ui.Find<Button>(form, "buttonImport");
                button.PerformClick();
                // After the failed sign-in a second form opens; the test closes it and then waits
                // for the button text to become "Completed".
                Ui.Pump(() => Application.OpenForms.Cast<Form>().Any(f => f != form), 30);
                Application.OpenForms.Cast<Form>().Single(f => f != form).Close();
                Ui.Pump(() => button.Text == "Completed", 30);
            }
        }
    }
}
