/*
 * Exposes command-line actions in the "VConnect Admin API" group that list and register platform
 * connections through the admin client supplied by the base class. Each action first writes its
 * name to Writer. It then builds a request object from its string arguments and blocks on the
 * asynchronous client call with .Result or .Wait(). Because of that blocking, a failed call comes
 * out of the command as an exception, not as a printed message.
 */
using SelbeLix.Common.CommandLineParser;
using SelbeLix.WAP.VConnect.ApiClient;
using SelbeLix.WAP.VConnect.DataContracts;
using System;
using System.Net.Http;
using SelbeLix.WAP.VConnect.Public.Contracts;
using SelbeLix.WAP.VConnect.Public.Contracts.Provider;

namespace VConnect
{
    public class ApiConnectionCommands : ApiCommandsBase
    {
        [CommandLine(Group = "VConnect Admin API")]
        public void ListConnections()
        {
            this.Writer.WriteLine("ListConnections:");
            // Blocking on .Result makes the command synchronous, and a faulted task is rethrown
            // here wrapped in an AggregateException that leaves the method.
            var connections = GetAdminClient().GetPlatformConnections().Result;
            foreach (var connection in connections)
            {
                this.Writer.WriteLine(String.Format("Connection ID: {0}, Name: {1}, Type: {2}",
                    connection.ConnectionId,
                    connection.ConnectionName,
                    connection.ConnectionType));
            }
        }

        #region AddConnections

        [CommandLine(Group = "VConnect Admin API")]
        public void AddAzureConnection(
            string tenantSubscriptionId,
            string azureSubscriptionId,
            string aadApplicationId,
            string aadTenantId,
            string aadApplicationPassword,
            string defaultAzureLocation = null)
        {
            this.Writer.WriteLine("AddAzureConnection:");
            var client = GetAdminClient();
            // The Azure subscription id serves as both the connection name and the subscription
            // GUID. Scope Tenant with ScopeId set to tenantSubscriptionId ties the connection to
            // that tenant subscription. CreatedTime and LastUpdatedTime each read DateTime.UtcNow
            // separately, so they can differ slightly.
            var connection = new AzureConnection()
            {
                ConnectionName = azureSubscriptionId,
                ConnectionType = ConnectionTypeEnum.AzureRM,
                SubscriptionGuid = azureSubscriptionId,
                AADApplicationId = aadApplicationId,
                AADSubscriptionTenantId = aadTenantId,
                AADApplicationPassword = aadApplicationPassword,
                CreatedByUser = "admin",
                CreatedTime = DateTime.UtcNow,
                DefaultLocation = defaultAzureLocation,
                IsAllowManagement = true,
                IsEnabledForProvisioning = true,
                IsEnabledForServiceRequests = true,
                LastUpdatedTime = DateTime.UtcNow,
                Scope = ConnectionScope.Tenant,
                ScopeId = tenantSubscriptionId
            };
            client.AddAzureConnectionsAsync(connection).Wait();
        }

        [CommandLine(Group = "VConnect Admin API")]
        public void AddVCenterConnection(
            string connectionName,
            string vCenterUrl,
            string datacenter,
            string cluster,
            string userName,
            string password,
            string createdbyUser = null)
        {
            this.Writer.WriteLine("AddVCenterConnection:");
            var client = GetAdminClient();

            // Unlike the Azure path, which always records "admin", this sets CreatedByUser to null
            // when createdbyUser is omitted, and it sets no timestamps or scope.
            var connection = new SelbeLix.WAP.VConnect.ApiClient.DataContracts.VSphereConnectionInfo()
            {
                ConnectionName = connectionName,
                Password = password,
                UserName = userName,
                Cluster = cluster,
                ConnectionType = ConnectionTypeEnum.VMWareVS6,
                CreatedByUser = createdbyUser,
                Datacenter = datacenter,
                HostServerUrl = vCenterUrl,
                IsAllowManagement = true,
                IsEnabledForProvisioning = true,
                IsEnabledForServiceRequests = true,
                IsVCenter = true
            };
            // Nothing is printed after success; only the "AddVCenterConnection:" header appears
            // unless the call throws.
            client.AddConnectionsAsync(connection).Wait();
        }

        #endregion
    }
}
