/*
 * Validates against a temporary accounts file to check each way UnicornClient marks a failure: a
 * wrong password, an unknown user, an account with no licences, and a missing file that counts as
 * a network failure. The file path goes in as UnicornApiUrl, the value the client passes to its
 * service configuration.
 */
using System.Collections.Specialized;
using System.IO;
using LANDETRO.FaxMaker.CustomAction;
using LANDETRO.FaxMaker.UnicornIntegration;
using Microsoft.Deployment.WindowsInstaller;
using Xunit;

namespace LANDETRO.FaxMaker.Tests
{
    public class UnicornClientTests
    {
        private static UnicornIntegrationResult Validate(string accountsFile, string userName, string password)
        {
            var appSettings = new NameValueCollection { { "UnicornApiUrl", accountsFile } };
            var settings = new UnicornConfigurationSettings("client", appSettings) { LANDETROUserName = userName, LANDETROPassword = password };
            // Result blocks until the validation ends, and the session writes to TextWriter.Null,
            // so the logged errors are thrown away.
            return new UnicornClient(new SessionLogger(new Session(TextWriter.Null))).ValidateLANDETROAccount(settings, false).Result;
        }

        [Fact]
        public void ValidateLANDETROAccount_MarksWhyTheAccountFails()
        {
            string accountsFile = Path.GetTempFileName();
            File.WriteAllText(accountsFile, "[{\"Username\":\"nokeys\",\"Password\":\"secret1\",\"Licenses\":[]}]");

            UnicornIntegrationResult result = Validate(accountsFile, "nokeys", "wrong");
            // The user exists but the password differs, so only IsInvalidPassword is set.
            Assert.True(result.IsInvalidPassword && !result.IsInvalidUsername && !result.IsSuccess);

            result = Validate(accountsFile, "someone", "secret1");
            Assert.True(result.IsInvalidUsername && !result.IsInvalidPassword && !result.IsSuccess);

            // The right password on an account with an empty licence list gives NoKeyFound instead
            // of success.
            result = Validate(accountsFile, "nokeys", "secret1");
            Assert.True(result.NoKeyFound && !result.IsSuccess);

            // With the file gone the next read fails, which the client reports as IsNetworkFailed.
            File.Delete(accountsFile);
            result = Validate(accountsFile, "nokeys", "secret1");
            Assert.True(result.IsNetworkFailed && !result.IsSuccess);
        }
    }
}
