// Replacement for the VConnect management API client, written from what the tool's files call:
// JSON over HTTP to paths below the given endpoint. A non-success answer throws
// HttpRequestException carrying the status and the server's message.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using SelbeLix.Operations.Common;
using SelbeLix.WAP.VConnect.ApiClient.DataContracts;
using SelbeLix.WAP.VConnect.ApiClient.DataContracts.FormRequestInput;
using SelbeLix.WAP.VConnect.ApiClient.DataContracts.Snapshots;
using SelbeLix.WAP.VConnect.ApiClient.DataContracts.VM;
using SelbeLix.WAP.VConnect.DataContracts;
using SelbeLix.WAP.VConnect.DataContracts.Authoring;
using SelbeLix.WAP.VConnect.DataContracts.Azure;
using SelbeLix.WAP.VConnect.DataContracts.DataContracts.Azure;
using SelbeLix.WAP.VConnect.DataContracts.Deployments;
using SelbeLix.WAP.VConnect.DataContracts.RequestManagement;
using SelbeLix.WAP.VConnect.DataContracts.ResourceTemplates;
using SelbeLix.WAP.VConnect.DataContracts.SubscriptionConnections;
using SelbeLix.WAP.VConnect.DataContracts.TemplateDetails;
using SelbeLix.WAP.VConnect.DataContracts.VM;
using SelbeLix.WAP.Common;
using SelbeLix.WAP.VConnect.Public.Contracts;
using SelbeLix.WAP.VConnect.Public.Contracts.Provider;
using Trisul.Workflows.Contracts;
using Trisul.Workflows.Contracts.Models.Connections;
using Trisul.Workflows.Contracts.Models.RequestForm;
using Trisul.Workflows.Contracts.Models.RequestManagement;
using Trisul.Workflows.Contracts.Models.Templates;
using Trisul.Workflows.Contracts.Models.Tracking;

namespace SelbeLix.WAP.VConnect.ApiClient
{
    public abstract class SelbeLixClientBase
    {
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings { Converters = { new StringEnumConverter() } };
        private readonly Uri baseUri;
        protected readonly HttpClient httpClient;

        protected SelbeLixClientBase(Uri baseUri, string userName, string password)
            : this(baseUri, new HttpClient())
        {
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic",
                Convert.ToBase64String(Encoding.UTF8.GetBytes(userName + ":" + password)));
        }

        protected SelbeLixClientBase(Uri baseUri, HttpClient httpClient)
        {
            this.baseUri = baseUri;
            this.httpClient = httpClient;
        }

        protected async Task<T> Send<T>(HttpMethod method, string path, object body = null)
        {
            var request = new HttpRequestMessage(method, baseUri.ToString().TrimEnd('/') + "/" + path);
            if (body != null)
            {
                request.Content = new StringContent(JsonConvert.SerializeObject(body, Settings), Encoding.UTF8, "application/json");
            }
            var response = await httpClient.SendAsync(request).ConfigureAwait(false);
            string text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            if (!response.IsSuccessStatusCode)
            {
                throw new HttpRequestException(string.Format("{0} ({1}): {2}", (int)response.StatusCode, response.StatusCode, text));
            }
            return JsonConvert.DeserializeObject<T>(text, Settings);
        }

        protected Task<T> Get<T>(string path) => Send<T>(HttpMethod.Get, path);

        protected Task<T> Post<T>(string path, object body = null) => Send<T>(HttpMethod.Post, path, body ?? new object());

        protected Task<T> Put<T>(string path, object body) => Send<T>(HttpMethod.Put, path, body);

        protected Task Delete(string path) => Send<object>(HttpMethod.Delete, path);

        /// <summary>The one item that the filtered list holds; a 404 when it holds none.</summary>
        protected async Task<T> First<T>(string path)
        {
            var item = (await Get<List<T>>(path).ConfigureAwait(false)).FirstOrDefault();
            if (item == null)
            {
                throw new HttpRequestException("404 (NotFound): nothing found at " + path);
            }
            return item;
        }

        /// <summary>A query string from name/value pairs; pairs whose value is null are left out.</summary>
        protected static string Q(params object[] nameValues)
        {
            var pairs = new List<string>();
            for (int i = 0; i < nameValues.Length; i += 2)
            {
                object value = nameValues[i + 1];
                if (value != null)
                {
                    string text = value is DateTime d ? d.ToString("o") : value.ToString();
                    pairs.Add(Uri.EscapeDataString((string)nameValues[i]) + "=" + Uri.EscapeDataString(text));
                }
            }
            return pairs.Count == 0 ? "" : "?" + string.Join("&", pairs);
        }

        /// <summary>Prompts by user and state, newest first, paged.</summary>
        protected static string UserPrompts(string userId, bool isPending, DateTime? startTime, long startIndex, int top)
        {
            return "prompts" + Q("RequestedUserId", userId, isPending ? "StateString" : "not.StateString", "Pending",
                "min.RequestedTime", startTime, "$desc", "RequestedTime", "$skip", startIndex, "$top", top);
        }
    }

    public class SelbeLixAdminClient : SelbeLixClientBase
    {
        public SelbeLixAdminClient(Uri baseUri, string userName, string password) : base(baseUri, userName, password)
        {
        }

        // Platform connections and virtual machines
        public Task<List<ConnectionDetailedInfo>> GetPlatformConnections() => Get<List<ConnectionDetailedInfo>>("connections");

        public Task AddAzureConnectionsAsync(AzureConnection connection) => Post<object>("connections", connection);

        public Task AddConnectionsAsync(VSphereConnectionInfo connection) => Post<object>("connections", connection);

        public Task<List<VirtualMachineInfo>> GetVirtualMachinesAsync(int connectionId, string subscriptionId) =>
            Get<List<VirtualMachineInfo>>("vms" + Q("ConnectionId", connectionId, "Subscription_Id", subscriptionId));

        public Task<VMOperationResult> VMPowerOperationAsync(VMOperationInput input) => Post<VMOperationResult>("vms/" + input.VMConfigId + "/power", input);

        public Task<VMConfigInfo> CreateVmDeployment(AdminDeployVmInput input) => Post<VMConfigInfo>("subscriptions/" + input.SubscriptionId + "/vms/create", input);

        public Task<List<OperationLogInfo>> GetOperationLogs(long lastId, DateTime? fromDateTime, DateTime? toDateTime, string logLevel, string resourceType, string resourceId, int? top) =>
            Get<List<OperationLogInfo>>("operationLogs" + Q("max.Id", lastId, "min.Timestamp", fromDateTime, "max.Timestamp", toDateTime,
                "LogLevel", logLevel, "ResourceType", resourceType, "ResourceId", resourceId, "$top", top, "$desc", "Id"));

        // Templates
        public Task<List<VMTemplateDef>> GetVMTemplateDefsAsync() => Get<List<VMTemplateDef>>("vmTemplates");

        public Task<TemplateParamDef> GetParamDef(string name, int version) =>
            First<TemplateParamDef>("paramDefs" + Q("Name", name, "Version", version));

        public Task AddVMTemplateDefAsync(VMTemplateDefIn template) => Post<object>("vmTemplates/add", template);

        // Settings
        public Task<AppSettingInfo> GetAppSetting(string group, string key) =>
            Get<List<AppSettingInfo>>("appSettings" + Q("Group", group, "Key", key)).ContinueWith(t => t.Result.FirstOrDefault());

        public Task AddOrUpdateAppSetting(string group, string key, string value, bool isEncrypted) =>
            Post<object>("appSettings", new { Id = group + "/" + key, Group = group, Key = key, Value = value, IsEncrypted = isEncrypted });

        public Task<DBConfigSettingOut> GetDBConfigSetting() => Get<DBConfigSettingOut>("settings/database");

        public Task UpdateAdditionalConfigSettings(AdditionalConfigSettings settings) => Put<object>("settings/database", new { AdditionalSettings = settings });

        public Task UpdateConfigDatabaseSetting(DatabaseSetting setting) => Put<object>("settings/database", setting);

        public Task<bool> InitializeDatabase() => Post<bool>("settings/database/initialize");

        public Task ResetRmsContext() => Post<object>("settings/rms/reset");

        // Workflow instance tracking
        public Task<List<WorkflowInstanceMessage>> GetWorkflowInstanceMessages(Guid instanceId) => Get<List<WorkflowInstanceMessage>>("workflowMessages" + Q("InstanceId", instanceId));

        public Task<List<WorkflowInstanceEvent>> GetWorkflowInstanceEvents(Guid instanceId) => Get<List<WorkflowInstanceEvent>>("workflowEvents" + Q("InstanceId", instanceId));

        public Task<List<ActivityInstanceEvent>> GetActivityInstanceEvents(Guid instanceId) => Get<List<ActivityInstanceEvent>>("activityEvents" + Q("InstanceId", instanceId));

        public Task<List<BookmarkResumptionEvent>> GetBookmarkResumptionEvents(Guid instanceId) => Get<List<BookmarkResumptionEvent>>("bookmarkEvents" + Q("InstanceId", instanceId));

        public Task<List<CustomTrackingEvent>> GetCustomTrackingEvents(Guid instanceId) => Get<List<CustomTrackingEvent>>("customEvents" + Q("InstanceId", instanceId));

        public Task<List<ExtendedActivityEvent>> GetExtendedActivityEvents(Guid instanceId) => Get<List<ExtendedActivityEvent>>("extendedActivityEvents" + Q("InstanceId", instanceId));

        // Notification templates
        public Task<List<string>> GetNotificationTemplates() =>
            Get<List<NotificationTemplateInfo>>("notificationTemplates").ContinueWith(t => t.Result.Select(n => n.Name).ToList());

        public Task<NotificationTemplateInfo> GetNotificationTemplate(string name) => Get<NotificationTemplateInfo>("notificationTemplates/" + Uri.EscapeDataString(name));

        public Task DeleteNotificationTemplate(string name) => Delete("notificationTemplates/" + Uri.EscapeDataString(name));

        public Task AddOrUpdateNotificationTemplate(NotificationTemplateInfo template) => Post<object>("notificationTemplates", template);

        // Request-management connections
        public Task<Connection> AddOrUpdateRMSCustomConnection(Connection connection) => Post<Connection>("rmConnections", connection);

        public Task<BasicHttpConnection> AddOrUpdateBasicHttpConnection(BasicHttpConnection connection) => Post<BasicHttpConnection>("rmConnections", connection);

        public Task<FileShareConnection> AddOrUpdateFileShareConnection(FileShareConnection connection) => Post<FileShareConnection>("rmConnections", connection);

        public Task<SmtpConnection> AddOrUpdateSmtpConnection(SmtpConnection connection) => Post<SmtpConnection>("rmConnections", connection);

        public Task<ImapConnection> AddOrUpdateImapConnection(ImapConnection connection) => Post<ImapConnection>("rmConnections", connection);

        public Task DeleteRequestManagementConnection(Guid id) => Delete("rmConnections/" + id);

        public Task<List<BasicHttpConnection>> GetBasicHttpConnections() => Get<List<BasicHttpConnection>>("rmConnections" + Q("Type", ConnectionType.BasicHttp));

        public Task<List<SmtpConnection>> GetSmtpConnections() => Get<List<SmtpConnection>>("rmConnections" + Q("Type", ConnectionType.Smtp));

        public Task<SmtpConnection> GetSmtpConnection(Guid id) => First<SmtpConnection>("rmConnections" + Q("Id", id, "Type", ConnectionType.Smtp));

        public Task<List<ImapConnection>> GetImapConnections() => Get<List<ImapConnection>>("rmConnections" + Q("Type", ConnectionType.Imap));

        public Task<ImapConnection> GetImapConnection(Guid id) => First<ImapConnection>("rmConnections" + Q("Id", id, "Type", ConnectionType.Imap));

        // Workflow, request form and request definitions
        public Task<List<WorkflowDefinition>> GetWorkflowDefinitions() => Get<List<WorkflowDefinition>>("workflowDefinitions");

        public Task<AssemblyWorkflowDefinition> GetAssemblyWorkflowDefinition(long id) => Get<AssemblyWorkflowDefinition>("workflowDefinitions/" + id);

        public Task<XamlWorkflowDefinition> GetXamlWorkflowDefinition(long id) => Get<XamlWorkflowDefinition>("workflowDefinitions/" + id);

        public Task<AssemblyWorkflowDefinition> AddAssemblyWorkflowDefinition(AssemblyWorkflowDefinition definition) => Post<AssemblyWorkflowDefinition>("workflowDefinitions", definition);

        public Task<AssemblyWorkflowDefinition> UpdateAssemblyWorkflowDefinition(AssemblyWorkflowDefinition definition) => Put<AssemblyWorkflowDefinition>("workflowDefinitions/" + definition.Id, definition);

        public Task<XamlWorkflowDefinition> AddXamlWorkflowDefinition(XamlWorkflowDefinition definition) => Post<XamlWorkflowDefinition>("workflowDefinitions", definition);

        public Task<XamlWorkflowDefinition> UpdateXamlWorkflowDefinition(XamlWorkflowDefinition definition) => Put<XamlWorkflowDefinition>("workflowDefinitions/" + definition.Id, definition);

        public Task DeleteWorkflowDefinition(long id) => Delete("workflowDefinitions/" + id);

        public Task<List<RequestFormDefinition>> GetRequestFormDefinitions() => Get<List<RequestFormDefinition>>("requestFormDefinitions");

        public Task<RequestFormDefinition> GetRequestFormDefinition(long id) => Get<RequestFormDefinition>("requestFormDefinitions/" + id);

        public Task<RequestFormDefinition> AddRequestFormDefinition(RequestFormDefinition definition) => Post<RequestFormDefinition>("requestFormDefinitions", definition);

        public Task<RequestFormDefinition> UpdateRequestFormDefinition(RequestFormDefinition definition) => Put<RequestFormDefinition>("requestFormDefinitions/" + definition.Id, definition);

        public Task DeleteRequestFormDefinition(long id) => Delete("requestFormDefinitions/" + id);

        public Task<List<RequestDefinition>> GetRequestDefinitions() => Get<List<RequestDefinition>>("requestDefinitions");

        public Task<RequestDefinition> GetRequestDefinition(long id) => Get<RequestDefinition>("requestDefinitions/" + id);

        public Task<RequestDefinition> AddRequestDefinition(RequestDefinition definition) => Post<RequestDefinition>("requestDefinitions", definition);

        public Task<RequestDefinition> UpdateRequestDefinition(RequestDefinition definition) => Put<RequestDefinition>("requestDefinitions/" + definition.Id, definition);

        public Task DeleteRequestDefinition(long id) => Delete("requestDefinitions/" + id);

        // Deployment requests, deployments and prompts
        public Task<CreateDeploymentRequestOut> CreateDeploymentRequestAsync(string subscriptionId, string resourceGroupName, ResourceTemplateImportData templateData, string deploymentName) =>
            Post<CreateDeploymentRequestOut>("subscriptions/" + subscriptionId + "/deploymentRequests/create",
                new { ResourceGroupName = resourceGroupName, Template = templateData, DeploymentName = deploymentName });

        public Task<PagedResult<DeploymentInfoOut>> GetDeploymentsAsync(Query query, string subscriptionId) =>
            Get<List<DeploymentInfoOut>>("deployments" + Q("Subscription_Id", subscriptionId, "$top", query.Take, "$desc", "DeploymentId"))
                .ContinueWith(t => new PagedResult<DeploymentInfoOut> { items = t.Result });

        public Task<List<DeploymentRequestInfo>> GetDeploymentRequestsAsync(bool isIncludeCompleted) =>
            Get<List<DeploymentRequestInfo>>("deploymentRequests" + (isIncludeCompleted ? "" : Q("not.Status", DeploymentRequestStatus.Completed)));

        public Task<DeploymentRequestInfo> GetDeploymentRequestAsync(long deploymentRequestId) => Get<DeploymentRequestInfo>("deploymentRequests/" + deploymentRequestId);

        public Task ApproveDeploymentRequestAsync(long deploymentRequestId) => Post<object>("deploymentRequests/" + deploymentRequestId + "/approve");

        public Task DenyDeploymentRequestAsync(long deploymentRequestId) => Post<object>("deploymentRequests/" + deploymentRequestId + "/deny");

        public Task UpdateDeploymentRequestAsync(long deploymentRequestId, DeploymentRequestStatus status, string message) =>
            Put<object>("deploymentRequests/" + deploymentRequestId, new { Status = status, Message = message });

        public Task DeleteDeploymentRequestAsync(long deploymentRequestId) => Delete("deploymentRequests/" + deploymentRequestId);

        public async Task<RequestForm> GetRequestFormForDeploymentRequestId(long deploymentRequestId) =>
            await Get<RequestForm>("requestForms/" + (await GetDeploymentRequestAsync(deploymentRequestId).ConfigureAwait(false)).RequestFormId).ConfigureAwait(false);

        public Task<List<PromptInfoOut>> GetDeploymentRequestPromptsAsync(long deploymentRequestId) => Get<List<PromptInfoOut>>("prompts" + Q("DeploymentRequestId", deploymentRequestId));

        public Task<List<PromptInfoOut>> GetPendingUserPromptsAsync(string userId, DateTime? startTime, long startIndex, int top) => Get<List<PromptInfoOut>>(UserPrompts(userId, true, startTime, startIndex, top));

        public Task<List<PromptInfoOut>> GetCompletedUserPromptsAsync(string userId, DateTime? startTime, long startIndex, int top) => Get<List<PromptInfoOut>>(UserPrompts(userId, false, startTime, startIndex, top));

        // Users and approval tiers
        public Task AddUser(User user) => Post<object>("users", user);

        public Task UpdateUser(User user) => Put<object>("users/" + Uri.EscapeDataString(user.UserId), user);

        public Task DeleteUser(string userId) => Delete("users/" + Uri.EscapeDataString(userId));

        public Task<User> GetUser(string userId) => Get<User>("users/" + Uri.EscapeDataString(userId));

        public Task<List<string>> GetUserIds() => Get<List<User>>("users").ContinueWith(t => t.Result.Select(u => u.UserId).ToList());

        public Task AddApprovalTier(string name) => Post<object>("approvalTiers", new { Name = name });

        public Task<List<string>> GetApprovalTiers() => Get<List<JObject>>("approvalTiers").ContinueWith(t => t.Result.Select(o => (string)o["Name"]).ToList());

        public Task DeleteApprovalTier(string name) => Delete("approvalTiers/" + Uri.EscapeDataString(name));

        public Task AddApprovalParticipant(string tierName, string userId, ParticipantRoles role, UserType userType) =>
            Post<object>("approvalParticipants", new ApprovalParticipant { TierName = tierName, UserId = userId, ParticipantRole = role, Type = userType });

        public Task UpdateApprovalParticipant(string tierName, string userId, ParticipantRoles role, UserType userType) =>
            Put<object>("approvalParticipants" + Q("TierName", tierName, "UserId", userId), new { ParticipantRole = role, Type = userType });

        public Task DeleteApprovalParticipant(long id) => Delete("approvalParticipants/" + id);

        public Task DeleteApprovalParticipantWithName(string tierName, string userId) => Delete("approvalParticipants" + Q("TierName", tierName, "UserId", userId));

        public Task<List<ApprovalParticipant>> GetApprovalTierParticipants(string tierName) => Get<List<ApprovalParticipant>>("approvalParticipants" + Q("TierName", tierName));
    }

    public class SelbeLixTenantClient : SelbeLixClientBase
    {
        private readonly string subscriptionUser;

        public SelbeLixTenantClient(Uri baseUri, string userName, string password, string subscriptionUser) : base(baseUri, userName, password)
        {
            this.subscriptionUser = subscriptionUser;
            if (!string.IsNullOrEmpty(subscriptionUser))
            {
                httpClient.DefaultRequestHeaders.Add("x-vconnect-username", subscriptionUser);
            }
        }

        /// <summary>Through the HttpClient that WAP built, with its certificate and user header.</summary>
        public SelbeLixTenantClient(Uri baseUri, HttpClient httpClient) : base(baseUri, httpClient)
        {
            subscriptionUser = httpClient.DefaultRequestHeaders.TryGetValues("x-vconnect-username", out var users) ? users.First() : null;
        }

        private static string S(string subscriptionId, string path) => "subscriptions/" + subscriptionId + "/" + path;

        // Subscription, virtual machines and snapshots
        public Task<List<SubscriptionConnection>> GetSubscriptionConnections(string subscriptionId) => Get<List<SubscriptionConnection>>(S(subscriptionId, "subscriptionConnections"));

        public Task<List<ResourceGroupInfo>> GetVConnectResourceGroups(string subscriptionId, string subscriptionUser) => Get<List<ResourceGroupInfo>>(S(subscriptionId, "resourceGroups"));

        public Task<CreateVMOptions> GetCreateVMOptions(string subscriptionId, int subscriptionConnectionId) =>
            Get<CreateVMOptions>(S(subscriptionId, "subscriptionConnections/" + subscriptionConnectionId + "/createVmOptions"));

        public Task<VMConfigInfo> CreateVirtualMachineAsync(string subscriptionId, CreateVMConfigInput input) =>
            Post<VMConfigInfo>(S(subscriptionId, "vms/create"), new AdminDeployVmInput { SubscriptionId = subscriptionId, VmConfigInput = input });

        public Task<List<VirtualMachineInfo>> GetVirtualMachinesAsync(string subscriptionId, string subscriptionUser) => Get<List<VirtualMachineInfo>>(S(subscriptionId, "vms"));

        public Task<VirtualMachineInfo> GetVirtualMachineAsync(string subscriptionId, int vmConfigId) => Get<VirtualMachineInfo>(S(subscriptionId, "vms/" + vmConfigId));

        public Task<VMOperationResult> TenantVMPowerOperationAsync(string subscriptionId, VMOperationInput input) =>
            Post<VMOperationResult>(S(subscriptionId, "vms/" + input.VMConfigId + "/power"), input);

        public Task TenantDeleteVirtualMachineAsync(string subscriptionId, int vmConfigId) => Delete(S(subscriptionId, "vms/" + vmConfigId));

        public Task<VMOperationResult> ExecuteVMCustomCommand(string subscriptionId, VMCustomCommandInput input) =>
            Post<VMOperationResult>(S(subscriptionId, "vms/" + input.VMConfigId + "/customCommand"), input);

        public Task<int> RemoveDuplicateVcenterVmsForSubscription(string subscriptionId) => Post<int>(S(subscriptionId, "vms/removeDuplicates"));

        public Task<List<SnapshotInfo>> GetVMSnapshotsAsync(string subscriptionId, int vmConfigId) => Get<List<SnapshotInfo>>(S(subscriptionId, "snapshots" + Q("VMConfigDataId", vmConfigId)));

        public Task<SnapshotInfo> TenantCreateVMSnapshotAsync(string subscriptionId, SnapshotInput input) =>
            Post<SnapshotInfo>(S(subscriptionId, "vms/" + input.VMConfigDataId + "/snapshot"), input);

        public Task RemoveVMSnapshotAsync(string subscriptionId, SnapshotInput input) =>
            Delete(S(subscriptionId, "snapshots" + Q("VMConfigDataId", input.VMConfigDataId, "Id", input.SnapshotId, "Name", input.SnapshotName)));

        public Task RemoveAllVMSnapshotsAsync(string subscriptionId, VMOperationInput input) => Delete(S(subscriptionId, "snapshots" + Q("VMConfigDataId", input.VMConfigId)));

        // Deployments and prompts
        public Task<List<DeploymentInfoOut>> GetDeploymentsAsync(string subscriptionId) => Get<List<DeploymentInfoOut>>(S(subscriptionId, "deployments"));

        public Task<List<PromptInfoOut>> GetDeploymentRequestPromptsAsync(string subscriptionId, long deploymentRequestId) =>
            Get<List<PromptInfoOut>>(S(subscriptionId, "prompts" + Q("DeploymentRequestId", deploymentRequestId)));

        public Task<PromptInfoOut> UpdatePrompt(string subscriptionId, PromptResponseInput input) => Post<PromptInfoOut>(S(subscriptionId, "prompts/" + input.PromptId + "/respond"), input);

        public Task CancelDeploymentRequestAsync(string subscriptionId, long requestFormId) =>
            Put<object>(S(subscriptionId, "deploymentRequests" + Q("RequestFormId", requestFormId)), new { Status = DeploymentRequestStatus.Cancelled });

        public Task<List<PromptInfoOut>> GetPendingUserPromptsAsync(string subscriptionId, DateTime? startTime, long startIndex, int top) =>
            Get<List<PromptInfoOut>>(S(subscriptionId, UserPrompts(subscriptionUser, true, startTime, startIndex, top)));

        public Task<List<PromptInfoOut>> GetCompletedUserPromptsAsync(string subscriptionId, DateTime? startTime, long startIndex, int top) =>
            Get<List<PromptInfoOut>>(S(subscriptionId, UserPrompts(subscriptionUser, false, startTime, startIndex, top)));

        // ARM templates
        public Task<long> CreateArmTemplate(string subscriptionId, ArmTemplateInput template) =>
            Post<ResourceTemplate>(S(subscriptionId, "armTemplates"), template).ContinueWith(t => t.Result.ResourceTemplateId);

        public Task UpdateArmTemplate(string subscriptionId, long templateId, ArmTemplateInput template) => Put<object>(S(subscriptionId, "armTemplates/" + templateId), template);

        public Task<List<ResourceTemplate>> ListTenantArmTemplates(string subscriptionId) => Get<List<ResourceTemplate>>(S(subscriptionId, "armTemplates"));

        public Task<ResourceTemplate> GetTenantArmTemplate(string subscriptionId, long templateId) => Get<ResourceTemplate>(S(subscriptionId, "armTemplates/" + templateId));

        public Task<ParametersList> GetArmTemplateParameters(string subscriptionId, long templateId) => Get<ParametersList>(S(subscriptionId, "armTemplates/" + templateId + "/parameters"));

        public Task<ArmTemplateDeploymentOptions> GetArmTemplateDeploymentCreationOptions(string subscriptionId, long resourceGroupId, int subscriptionConnectionId) =>
            Get<ArmTemplateDeploymentOptions>(S(subscriptionId, "subscriptionConnections/" + subscriptionConnectionId + "/armDeploymentOptions" + Q("ResourceGroupId", resourceGroupId)));

        public Task<DeploymentInfoOut> DeployArmTemplate(string subscriptionId, int connectionId, long resourceGroupId, string azureLocation, string deploymentName, DeployResourceTemplateInput input) =>
            Post<DeploymentInfoOut>(S(subscriptionId, "armTemplates/" + input.ResourceTemplateId + "/deploy"),
                new { ConnectionId = connectionId, ResourceGroupId = resourceGroupId, Location = azureLocation, DeploymentName = deploymentName, Input = input });

        public Task<ClonedArmTemplate> CloneRepositoryArmTemplate(string subscriptionId, CloneRepoArmTemplateInput input) => Post<ClonedArmTemplate>(S(subscriptionId, "repositoryTemplates/clone"), input);

        public Task<List<string>> ListRepositoryArmTemplatesCompanies(string subscriptionId, string companyNameContains) =>
            Get<List<RepositoryArmTemplate>>(S(subscriptionId, "repositoryTemplates" + Q("like.Company", companyNameContains)))
                .ContinueWith(t => t.Result.Select(r => r.Company).Distinct().ToList());

        public Task<List<RepositoryArmTemplate>> ListRepositoryArmTemplates(string subscriptionId, string templateType, string subCategory, string company, string userId, string templateNameContains, int top) =>
            Get<List<RepositoryArmTemplate>>(S(subscriptionId, "repositoryTemplates" + Q("TemplateType", templateType, "SubCategory", subCategory,
                "Company", company, "UserId", userId, "like.Name", templateNameContains, "$top", top)));

        // Azure resource groups, resources and catalogue
        public Task<List<AzureResourceGroup>> GetAzureResourceGroups(string subscriptionId, long resourceGroupId, int subscriptionConnectionId) =>
            Get<List<AzureResourceGroup>>(S(subscriptionId, "azureResourceGroups" + Q("ResourceGroupId", resourceGroupId, "SubscriptionConnectionId", subscriptionConnectionId)));

        public Task<AzureOperationResponse> CreateAzureResourceGroup(string subscriptionId, int subscriptionConnectionId, long resourceGroupId, string name, string location) =>
            Post<AzureOperationResponse>(S(subscriptionId, "azureResourceGroups/create"),
                new { SubscriptionConnectionId = subscriptionConnectionId, ResourceGroupId = resourceGroupId, Name = name, Location = location });

        public Task<AzureOperationResponse> DeleteAzureResourceGroup(string subscriptionId, int subscriptionConnectionId, long resourceGroupId, string name) =>
            Post<AzureOperationResponse>(S(subscriptionId, "azureResourceGroups/delete"),
                new { SubscriptionConnectionId = subscriptionConnectionId, ResourceGroupId = resourceGroupId, Name = name });

        public Task<List<AzureResource>> GetAzureResources(string subscriptionId, string resourceGroupName) =>
            Get<List<AzureResource>>(S(subscriptionId, "azureResources" + Q("ResourceGroupName", resourceGroupName)));

        public Task<AzureOperationResponse> DeleteAzureResource(string subscriptionId, int subscriptionConnectionId, string resourceGroupName, string name, string type) =>
            Post<AzureOperationResponse>(S(subscriptionId, "azureResources/delete"),
                new { SubscriptionConnectionId = subscriptionConnectionId, ResourceGroupName = resourceGroupName, Name = name, Type = type });

        public Task<List<AzureLocation>> GetAzureLocations(string subscriptionId, int subscriptionConnectionId) => Get<List<AzureLocation>>(S(subscriptionId, "azureLocations"));

        public Task<List<VirtualMachineImage>> ListAzureVmImageResources(string subscriptionId, int subscriptionConnectionId, string location, string publisher, string offer, string sku) =>
            Get<List<VirtualMachineImage>>(S(subscriptionId, "azureVmImages" + Q("Location", location, "Publisher", publisher, "Offer", offer, "Sku", sku)));

        public Task<VirtualMachineImage> GetAzureVirtualMachineImage(string subscriptionId, int subscriptionConnectionId, string location, string publisher, string offer, string sku, string version) =>
            First<VirtualMachineImage>(S(subscriptionId, "azureVmImages" + Q("Location", location, "Publisher", publisher, "Offer", offer, "Sku", sku, "Version", version)));
    }
}

namespace SelbeLix.WAP.VConnect.ApiClient.Authoring
{
    public class SelbeLixAdminAuthoringClient : SelbeLixClientBase
    {
        public SelbeLixAdminAuthoringClient(Uri baseUri, string userName, string password) : base(baseUri, userName, password)
        {
        }

        public Task<LongJobInfo> ExecuteScriptAsync(ExecuteScriptInput input) => Post<LongJobInfo>("subscriptions/" + input.SubscriptionId + "/scriptJobs", input);

        public Task<LongJobStatus> GetLongJobStatusAsync(string subscriptionId, long jobId) => Post<LongJobStatus>("subscriptions/" + subscriptionId + "/scriptJobs/" + jobId + "/poll");
    }
}
