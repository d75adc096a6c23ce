namespace VConnect
{
    using SelbeLix.Common.CommandLineParser;
    using SelbeLix.WAP.Common;
    using SelbeLix.WAP.VConnect.ApiClient.DataContracts;
    using SelbeLix.WAP.VConnect.DataContracts;

    /// <summary>
    /// Admin api commands categories all administrative api commands.
    /// </summary> 
    public class ApiConfigSettingsCommands : ApiCommandsBase
    {
        #region Methods

        #region public Methods

        #region AppSettings

        #region GetAppSetting
        /// <summary>
        /// This command gets an app setting for a given group and key.
        /// </summary> 
        /// <param name="group">The group name for the appConfigKey.</param>
        /// <param name="key">Key corresponding to the config setting.</param> 
        [CommandLine(Group = "VConnect Admin API")]
        public void GetAppSetting(string group, string key)
        {
            Writer.WriteLine("GetAppSetting:");
            // Blocks on the async call with .Result, so a service failure surfaces as an
            // AggregateException wrapping the real error.
            var appSettingInfo = GetAdminClient().GetAppSetting(group, key).Result;
            Writer.WriteLine(string.Format("\t{0} = {1}", key, appSettingInfo.Value));
        }
        #endregion // GetAppSetting
        
        #region AddOrUpdateAppSetting
        /// <summary>
        /// This command adds or updates a appconfig setting.
        /// </summary> 
        /// <param name="group">The group name for the appConfigKey.</param>
        /// <param name="key">Key corresponding to the config setting.</param> 
        /// <param name="value">Value corresponding to the config setting.</param>
        /// <param name="isEncrypted">Optional value to indicate if the value needs to be encrypted. </param> 
        [CommandLine(Group = "VConnect Admin API")]
        public void AddOrUpdateAppSetting(string group, string key, string value, bool isEncrypted = false)
        {
            Writer.WriteLine("AddOrUpdateAppSetting:");
            // Wait blocks until the service has stored the value. Encryption, when isEncrypted is
            // true, is requested from the service; this command sends the value as given.
            GetAdminClient().AddOrUpdateAppSetting(group, key, value, isEncrypted).Wait();
            Writer.WriteLine("Completed");
        }
        #endregion // AddOrUpdateAppSetting

        #endregion

        #region AdditionalSettings

        #region ListAdditionalSettings
        /// <summary>
        /// This command lists AdditionalSettings.
        /// </summary> 
        [CommandLine(Group = "VConnect Admin API")]
        public void ListAdditionalSettings()
        {
            Writer.WriteLine("ListAdditionalSettings:");
            // The database settings and the PowerShell settings come back in one response.
            // AdditionalSettings is dereferenced without a null check, so a response without it
            // throws partway through the listing.
            DBConfigSettingOut db = this.GetAdminClient().GetDBConfigSetting().Result;
            this.Writer.WriteLine(string.Format("\tDatabaseName: {0}", db.DatabaseName));
            this.Writer.WriteLine(string.Format("\tServerName: {0}", db.ServerName));
            this.Writer.WriteLine(string.Format("\tUserName: {0}", db.UserName));

            // Only the PowerShell user name is printed here, and no password is written out,
            // although UpdatePowerShellSettings sends one.
            this.Writer.WriteLine("\r\nPowerShell Settings");
            this.Writer.WriteLine(string.Format("\tMachineName: {0}", db.AdditionalSettings.VSpherePowerShellMachineName));
            this.Writer.WriteLine(string.Format("\tPort: {0}", db.AdditionalSettings.VSpherePowerShellPort));
            this.Writer.WriteLine(string.Format("\tIsUseSSL: {0}", db.AdditionalSettings.VSpherePowerShellIsUseSSL));
            this.Writer.WriteLine(string.Format("\tUserName: {0}", db.AdditionalSettings.VSpherePowerShellUserName));
        }
        #endregion // ListAdditionalSettings

        #region UpdatePowerShellSettings
        /// <summary>
        /// This command adds or updates PowerShellSettings.
        /// </summary> 
        [CommandLine(Group = "VConnect Admin API")]
        public void UpdatePowerShellSettings(string machineName, int port, bool isUseSsl, string userName, string password)
        {
            Writer.WriteLine("UpdateAdditionalSettings");
            var adminClient = this.GetAdminClient();

            // All five PowerShell fields are sent together. A field left as null or zero is sent
            // that way, so every value must be supplied even when only one of them changes.
            AdditionalConfigSettings additionalSettings = new AdditionalConfigSettings();
            additionalSettings.VSpherePowerShellMachineName = machineName;
            additionalSettings.VSpherePowerShellPort = port;
            additionalSettings.VSpherePowerShellIsUseSSL = isUseSsl;
            additionalSettings.VSpherePowerShellUserName = userName;
            additionalSettings.VSpherePowerShellPassword = password;

            adminClient.UpdateAdditionalConfigSettings(additionalSettings).Wait();
            Writer.WriteLine("Completed UpdateAdditionalSettings");
        }
        #endregion // UpdatePowerShellSettings

        #endregion

        #region ResetRmsContext

        #region ResetRmsContext
        /// <summary>
        /// This command resets the RMS context.
        /// </summary> 
        [CommandLine(Group = "VConnect Admin API")]
        public void ResetRmsContext()
        {
            Writer.WriteLine("ResetRmsContext");
            // The call blocks until the service finishes the reset, so "Completed" is printed only
            // after success. A failure throws before that line.
            GetAdminClient().ResetRmsContext().Wait();
            Writer.WriteLine("Completed ResetRmsContext.");
        }
        #endregion // ResetRmsContext

        #endregion // ResetRmsContext

        #region InitializeDatabase

        #region InitializeDatabase
        /// <summary>
        /// This command completes database initialization and verifies that the database is configured as expected.
        /// </summary> 
        [CommandLine(Group = "VConnect Admin API")]
        public void InitializeDatabase()
        {
            Writer.WriteLine("InitializeDatabase");
            // The result is printed using its ToString form, whatever that produces for the
            // returned type.
            var result = this.GetAdminClient().InitializeDatabase().Result;
            Writer.WriteLine(string.Format ("Completed InitializeDatabase. Result: {0}", result));
        }
        #endregion // InitializeDatabase

        #endregion // InitializeDatabase

        #region UpdateDatabaseSettings

        #region UpdateDatabaseSettings
        /// <summary>
        /// This command updates the database connection parameters.
        /// </summary> 
        [CommandLine(Group = "VConnect Admin API")]
        public void UpdateDatabaseSettings(string serverName, string databaseName, string userName, string password, bool isUseIntegratedSecurity = false)
        {
            Writer.WriteLine("Started UpdateDatabaseSettings");
            // The whole connection setting is replaced in one call. isUseIntegratedSecurity
            // defaults to false, so the user name and password are the credentials sent unless
            // that flag is given.
            var dbSetting = new DatabaseSetting();
            
            dbSetting.ServerName = serverName;
            dbSetting.DatabaseName = databaseName;
            dbSetting.UserName = userName;
            dbSetting.Password = password;
            dbSetting.UseIntegratedSecurity = isUseIntegratedSecurity;

            GetAdminClient().UpdateConfigDatabaseSetting(dbSetting).Wait();
            Writer.WriteLine("Completed UpdateDatabaseSettings.");
        }
        #endregion // UpdateDatabaseSettings

        #endregion // UpdateDatabaseSettings
        #endregion

        #endregion

    }
}
