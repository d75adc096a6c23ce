using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using SelbeLix.Common.CommandLineParser;
using SelbeLix.WAP.VConnect.ApiClient;
using Newtonsoft.Json;
using VConnect.Wap;

namespace VConnect
{
    /// <summary>
    /// Base for tenant API commands. Each connection setting comes from its switch or, when that is
    /// null or empty, from the appSettings key of the same name.
    /// </summary>
    public class WapApiCommandsBase : ICommandLine
    {
        private TextWriter writer;
        private string _vConnectApiEndpoint;
        private string _vConnectApiUserName;
        private string _vConnectApiPassword;
        private string _wapApiEndpoint;
        private string _mgmtCertThumbprint;
        private string _subscriptionId;
        private string _subscriptionUser;

        public List<CommandMethod> Methods { get; set; }

        public List<Switch> Switches { get; set; }

        public TextWriter Writer
        {
            get
            {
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

        /// <summary>
        /// URL endpoint for the VConnect Management API. Required. 
        /// To connect to VConnect within the WAP-backed infrastructure via the WAP Service Management Extensions (SMEs),
        /// this value may be formatted similarly to https://api.contoso.com/.
        /// To connect directly to WAP, this value may be formatted similarly to https://waptenant.contoso.com:30091/.
        /// </summary>
        [CommandLineSwitch(true)]
        public string VConnectApiEndpoint
        {
            get
            {
                // The value is read from config only while the field is null or empty, so an empty
                // switch cannot override config. A missing key leaves it null.
                if (string.IsNullOrEmpty(_vConnectApiEndpoint))
                {
                    _vConnectApiEndpoint = ConfigurationManager.AppSettings["VConnectApiEndpoint"];
                }

                return _vConnectApiEndpoint;
            }
            set { _vConnectApiEndpoint = value; }
        }

        /// <summary>
        /// User name for the VConnect Management API. Required.
        /// </summary>
        [CommandLineSwitch(true)]
        public string VConnectApiUserName
        {
            get
            {
                if (string.IsNullOrEmpty(_vConnectApiUserName))
                {
                    _vConnectApiUserName = ConfigurationManager.AppSettings["VConnectApiUserName"];
                }
                return _vConnectApiUserName;
            }
            set { _vConnectApiUserName = value; }
        }

        /// <summary>
        /// Password for the VConnect Management API. Required.
        /// </summary>
        [CommandLineSwitch(true)]
        public string VConnectApiPassword
        {
            get
            {
                if (string.IsNullOrEmpty(_vConnectApiPassword))
                {
                    _vConnectApiPassword = ConfigurationManager.AppSettings["VConnectApiPassword"];
                }
                return _vConnectApiPassword;
            }
            set { _vConnectApiPassword = value; }
        }

        /// <summary>
        /// URL endpoint for the WAP Management API. Required if connecting to VConnect via the WAP Service Management Extensions (SMEs). Should be set to empty value in app.config if connecting directly to WAP Tenant API.
        /// To connect to VConnect within the WAP-backed infrastructure via the WAP Service Management Extensions (SMEs),
        /// this value may be formatted similarly to https://api.contoso.com/.
        /// </summary>
        [CommandLineSwitch(true)]
        public string WapEndpoint
        {
            get
            {
                if (string.IsNullOrEmpty(_wapApiEndpoint))
                {
                    _wapApiEndpoint = ConfigurationManager.AppSettings["WapEndpoint"];
                }

                return _wapApiEndpoint;
            }
            set { _wapApiEndpoint = value; }
        }

        /// <summary>
        /// Certificate identifier must refer to the certificate in the CurrentUser\My certificate store and to an existing certificate uploaded by a service administrator. autheniticate API calls
        /// </summary>
        [CommandLineSwitch(true)]
        public string MgmtCertThumbprint
        {
            get
            {
                if (string.IsNullOrEmpty(_mgmtCertThumbprint))
                {
                    _mgmtCertThumbprint = ConfigurationManager.AppSettings["MgmtCertThumbprint"];
                }

                return _mgmtCertThumbprint;
            }
            set { _mgmtCertThumbprint = value; }
        }

        /// <summary>
        /// A unique identifier associated with the subscription, which can be located by service administrators in the WAP Administration portal.
        /// </summary>
        [CommandLineSwitch(true)]
        public string SubscriptionId
        {
            get
            {
                if (string.IsNullOrEmpty(_subscriptionId))
                {
                    _subscriptionId = ConfigurationManager.AppSettings["SubscriptionId"];
                }

                return _subscriptionId;
            }
            set { _subscriptionId = value; }
        }

        /// <summary>
        /// The UPN of the delegated administrator whose roles are being requested.
        /// </summary>
        [CommandLineSwitch(true)]
        public string SubscriptionUser
        {
            get
            {
                if (string.IsNullOrEmpty(_subscriptionUser))
                {
                    _subscriptionUser = ConfigurationManager.AppSettings["SubscriptionUser"];
                }
                return _subscriptionUser;
            }
            set { _subscriptionUser = value; }
        }

        protected SelbeLixTenantClient GetTenantClient()
        {
            // An empty WapEndpoint, including an empty appSettings value, selects the direct
            // connection. That path needs the endpoint, user name and password. The WAP path needs
            // SubscriptionId and MgmtCertThumbprint instead, and both pass SubscriptionUser.
            if (string.IsNullOrEmpty(WapEndpoint))
            {
                //Connect direct to vConnect endpoint
                Console.ForegroundColor = ConsoleColor.DarkRed;
                Writer.WriteLine($"Connecting DIRECT VConnect Endpoint: {VConnectApiEndpoint}\r\n");
                Console.ResetColor();
                // new Uri throws if VConnectApiEndpoint is null or not an absolute URI.
                return new SelbeLixTenantClient(new Uri(VConnectApiEndpoint), VConnectApiUserName, VConnectApiPassword, SubscriptionUser);
            }
            else
            {
                Console.ForegroundColor = ConsoleColor.DarkGray;
                Writer.WriteLine($"Connecting via WAP Endpoint: {WapEndpoint}\r\n");
                Console.ResetColor();
                // VConnectApiEndpoint, VConnectApiUserName and VConnectApiPassword are not read on
                // this path.
                var wapApiClient = new WapTenantApiClient(WapEndpoint,
                    new WapSubscriptionInfo(SubscriptionId, MgmtCertThumbprint, SubscriptionUser));
                return wapApiClient.GetTenantClient();
            }
        }
    }
}
