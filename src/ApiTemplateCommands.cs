/*
 * Two admin commands work with virtual machine template definitions. The listing command fetches
 * every template definition and filters it on the client by connection id and template id, where 0
 * means no filter. It prints either a one-line summary or a detailed dump of the required
 * parameters that lack a default. The creation command looks up a platform connection by name,
 * builds a fixed list of input parameters, fetches the parameter definition and submits a new
 * template for that connection. Every async call is blocked on with .Result or .Wait.
 */
namespace VConnect
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using SelbeLix.WAP.Common;
    using SelbeLix.WAP.VConnect.ApiClient;
    using SelbeLix.WAP.VConnect.ApiClient.DataContracts.VM;
    using SelbeLix.WAP.VConnect.Public.Contracts;
    using SelbeLix.Common.CommandLineParser;
    using SelbeLix.WAP.VConnect.DataContracts;

    /// <summary>
    /// Admin api commands categories all administrative api commands.
    /// </summary> 
    public class ApiTemplateCommands : ApiCommandsBase
    {
        #region Methods

        #region public Methods
        #region ListConnectionTemplates
        /// <summary>
        /// This command displays template defintions that match the criteria.
        /// </summary>
        /// <param name="connectionId">(Optional) connectionId, use 0 as the default to list templates for all connections.</param> 
        /// <param name="templateId">(Optional) templateId, use 0 as the default to list all templates.</param> 
        /// <param name="details">(Optional) show the template details and its required parameters.</param>
        [CommandLine(Group = "VConnect Admin API")]
        public void ListConnectionTemplates(int connectionId = 0, int templateId = 0, bool details = false)
        {
            this.Writer.WriteLine("ListConnectionTemplates:");

            // The whole list is fetched and each filter is applied per item here, not on the
            // server. For example, connectionId 3 with templateId 0 prints every template whose
            // ConnectionId is 3.
            List<VMTemplateDef> vmTemplates = this.GetAdminClient().GetVMTemplateDefsAsync().Result;
            foreach (var template in vmTemplates)
            {
                if (connectionId == 0 || template.ConnectionId == connectionId)
                {
                    if (templateId == 0 || template.VMTemplateId == templateId )
                    {
                        if (details) 
                        {
                            // The string from ObjectHelper.GetList for the template is written
                            // first, followed by each section of TemplateParamDefExpress.
                            this.Writer.WriteLine(ObjectHelper.GetList(template));
                            foreach (var section in template.TemplateParamDefExpress.Sections)
                            {
                                Console.ForegroundColor = ConsoleColor.DarkYellow;
                                this.Writer.WriteLine(String.Format("Section: {0} - Configurable Parameters", section.Title));
                                this.Writer.WriteLine("------------------------------------------------------------------------------");
                                Console.ResetColor();
                                foreach (var cat in section.Categories)
                                {
                                    this.Writer.WriteLine(String.Format("\tCategory: {0}.", cat.CategoryName));
                                    foreach (var parameter in cat.Parameters)
                                    {
                                        // Only parameters that are configurable, required and have
                                        // a null, empty or whitespace default are listed. Because
                                        // of that last test, the Default value printed on this
                                        // line is always empty or whitespace.
                                        if (parameter.IsConfigurable && parameter.Validation.Required && String.IsNullOrWhiteSpace(parameter.DefaultValue))
                                        {
                                            this.Writer.WriteLine(String.Format("\t\tName: '{0}'. Type: '{1}'. Desc: '{2}'. Default: '{3}'", parameter.Name, parameter.Type, parameter.Description, parameter.DefaultValue));
                                        }   
                                    }
                                }
                                this.Writer.WriteLine("------------------------------------------------------------------------------");
                            }
                        }
                        else 
                        {
                            // Summary mode writes a single line per matching template.
                            this.Writer.WriteLine(String.Format("Connection Type: {0}, Connection Id: {1}, Template Id: {2}, Template Name: {3}", template.ConnectionType, template.ConnectionId, template.VMTemplateId, template.Name));
                        }
                    }
                }
            }
        }
        #endregion //  ListConnectionTemplates

        #region CreateConnectionTemplates
        /// <summary>
        /// This command creates a virtual machine template for the platform connection with the given name.
        /// </summary>
        /// <param name="subscriptionId">Name of the platform connection to create the template for.</param> 
        [CommandLine(Group = "VConnect Admin API")]
        public void CreateConnectionTemplates(string subscriptionId)
        {
            this.Writer.WriteLine("CreateConnectionTemplates:");
            var client = this.GetAdminClient();
            // The match is an exact, case-sensitive comparison of ConnectionName with the
            // subscriptionId argument; if several connections share the name, FirstOrDefault takes
            // the first.
            List<ConnectionDetailedInfo> listOfPlatform = client.GetPlatformConnections().Result;
            ConnectionDetailedInfo platform = null;
            // On an empty list, platform stays null, which is the same result FirstOrDefault would
            // give.
            if(listOfPlatform.Count != 0)
            {
               platform = listOfPlatform.FirstOrDefault(c => c.ConnectionName == subscriptionId);
            }

            // When no connection has the given name, the command ends without further output and
            // without an error.
            if(platform != null)
            {
                
                // Eight fixed input parameters, all configurable and in the same category and
                // section. Two are marked not required, and the required entries with an empty
                // DefaultValue carry no preset value.
                var inputParameterList = new List<ParameterIn>();
                inputParameterList.Add(new ParameterIn() { CategoryId = "Basic", DefaultValue = "", IsConfigurable = true, IsRequired = false, Name = "vmName", SectionId = "Azure Windows VM Details" });
                inputParameterList.Add(new ParameterIn() { CategoryId = "Basic", DefaultValue = "Standard_A1", IsConfigurable = true, IsRequired = true, Name = "vmSize", SectionId = "Azure Windows VM Details" });
                inputParameterList.Add(new ParameterIn() { CategoryId = "Basic", DefaultValue = "West US", IsConfigurable = true, IsRequired = true, Name = "location", SectionId = "Azure Windows VM Details" });
                inputParameterList.Add(new ParameterIn() { CategoryId = "Basic", DefaultValue = "", IsConfigurable = true, IsRequired = true, Name = "storageAccountName", SectionId = "Azure Windows VM Details" });
                inputParameterList.Add(new ParameterIn() { CategoryId = "Basic", DefaultValue = "", IsConfigurable = true, IsRequired = true, Name = "adminUsername", SectionId = "Azure Windows VM Details" });
                inputParameterList.Add(new ParameterIn() { CategoryId = "Basic", DefaultValue = "", IsConfigurable = true, IsRequired = true, Name = "adminPassword", SectionId = "Azure Windows VM Details" });
                inputParameterList.Add(new ParameterIn() { CategoryId = "Basic", DefaultValue = "2012-R2-Datacenter", IsConfigurable = true, IsRequired = true, Name = "windowsOSVersion", SectionId = "Azure Windows VM Details" });
                inputParameterList.Add(new ParameterIn() { CategoryId = "Basic", DefaultValue = "VNet", IsConfigurable = true, IsRequired = false, Name = "NetworkName", SectionId = "Azure Windows VM Details" });
                
                // The parameter definition is fetched by the same template name used in the add
                // call, with 0 as the second argument, and is passed in as TemplateParamDef.
                var paramDef = client.GetParamDef("VirtualMachineTemplate", 0).Result;
                // The template's display name comes from the connection name, and Wait blocks until
                // the add completes or throws.
                client.AddVMTemplateDefAsync(new VMTemplateDefIn() { ConnectionId = platform.ConnectionId, ConnectionType = ConnectionTypeEnum.AzureRM, IsEnabled = true, Description = "Template For CSP Subscription", DisplayName = platform.ConnectionName, Name = "VirtualMachineTemplate", Platform = "Windows", ParametersIn = inputParameterList, TemplateParamDef = paramDef }).Wait();
            }
        }
        #endregion //  CreateConnectionTemplates

        #endregion // Public Methods
        #endregion  // Methods
    }
}
