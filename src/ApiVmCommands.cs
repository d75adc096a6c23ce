/*
 * Console commands that deploy, list and power-operate virtual machines through the VConnect admin
 * API, using the clients and Writer from ApiCommandsBase. Each command builds its client, blocks
 * on the async call with .Result and writes a short summary. DeployVm resolves a subscription
 * connection through the tenant client before handing the deployment to the admin client, and VmOp
 * looks the VM up by its config id before sending the power operation.
 */
using SelbeLix.Common.CommandLineParser;
using SelbeLix.Operations.Common;
using SelbeLix.WAP.VConnect.ApiClient;
using SelbeLix.WAP.VConnect.ApiClient.DataContracts.VM;
using SelbeLix.WAP.VConnect.DataContracts;
using SelbeLix.WAP.VConnect.DataContracts.VM;
using SelbeLix.WAP.VConnect.Public.Contracts.Provider;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SelbeLix.WAP.Common;
using System.Data.SqlClient;
using Microsoft.SqlServer.Management.Common;
using Microsoft.SqlServer.Management.Smo;
using SelbeLix.License;

namespace VConnect
{
	public class ApiVmCommands : ApiCommandsBase
	{
		#region Class  Scope Members and Constructor
		/// <summary>
		/// Only printed by ListVmPowerOperations; VmOp sends its operation string as given, without
		/// checking it against this list.
		/// </summary>
		public static string[] VmPowerOperations = new string[] {
			"on",
			"off",
			"suspend",			
			"reset",
            "rebootGuest",
            "shutdownGuest",
            "standbyGuest"
		};
		#endregion // Class  Scope Members and Constructor

		#region  Command Methods

		[CommandLine(Group = "VConnect Admin API")]
		public void DeployVm(string subscriptionId, string resourceGroupName, int subscriptionConnectionId, int vmTemplateId, int computeInstanceId, string parametersFile, string vmName, string operationsTemplateFile)
		{
			var tenantClient = this.GetTenantClient();			
			// The parameters file must hold a JSON array that deserializes to a list of ParamVal.
			var paramValues = new ParameterValues() {
				Values = JsonConvert.DeserializeObject<List<ParamVal>>(File.ReadAllText(parametersFile)) };
			// Picks the connection whose Id equals subscriptionConnectionId; with no match it is
			// null and the initializer below throws a NullReferenceException.
			var connection = tenantClient.GetSubscriptionConnections(subscriptionId).Result.FirstOrDefault(c => c.Id == subscriptionConnectionId);
			var configInput = new CreateVMConfigInput()
			{
				VMTemplateId = vmTemplateId,
				ComputeInstanceId = computeInstanceId,
				TemplateParamValues = paramValues,
				VMName = vmName,
				ConnectionId = connection.ConnectionId,
				ResourceGroupName = resourceGroupName,
				ConnectionType = connection.ConnectionType												 
			};

            // Credentials are validated here, after the tenant call above has already run.
            var adminClient = this.GetAdminClient();

			string operationsTemplateJson = File.ReadAllText(operationsTemplateFile);
		 
			var input = new AdminDeployVmInput() {
				 SubscriptionId = subscriptionId,
				 VmConfigInput = configInput,
				 OperationsTemplateJson = operationsTemplateJson
			 };

            // .Result blocks until the deployment call finishes; a failed task surfaces as an
            // AggregateException.
            var r = adminClient.CreateVmDeployment(input).Result;

            Writer.WriteLine($"VM Config Id: {r.Id} Config State: {r.CurrentState} Op Status: {r.OperationStatus}");

        }

        [CommandLine(Group = "VConnect Admin API")]
		public void ListVmPowerOperations()
		{
			Writer.WriteLine("Virtual Machine Supported Power Operations:");
			foreach (string p in ApiVmCommands.VmPowerOperations)
			{
				Writer.WriteLine(p);
			}
		}

		[CommandLine(Group = "VConnect Admin API")]
		public void VmOp(int connectionId, int vmConfigId, string operation)
		{
			Writer.WriteLine("Virtual Machine Operation:");

			var client = GetAdminClient();
			// Fetches every VM on the connection and takes the one with a matching VMConfigDataId;
			// its name, host and subscription fill the request, so an unknown vmConfigId ends in a
			// NullReferenceException.
			var vm = client.GetVirtualMachinesAsync(connectionId, null).Result.FirstOrDefault(v => v.VMConfigDataId == vmConfigId);
			var r = client.VMPowerOperationAsync(
                new VMOperationInput() { 					
					VMConfigId = vmConfigId,
					Operation = operation,
					VMName = vm.VMName,
					HostName = vm.HostName,
					HostServerUrl = vm.HostServerUrl,
					SubscriptionId = vm.Subscription_Id					
				}).Result;

			Writer.WriteLine($"Is Running: {r.IsLongRunning}, Is Completed Success: {r.IsSuccess}, Messages: {r.Message}");

		}

		[CommandLine(Group = "VConnect Admin API")]
		public void ListVm(int connectionId, string vmName = null, int vmConfigId = 0, bool details = false)
		{
			Writer.WriteLine("List Virtual Machines:");

			var vms = GetAdminClient().GetVirtualMachinesAsync(connectionId, null).Result;
			
			foreach(var vm in vms)
			{   
				// The filters combine: vmConfigId 0 and an empty vmName each mean no filter. For
				// example, vmConfigId 0 with vmName "web01" prints every VM whose VMName is WEB01
				// in any letter case.
				if(vmConfigId == 0 || vm.VMConfigDataId == vmConfigId)
				{
					if(string.IsNullOrEmpty(vmName) || vmName.Equals(vm.VMName, StringComparison.InvariantCultureIgnoreCase))
					{
						if(details)
						{
							Writer.WriteLine(ObjectHelper.GetList(vm));
						}
						else
						{
							// The summary prints vm.Name, while the name filter above matches
							// against vm.VMName.
							Writer.WriteLine($"ConfigId: {vm.VMConfigDataId}, Name: {vm.Name}, Memory: {vm.ConfigMemoryMB}, CPU: {vm.ConfigNumCpu}, Config: {vm.ConfigStatusString}, Power: {vm.RuntimePowerStateString}");
						}
					}
				}
			}
		}
		#endregion // Commands
	}
}
