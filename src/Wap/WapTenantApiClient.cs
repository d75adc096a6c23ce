/*
 * Builds tenant API clients for one subscription, creating a new instance on every access. Each
 * access yields a new handler that carries the subscription's management certificate. It also
 * yields a new HttpClient based at the endpoint-plus-subscription URI, with a JSON Accept header
 * and an optional user header. GetTenantClient wraps the URI and a fresh HttpClient in a new
 * SelbeLixTenantClient, and the constructor replaces the process-wide server certificate check.
 */
using System;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Net.Http;
using SelbeLix.WAP.VConnect.ApiClient;
using System.Net.Http.Headers;
using System.Net.Security;

namespace VConnect.Wap
{
    public class WapTenantApiClient
    {
        private readonly string _managementEndpoint;
        private readonly WapSubscriptionInfo _subscription;

        public WapTenantApiClient(string managementEndpoint, WapSubscriptionInfo subscription) 
        {
            // Only the subscription is checked, so a null endpoint is accepted here and fails with
            // a NullReferenceException the first time ServiceManagementUri is read.
            if (subscription == null)
            {
                throw new ArgumentNullException("subscription",
                                                "Subscription parameter cannot be null.");
            }
            _managementEndpoint = managementEndpoint;
            _subscription = subscription;
            // ServicePointManager's callback is static, so this assignment applies to every
            // request in the process, and each new instance assigns it again.
            ServicePointManager.ServerCertificateValidationCallback =  new RemoteCertificateValidationCallback(AllowCertificateCallback);
        }

        private static bool AllowCertificateCallback(Object sender, X509Certificate cert, X509Chain chain, SslPolicyErrors errors)
        {
            // A server certificate is accepted only when no SSL policy error is reported, so a
            // name mismatch or chain error rejects the connection.
            return errors == SslPolicyErrors.None;
        }

        public virtual Uri ServiceManagementUri
        {
            get
            {
                // TrimEnd strips every trailing slash before exactly one is added, e.g. an
                // endpoint ending in "api//" with id "s1" ends in "api/s1".
                return new Uri(string.Format("{0}/{1}", _managementEndpoint.TrimEnd('/'), _subscription.SubscriptionId));
            }
        }


        public WebRequestHandler RequestHandler
        {
            get
            {
                var handler = new WebRequestHandler();
                handler.ClientCertificates.Add(_subscription.ManagementCertificate);
                return handler;
            }
        }

        public HttpClient HttpClientInstance
        {
            get
            {
                var client = new HttpClient(RequestHandler);
                client.BaseAddress = ServiceManagementUri;
                // The user header is sent only when SubscriptionUser is non-empty.
                if (!string.IsNullOrEmpty(_subscription.SubscriptionUser))
                {
                    client.DefaultRequestHeaders.Add("x-vconnect-username", _subscription.SubscriptionUser);
                }
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                return client;
            }
        }

        public SelbeLixTenantClient GetTenantClient()
        {
            return new SelbeLixTenantClient(ServiceManagementUri, HttpClientInstance);
        }
    }
}
