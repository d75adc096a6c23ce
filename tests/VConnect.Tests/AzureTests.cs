/*
 * Exercises the tool's Azure tenant commands: ARM templates read from files, resource groups and
 * resources, the location and image catalogue, and repository templates. Each test starts its own
 * Api and sends commands through Tenant, which adds the subscription ID and subscription user to
 * the admin endpoint and credentials. Tool.Run returns the printed output, which is checked by
 * substring. Files the tool reads or writes live in a folder from Tool.TempFolder. Tool.RunIn runs
 * the tool in a chosen working directory, so files it writes there can be found. Expected IDs
 * continue from the records the server loads from data.json.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace VConnect.Tests
{
    public class AzureTests
    {
        /// <summary>
        /// Every upload uses this one template. It covers four kinds of parameter for the listings
        /// to check: storageAccountName with no default, skuName with a default and allowed values,
        /// location with an expression default, and addressPrefixes with an array default.
        /// </summary>
        private const string Template = "{\"parameters\":{\"storageAccountName\":{\"type\":\"string\"},\"skuName\":{\"type\":\"string\",\"defaultValue\":\"Standard_LRS\",\"allowedValues\":[\"Standard_LRS\",\"Standard_GRS\"]},"
            + "\"location\":{\"type\":\"string\",\"defaultValue\":\"[resourceGroup().location]\"},\"addressPrefixes\":{\"type\":\"array\",\"defaultValue\":[\"10.0.0.0/16\"]}},\"resources\":[{\"type\":\"Microsoft.Storage/storageAccounts\",\"name\":\"[parameters('storageAccountName')]\"}]}";

        [Fact]
        public void ArmTemplateFilesAreCheckedBeforeAnyRequest()
        {
            using (var api = new Api())
            {
                // The template path does not exist yet, so the create command must stop at the
                // file check and print the full path in the error.
                string folder = Tool.TempFolder();
                string template = Path.Combine(folder, "template.json");
                Assert.Contains("ERROR: Template File '" + template + "' Not Found.", api.Tenant("CreateArmTemplateFromFile", "/name:x", "/templateFile:" + template));
                File.WriteAllText(template, Template);
                // With the template now present, a missing parameters file is reported by the name
                // as given. Neither failed attempt leaves a template named x behind.
                Assert.Contains("ERROR: Parameters File 'none.json' Not Found.", api.Tenant("UpdateArmTemplateFromFile", "/templateId:1", "/name:x", "/templateFile:" + template, "/parametersFile:none.json"));
                Assert.DoesNotContain("Name: x,", api.Tenant("ListTenantArmTemplates"));
            }
        }

        [Fact]
        public void ArmTemplatesAreUploadedReadUpdatedAndDeployed()
        {
            using (var api = new Api())
            {
                string folder = Tool.TempFolder();
                File.WriteAllText(Path.Combine(folder, "template.json"), Template);
                // The seeded data holds template 1, so this upload becomes template 2.
                Assert.Contains("Created Arm Resource Template Id: 2", api.Tenant("CreateArmTemplateFromFile", "/name:store2", "/templateFile:" + Path.Combine(folder, "template.json")));
                Assert.Contains("Name: store2, Template Id: 2", api.Tenant("ListTenantArmTemplates"));

                // skuName is shown as type Option because it has allowed values, each printed as a
                // name = value line. The array default is printed as its JSON text.
                string parameters = api.Tenant("ListArmTemplateParamDef", "/templateId:2");
                Assert.Contains("\tName: 'skuName'. \tType: 'Option'. \tDefault: 'Standard_LRS'", parameters);
                Assert.Contains("\t\t\tStandard_GRS = 'Standard_GRS'", parameters);
                Assert.Contains("\tName: 'addressPrefixes'. \tType: 'array'. \tDefault: '[\"10.0.0.0/16\"]'", parameters);

                string details = Path.Combine(folder, "details.json");
                // The parameters file written here includes location. The input file written next
                // omits location and carries the array default as a JSON string value, while
                // storageAccountName is left with a null value.
                api.Tenant("CreateArmTemplateParametersFile", "/templateId:2", "/fileName:" + details);
                Assert.Contains("\"Name\": \"location\"", File.ReadAllText(details));
                string input = Path.Combine(folder, "input.json");
                api.Tenant("CreateArmTemplateParametersInputFile", "/templateId:2", "/fileName:" + input);
                Assert.DoesNotContain("location", File.ReadAllText(input));
                Assert.Contains("\"Value\": \"[\\\"10.0.0.0/16\\\"]\"", File.ReadAllText(input));

                // The update renames the template and attaches the details file as its parameters,
                // which GetTenantArmTemplate then reports as store2b-parameters.
                api.Tenant("UpdateArmTemplateFromFile", "/templateId:2", "/name:store2b", "/templateFile:" + Path.Combine(folder, "template.json"), "/parametersFile:" + details);
                // GetTenantArmTemplate writes the template body into its working directory. It
                // runs in an empty folder, where exactly one store2b2*.json file must appear,
                // holding the uploaded text unchanged.
                string written = Path.Combine(folder, "written");
                Directory.CreateDirectory(written);
                string read = Tool.RunIn(written, api.TenantArgs("GetTenantArmTemplate", "/templateId:2"));
                Assert.Contains("Name: store2b, Template Id: 2", read);
                Assert.Contains("\t Parameters: store2b-parameters", read);
                Assert.Equal(Template, File.ReadAllText(Directory.GetFiles(written, "store2b2*.json").Single()));
                // Template 1 has no parameters attached, so its output has no Parameters line.
                Assert.DoesNotContain("Parameters:", Tool.RunIn(written, api.TenantArgs("GetTenantArmTemplate", "/templateId:1")));

                // The deploy options list locations, existing Azure resource groups with their
                // state and location, and tenant templates by name and ID.
                string options = api.Tenant("ListArmTemplateDeployOptions", "/resourceGroupId:1", "/subscriptionConnectionId:2");
                Assert.Contains("\tEast US (eastus)", options);
                Assert.Contains("\trg-dev (Succeeded, westus)", options);
                Assert.Contains("\tstore2b --> Template Id: 2", options);

                // The same arguments are deployed twice. The first run has storageAccountName
                // still null and fails as deployment 3. The second run comes after the value is
                // filled in and succeeds as deployment 4.
                string[] deploy = { "DeployArmTemplate", "/connectionId:2", "/resourceGroupId:1", "/azureResourceGroupName:rg-new", "/azureLocation:eastus", "/templateId:2", "/parametersFile:" + input };
                Assert.Contains("Deployment Id: 3 Config State: Failed", api.Tenant(deploy));
                File.WriteAllText(input, File.ReadAllText(input).Replace("\"Value\": null", "\"Value\": \"newstore01\""));
                Assert.Contains("Deployment Id: 4 Config State: Succeeded", api.Tenant(deploy.Concat(new[] { "/deploymentName:store-deploy" }).ToArray()));
                // Without /deploymentName, deployment 3 is named from the template name and its ID
                // (store2b-3); with it, the given name is used.
                string deployments = api.Tenant("ListDeployments");
                Assert.Contains("3\tstore2b-3\tFailed\tMissing values for: storageAccountName", deployments);
                Assert.Contains("4\tstore-deploy\tSucceeded\tDeployed 'store2b' to 'rg-new' in eastus", deployments);
                // The successful deployment creates the storage account under the filled-in name
                // in the new resource group.
                Assert.Contains("newstore01 --> Type: Microsoft.Storage/storageAccounts", api.Tenant("ListAzureResources", "/azureResourceGroup:rg-new"));
            }
        }

        [Fact]
        public void AzureResourceGroupsAndResourcesAreCreatedAndDeletedWithFailuresInTheResponse()
        {
            using (var api = new Api())
            {
                // Without a location, the group is created in westus. Creating it again, or asking
                // for an unavailable location, is reported in the result message rather than as a
                // tool error.
                Assert.Contains("IsSuccess: 'True'. Message: ''. Details: 'Created 'rg-test' in westus'", api.Tenant("CreateAzureResourceGroup", "/subscriptionConnectionId:2", "/resourceGroupId:1", "/azureResourceGroup:rg-test"));
                Assert.Contains("Message: 'Resource group 'rg-test' already exists'", api.Tenant("CreateAzureResourceGroup", "/subscriptionConnectionId:2", "/resourceGroupId:1", "/azureResourceGroup:rg-test"));
                Assert.Contains("Message: 'Location 'mars' is not available'", api.Tenant("CreateAzureResourceGroup", "/subscriptionConnectionId:2", "/resourceGroupId:1", "/azureResourceGroup:rg-x", "/azureResourceGroupLocation:mars"));
                // The listing shows the new group's state and location, and prints group tags as
                // key = value lines.
                string groups = api.Tenant("ListAzureResourceGroups", "/resourceGroupId:1", "/subscriptionConnectionId:2");
                Assert.Contains("rg-test [Succeeded , westus]", groups);
                Assert.Contains("\tenv = dev", groups);

                Assert.Contains("dev-vnet --> Type: Microsoft.Network/virtualNetworks", api.Tenant("ListAzureResources", "/azureResourceGroup:rg-dev"));
                // The same delete is sent twice: the first succeeds and the second reports the
                // resource as not found.
                string[] deleteResource = { "DeleteAzureResource", "/subscriptionConnectionId:2", "/resourceGroupName:rg-dev", "/resourceName:dev-vnet", "/resourceType:Microsoft.Network/virtualNetworks" };
                Assert.Contains("IsSuccess: 'True'", api.Tenant(deleteResource));
                Assert.Contains("IsSuccess: 'False'. Message: 'Resource 'dev-vnet' of type 'Microsoft.Network/virtualNetworks' not found in 'rg-dev''", api.Tenant(deleteResource));
                // Deleting the group reports how many resources it still held; dev-vnet is already
                // gone, so the count is 1.
                Assert.Contains("Details: 'Deleted 'rg-dev' and its 1 resource(s)'", api.Tenant("DeleteAzureResourceGroup", "/subscriptionConnectionId:2", "/resourceGroupId:1", "/azureResourceGroup:rg-dev"));
                Assert.DoesNotContain("rg-dev", api.Tenant("ListAzureResourceGroups", "/resourceGroupId:1", "/subscriptionConnectionId:2"));
                // A second delete of the same group fails with not found.
                Assert.Contains("Message: 'Resource group 'rg-dev' not found'", api.Tenant("DeleteAzureResourceGroup", "/subscriptionConnectionId:2", "/resourceGroupId:1", "/azureResourceGroup:rg-dev"));
            }
        }

        [Fact]
        public void CatalogueListsLocationsAndFiltersImages()
        {
            using (var api = new Api())
            {
                Assert.Contains("westeurope --> Display Name: West Europe", api.Tenant("ListAzureLocations", "/subscriptionConnectionId:2"));
                // Listing images without a publisher is expected to print an
                // ArgumentNullException, so the publisher is required.
                Assert.Contains("System.ArgumentNullException", api.Tenant("ListAzureVmImages", "/subscriptionConnectionId:2"));
                // Filtering by publisher alone returns versions across locations and leaves out
                // other publishers' images. Adding location, offer and SKU narrows the list to one
                // version.
                string windows = api.Tenant("ListAzureVmImages", "/subscriptionConnectionId:2", "/publisher:MicrosoftWindowsServer");
                Assert.Contains("2016.127.20170406 --> Location: westus", windows);
                Assert.Contains("4.127.20170406 --> Location: eastus", windows);
                Assert.DoesNotContain("18.04", windows);
                string one = api.Tenant("ListAzureVmImages", "/subscriptionConnectionId:2", "/publisher:MicrosoftWindowsServer", "/location:eastus", "/offer:WindowsServer", "/sku:2012-R2-Datacenter");
                Assert.Contains("4.127.20170406", one);
                Assert.DoesNotContain("2016.127", one);
            }
        }

        [Fact]
        public void VmImageLabelsThePlansPublisherAndProduct()
        {
            using (var api = new Api())
            {
                // An image with a plan prints the plan's name, publisher and product on one line,
                // followed by its OS, data disk count and tags.
                string image = api.Tenant("GetAzureVmImage", "/subscriptionConnectionId:2", "/location:westus", "/publisher:fabrikam", "/offer:firewall-appliance", "/sku:byol", "/version:1.2.0");
                Assert.Contains("\t Plan Info: byol --> Publisher: fabrikam, Product: firewall-appliance", image);
                Assert.Contains("\t OS: Linux", image);
                Assert.Contains("\t Data Disk: 1", image);
                Assert.Contains("\tbilling = byol", image);
            }
        }

        [Fact]
        public void RepositoryTemplatesAreListedFilteredAndCloned()
        {
            using (var api = new Api())
            {
                // The companies list is numbered and can be filtered by a substring of the name.
                Assert.Contains("2: Fabrikam", api.Tenant("ListRepositoryArmTemplatesCompanies"));
                Assert.DoesNotContain("Fabrikam", api.Tenant("ListRepositoryArmTemplatesCompanies", "/companyNameContains:lab"));
                Assert.Contains("3: 201-web-app-sql", api.Tenant("ListRepositoryArmTemplates"));
                // All filters must match together, leaving only template 1; /top:1 on its own also
                // limits the list to its first entry.
                string filtered = api.Tenant("ListRepositoryArmTemplates", "/templateType:compute", "/subCategory:VirtualMachines", "/company:Contoso Labs", "/userId:contoso-labs", "/templateNameContains:windows");
                Assert.Contains("1: 101-vm-simple-windows", filtered);
                Assert.DoesNotContain("2:", filtered);
                Assert.DoesNotContain("2:", api.Tenant("ListRepositoryArmTemplates", "/top:1"));

                // Cloning by repository template name creates tenant template 2 and prints its
                // parameter definitions in the same layout as ListArmTemplateParamDef.
                string clone = api.Tenant("CloneRepositoryArmTemplate", "/templateId:101-vm-simple-windows", "/name:my-vm");
                Assert.Contains("Resource Template Id: 2.", clone);
                Assert.Contains("\tName: 'windowsOSVersion'. \tType: 'Option'. \tDefault: '2016-Datacenter'", clone);
                Assert.Contains("Name: my-vm, Template Id: 2", api.Tenant("ListTenantArmTemplates"));
            }
        }
    }
}
