/*
 * Holds the connection settings and client factories shared by the VConnect command classes.
 * Endpoint, user name and password come from command-line switches, falling back to same-named app
 * settings when unset. Before building an admin or authoring client, ValidateIsAdmin checks all
 * three and writes a red message for each one missing, and the client getter then throws.
 * Constructing any instance also installs a process-wide server certificate callback.
 */
using SelbeLix.Common.CommandLineParser;
using SelbeLix.WAP.Common;
using SelbeLix.WAP.VConnect.ApiClient;
using SelbeLix.WAP.VConnect.ApiClient.Authoring;
using SelbeLix.WAP.VConnect.ApiClient.DataContracts.VM;
using SelbeLix.WAP.VConnect.DataContracts;
using SelbeLix.WAP.VConnect.DataContracts.VM;
using SelbeLix.WAP.VConnect.Public.Contracts.Provider;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Configuration;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Net.Http;
using System.Net.Http.Headers;

namespace VConnect
{
    public class ApiCommandsBase : ICommandLine
	{

	    TextWriter writer;

		public List<CommandMethod> Methods { get; set; }
		public List<Switch> Switches { get; set; }

        public TextWriter Writer
        {
            get
            {
                // Created on first read, so a writer assigned before any output replaces the
                // console default.
                if (writer == null)
                {
                    writer = new ConsoleWriter();
                }
                return writer;
            }
            set
            {
                writer = value;
            }
        }

		private string _vConnectApiEndpoint;

		[CommandLineSwitch(isRequired: true)]
		public string VConnectApiEndpoint
		{
			get
			{
				// A switch value wins; only a null or empty value falls back to the
				// VConnectApiEndpoint app setting, and the result is cached. If the setting is
				// also absent, the field stays null and every read repeats the lookup.
				if (string.IsNullOrEmpty(_vConnectApiEndpoint))
				{
					_vConnectApiEndpoint = ConfigurationManager.AppSettings["VConnectApiEndpoint"];
				}
				return _vConnectApiEndpoint;
			}
			set
			{
				_vConnectApiEndpoint = value;
			}
		}

		private string _vConnectApiUserName;

		[CommandLineSwitch(isRequired: true)]
		public string VConnectApiUserName
		{
			get
			{
				// Same fallback as the endpoint, using the VConnectApiUserName setting.
				if (string.IsNullOrEmpty(_vConnectApiUserName))
				{
					_vConnectApiUserName = ConfigurationManager.AppSettings["VConnectApiUserName"];
				}
				return _vConnectApiUserName;
			}
			set
			{
				_vConnectApiUserName = value;
			}
		}

		private string _vConnectApiPassword;

		[CommandLineSwitch(isRequired: true)]
		public string VConnectApiPassword
		{
			get
			{
				// Same fallback again, using the VConnectApiPassword setting.
				if (string.IsNullOrEmpty(_vConnectApiPassword))
				{
					_vConnectApiPassword = ConfigurationManager.AppSettings["VConnectApiPassword"];
				}
				return _vConnectApiPassword;
			}
			set
			{
				_vConnectApiPassword = value;
			}
		}

        public ApiCommandsBase()
		{
		     // ServicePointManager is static, so this callback applies to every HTTPS connection
		     // in the process and is reassigned each time an instance is built.
		     ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(AllowCertificateCallback);
		}

	    private static bool AllowCertificateCallback(object sender, X509Certificate cert, X509Chain chain, SslPolicyErrors errors)
	    {
	        // Accepts a server certificate only when no SSL policy errors were reported for it.
	        return errors == SslPolicyErrors.None;
        }

		public bool ValidateIsAdmin()
		{
			// All three checks run even after one fails, so the user sees every missing value at
			// once; reading each property also triggers its app-setting fallback.
			var r = true;

		    if(string.IsNullOrEmpty(this.VConnectApiEndpoint))
		    {
		        // The colour is set on the console itself, whatever TextWriter Writer currently
		        // holds.
		        System.Console.ForegroundColor = ConsoleColor.Red;
		        Writer.WriteLine("Command Requires /VConnectApiEndpoint:");
		        System.Console.ResetColor();   
		        r = false;
            }
		    if (string.IsNullOrEmpty(this.VConnectApiUserName))
		    {
		        System.Console.ForegroundColor = ConsoleColor.Red;
		        Writer.WriteLine("Command Requires /VConnectApiUserName:");
		        System.Console.ResetColor();
		        r = false;
		    }
		    if (string.IsNullOrEmpty(this.VConnectApiPassword))
		    {
		        System.Console.ForegroundColor = ConsoleColor.Red;
                Writer.WriteLine("Command Requires /VConnectApiPassword:");
		        System.Console.ResetColor();
		        r = false;
            }
            
		    return r;
		}

		protected SelbeLixAdminClient GetAdminClient()
		{
			// Throws a general Exception after ValidateIsAdmin has already printed which values
			// are missing.
			if (!this.ValidateIsAdmin())
			{
				throw new Exception("Required VConnect API Credentials Not Found");
			}
			return new SelbeLixAdminClient(new Uri(this.VConnectApiEndpoint), VConnectApiUserName, VConnectApiPassword);			
		}

		protected SelbeLixAdminAuthoringClient GetAuthoringClient()
		{
			if (!this.ValidateIsAdmin())
			{
				throw new Exception("Required VConnect API Credentials Not Found");
			}
			return new SelbeLixAdminAuthoringClient(new Uri(this.VConnectApiEndpoint), VConnectApiUserName, VConnectApiPassword);
		}

		protected SelbeLixTenantClient GetTenantClient(string subscriptionAdminUser = null)
		{
			// Unlike the admin and authoring getters, this skips ValidateIsAdmin and passes the
			// values as they stand; a null endpoint makes the Uri constructor throw.
			return new SelbeLixTenantClient(new Uri(this.VConnectApiEndpoint), VConnectApiUserName, VConnectApiPassword, subscriptionAdminUser);
		}
	}
}
