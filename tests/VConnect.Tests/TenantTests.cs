/*
 * Runs the tenant-side commands against a fresh Api. The tests cover subscription connections and
 * resource groups, VM creation from a written parameters file and power operations, VM listing
 * filters, custom commands, snapshots and duplicate removal, deployments and prompts, and the WAP
 * route authenticated by a management certificate. Commands that write files are run in a temp
 * folder through Tool.RunIn with api.TenantArgs, so the files can be found there. One test adds a
 * certificate to the current user's store and removes it in a finally block.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Xunit;

namespace VConnect.Tests
{
    public class TenantTests
    {
        /// <summary>A self-signed certificate, "CN=VConnect Tests", with no private key.</summary>
        private const string TestCertificate =
            "MIICEDCCAXmgAwIBAgIULN/EnBsn532n0SG7xrxiD6SEvdgwDQYJKoZIhvcNAQELBQAwGTEXMBUGA1UEAwwOVkNvbm5lY3QgVGVzdHMwIBcNMjYxMjEzMTAyNzIxWhgPMjEyNjExMTkxMDI3MjFaMBkxFzAVBgNVBAMMDlZDb25uZWN0IFRlc3RzMIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQC2Mlp2356bbnJqnFzS4IXCBuZ/cxg9Y6tXphVt4esMU2Cb1CO7Mkykw1ofDBo7zqDg5Hj4+n+xy+olR5hWnK9E+dcxvTfkYuIWF/al77AmeB/Hs41+xIN2vGCFb1ME2/6Od0q8TDLNSAP/RIwDi6wMmbFkjV5l8HiwoWT3ODAPhQIDAQABo1MwUTAdBgNVHQ4EFgQUJT2C79YgfNnze+Jl26c8COYfSJAwHwYDVR0jBBgwFoAUJT2C79YgfNnze+Jl26c8COYfSJAwDwYDVR0TAQH/BAUwAwEB/zANBgkqhkiG9w0BAQsFAAOBgQBqfKISS8V3nd2JXeZVNws8ZYlxYZZlN6PFamPV/5ls3WTOfYd32ha2g3wUBRXUOqqNztguZzrm6PjbUf/Z69Re911LSpQZqFvrEdnmku8yzYI/spQPQ3bzT5ySlmsdyR5qQf56nBQTielqCmVwHQtQM/3R1Sj5hu5Au+iABHmZ9w==";

        [Fact]
        public void SubscriptionConnectionsAndResourceGroupsAreListed()
        {
            using (var api = new Api())
            {
                // Columns are tab-separated, and the whole row for connection 2 is matched.
                Assert.Contains("2\tc0ffee00-aaaa-4bbb-8ccc-000000000002\tAzureRM\t2\tTrue\tTrue", api.Tenant("ListSubscriptionConnections"));
                Assert.Contains("2\tProduction\tActive", api.Tenant("ListResourceGroups"));
            }
        }

        [Fact]
        public void VmCreatedFromTheWrittenParametersFileIsListedPoweredAndDeleted()
        {
            using (var api = new Api())
            {
                string folder = Tool.TempFolder();
                // CreateParametersFile writes Windows2016-parameters.json into the working folder.
                // That file is then read for a UTC value, and the string 'folder' must not appear
                // in it.
                Tool.RunIn(folder, api.TenantArgs("CreateParametersFile", "/subscriptionConnectionId:1", "/vmTemplateId:1"));
                string parameters = File.ReadAllText(Path.Combine(folder, "Windows2016-parameters.json"));
                Assert.Contains("\"Value\": \"UTC\"", parameters);
                Assert.DoesNotContain("folder", parameters);
                // The create options for connection 1 include option 3 with 4 CPUs and 8192
                // memory.
                Assert.Contains("Id: 3, Cpu: 4, Memory: 8192", api.Tenant("TenantListVmCreateOptions", "/subscriptionConnectionId:1"));

                // The new VM gets config id 5 and is listed as Provisioned and poweredOff.
                Assert.Contains("VM Config Id: 5 Config State: Provisioned", api.Tenant("TenantCreateVm", "/resourceGroupName:Development", "/subscriptionConnectionId:1",
                    "/vmTemplateId:1", "/computeInstanceId:1", "/parametersFile:" + Path.Combine(folder, "Windows2016-parameters.json"), "/vmName:app02"));
                Assert.Contains("Development\t5\tapp02\t2048\t1\tProvisioned\tpoweredOff", api.Tenant("TenantListVm"));
                // 'on' powers the VM on, and filtering by its id then shows poweredOn.
                Assert.Contains("IsSuccess: True", api.Tenant("TenantVmOp", "/vmConfigId:5", "/operation:on"));
                Assert.Contains("\tpoweredOn", api.Tenant("TenantListVm", "/vmConfigId:5"));
                // VM 2 is not powered on, so shutdownGuest is refused with a message instead of
                // running.
                Assert.Contains("'shutdownGuest' needs a powered-on VM", api.Tenant("TenantVmOp", "/vmConfigId:2", "/operation:shutdownGuest"));
                api.Tenant("TenantDeleteVm", "/vmConfigId:5");
                Assert.DoesNotContain("app02", api.Tenant("TenantListVm"));
            }
        }

        [Fact]
        public void TenantListVmFiltersAndGroupsByResourceGroup()
        {
            using (var api = new Api())
            {
                string all = api.Tenant("TenantListVm");
                // Resource groups print in the order Development, then Production. build01 is
                // absent here and appears only under the other subscription in the WAP test.
                Assert.True(all.IndexOf("Resource Group: Development", StringComparison.Ordinal) < all.IndexOf("Resource Group: Production", StringComparison.Ordinal));
                Assert.DoesNotContain("build01", all);
                string production = api.Tenant("TenantListVm", "/resourceGroup:Production");
                Assert.Contains("Production\t2\tdb01", production);
                Assert.DoesNotContain("web01", production);
                // Name and config id filter together: only id 3 prints, although id 1 is also
                // named web01.
                string one = api.Tenant("TenantListVm", "/vmName:web01", "/vmConfigId:3");
                Assert.Contains("Development\t3\tweb01", one);
                Assert.DoesNotContain("Development\t1\t", one);
                // The name filter is case-sensitive, so WEB01 matches nothing.
                Assert.DoesNotContain("web01", api.Tenant("TenantListVm", "/vmName:WEB01"));
            }
        }

        [Fact]
        public void CustomCommandDetailsArePrintedAndTheCommandRunsWithTheFilesValues()
        {
            using (var api = new Api())
            {
                Assert.Contains("2\tRestart Service", api.Tenant("TenantListCustomCommands", "/vmConfigId:1"));
                string folder = Tool.TempFolder();
                string file = Path.Combine(folder, "resize-disk-parameters.json");
                // Run in the temp folder so the details command writes resize-disk-parameters.json
                // there. Executing without values then reports sizeGB as missing.
                string details = Tool.RunIn(folder, api.TenantArgs("TenantCustomCommandDetails", "/vmConfigId:1", "/commandId:1"));
                Assert.Contains("name: resize-disk", details);
                Assert.Contains("DisplayName: Resize Disk", details);
                Assert.Contains("Message: Missing values for: sizeGB", Tool.RunIn(folder, api.TenantArgs("TenantExecuteCustomCommand", "/vmConfigId:1", "/commandId:1")));
                // Filling the empty value in that file supplies sizeGB=250, and the file is then
                // passed by /parameterFileName.
                File.WriteAllText(file, File.ReadAllText(file).Replace("\"Value\": \"\"", "\"Value\": \"250\""));
                Assert.Contains("Message: Resize Disk ran on 'web01' with diskNumber=0, sizeGB=250", api.Tenant("TenantExecuteCustomCommand", "/vmConfigId:1", "/commandId:1", "/parameterFileName:" + file));
            }
        }

        [Fact]
        public void SnapshotsAreCreatedListedAndRemovedAndDuplicateVmsGo()
        {
            using (var api = new Api())
            {
                // The new snapshot records the existing before-patch snapshot as its parent.
                Assert.Contains("ParentSnapshotName: before-patch", api.Tenant("TenantCreateSnapshot", "/vmConfigId:1", "/name:after-patch"));
                Assert.Contains("\tafter-patch\t", api.Tenant("TenantListSnapshots", "/vmConfigId:1"));
                // The snapshot is removed by id and name given together.
                api.Tenant("TenantRemoveSnapshot", "/vmConfigId:1", "/snapshotId:1", "/name:before-patch");
                string left = api.Tenant("TenantListSnapshots", "/vmConfigId:1");
                Assert.DoesNotContain("\tbefore-patch\t", left);
                Assert.Contains("\tafter-patch\t", left);
                api.Tenant("TenantRemoveAllSnapshots", "/vmConfigId:1");
                Assert.DoesNotContain("after-patch", api.Tenant("TenantListSnapshots", "/vmConfigId:1"));

                // Of the two web01 configs, id 1 is kept and id 3 is dropped.
                api.Tenant("TenantRemoveDuplicateVcenterVMConfigs");
                string vms = api.Tenant("TenantListVm");
                Assert.Contains("Development\t1\tweb01", vms);
                Assert.DoesNotContain("Development\t3\tweb01", vms);
            }
        }

        [Fact]
        public void DeploymentsAndPromptsOfTheSubscriptionUser()
        {
            using (var api = new Api())
            {
                Assert.Contains("2\tlegacy-app\tFailed\tDeployment failed\tQuotaExceeded", api.Tenant("ListDeployments"));
                Assert.Contains("For User: it-admin@contoso.example, Status: Pending", api.Tenant("GetTenantDeplpoymentRequestPrompts", "/id:1"));
                string pending = api.Tenant("GetTenantPendingUserPrompts", "/startIndex:0", "/top:5");
                Assert.Contains("Approve deployment 'web-tier' (Tier1)", pending);
                Assert.DoesNotContain("(Tier2)", pending);

                const string prompt = "/promptId:6f1e2d3c-0001-4000-8000-000000000001";
                // A response other than Approve or Deny fails with a 400, and the prompt stays
                // answerable.
                Assert.Contains("400 (BadRequest): The response must be one of: Approve, Deny", api.Tenant("UpdatePrompt", prompt, "/response:maybe"));
                string answered = api.Tenant("UpdatePrompt", prompt, "/response:approve", "/responseReason:Fine by me");
                Assert.Contains("Response: Approve, Responded By: owner@contoso.example", answered);
                Assert.Contains("ResponseReason: 'Fine by me'", answered);
                // Once answered, the prompt leaves the pending list and appears among the
                // completed ones.
                Assert.DoesNotContain("web-tier", api.Tenant("GetTenantPendingUserPrompts", "/startIndex:0", "/top:5"));
                Assert.Contains("Approve deployment 'web-tier' (Tier1)", api.Tenant("GetTenantCompletedUserPrompts", "/startIndex:0", "/top:5"));

                // Cancelling the workflow for request form 1 marks deployment request 1 as
                // Cancelled, checked through the admin command.
                Assert.Contains("CancelWorkflow resulted in success.", api.Tenant("CancelDeploymentRequestWorkflow", "/requestFormId:1"));
                Assert.Contains("Status: Cancelled", api.Admin("GetDeploymentRequest", "/deploymentRequestId:1"));
            }
        }

        [Fact]
        public void ViaWapTheRequestsGoThroughTheCertificateAndAreServedAsTheSubscription()
        {
            using (var api = new Api())
            {
                // The certificate goes into the current user's personal store so the tool can find
                // it by thumbprint.
                var certificate = new X509Certificate2(Convert.FromBase64String(TestCertificate));
                var store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
                store.Open(OpenFlags.ReadWrite);
                store.Add(certificate);
                try
                {
                    string wap = "/WapEndpoint:" + api.Endpoint + "wap";
                    // Through WAP, the subscription id picks the data: this subscription sees
                    // build01 but not web01.
                    string output = Tool.Run("TenantListVm", wap, "/MgmtCertThumbprint:" + certificate.Thumbprint, "/SubscriptionId:9a8b7c6d-0000-4000-8000-000000000099");
                    Assert.Contains("Connecting via WAP Endpoint:", output);
                    Assert.Contains("Build\t4\tbuild01", output);
                    Assert.DoesNotContain("web01", output);
                    // A trailing slash on the endpoint is accepted, and /SubscriptionUser chooses
                    // whose prompts are listed.
                    Assert.Contains("Approve deployment 'web-tier' (Tier1)", Tool.Run("GetTenantPendingUserPrompts", "/startIndex:0", "/top:5", wap + "/",
                        "/MgmtCertThumbprint:" + certificate.Thumbprint, "/SubscriptionId:" + Api.Subscription, "/SubscriptionUser:" + Api.SubscriptionUser));
                    // An unknown thumbprint is named in the error.
                    Assert.Contains("Management certificate with thumbprint 'ABCDEF' not found", Tool.Run("TenantListVm", wap, "/MgmtCertThumbprint:ABCDEF", "/SubscriptionId:" + Api.Subscription));
                }
                finally
                {
                    // Removing the certificate in finally leaves the store as it was, even when an
                    // assertion fails.
                    store.Remove(certificate);
                    store.Close();
                }
            }
        }
    }
}
