/*
 * Keeps the subscription id and user exactly as given. On every read of ManagementCertificate, it
 * opens the store read-only, searches it again and throws a plain Exception naming the thumbprint
 * when nothing matches, so no certificate is cached between reads.
 */
using System;
using System.Linq;
using System.Security.Cryptography.X509Certificates;

namespace VConnect.Wap
{
    /// <summary>
    /// The WAP subscription that tenant calls run under, and the management certificate, found by
    /// its thumbprint in the CurrentUser\My store, that authenticates them.
    /// </summary>
    public class WapSubscriptionInfo
    {
        private readonly string _mgmtCertThumbprint;

        public WapSubscriptionInfo(string subscriptionId, string mgmtCertThumbprint, string subscriptionUser)
        {
            SubscriptionId = subscriptionId;
            SubscriptionUser = subscriptionUser;
            _mgmtCertThumbprint = mgmtCertThumbprint;
        }

        public string SubscriptionId { get; }

        public string SubscriptionUser { get; }

        public X509Certificate2 ManagementCertificate
        {
            get
            {
                var store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
                store.Open(OpenFlags.ReadOnly);
                try
                {
                    // Passing false for validOnly returns a matching certificate even if it is
                    // expired or does not chain to a trusted root; the first match is taken.
                    var certificate = store.Certificates.Find(X509FindType.FindByThumbprint, _mgmtCertThumbprint ?? "", false)
                        .Cast<X509Certificate2>().FirstOrDefault();
                    if (certificate == null)
                    {
                        throw new Exception($"Management certificate with thumbprint '{_mgmtCertThumbprint}' not found in CurrentUser\\My.");
                    }
                    return certificate;
                }
                finally
                {
                    // Closing in finally releases the store even when the lookup throws.
                    store.Close();
                }
            }
        }
    }
}
