/*
 * Command-line verbs let a tenant manage virtual machines through the tenant API client: creation
 * options, create, list, power operations, delete, custom commands, snapshots and duplicate
 * cleanup. Each verb calls GetTenantClient, scopes its request by the inherited SubscriptionId,
 * blocks on the async call with Result or Wait, and prints through Writer. Custom commands share a
 * JSON parameter file: TenantCustomCommandDetails writes "{name}-parameters.json", and
 * TenantExecuteCustomCommand reads that same default name when no file is given. So the details
 * verb runs first unless a file is supplied.
 */
namespace VConnect.Wap
{

    using SelbeLix.Common.CommandLineParser;
    using SelbeLix.WAP.Common;
    using SelbeLix.WAP.VConnect.ApiClient.DataContracts.VM;
    using SelbeLix.WAP.VConnect.DataContracts;
    using Newtonsoft.Json;
    using System;
    using System.Linq;
    using System.IO;
    using SelbeLix.WAP.VConnect.ApiClient.DataContracts.Snapshots;


    public class TenantVmCommands : WapApiCommandsBase
    {
        /// <summary>
        /// TenantListVmPowerOperations prints this list for reference only; TenantVmOp forwards its
        /// operation text unchanged and does not check it against these entries.
        /// </summary>
        static public string[] VmPowerOperations = new string[] { "on", "off", "suspend", "reset", "rebootGuest", "shutdownGuest", "standbyGuest" };

        [CommandLine(Group = "Subscription")]
        public void TenantListVmCreateOptions(int subscriptionConnectionId)
        {
            // Result blocks until the options arrive; a failed call surfaces here as an
            // AggregateException.
            var options = GetTenantClient().GetCreateVMOptions(SubscriptionId, subscriptionConnectionId).Result; 

            Writer.WriteLine("Available Compute Instance Size Options");
            Writer.WriteLine("----------------------------------------");
            foreach (var c in options.ComputeInstances)
            {
                Writer.WriteLine($"Id: {c.Id}, Cpu: {c.CPUCores}, Memory: {c.MemoryMB}");
            }
            Writer.WriteLine("----------------------------------------");

            Writer.WriteLine("Available Templates");
            Writer.WriteLine("----------------------------------------");
            foreach (var t in options.TemplateDefs)
            {
                Writer.WriteLine($"Template Id: {t.VMTemplateId}, Template Name: {t.Name}");
                foreach (var s in t.TemplateParamDefExpress.Sections)
                {
                    // The colour change is made on Console directly and reset right after the
                    // header, so the section banner stands out and later lines print in the
                    // default colour.
                    Console.ForegroundColor = ConsoleColor.DarkYellow;
                    Writer.WriteLine($"Section: {s.Title} - Configurable Parameters");
                    Writer.WriteLine("------------------------------------------------------------------------------");
                    Console.ResetColor();
                    foreach (var cat in s.Categories)
                    {
                        Writer.WriteLine($"\tCategory: {cat.CategoryName}.");

                        foreach (var param in cat.Parameters)
                        {
                            // Only parameters that are configurable, required and lack a default
                            // are listed, because a parameters file for TenantCreateVm must supply
                            // them. A default of "  " counts as missing, so the printed Default is
                            // always blank or whitespace.
                            if (param.IsConfigurable && param.Validation.Required && string.IsNullOrWhiteSpace(param.DefaultValue))
                            {
                                Writer.WriteLine($"\t\tName: '{param.Name}'. Type: '{param.Type}'. Desc: '{param.Description}'. Default: '{param.DefaultValue}'");
                            }
                        }
                    }
                    Writer.WriteLine("------------------------------------------------------------------------------");
                }
            }
            Writer.WriteLine("----------------------------------------");
        }

        [CommandLine(Group = "Subscription")]
        public void TenantCreateVm(string resourceGroupName, int subscriptionConnectionId, int vmTemplateId, int computeInstanceId, string parametersFile, string vmName)
        {
            var c = GetTenantClient();

            var paramValues = new ParameterValues();
            // The file must hold a JSON array of ParamVal objects, the same shape
            // TenantCustomCommandDetails writes. It is read before any API call, so a missing or
            // malformed file throws before anything is sent.
            paramValues.Values = JsonConvert.DeserializeObject<System.Collections.Generic.List<ParamVal>>(File.ReadAllText(parametersFile));

            // The argument is matched against the subscription connection record's Id. The request
            // below then uses that record's ConnectionId and ConnectionType, which can differ from
            // the number the user typed.
            var subConn = c.GetSubscriptionConnections(SubscriptionId).Result.FirstOrDefault(d => d.Id == subscriptionConnectionId);
            if (subConn == null)
            {
                Writer.WriteLine($"Subscription Connection '{subscriptionConnectionId}' Not Found.");
                return;
            }

            var r = c.CreateVirtualMachineAsync(SubscriptionId, new CreateVMConfigInput
            {
                VMTemplateId = vmTemplateId,
                ComputeInstanceId = computeInstanceId,
                TemplateParamValues = paramValues,
                VMName = vmName,
                ConnectionId = subConn.ConnectionId,
                ConnectionType = subConn.ConnectionType,
                ResourceGroupName = resourceGroupName
            }).Result;

            // The printed config id is the vmConfigId that the power, custom command, snapshot and
            // delete verbs expect.
            Writer.WriteLine($"VM Config Id: {r.Id} Config State: {r.CurrentState} Op Status: {r.OperationStatus}");
        }

        [CommandLine(Group = "Subscription")]
        public void TenantListVm(string resourceGroup = null, string vmName = null, int vmConfigId = 0, bool details=false)
        {
            // All VMs for the subscription user are fetched, then filtered locally. A zero id or
            // an empty name or group means no filter on that field, and every given filter must
            // match. For example, vmName "web1" with no group keeps every VM named exactly "web1"
            // in any group, since string comparison is ordinal and case-sensitive.
            var vms = GetTenantClient().GetVirtualMachinesAsync(SubscriptionId, SubscriptionUser).Result;
            vms = vms.Where( v => {
                if (vmConfigId != 0 && v.VMConfigDataId != vmConfigId) return false;
                if (!string.IsNullOrEmpty (vmName) && v.VMName != vmName) return false;
                if (!string.IsNullOrEmpty (resourceGroup) && resourceGroup != v.ResourceGroupName) return false;
                return true;
            }).ToList ();
            // Groups appear in the order their first VM appears; if no VM passes the filters,
            // nothing is printed.
            var groups = vms.GroupBy (v => v.ResourceGroupName);

            foreach(var group in groups) {
                Console.ForegroundColor = ConsoleColor.Yellow;
                Writer.WriteLine($"Resource Group: {group.Key}");
                Writer.WriteLine($"---------------");

                Console.ResetColor();
                // Columns are chosen by property name, so renaming a property on the VM type
                // silently drops that column.
                ObjectHelper.PrintTable (Writer, group.ToList (), "ResourceGroupName","VMConfigDataId", "Name", "ConfigMemoryMB", "ConfigNumCpu", "ConfigStatusString", "RuntimePowerStateString");
            }
        }

        [CommandLine(Group = "Virtual Machines")]
        public void TenantListVmPowerOperations()
        {
            Writer.WriteLine("Virtual Machine Supported Power Operations:");
            foreach (var op in VmPowerOperations)
            {
                Writer.WriteLine(op);
            }
        }

        [CommandLine(Group = "Virtual Machines")]
        public void TenantVmOp(int vmConfigId, string operation)
        {
            var c = GetTenantClient();
            // The VM is read first because the operation input needs its name, host and host URL.
            // The subscription id inside the input comes from the VM record, while the outer call
            // uses the tenant's SubscriptionId.
            var vm = c.GetVirtualMachineAsync(SubscriptionId, vmConfigId).Result;
            var input = new VMOperationInput
            {
                VMConfigId = vmConfigId,
                Operation = operation,
                VMName = vm.VMName,
                HostName = vm.HostName,
                HostServerUrl = vm.HostServerUrl,
                SubscriptionId = vm.Subscription_Id
            };
            var r = c.TenantVMPowerOperationAsync(SubscriptionId, input).Result;
            Writer.WriteLine(ObjectHelper.GetList(r));
        }

        [CommandLine(Group = "Subscription")]
        public void TenantDeleteVm(int vmConfigId)
        {
            var c = GetTenantClient();
            // Unlike the snapshot removals, this waits without a time limit, so "Completed" is
            // printed only after the delete task ends; a failure throws instead.
            c.TenantDeleteVirtualMachineAsync(SubscriptionId, vmConfigId).Wait();
            Writer.WriteLine("Completed");
        }

        [CommandLine(Group = "Virtual Machines")]
        public void TenantListCustomCommands(int vmConfigId)
        {
            var c = GetTenantClient();
            var r = c.GetVirtualMachineAsync(SubscriptionId, vmConfigId).Result;
            ObjectHelper.PrintTable(Writer, r.CustomCommands, "CommandId", "DisplayName");
        }

        [CommandLine(Group = "Virtual Machines")]
        public void TenantCustomCommandDetails(int vmConfigId, int commandId, string parameterFileName = null)
        {
            var c = GetTenantClient();
            var r = c.GetVirtualMachineAsync(SubscriptionId, vmConfigId).Result;
            // The command is looked up among the VM's own CustomCommands, so the same commandId
            // can be absent on another VM.
            var command = r.CustomCommands.FirstOrDefault(cmd => cmd.CommandId == commandId);
            if (command == null)
            {
                Writer.WriteLine($"Custom Command '{commandId}' Not Found.");
                return;
            }
            Writer.WriteLine(ObjectHelper.GetList(command));
            Writer.WriteLine("\tCommand Parameters:");
            var cmdParams = new ParameterValues();
            // Only configurable parameters are exported, each with its default as the value. The
            // file becomes a template the user can edit before executing; non-configurable
            // parameters are left to the server definition.
            foreach (var parameter in command.ParamDef.GetParamsDict())
            {
                if (parameter.Value.IsConfigurable)
                {
                    Writer.WriteLine($"\tFound Configurable Parameter: {parameter.Value.Name}");
                    cmdParams.Values.Add(new ParamVal
                    {
                        Name = parameter.Value.Name,
                        Type = parameter.Value.Type,
                        Value = parameter.Value.DefaultValue
                    });
                }
            }

            // The values are written as an indented list of ParamVal, the exact shape
            // TenantExecuteCustomCommand deserializes.
            string output = JsonConvert.SerializeObject(cmdParams.Values, Formatting.Indented);
            if (string.IsNullOrEmpty(parameterFileName))
            {
                // With no name given, the file goes to the current directory under the command's
                // name. File.WriteAllText replaces any earlier file there, including one already
                // edited.
                parameterFileName = $"{command.name}-parameters.json";
            }
            File.WriteAllText(parameterFileName, output);
            Console.ForegroundColor = ConsoleColor.DarkGreen;
            Writer.WriteLine($"Parameter file generated: {parameterFileName}");
            Console.ResetColor();
        }

        [CommandLine(Group = "Virtual Machines")]
        public void TenantExecuteCustomCommand(int vmConfigId, int commandId, string parameterFileName = null)
        {
            var c = GetTenantClient();
            var r = c.GetVirtualMachineAsync(SubscriptionId, vmConfigId).Result;
            // The operation name is fixed, and VMConfigId is taken from the fetched VM rather than
            // from the argument.
            var customCommandInput = new VMCustomCommandInput
            {
                Operation = "executeCustomCommand",
                SubscriptionId = SubscriptionId,
                VMName = r.VMName,
                CommandId = commandId,
                HostName = r.HostName,
                HostServerUrl = r.HostServerUrl,
                VMConfigId = r.VMConfigDataId
            };
            // Without a file name, the verb rebuilds the default name used by
            // TenantCustomCommandDetails. A command named "restart" reads
            // "restart-parameters.json", so the generated and possibly edited file is picked up.
            if (string.IsNullOrEmpty(parameterFileName))
            {
                // The command's existence is checked only on this path; when a file name is given,
                // commandId is sent without a local check.
                var command = r.CustomCommands.FirstOrDefault(cmd => cmd.CommandId == commandId);
                if (command == null)
                {
                    Writer.WriteLine($"Custom Command '{commandId}' Not Found.");
                    return;
                }
                parameterFileName = $"{command.name}-parameters.json";
            }
            var paramValues = new ParameterValues();
            // A missing file or JSON that is not a ParamVal array throws here, before the execute
            // request is made.
            paramValues.Values = JsonConvert.DeserializeObject<System.Collections.Generic.List<ParamVal>>(File.ReadAllText(parameterFileName));
            customCommandInput.ParamValues = paramValues;

            var result = c.ExecuteVMCustomCommand(SubscriptionId, customCommandInput).Result;
            Writer.WriteLine(ObjectHelper.GetList(result));
        }

        [CommandLine(Group = "Virtual Machines")]
        public void TenantListSnapshots(int vmConfigId)
        {
            var c = GetTenantClient();
            var snapshots = c.GetVMSnapshotsAsync(SubscriptionId, vmConfigId).Result;
            // Each snapshot row shows its parent snapshot's name, which lets the snapshot tree be
            // followed from the flat table.
            ObjectHelper.PrintTable(Writer, snapshots, "Id", "Name", "CreateTime", "ParentSnapshotName");
        }

        [CommandLine(Group = "Virtual Machines")]
        public void TenantCreateSnapshot(int vmConfigId, string name, string description=null)
        {
            var c = GetTenantClient();
            var snapshotInput = new SnapshotInput
            {
                VMConfigDataId = vmConfigId,
                SnapshotName = name,
                Description = description
            };
            // The whole result object is printed as a property list.
            var r = c.TenantCreateVMSnapshotAsync(SubscriptionId, snapshotInput).Result;
            Writer.WriteLine(ObjectHelper.GetList(r));
        }

        [CommandLine(Group = "Virtual Machines")]
        public void TenantRemoveSnapshot(int vmConfigId, int snapshotId, string name)
        {
            var c = GetTenantClient();
            var snapshotInput = new SnapshotInput
            {
                VMConfigDataId = vmConfigId,
                SnapshotId = snapshotId,
                SnapshotName = name
            };
            // This waits at most 45 seconds for the removal. "Completed" is printed only if the
            // removal finished in that time.
            var completed = c.RemoveVMSnapshotAsync(SubscriptionId, snapshotInput).Wait(TimeSpan.FromSeconds(45));
            // A false result from Wait does not cancel the removal, so it may still finish after
            // this message; a failure within the 45 seconds throws instead.
            Writer.WriteLine(completed ? "Completed" : "Not completed within 45 seconds");
        }

        [CommandLine(Group = "Virtual Machines")]
        public void TenantRemoveAllSnapshots(int vmConfigId)
        {
            var c = GetTenantClient();
            // Only the config id is set, with no VM lookup, unlike TenantVmOp, which fills in name
            // and host fields.
            var vmInput = new VMOperationInput
            {
                VMConfigId = vmConfigId
            };
            // The same 45-second wait applies here as for single snapshot removal.
            var completed = c.RemoveAllVMSnapshotsAsync(SubscriptionId, vmInput).Wait(TimeSpan.FromSeconds(45));
            Writer.WriteLine(completed ? "Completed" : "Not completed within 45 seconds");
        }


        [CommandLine(Group = "Virtual Machines")]
        public void TenantRemoveDuplicateVcenterVMConfigs()
        {
            // The success message is printed whenever the call returns, because a failure throws
            // out of Result before reaching it.
            var r = GetTenantClient().RemoveDuplicateVcenterVmsForSubscription(SubscriptionId).Result;
            Writer.WriteLine($"Duplicate vCenter vms for subscription{SubscriptionId} removed sucessfully");
        }

    }
}
