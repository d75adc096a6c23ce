/*
 * Checks the commands that work without the API: hardware fingerprint and license activation,
 * connection string and machine key generation, password hashing, config securing, and the
 * workflow SQL scripts. Output is split into non-empty lines so a test can pick a line by position
 * or take the last one.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace VConnect.Tests
{
    public class LocalCommandsTests
    {
        /// <summary>
        /// Splitting on both '\r' and '\n' with RemoveEmptyEntries treats \r\n and \n alike and
        /// drops blank lines, so indexes count only printed lines.
        /// </summary>
        private static string[] Lines(string output) => output.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);

        [Fact]
        public void ActivationTextIsBase64OfTheHashOfTheFingerprintThatGetHwIdPrints()
        {
            // The activation text is the last line the command prints.
            string text = Lines(Tool.Run("GetActivationText")).Last();
            string[] hwId = Lines(Tool.Run("GetHwId"));
            // GetHwId's fourth non-empty line is the search message and its sixth is the
            // fingerprint, a 64-character upper-case hex string. The activation text decodes from
            // base64 back to exactly that string.
            Assert.Equal("Finding Machine Finger Print...", hwId[3]);
            Assert.Equal(hwId[5], Encoding.UTF8.GetString(Convert.FromBase64String(text)));
            Assert.Matches("^[0-9A-F]{64}$", hwId[5]);
        }

        [Fact]
        public void ActivationEndsInTheCodesOwnErrorWithNoLicensingServer()
        {
            string text = Lines(Tool.Run("GetActivationText")).Last();
            // No licensing server answers, so both the online and the offline path end in the
            // command's own error message rather than the general error line.
            Assert.Contains("Error activating license:", Tool.Run("ActivateOnline", "/licenseKey:KEY-1", "/emailId:admin@example.org"));
            Assert.Contains("Error activating license:", Tool.Run("ActivateOffline", "/licenseKey:KEY-1", "/emailId:admin@example.org", "/activationText:" + text));
        }

        [Fact]
        public void ConnectionStringFillsPlaceholdersForAMissingLogin()
        {
            // No password is given, so a quoted placeholder fills its place. Integrated Security
            // is False because a user name is set.
            string output = Tool.Run("GenerateConnectionString", "/serverName:db1", "/databaseName:vc", "/userName:sa");
            Assert.Contains("Data Source=db1;Initial Catalog=vc;Integrated Security=False;User ID=sa;Password=\"<< Your Password >>\";MultipleActiveResultSets=True;Connect Timeout=30", output);
        }

        [Fact]
        public void MachineKeyHasTheRequestedNumberOfHexCharacters()
        {
            Assert.Matches(new Regex("Length:64,\\s+Key=[0-9A-F]{64}\\s"), Tool.Run("GenerateMachineKey", "/length:64"));
        }

        [Fact]
        public void HashPassIsSaltedSoItDiffersFromRunToRun()
        {
            // Two runs on the same password must differ. The decoded value is 40 bytes, checked as
            // 8 plus 32.
            string first = Lines(Tool.Run("HashPass", "/password:secret")).Last();
            string second = Lines(Tool.Run("HashPass", "/password:secret")).Last();
            Assert.NotEqual(first, second);
            Assert.Equal(8 + 32, Convert.FromBase64String(first).Length);
        }

        [Fact]
        public void SecureConfigReachesTheAppSettingsSection()
        {
            Assert.Contains("SecureSection: 'appSettings'...", Tool.Run("SecureConfig"));
        }

        [Fact]
        public void WorkflowScriptsRunThroughSmoBatchByBatch()
        {
            string[] db = { "/dbServer:db1", "/dbName:vc", "/dbUser:sa", "/dbPassword:pw" };
            // Run from the test binaries folder, where the workflow scripts are expected to be
            // found.
            string store = Tool.RunIn(AppDomain.CurrentDomain.BaseDirectory, new[] { "ConfigureWorkflowInstanceStore" }.Concat(db).ToArray());
            Assert.Contains("Completed Schema Creation Script: 4", store);
            Assert.Contains("Completed Logic Script: 6", store);
            string[] tracking = new[] { "ConfigureWorkflowTracking" }.Concat(db).ToArray();
            Assert.Contains("Completed Schema Creation Script: 7", Tool.RunIn(AppDomain.CurrentDomain.BaseDirectory, tracking));
            // From an empty temp folder the scripts cannot be found, so DirectoryNotFoundException
            // reaches the general error line.
            Assert.Contains("Error executing command: System.IO.DirectoryNotFoundException", Tool.RunIn(Tool.TempFolder(), tracking));
        }
    }
}
