/*
 * Console commands in the "Subscription" group that call the tenant API client from the base class
 * for the current SubscriptionId, block on each result and print it through Writer. Two commands
 * print subscription connections and resource groups as tables of the named columns. The third
 * finds one VM template by id among a subscription connection's create-VM options and writes its
 * configurable parameters, with their default values, to a JSON file.
 */
using SelbeLix.Common.CommandLineParser;
using SelbeLix.WAP.VConnect.ApiClient.DataContracts;
using SelbeLix.WAP.VConnect.ApiClient.DataContracts.VM;
using SelbeLix.WAP.VConnect.DataContracts;
using Newtonsoft.Json;
using System;
using System.Linq;

namespace VConnect.Wap
{
    public class TenantSubscriptionCommands : WapApiCommandsBase
    {
        [CommandLine(Group = "Subscription")]
        public void ListSubscriptionConnections()
        {
            // Reading .Result blocks until the call completes, and a failed call surfaces here as
            // an exception before anything is printed.
            var result = GetTenantClient().GetSubscriptionConnections(SubscriptionId).Result;
            ObjectHelper.PrintTable(Writer, result, "Id", "ConnectionName", "ConnectionType", "ConnectionId", "IsExclusiveToTenant", "IsEnabledForServiceRequests");
        }

        [CommandLine(Group = "Subscription")]
        public void ListResourceGroups()
        {
            // Unlike the connection listing, this call also passes SubscriptionUser.
            var result = GetTenantClient().GetVConnectResourceGroups(SubscriptionId,SubscriptionUser).Result;
            ObjectHelper.PrintTable(Writer, result, "Id", "Name", "Status");
        }

        [CommandLine(Group = "Subscription")]
        public void CreateParametersFile(int subscriptionConnectionId,int vmTemplateId,string fileName = null)
        {            
            var client = GetTenantClient();

            Console.ForegroundColor = ConsoleColor.DarkYellow;
            Writer.WriteLine("\tGetting Create VM Options..");
            // FirstOrDefault yields the first template whose VMTemplateId matches, or null if none
            // does, so duplicate ids resolve to the first one.
            var template = client
                .GetCreateVMOptions(SubscriptionId, subscriptionConnectionId)
                .Result
                .TemplateDefs
                .FirstOrDefault(t => t.VMTemplateId == vmTemplateId);
            if (template == null)
            {
                Writer.WriteLine($"\tVM Template '{vmTemplateId}' Not Found.");
                // The reset is needed here because the early return skips the reset at the end of
                // the method.
                Console.ResetColor();
                return;
            }
            Writer.WriteLine("\tParsing VM Template..");
            var parameterValues = new SelbeLix.WAP.Common.ParameterValues();

            var paramsdict = template.TemplateParamDefExpress.GetParamsDict();

            foreach(var k in paramsdict)
            { 
                // Only configurable parameters go into the file, each seeded with its default
                // value, in the order the dictionary enumerates them.
                if (k.Value.IsConfigurable)
                { 
                    Writer.WriteLine(string.Format("\tFound Configurable Parameter: {0}", k.Value.Name));
                    parameterValues.Values.Add(new SelbeLix.WAP.Common.ParamVal()
                        {
                            Name = k.Value.Name,
                            Type = k.Value.Type,
                            Value = k.Value.DefaultValue,
                        });
                }
            }

            var json = JsonConvert.SerializeObject(parameterValues.Values, Newtonsoft.Json.Formatting.Indented);

            if(string.IsNullOrEmpty(fileName))
            { 
                // A null or empty name falls back to the template name, e.g. template "Web" gives
                // "Web-parameters.json", relative to the current directory.
                fileName = string.Format("{0}-parameters.json", template.Name);
            }

            // WriteAllText replaces any existing file with the same name.
            System.IO.File.WriteAllText(fileName, json);            
            Console.ForegroundColor = ConsoleColor.DarkGreen;
            Writer.WriteLine(string.Format("Parameter file generated: {0}", fileName));
            Console.ResetColor();
        }


    }
}
