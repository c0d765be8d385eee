/*
 * Runs each custom action on a session built from PROPERTY=value strings, then checks the
 * properties, the ComboBox rows, the log or the saved account file. xUnit makes a new instance for
 * each test, so the log field starts empty in every test. The account test writes the real file at
 * UnicornAccountDataProvider.FilePath.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using LANDETRO.FaxMaker.Common.DataProviders;
using LANDETRO.FaxMaker.Common.Entities;
using LANDETRO.FaxMaker.CustomAction;
using LANDETRO.FaxMaker.UnicornIntegration.Localization;
using Microsoft.Deployment.WindowsInstaller;
using Xunit;

namespace LANDETRO.FaxMaker.Tests
{
    public class CustomActionsTests
    {
        /// <summary>
        /// A licence as JSON, expected both as a ComboBox row's Value and as the value chosen in
        /// LICENSEKEYS.
        /// </summary>
        private const string License = "{\"ProductKey\":\"SAMPLE-FAX-0001\",\"IsExpired\":false}";
        private readonly StringWriter log = new StringWriter();

        private Session NewSession(params string[] properties)
        {
            var session = new Session(log);
            foreach (string property in properties)
            {
                // Each argument must contain '=', since pair[1] is read without a check.
                string[] pair = property.Split('=', 2);
                session[pair[0]] = pair[1];
            }
            return session;
        }

        [Fact]
        public void CheckLength_NeedsSixCharactersInLoginAndPassword()
        {
            Session session = NewSession("GFILOGIN=abcdef", "GFIPASSWORD=123456");
            CustomActions.CA_CheckLength(session);
            Assert.Equal("1", session["GFIVALIDLENGTH"]);

            // Shortening only the password to five characters turns the flag to "0", so six
            // characters pass and five fail.
            session["GFIPASSWORD"] = "12345";
            CustomActions.CA_CheckLength(session);
            Assert.Equal("0", session["GFIVALIDLENGTH"]);
        }

        [Fact]
        public void ValidateLANDETROAccount_SignsInAndListsLicensesUpToTheFirstExpired()
        {
            Session session = NewSession("GFILOGIN=jsmith@example.com", "GFIPASSWORD=faxmaker1");

            // The action runs twice on one session, and the row check below shows that a repeat
            // leaves one set of LICENSEKEYS rows, not a doubled one.
            CustomActions.CA_ValidateLANDETROAccount(session);
            Assert.Equal(ActionResult.Success, CustomActions.CA_ValidateLANDETROAccount(session));

            Assert.Equal("1", session["USERISVALID"]);
            Assert.NotEmpty(session["AuthorizationToken"]);
            Assert.True(Guid.TryParse(session["GFICLIENTID"], out _));
            Assert.Contains("\"Email\":\"jsmith@example.com\"", session["GFICONTACT"]);
            // Rows of other properties map to null and would fail the comparison, so the table
            // must hold exactly these three rows: the prompt at order 1, then two licences whose
            // Text is the product key.
            Assert.Equal(
                new[] { "1 " + Resource.lblPleaseChoose, "2 SAMPLE-FAX-0001", "3 SAMPLE-FAX-0002" },
                session.Database.ComboBox.Select(row => row.GetString(1) == "LICENSEKEYS" ? row.GetString(2) + " " + row.GetString(4) : null));
            // Index 1 is the first licence row, after the prompt at index 0, and its Value is the
            // whole licence JSON.
            Assert.Equal(License, session.Database.ComboBox[1].GetString(3));
        }

        [Fact]
        public void GetSelectedLicenseKey_RefusesTheChoosePromptAndKeysTheDecoderRefuses()
        {
            // The prompt text is not a key: both flags stay "0", so no invalid key is reported for
            // it.
            Session session = NewSession("LICENSEKEYS=" + Resource.lblPleaseChoose);
            CustomActions.CA_GetSelectedLicenseKey(session);
            Assert.Equal("0", session["GFIKEYOK"]);
            Assert.Equal("0", session["INVALIDKEY"]);

            // The chosen licence JSON is read for its product key, which fails decoding, so
            // INVALIDKEY becomes "1" and the log names SAMPLE-FAX-0001.
            session["LICENSEKEYS"] = License;
            CustomActions.CA_GetSelectedLicenseKey(session);
            Assert.Equal("0", session["GFIKEYOK"]);
            Assert.Equal("1", session["INVALIDKEY"]);
            Assert.Contains("License key (SAMPLE-FAX-0001) could not be decoded", log.ToString());
        }

        [Fact]
        public void ManualKeyStatus_IsInvalidOnlyWhenKeyIsNotOk()
        {
            Session session = NewSession("KEYOK=0");
            CustomActions.CA_ManualKeyStatus(session);
            Assert.Equal("1", session["INVALIDKEY"]);

            session["KEYOK"] = "1";
            CustomActions.CA_ManualKeyStatus(session);
            Assert.Equal("0", session["INVALIDKEY"]);
        }

        [Fact]
        public void SetLandetroUnicornAccount_SavesTheManualKeyOrTheChosenLicense()
        {
            // With only LICENSEKEY set, the manual key is saved and the unset account properties
            // are saved as empty strings.
            CustomActions.CA_SetLandetroUnicornAccount(NewSession("LICENSEKEY=MANUAL-KEY"));
            UnicornAccountData saved = Saved();
            Assert.Equal("MANUAL-KEY", saved.LicenseKey);
            Assert.Equal(string.Empty, saved.Username);

            // Deleting the file lets the second save and the mode check below start with no file
            // on disk.
            File.Delete(UnicornAccountDataProvider.FilePath);
            CustomActions.CA_SetLandetroUnicornAccount(NewSession("LICENSEKEYS=" + License, "GFICLIENTID=client", "GFILOGIN=jsmith@example.com", "GFIPASSWORD=faxmaker1", "GFICONTACT={}"));
            saved = Saved();
            // LicenseKey is the ProductKey taken from the chosen licence JSON, while
            // UnicornLicense keeps the whole JSON.
            Assert.Equal("SAMPLE-FAX-0001", saved.LicenseKey);
            Assert.Equal(License, saved.UnicornLicense);
            Assert.Equal(new[] { "client", "jsmith@example.com", "faxmaker1", "{}" }, new[] { saved.ClientId, saved.Username, saved.Password, saved.UnicornContact });
            // File.GetUnixFileMode is not supported on Windows, so this assert can only pass
            // elsewhere.
            Assert.Equal(UnixFileMode.UserRead | UnixFileMode.UserWrite, File.GetUnixFileMode(UnicornAccountDataProvider.FilePath));
        }

        [Fact]
        public void SessionLogger_LogsErrorsWhoseTextHasBraces()
        {
            // The message contains braces, and the assert shows it is logged as written after
            // "ERROR: " with the exception type.
            new SessionLogger(NewSession()).Error(new Exception("{\"error\":\"invalid_grant\"}"));
            Assert.Contains("ERROR: System.Exception: {\"error\":\"invalid_grant\"}", log.ToString());
        }

        /// <summary>
        /// Reads the file back with an XmlSerializer for the same type that
        /// UnicornAccountDataProvider.Set writes.
        /// </summary>
        private static UnicornAccountData Saved()
        {
            using (var stream = File.OpenRead(UnicornAccountDataProvider.FilePath))
            {
                return (UnicornAccountData)new XmlSerializer(typeof(UnicornAccountData)).Deserialize(stream);
            }
        }
    }
}
