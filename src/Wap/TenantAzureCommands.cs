/*
 * Command-line commands that work with Azure resource groups, ARM templates, VM images and
 * repository templates through the tenant API client, and print the results. Each public method
 * carries a CommandLine group and follows the same steps: get a client from the inherited
 * GetTenantClient, pass the inherited SubscriptionId plus its own arguments, block on the task
 * with .Result or .Wait(), then write to Writer. Upload and update read their input files through
 * GetArmTemplate, and parameter listings share WriteOutput. CreateArmTemplateParametersInputFile
 * writes a JSON array of ParamVal, which DeployArmTemplate reads back after the user edits the
 * values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SelbeLix.Common.CommandLineParser;
using SelbeLix.WAP.Common;
using SelbeLix.WAP.VConnect.ApiClient;
using SelbeLix.WAP.VConnect.ApiClient.DataContracts.FormRequestInput;
using SelbeLix.WAP.VConnect.DataContracts;
using SelbeLix.WAP.VConnect.DataContracts.Azure;
using SelbeLix.WAP.VConnect.DataContracts.DataContracts.Azure;
using SelbeLix.WAP.VConnect.DataContracts.ResourceTemplates;
using SelbeLix.WAP.VConnect.DataContracts.SubscriptionConnections;
using SelbeLix.WAP.VConnect.DataContracts.TemplateDetails;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


namespace VConnect.Wap
{
    /// <summary>
    /// Inherits Writer, SubscriptionId and GetTenantClient from WapApiCommandsBase. Every command
    /// scopes its API call to that SubscriptionId and blocks until it finishes, so a failed task
    /// comes out of .Result or .Wait() as an AggregateException.
    /// </summary>
    public class TenantAzureCommands : WapApiCommandsBase
    {
        /// <summary>
        /// Prints each group as "Name [Status , Location]", then a Tags heading and one "key =
        /// value" line per tag. The heading is written even when a group has no tags.
        /// </summary>
        [CommandLine(Group = "VConnect Admin API")]
        public void ListAzureResourceGroups(long resourceGroupId, int subscriptionConnectionId)
        {
            Writer.WriteLine("ListAzureResourceGroups:");
            // Every group's Tags is enumerated without a null check, so a group with null Tags
            // throws here, unlike the guarded tag loops in the image commands.
            var resourceGroups = GetTenantClient()
                .GetAzureResourceGroups(SubscriptionId, resourceGroupId, subscriptionConnectionId)
                .Result;
            foreach(var rg in resourceGroups)
            {
                Writer.WriteLine($"{rg.Name} [{rg.Status} , {rg.Location}]");
                Writer.WriteLine("\t Tags");
                Writer.WriteLine("\t ====");
                foreach (var t in rg.Tags)
                {
                    Writer.WriteLine($"\t{t.Key} = {t.Value}");
                }
            }
        }

        /// <summary>
        /// GetArmTemplate builds the input before any API call, so a missing template or parameters
        /// file throws before anything is sent. When parametersFile is null or empty, the template
        /// is uploaded without TemplateParameters. .Result blocks and yields the new resource
        /// template id.
        /// </summary>
        [CommandLine(Group = "VConnect Admin API")]
        public void CreateArmTemplateFromFile(string name, string templateFile, string parametersFile = null)
        {
            Writer.WriteLine("CreateArmTemplateFromFile:");
            long templateId = GetTenantClient().CreateArmTemplate(SubscriptionId, GetArmTemplate(name, templateFile, parametersFile)).Result;
            Writer.WriteLine($"Successfully Uploaded Arm Template. Created Arm Resource Template Id: {templateId}");
        }

        /// <summary>
        /// Builds the input the same way as CreateArmTemplateFromFile. The success line is reached
        /// only after Wait() returns, so a failed update throws instead of printing it.
        /// </summary>
        [CommandLine(Group = "VConnect Admin API")]
        public void UpdateArmTemplateFromFile(long templateId, string name, string templateFile, string parametersFile = null)
        {
            Writer.WriteLine("UpdateArmTemplateFromFile:");
            GetTenantClient().UpdateArmTemplate(SubscriptionId, templateId,
                GetArmTemplate(name, templateFile, parametersFile)).Wait();
            Writer.WriteLine("Successfully Updated Arm Template.");
        }

        /// <summary>
        /// A single call returns four lists: locations, existing Azure resource groups, whether new
        /// groups may be created, and the template infos. Each list is printed in its own section.
        /// The template ids printed at the end are the long ids that the other template commands
        /// take as templateId.
        /// </summary>
        [CommandLine(Group = "VConnect Admin API")]
        public void ListArmTemplateDeployOptions(long resourceGroupId, int subscriptionConnectionId)
        {
            Writer.WriteLine("ListArmTemplateDeployOptions:");
            var options = GetTenantClient().GetArmTemplateDeploymentCreationOptions(SubscriptionId, resourceGroupId, subscriptionConnectionId)
                .Result;
            Writer.WriteLine($"Available Azure Deployment Locations for Connection: '{options.ConnectionName}' Resource Group: '{resourceGroupId}' (SubscriptionConnectionId: {options.SubscriptionConnectionId})");
            foreach (var l in options.Locations)
            {
                Writer.WriteLine($"\t{l.DisplayName} ({l.Name})");
            }
            Writer.WriteLine("\r\nExisting Azure Resource Groups");
            foreach (var rg in options.AzureResourceGroups)
            {
                Writer.WriteLine($"\t{rg.Name} ({rg.Status}, {rg.Location})");
            }
            Writer.WriteLine($"\r\n\r\nIs Allow New Azure Resource Groups: {options.IsAllowNewResourceGroupCreation}");

            Writer.WriteLine($"\r\nAvailable Arm Templates");
            foreach (var t in options.TemplateInfos)
            {
                Writer.WriteLine($"\t{t.Name} --> Template Id: {t.ResourceTemplateId}");
            }

        }
        /// <summary>
        /// Prints the parameter definitions through WriteOutput, which also lists the choices of
        /// "Option" parameters.
        /// </summary>
        [CommandLine(Group = "VConnect Admin API")]
        public void ListArmTemplateParamDef(long templateId)
        {
            Writer.WriteLine("ListArmTemplateParamDef:");
            var parameters = GetTenantClient().GetArmTemplateParameters(SubscriptionId, templateId)
                .Result;
            Writer.WriteLine($"Parameters for ResourceTemplateId: {templateId}");
            WriteOutput(parameters);
        }
        /// <summary>
        /// Writes the full definition of every parameter, configurable or not, as serialized JSON.
        /// By contrast, CreateArmTemplateParametersInputFile keeps only the configurable ones.
        /// </summary>
        [CommandLine(Group = "Subscription")]
        public void CreateArmTemplateParametersFile(long templateId, string fileName = null)
        {
            SelbeLixTenantClient subscriptionClient = GetTenantClient();

            Console.ForegroundColor = ConsoleColor.DarkYellow;
            Writer.WriteLine("\tGetting Arm Template Info..");
            var parameters = subscriptionClient.GetArmTemplateParameters(SubscriptionId, templateId)
                .Result;
            // A null or empty fileName gets a generated name from the
            // "Template-{id}-ParameterDetails-" prefix and a ".json" extension through
            // Utilities.GetUniqueFileNameForDateTime. A given name is used as is, and
            // File.WriteAllText replaces any existing file.
            if(string.IsNullOrEmpty(fileName))
            {
                fileName = Utilities.GetUniqueFileNameForDateTime($"Template-{templateId}-ParameterDetails-", ".json");
            }

            File.WriteAllText(fileName, Utilities.SerializeJson(parameters));

            Console.ForegroundColor = ConsoleColor.DarkGreen;
            Writer.WriteLine($"Parameter file generated: '{fileName}'");
            Console.ResetColor();
        }

        /// <summary>
        /// Builds the input file that DeployArmTemplate consumes. Only parameters with
        /// IsConfigurable set are kept, each copied as Name, Type and DefaultValue into a ParamVal.
        /// For example, a template with A (configurable, default "x") and B (not configurable)
        /// gives a file with a single entry: A, its type, and Value "x".
        /// </summary>
        [CommandLine(Group = "Subscription")]
        public void CreateArmTemplateParametersInputFile(long templateId, string fileName = null)
        {
            SelbeLixTenantClient subscriptionClient = GetTenantClient();

            Console.ForegroundColor = ConsoleColor.DarkYellow;
            Writer.WriteLine("\tGetting Arm Template Info..");
            var parameters = subscriptionClient.GetArmTemplateParameters(SubscriptionId, templateId).Result;

            Writer.WriteLine("\tParsing VM Template..");
            var allValues = new ParameterValues();
            foreach (var p in parameters)
            {
                if (p.IsConfigurable)
                {
                    Writer.WriteLine($"\tFound Configurable Parameter: {p.Name}");
                    allValues.Values.Add(new ParamVal {Name = p.Name, Type = p.Type, Value = p.DefaultValue});
                }
            }
            // The list itself is serialized, not the ParameterValues wrapper, so the file is a
            // bare JSON array. That matches DeployArmTemplate, which deserializes a List<ParamVal>
            // and wraps it again.
            string output = Utilities.SerializeJson(allValues.Values);
            if (string.IsNullOrEmpty(fileName))
            {
                fileName = Utilities.GetUniqueFileNameForDateTime($"Template-{templateId}-ParametersInput-", ".json");
            }
            File.WriteAllText(fileName, output);
            Console.ForegroundColor = ConsoleColor.DarkGreen;
            Writer.WriteLine($"Parameter file generated: '{fileName}'");
            Console.ResetColor();
        }
        /// <summary>
        /// Lists only names and ids. The closing hint points to GetTenantArmTemplate for the full
        /// content.
        /// </summary>
        [CommandLine(Group = "Subscription")]
        public void ListTenantArmTemplates()
        {
            var templates = GetTenantClient().ListTenantArmTemplates(SubscriptionId).Result;
            foreach (var template in templates)
            {
                Writer.WriteLine($"Name: {template.Name}, Template Id: {template.ResourceTemplateId}");
            }
            Writer.WriteLine("\r\n You can get template details with GetTenantArmTemplate [templateId]");
        }

        /// <summary>
        /// Saves the template JSON text unchanged to a file named from the template name plus a
        /// timestamp. A second file is written only when TemplateParameters is not null. The
        /// template name goes straight into the file name.
        /// </summary>
        [CommandLine(Group = "Subscription")]
        public void GetTenantArmTemplate(long templateId)
        {
            var template = GetTenantClient().GetTenantArmTemplate(SubscriptionId, templateId).Result;
            Writer.WriteLine($"Name: {template.Name}, Template Id: {template.ResourceTemplateId}");
            string templateFile = Utilities.GetUniqueFileNameForDateTime($"{template.Name}", ".json");
            File.WriteAllText(templateFile, template.TemplateJson);
            Writer.WriteLine($"\t Template: {templateFile}");
            if (template.TemplateParameters != null)
            {
                string templateParameters = Utilities.GetUniqueFileNameForDateTime($"{template.Name}-parameters", ".json");
                File.WriteAllText(templateParameters, Utilities.SerializeJson(template.TemplateParameters));
                Writer.WriteLine($"\t Parameters: {templateParameters}");
            }
        }

        /// <summary>
        /// parametersFile must hold a JSON array of ParamVal, the format
        /// CreateArmTemplateParametersInputFile writes. A missing file throws from File.ReadAllText
        /// before any API call. deploymentName may be null and is passed on as is. The printed
        /// Deployment Id and status come from the returned info.
        /// </summary>
        [CommandLine(Group = "Subscription")]
        public void DeployArmTemplate(int connectionId, long resourceGroupId, string azureResourceGroupName, string azureLocation,
            long templateId, string parametersFile, string deploymentName = null)
        {
            SelbeLixTenantClient subscriptionClient = GetTenantClient();
            var parameterValues = new ParameterValues
            {
                Values = JsonConvert.DeserializeObject<List<ParamVal>>(File.ReadAllText(parametersFile))
            };

            var deploymentInfo = subscriptionClient.DeployArmTemplate(SubscriptionId, connectionId, resourceGroupId, azureLocation,
              deploymentName, new DeployResourceTemplateInput()
              {
                  TemplateParamValues = parameterValues,
                  ResourceGroupName = azureResourceGroupName,
                  ResourceTemplateId = templateId
              })
              .Result;
            Writer.WriteLine($"Deployment Id: {deploymentInfo.DeploymentId} Config State: {deploymentInfo.Status}");

        }


        #region Tenant Vconnect Cloud Catalog

        /// <summary>
        /// Prints each location's Name next to its DisplayName.
        /// </summary>
        [CommandLine(Group = "VConnect Tenant API")]
        public void ListAzureLocations(int subscriptionConnectionId)
        {
            Writer.WriteLine("ListAzureLocations:");
            var locations = GetTenantClient().GetAzureLocations(SubscriptionId, subscriptionConnectionId)
                .Result;

            foreach (var t in locations)
            {
                Writer.WriteLine($"{t.Name} --> Display Name: {t.DisplayName}");
            }
        }

        /// <summary>
        /// publisher defaults to null, yet it is required. The guard throws ArgumentNullException
        /// before any output or API call. location, offer and sku pass through as null when
        /// omitted.
        /// </summary>
        [CommandLine(Group = "VConnect Tenant API")]
        public void ListAzureVmImages(int subscriptionConnectionId, string location = null, string publisher = null, 
            string offer = null, string sku = null)
        {
            if (publisher == null) throw new ArgumentNullException(nameof(publisher));

            Writer.WriteLine("ListAzureVmImages:");
            var images = GetTenantClient().ListAzureVmImageResources(SubscriptionId, subscriptionConnectionId, location, 
                publisher, offer, sku)
                .Result;

            foreach (var t in images)
            {
                Writer.WriteLine($"{t.Name} --> Location: {t.Location}, Id: {t.Id}");
                // The tag block is skipped for null or empty tag collections, so images without
                // tags print only their summary line.
                if (t.Tags != null && t.Tags.Count > 0)
                {
                    Writer.WriteLine("\t Tags");
                    Writer.WriteLine("\t ====");
                    foreach (var tag in t.Tags)
                    {
                        Writer.WriteLine($"\t{tag.Key} = {tag.Value}");
                    }
                }
            }
        }

        /// <summary>
        /// All six image coordinates are required. Plan, OS disk, data disks (listed by LUN) and
        /// tags are each printed only when present, so a sparse image prints just its summary line.
        /// </summary>
        [CommandLine(Group = "VConnect Tenant API")]
        public void GetAzureVmImage(int subscriptionConnectionId, string location, string publisher, 
            string offer, string sku, string version)
        {
            Writer.WriteLine("GetAzureVmImage:");
            var t = GetTenantClient().GetAzureVirtualMachineImage(SubscriptionId, subscriptionConnectionId,
                location, publisher, offer, sku, version)
                .Result;
            
            Writer.WriteLine($"{t.Name} --> Location: {t.Location}, Id: {t.Id}");
            if (t.Plan != null)
            {
                Writer.WriteLine($"\t Plan Info: {t.Plan.Name} --> Publisher: {t.Plan.Publisher}, Product: {t.Plan.Product}");
            }

            if (t.OsDiskImage != null)
            {
                Writer.WriteLine($"\t OS: {t.OsDiskImage.OperatingSystem}");
            }

            if (t.DataDiskImages != null)
            {
                foreach (var disk in t.DataDiskImages)
                {
                    Writer.WriteLine($"\t Data Disk: {disk.Lun}");
                }
            }
            if (t.Tags != null && t.Tags.Count > 0)
            {
                Writer.WriteLine("\t Tags");
                Writer.WriteLine("\t ====");
                foreach (var tag in t.Tags)
                {
                    Writer.WriteLine($"\t{tag.Key} = {tag.Value}");
                }
            }

        }

        /// <summary>
        /// templateId here is a repository template string id, such as those listed by
        /// ListRepositoryArmTemplates, not a long resource template id. name may be null. The
        /// printed ResourceTemplateId is the new long id that the other template commands accept.
        /// The cloned parameters are shown through WriteOutput.
        /// </summary>
        [CommandLine(Group = "VConnect Tenant API")]
        public void CloneRepositoryArmTemplate(string templateId, string name = null)
        {
            Writer.WriteLine("CloneRepositoryArmTemplate:");
            var t = GetTenantClient().CloneRepositoryArmTemplate(SubscriptionId, new CloneRepoArmTemplateInput()
            {
                Name = name,
                TemplateId = templateId
            }).Result;
            Writer.WriteLine($"Cloned Repo Template and stored as Resource Template. Resource Template Id: {t.ResourceTemplateId}.");
            WriteOutput(t.Params.GetParametersList());
        }

        /// <summary>
        /// companyNameContains is optional and passed through as null when omitted. Lines are
        /// numbered from 1 because the counter is pre-incremented.
        /// </summary>
        [CommandLine(Group = "VConnect Tenant API")]
        public void ListRepositoryArmTemplatesCompanies(string companyNameContains = null)
        {
            Writer.WriteLine("ListRepositoryArmTemplatesCompanies:");
            var companies = GetTenantClient().ListRepositoryArmTemplatesCompanies(SubscriptionId,companyNameContains)
                .Result;
            int i = 0;
            foreach (var company in companies)
            {
                Writer.WriteLine($"{++i}: {company}");
            }
        }


        /// <summary>
        /// Every filter is optional and top defaults to 100. The printed TemplateId values are what
        /// CloneRepositoryArmTemplate takes, numbered from 1.
        /// </summary>
        [CommandLine(Group = "VConnect Tenant API")]
        public void ListRepositoryArmTemplates(string templateType = null, string subCategory = null,
            string company = null, string userId = null, string templateNameContains = null, int top = 100)
        {
            Writer.WriteLine("ListRepositoryArmTemplates:");
            var templates = GetTenantClient().ListRepositoryArmTemplates(SubscriptionId, 
                templateType, subCategory, company, userId, templateNameContains, top)
                .Result;

            int i = 0;
            foreach (var t in templates)
            {
                Writer.WriteLine($"{++i}: {t.TemplateId}");
            }
        }
        /// <summary>
        /// Unlike the other Azure calls, this one takes only the Azure resource group name, without
        /// a subscription connection id. It prints each resource's name and type.
        /// </summary>
        [CommandLine(Group = "VConnect Admin API")]
        public void ListAzureResources(string azureResourceGroup)
        {
            Writer.WriteLine("ListAzureResources:");
            var resources = GetTenantClient()
                .GetAzureResources(SubscriptionId, azureResourceGroup)
                .Result;
            foreach(var resource in resources)
            {
                Writer.WriteLine($"{resource.Name} --> Type: {resource.Type}");
            }
        }

        #endregion

        /// <summary>
        /// The outcome is reported, not thrown. IsSuccess, ErrorMessage and ErrorDetails are
        /// printed together whether or not the call succeeded. A null location is passed through.
        /// </summary>
        [CommandLine(Group = "Subscription")]
        public void CreateAzureResourceGroup(int subscriptionConnectionId, long resourceGroupId, string azureResourceGroup, 
            string azureResourceGroupLocation = null)
        {
            Writer.WriteLine("CreateAzureResourceGroup:");
            var response = GetTenantClient().CreateAzureResourceGroup(SubscriptionId, subscriptionConnectionId, resourceGroupId, 
                azureResourceGroup, azureResourceGroupLocation).Result;
            Writer.WriteLine($"CreateAzureResourceGroup: IsSuccess: '{response.IsSuccess}'. Message: '{response.ErrorMessage}'. Details: '{response.ErrorDetails}'.");
        }

        /// <summary>
        /// Reports the result the same way as CreateAzureResourceGroup, with IsSuccess and both
        /// error fields printed together.
        /// </summary>
        [CommandLine(Group = "Subscription")]
        public void DeleteAzureResourceGroup(int subscriptionConnectionId, long resourceGroupId, string azureResourceGroup)
        {
            Writer.WriteLine("DeleteAzureResourceGroup:");
            var response = GetTenantClient().DeleteAzureResourceGroup(SubscriptionId, subscriptionConnectionId, resourceGroupId,
                azureResourceGroup).Result;
            Writer.WriteLine($"DeleteAzureResourceGroup: IsSuccess: '{response.IsSuccess}'. Message: '{response.ErrorMessage}'. Details: '{response.ErrorDetails}'.");
        }

        /// <summary>
        /// The resource is identified by its group name, resource name and resource type. The
        /// response is printed the same way as the resource group commands.
        /// </summary>
        [CommandLine(Group = "Subscription")]
        public void DeleteAzureResource(int subscriptionConnectionId, string resourceGroupName, string resourceName, string resourceType)
        {
            Writer.WriteLine("DeleteAzureResource:");
            var response = GetTenantClient().DeleteAzureResource(SubscriptionId, subscriptionConnectionId, resourceGroupName,
                resourceName, resourceType).Result;
            Writer.WriteLine($"DeleteAzureResource: IsSuccess: '{response.IsSuccess}'. Message: '{response.ErrorMessage}'. Details: '{response.ErrorDetails}'.");
        }

        #region "Local Helpers"

        /// <summary>
        /// The check for the template file comes first and throws a plain Exception. The template
        /// text is read but not parsed. A parameters file is optional, but when named it must exist
        /// and is deserialized into ParametersList, so malformed JSON throws from JsonConvert.
        /// </summary>
        private static ArmTemplateInput GetArmTemplate(string name, string templateFile, string parametersFile)
        {
            if (!File.Exists(templateFile))
            {
                throw new Exception($"ERROR: Template File '{templateFile}' Not Found.");
            }

            var template = new ArmTemplateInput()
            {
                Name = name,
                TemplateJson = System.IO.File.ReadAllText(templateFile)
            };

            if (!string.IsNullOrEmpty(parametersFile))
            {
                if (!File.Exists(parametersFile))
                {
                    throw new Exception($"ERROR: Parameters File '{parametersFile}' Not Found.");
                }
                var paramDef = JsonConvert.DeserializeObject<ParametersList>(System.IO.File.ReadAllText(parametersFile));
                template.TemplateParameters = paramDef;
            }
            return template;
        }

        /// <summary>
        /// Writes one line per parameter. When Type equals "Option" exactly (an ordinal,
        /// case-sensitive comparison), it also prints each OptionValues key and value indented
        /// below that line.
        /// </summary>
        private void WriteOutput(ParametersList parameters)
        {
            foreach (Parameter param in parameters)
            {
                Writer.WriteLine($"\tName: '{param.Name}'. \tType: '{param.Type}'. \tDefault: '{param.DefaultValue}'");
                if (param.Type == "Option")
                {
                    Writer.WriteLine("\t\t\tParameter Options");
                    foreach (var opt in param.OptionValues)
                    {
                        Writer.WriteLine($"\t\t\t{opt.Key} = '{opt.Value}'");
                    }
                }
            }
        }



        #endregion

    }
}
