/*
 * Runs the tool's admin commands against a freshly started server and checks the text they print.
 * Each test creates an Api, whose Admin method appends the endpoint and admin credentials to the
 * arguments and hands them to Tool.Run, which returns the printed output; disposing the Api stops
 * the server. The assertions are substring checks, so they fix exact wording, spacing and IDs. The
 * expected IDs depend on the records the server loads from data.json. Within a test, later
 * commands see what earlier ones changed, which is how every write is checked through a read.
 */
using System.IO;
using Xunit;

namespace VConnect.Tests
{
    /// <summary>
    /// Tests share no fields; each one builds its server inside its own using block.
    /// </summary>
    public class AdminApiTests
    {
        [Fact]
        public void AddedConnectionsAreListed()
        {
            using (var api = new Api())
            {
                // Connection 1 is already in the seeded data, so the listing is checked before
                // anything is added.
                Assert.Contains("Connection ID: 1, Name: vcenter-lab, Type: VMWareVS6", api.Admin("ListConnections"));
                // The Azure connection is expected to be listed under its azureSubscriptionId,
                // az-new. The two additions take IDs 3 and 4 in call order, after the seeded
                // connections 1 and 2.
                api.Admin("AddAzureConnection", "/tenantSubscriptionId:" + Api.Subscription, "/azureSubscriptionId:az-new", "/aadApplicationId:app", "/aadTenantId:tenant", "/aadApplicationPassword:pw");
                api.Admin("AddVCenterConnection", "/connectionName:vc2", "/vCenterUrl:https://vc2.example/sdk", "/datacenter:DC2", "/cluster:C2", "/userName:u", "/password:p");
                string output = api.Admin("ListConnections");
                Assert.Contains("Connection ID: 3, Name: az-new, Type: AzureRM", output);
                Assert.Contains("Connection ID: 4, Name: vc2, Type: VMWareVS6", output);
            }
        }

        [Fact]
        public void WrongPasswordEndsInTheErrorLineWithThe401()
        {
            using (var api = new Api())
            {
                // Tool.Run is called directly rather than through Admin, so a wrong password can
                // replace the admin credentials.
                string output = Tool.Run("ListConnections", "/VConnectApiEndpoint:" + api.Endpoint, "/VConnectApiUserName:admin", "/VConnectApiPassword:wrong");
                // The rejected request surfaces as an AggregateException in the tool's error line,
                // carrying the HTTP 401 status text, and no listing is printed.
                Assert.Contains("Error executing command: System.AggregateException", output);
                Assert.Contains("401 (Unauthorized)", output);
                Assert.DoesNotContain("Connection ID", output);
            }
        }

        [Fact]
        public void ListVmFiltersByNameInAnyCaseAndByConfigIdAndShowsDetails()
        {
            using (var api = new Api())
            {
                // Without a name filter, every VM of connection 1 is listed, including db01 with
                // ConfigId 2.
                string all = api.Admin("ListVm", "/connectionId:1");
                Assert.Contains("ConfigId: 2, Name: db01, Memory: 8192, CPU: 4, Config: Provisioned, Power: poweredOff", all);
                // WEB01 in upper case still matches both web01 entries (ConfigIds 1 and 3), so the
                // name match ignores case and can return several VMs.
                string byName = api.Admin("ListVm", "/connectionId:1", "/vmName:WEB01");
                Assert.Contains("ConfigId: 1, Name: web01", byName);
                Assert.Contains("ConfigId: 3, Name: web01", byName);
                Assert.DoesNotContain("db01", byName);
                // With both filters and /details, only ConfigId 3 is printed, in the longer layout
                // that includes VMConfigDataId and HostName.
                string details = api.Admin("ListVm", "/connectionId:1", "/vmName:web01", "/vmConfigId:3", "/details");
                Assert.Contains("VMConfigDataId: 3", details);
                Assert.Contains("HostName: esx01.lab.example", details);
                Assert.DoesNotContain("VMConfigDataId: 1", details);
            }
        }

        [Fact]
        public void VmOpChangesThePowerStateAndAnswersAnUnknownOperationAsFailed()
        {
            using (var api = new Api())
            {
                // db01 (ConfigId 2) is listed as poweredOff in the seeded data, so powering it on
                // must complete and show up in the next listing.
                Assert.Contains("Is Completed Success: True", api.Admin("VmOp", "/connectionId:1", "/vmConfigId:2", "/operation:on"));
                Assert.Contains("Power: poweredOn", api.Admin("ListVm", "/connectionId:1", "/vmConfigId:2"));
                // An unknown operation does not end the tool with an error; the result reports
                // completion without success and a message naming the operation.
                Assert.Contains("Is Completed Success: False, Messages: Unknown power operation 'explode'", api.Admin("VmOp", "/connectionId:1", "/vmConfigId:2", "/operation:explode"));
            }
        }

        [Fact]
        public void DeployVmAddsTheVmWithTheComputeSize()
        {
            using (var api = new Api())
            {
                // The tool reads the parameters and operations files from disk, so they are
                // written to a temporary folder first.
                string folder = Tool.TempFolder();
                File.WriteAllText(Path.Combine(folder, "params.json"), "[{\"Name\":\"hostName\",\"Type\":\"String\",\"Value\":\"app01\"}]");
                File.WriteAllText(Path.Combine(folder, "ops.json"), "{\"steps\":[\"join-domain\"]}");
                // Compute instance 3 is expected to give the new VM 8192 memory and 4 CPUs. The VM
                // takes ConfigId 5 in connection 1's list.
                string output = api.Admin("DeployVm", "/subscriptionId:" + Api.Subscription, "/resourceGroupName:Development", "/subscriptionConnectionId:1",
                    "/vmTemplateId:1", "/computeInstanceId:3", "/parametersFile:" + Path.Combine(folder, "params.json"), "/vmName:app01",
                    "/operationsTemplateFile:" + Path.Combine(folder, "ops.json"));
                Assert.Contains("VM Config Id: 5 Config State: Provisioned Op Status: Completed", output);
                Assert.Contains("ConfigId: 5, Name: app01, Memory: 8192, CPU: 4", api.Admin("ListVm", "/connectionId:1"));
            }
        }

        [Fact]
        public void OperationLogsFilterByEveryOption()
        {
            using (var api = new Api())
            {
                // /top:1 keeps only the newest log block, ID 5, so ID 4 must be absent.
                string blocks = api.Admin("GetOperationLogs", "/top:1");
                Assert.Contains(" Id: 5 Timestamp:", blocks);
                Assert.Contains(" ResourceName: Windows2016", blocks);
                Assert.DoesNotContain(" Id: 4 ", blocks);
                // The table layout prints comma-separated columns with the message in quotes, and
                // filtering on ERROR removes the WARNING rows.
                string errors = api.Admin("GetOperationLogs", "/showAsTable", "/logLevel:ERROR");
                Assert.Contains("4, 12/04/2026 12:15:00, 3, ERROR, VM, 2, db01, \"Power on of db01 timed out\"", errors);
                Assert.DoesNotContain("WARNING", errors);
                // For VM 2, entry 3 is kept but entry 4 is dropped, so /lastId:3 leaves out IDs
                // above 3.
                string byResource = api.Admin("GetOperationLogs", "/showAsTable", "/resourceType:VM", "/resourceId:2", "/lastId:3");
                Assert.Contains("3, 12/03/2026", byResource);
                Assert.DoesNotContain("4, 12/04/2026", byResource);
                // Entry 1 lies before fromDateTime and entry 4 lies after the start of the
                // toDateTime day, so only entries 2 and 3 remain.
                string byTime = api.Admin("GetOperationLogs", "/showAsTable", "/fromDateTime:2026-12-02", "/toDateTime:2026-12-04");
                Assert.Contains("2, 12/02/2026", byTime);
                Assert.Contains("3, 12/03/2026", byTime);
                Assert.DoesNotContain("1, 12/01/2026", byTime);
                Assert.DoesNotContain("4, 12/04/2026", byTime);
            }
        }

        [Fact]
        public void TemplateDetailsListOnlyRequiredParametersWithoutADefault()
        {
            using (var api = new Api())
            {
                // With /details, only parameters that are required and have no default are
                // printed: hostName stays, while timeZone, folder and ipAddress do not. The
                // templateId filter keeps the other template's name out.
                string output = api.Admin("ListConnectionTemplates", "/connectionId:1", "/templateId:1", "/details");
                Assert.Contains("Name: 'hostName'. Type: 'String'", output);
                Assert.DoesNotContain("'timeZone'", output);
                Assert.DoesNotContain("'folder'", output);
                Assert.DoesNotContain("'ipAddress'", output);
                Assert.DoesNotContain("Ubuntu1804", output);
            }
        }

        [Fact]
        public void CreateConnectionTemplatesAddsOneForAKnownConnectionName()
        {
            using (var api = new Api())
            {
                // A subscription ID that matches no connection creates nothing, so no template 3
                // may appear.
                api.Admin("CreateConnectionTemplates", "/subscriptionId:no-such-connection");
                Assert.DoesNotContain("Template Id: 3", api.Admin("ListConnectionTemplates"));
                // This ID matches connection 2, which receives template 3.
                api.Admin("CreateConnectionTemplates", "/subscriptionId:c0ffee00-aaaa-4bbb-8ccc-000000000002");
                Assert.Contains("Connection Type: AzureRM, Connection Id: 2, Template Id: 3, Template Name: VirtualMachineTemplate", api.Admin("ListConnectionTemplates", "/connectionId:2"));
                // The new template's details list adminPassword as a Password-typed parameter and
                // leave out vmSize.
                string details = api.Admin("ListConnectionTemplates", "/templateId:3", "/details");
                Assert.Contains("Name: 'adminPassword'. Type: 'Password'", details);
                Assert.DoesNotContain("'vmSize'", details);
            }
        }

        [Fact]
        public void SettingsWrittenAreReadBack()
        {
            using (var api = new Api())
            {
                // The same key is written twice, and the read must return the later value.
                api.Admin("AddOrUpdateAppSetting", "/group:General", "/key:Theme", "/value:dark");
                api.Admin("AddOrUpdateAppSetting", "/group:General", "/key:Theme", "/value:light");
                Assert.Contains("\tTheme = light", api.Admin("GetAppSetting", "/group:General", "/key:Theme"));
                // Both updates are read back together through ListAdditionalSettings, which prints
                // tab-indented lines.
                api.Admin("UpdatePowerShellSettings", "/machineName:ps02", "/port:5986", "/isUseSsl:true", "/userName:svc2", "/password:x");
                api.Admin("UpdateDatabaseSettings", "/serverName:sql02", "/databaseName:VC2", "/userName:u2", "/password:p2");
                string settings = api.Admin("ListAdditionalSettings");
                Assert.Contains("\tServerName: sql02", settings);
                Assert.Contains("\tMachineName: ps02", settings);
                Assert.Contains("\tPort: 5986", settings);
                // InitializeDatabase and ResetRmsContext are checked only for their completion
                // lines.
                Assert.Contains("Completed InitializeDatabase. Result: True", api.Admin("InitializeDatabase"));
                Assert.Contains("Completed ResetRmsContext.", api.Admin("ResetRmsContext"));
            }
        }

        [Fact]
        public void RunScriptPollsUntilTheJobIsComplete()
        {
            using (var api = new Api())
            {
                // The script has two statements. The output must contain an incomplete poll result
                // after the first and a complete one after the second, so the tool keeps polling
                // until the job finishes.
                string output = api.Admin("RunScript", "/scriptText:Get-VM; Start-VM web01");
                Assert.Contains("Result: Completed: False. \r\nMessage: 'Ran 1 of 2 statement(s)'", output);
                Assert.Contains("Result: Completed: True. \r\nMessage: 'Ran 2 of 2 statement(s)'", output);
                // A throw statement ends the job and its message is printed as the error.
                Assert.Contains("Error: 'no access'", api.Admin("RunScript", "/scriptText:Get-VM; throw 'no access'; Get-VM"));
            }
        }
    }
}
