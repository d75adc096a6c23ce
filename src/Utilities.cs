/*
 * Commands for setup and security tasks: applying SQL scripts that create workflow persistence and
 * tracking stores, printing hardware-based license activation data, generating connection strings,
 * hex machine keys and password hashes, and encrypting or decrypting config sections of the
 * running executable. Command methods report through the Writer property, except GetHwId, which
 * writes straight to Console. SecureConfig and UnSecureConfig pass each section to a private
 * helper that checks its state, changes its protection and saves the whole file. The static
 * helpers at the end build time-stamped file names with invalid characters replaced and serialize
 * objects to indented JSON.
 */
using SelbeLix.WAP.VConnect.ApiClient;
using SelbeLix.WAP.VConnect.Public.Contracts;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using SelbeLix.Common.CommandLineParser;
using System.IO;
using Microsoft.SqlServer.Management.Smo;
using Microsoft.SqlServer.Management.Common;
using System.Security.Cryptography;
using Microsoft.WindowsAzure.Server.Common;
using SelbeLix.License.Core;

namespace VConnect
{

    /// <summary>
    /// Each public command method is marked with a CommandLine attribute naming its Group; Methods
    /// and Switches are the lists required by ICommandLine and are not read by the code shown here.
    /// </summary>
    public class Utilities : ICommandLine
    {
        private TextWriter writer;
        public List<CommandMethod> Methods { get; set; }
        public List<Switch> Switches { get; set; }
        public TextWriter Writer
        {
            get
            {
                // A ConsoleWriter is created on first read, so setting Writer to null does not
                // break output: the next read creates a new ConsoleWriter.
                if (writer == null)
                {
                    writer = new ConsoleWriter();
                }
                return writer;
            }
            set { writer = value; }
        }

        [CommandLine(Group = "Request Management Configuration")]
        public void ConfigureWorkflowInstanceStore(string dbServer, string dbName, string dbUser, string dbPassword)
        {
            // Uses SQL Server authentication with the given user and password; no timeout or other
            // options are set, so builder defaults apply.
            var connectionString = new SqlConnectionStringBuilder
            {
                DataSource = dbServer,
                InitialCatalog = dbName,
                UserID = dbUser,
                Password = dbPassword
            }.ConnectionString;
            // The path is relative to the current working directory, and the file is read before
            // any connection is made, so a missing schema file fails before the database is
            // touched.
            var applyScript = File.ReadAllText(@"Workflows\SqlStore\SqlWorkflowInstanceStoreSchema.sql");

            using (var connection = new SqlConnection(connectionString))
            {
                // Running the script through an SMO ServerConnection rather than a plain
                // SqlCommand lets it contain multiple batches separated by GO.
                Server server = new Server(new ServerConnection(connection));

                Writer.WriteLine("Executing Schema Creation Script...");

                // The result is the affected-row count that SMO reports for the script.
                var result = server.ConnectionContext.ExecuteNonQuery(applyScript);
                Writer.WriteLine($"Completed Schema Creation Script: {result}");


                Writer.WriteLine("\r\nExecuting Logic Script...");
                // The logic script is read only after the schema script has run, so if this file
                // is missing or its script fails, the schema changes remain applied.
                var logicScript = File.ReadAllText(@"Workflows\SqlStore\SqlWorkflowInstanceStoreLogic.sql");
                var logicResult = server.ConnectionContext.ExecuteNonQuery(logicScript);
                Writer.WriteLine($"Completed Logic Script: {logicResult}");
            }
        }

        [CommandLine(Group = "Request Management Configuration")]
        public void ConfigureWorkflowTracking(string dbServer, string dbName, string dbUser, string dbPassword)
        {
            var connectionString = new SqlConnectionStringBuilder
            {
                DataSource = dbServer,
                InitialCatalog = dbName,
                UserID = dbUser,
                Password = dbPassword
            }.ConnectionString;
            // Same flow as ConfigureWorkflowInstanceStore, but with a single tracking schema
            // script and no second step.
            var applyScript = File.ReadAllText(@"Workflows\SqlTracking\Tracking_Schema.sql");

            using (var connection = new SqlConnection(connectionString))
            {
                Server server = new Server(new ServerConnection(connection));

                Writer.WriteLine("Executing Schema Creation Script...");

                var result = server.ConnectionContext.ExecuteNonQuery(applyScript);
                Writer.WriteLine($"Completed Schema Creation Script: {result}");
            }
        }

        [CommandLine(Group = "License")]
        public void GetActivationText()
        {
            var hwId = HardwareIdGenerator.Value();

            // The hardware id is Base64-encoded from its UTF-8 bytes; for example, an id of "AB"
            // becomes "QUI=".
            var activationText = Convert.ToBase64String(Encoding.UTF8.GetBytes(hwId));
            Writer.WriteLine("ActivationText:");
            Writer.WriteLine(activationText);
        }

        [CommandLine(Group = "License")]
        public void GetHwId()
        {
            // Writes to Console directly, so this output ignores any replacement assigned to
            // Writer.
            Console.WriteLine("Finding Machine Finger Print...");

            string hwId = HardwareIdGenerator.GetHwId();

            Console.WriteLine(hwId);
            // Prints the raw id followed by the value HardwareIdGenerator.GetHash returns for it.
            Console.WriteLine(HardwareIdGenerator.GetHash(hwId));
        }

        [CommandLine(Group = "Security")]
        public void GenerateConnectionString(string serverName, string databaseName, bool isUseIntegratedSecurity = false, string userName = null, string password = null)
        {
            var connectionStringBuilder = new SqlConnectionStringBuilder();
            // Timeout in seconds.
            connectionStringBuilder.ConnectTimeout = 30;
            connectionStringBuilder.DataSource = serverName;
            connectionStringBuilder.InitialCatalog = databaseName;
            connectionStringBuilder.IntegratedSecurity = isUseIntegratedSecurity;
            // With integrated security, the userName and password arguments are ignored. Otherwise
            // a missing value is replaced by a visible placeholder, so the printed string is meant
            // to be edited before use.
            if (!isUseIntegratedSecurity)
            {
                connectionStringBuilder.UserID = userName ?? "<< Your User Name >>";
                connectionStringBuilder.Password = password ?? "<< Your Password >>";
            }
            connectionStringBuilder.MultipleActiveResultSets = true;

            Writer.WriteLine(connectionStringBuilder.ConnectionString);
        }

        [CommandLine(Group = "Security")]
        public void GenerateMachineKey(int length = 128)
        {
            // Each byte becomes two hex digits, so the key is length hex characters long when
            // length is even; the default 128 gives 64 bytes and 128 characters, and an odd 7
            // gives 3 bytes and 6 characters.
            byte[] buff = new byte[length / 2];
            RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider();
            rng.GetBytes(buff);
            StringBuilder sb = new StringBuilder(length);
            for (int i = 0; i < buff.Length; ++i)
            {
                sb.Append(string.Format("{0:X2}", buff[i]));
            }

            Writer.WriteLine("GenerateMachineKey");
            // The StringBuilder is formatted through its ToString, so the hex key itself is
            // printed.
            Writer.WriteLine("Length:{0},\r\nKey={1}\r\n", length, sb);

            Writer.WriteLine("\r\n-------------------------------------------------------------------------------------------");
            Writer.WriteLine("Help: ");
            Writer.WriteLine("http://msdn.microsoft.com/en-us/library/ms998288.aspx");
            Writer.WriteLine("With manually generated key values, the web.config <machineKey> settings should be similar to the following example.");
            Writer.WriteLine("\t<machineKey  validationKey=\"21F090935F6E49C2C797F69BBAAD8402ABD2EE0B667A8B44EA7DD4374267A75D7AD972A119482D15A4127461DB1DC347C1A63AE5F1CCFAACFF1B72A7F0A281B\"");
            Writer.WriteLine("\tdecryptionKey=\"ABAA84D7EC4BB56D75D217CECFFB9628809BDB8BF91CFCD64568A145BE59719F\"");
            Writer.WriteLine("\tvalidation=\"SHA1\"");
            Writer.WriteLine("decryption=\"AES\"/>");
            Writer.WriteLine("Choose an appropriate key size. The recommended key lengths are as follows: \r\n\tFor SHA1, set the validationKey to 64 bytes (128 hexadecimal characters). \r\n\tFor AES, set the decryptionKey to 32 bytes (64 hexadecimal characters). \r\n\tFor 3DES, set the decryptionKey to 24 bytes (48 hexadecimal characters).");
            Writer.WriteLine("\r\n-------------------------------------------------------------------------------------------");
        }

        [CommandLine(Group = "Security")]
        public void HashPass(string password)
        {
            // The result of SecurityHelper.ComputeHash is printed without further handling.
            var result = SecurityHelper.ComputeHash(password, 8);
            Writer.WriteLine(result);
        }

        /// <summary>
        /// Secure config file section web.config or app.config
        /// </summary>
        [CommandLine(Group = "Security")]
        public void SecureConfig()
        {
            try
            {
                // ConfigurationUserLevel.None opens the config file of the running executable, not
                // a user-level file.
                System.Configuration.Configuration configurationFile = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                // Get the appSettings section
                ConfigurationSection appSettings = configurationFile.GetSection("appSettings");
                // Each section is saved on its own; if the appSettings step throws,
                // connectionStrings is not attempted, and the exception ends in the catch below.
                SecureSection(configurationFile, appSettings);

                // Get the connectionStrings section
                ConfigurationSection connectionStrings = configurationFile.GetSection("connectionStrings");
                SecureSection(configurationFile, connectionStrings);
            }
            catch (Exception ex)
            {
                // Both the outer and the first inner exception messages are printed; the exception
                // is not rethrown, so the command returns normally after a failure.
                Writer.WriteLine("Error securing the config sections. Please try running this operation as a 'Administrator' user. Exception: {0}. {1}", ex.Message, (ex.InnerException != null ? ex.InnerException.Message : ""));
            }
        }

        /// <summary>
        /// Unsecure config file section web.config or app.config
        /// </summary>
        [CommandLine(Group = "Security")]
        public void UnSecureConfig()
        {
            try
            {
                System.Configuration.Configuration configurationFile = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                // Get the appSettings section
                ConfigurationSection appSettings = configurationFile.GetSection("appSettings");
                UnSecureSection(configurationFile, appSettings);

                // Get the connectionStrings section
                ConfigurationSection connectionStrings = configurationFile.GetSection("connectionStrings");
                UnSecureSection(configurationFile, connectionStrings);
            }
            catch (Exception ex)
            {
                Writer.WriteLine("Error in UnSecureConfig. Please try running this operation as a 'Administrator' user. Exception: {0}. {1}", ex.Message, (ex.InnerException != null ? ex.InnerException.Message : ""));
            }
        }

        /// <summary>
        /// Acts only on a section that exists, is writable, is currently protected and is not
        /// locked; in any other state it does nothing and prints nothing.
        /// </summary>
        private void UnSecureSection(System.Configuration.Configuration config, ConfigurationSection section)
        {
            if (section != null && !section.IsReadOnly() && section.SectionInformation.IsProtected && !section.SectionInformation.IsLocked)
            {
                Writer.WriteLine("UnSecureSection: '{0}'...", section.SectionInformation.Name);
                section.SectionInformation.UnprotectSection();
                // ForceSave makes the section be written out on save even if it was not otherwise
                // marked changed, and ConfigurationSaveMode.Full writes all its properties.
                section.SectionInformation.ForceSave = true;
                config.Save(ConfigurationSaveMode.Full);
                Writer.WriteLine("UnSecureSection and Saved Config Successfully. Section: '{0}'", section.SectionInformation.Name);
            }
        }

        private void SecureSection(System.Configuration.Configuration config, ConfigurationSection section)
        {
            // Mirror of UnSecureSection: skips missing, read-only, locked or already protected
            // sections, so running the command twice leaves an encrypted section as it is.
            if (section != null && !section.IsReadOnly() && !section.SectionInformation.IsProtected && !section.SectionInformation.IsLocked)
            {
                Writer.WriteLine("SecureSection: '{0}'...", section.SectionInformation.Name);
                // Passing null selects the default protected configuration provider.
                section.SectionInformation.ProtectSection(null);
                section.SectionInformation.ForceSave = true;
                config.Save(ConfigurationSaveMode.Full);
                Writer.WriteLine("SecureSection and Saved Config Successfully. Section: '{0}'", section.SectionInformation.Name);
            }
        }

        public static string GetUniqueFileNameForDateTime(string prefix = null, string extension = null)
        {
            // A null prefix or extension concatenates as empty. The timestamp uses local time down
            // to seven fractional digits, so two calls within the same 100-nanosecond tick return
            // the same name. The extension must include its own dot, and invalid characters in the
            // prefix or extension are replaced as well.
            return SanitizeFileName(prefix + DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss-fffffff") + extension);
        }

        public static string SanitizeFileName(string fileName, char replacementChar = '_')
        {
            // Uses the platform's invalid file-name character set. Each invalid character is
            // replaced one for one, so the length is unchanged; for example, "logs/run.txt"
            // becomes "logs_run.txt". A null fileName throws at ToCharArray.
            HashSet<char> invalidChars = new HashSet<char>(Path.GetInvalidFileNameChars());
            char[] chars = fileName.ToCharArray();
            for (int i = 0, count = chars.Length; i < count; i++)
            {
                if (invalidChars.Contains(chars[i]))
                {
                    chars[i] = replacementChar;
                }
            }
            return new string(chars);
        }

        public static string SerializeJson(object objectToSerialize)
        {
            // Indented formatting is applied with Newtonsoft.Json's default serializer settings.
            return
                Newtonsoft.Json.JsonConvert.SerializeObject(objectToSerialize, Newtonsoft.Json.Formatting.Indented);
        }
    }

}
