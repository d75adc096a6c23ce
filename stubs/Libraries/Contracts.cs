// Replacement for the VConnect API's data contracts: plain classes holding the members that the
// tool's files and the API client read or set.
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelbeLix.WAP.Common
{
    public class ParameterValues
    {
        public List<ParamVal> Values { get; set; } = new List<ParamVal>();
    }

    public class ParamVal
    {
        public string Name { get; set; }
        public string Type { get; set; }
        public string Value { get; set; }
    }

    public class ParameterIn
    {
        public string Name { get; set; }
        public string SectionId { get; set; }
        public string CategoryId { get; set; }
        public string DefaultValue { get; set; }
        public bool IsConfigurable { get; set; }
        public bool IsRequired { get; set; }
    }

    public class TemplateParamDef
    {
        public List<ParamSection> Sections { get; set; } = new List<ParamSection>();

        /// <summary>Every parameter of every section and category, by name.</summary>
        public Dictionary<string, ParamDefinition> GetParamsDict()
        {
            return Sections.SelectMany(s => s.Categories).SelectMany(c => c.Parameters).ToDictionary(p => p.Name);
        }
    }

    public class ParamSection
    {
        public string Title { get; set; }
        public List<ParamCategory> Categories { get; set; } = new List<ParamCategory>();
    }

    public class ParamCategory
    {
        public string CategoryName { get; set; }
        public List<ParamDefinition> Parameters { get; set; } = new List<ParamDefinition>();
    }

    public class ParamDefinition
    {
        public string Name { get; set; }
        public string Type { get; set; }
        public string Description { get; set; }
        public string DefaultValue { get; set; }
        public bool IsConfigurable { get; set; }
        public ParamValidation Validation { get; set; } = new ParamValidation();
    }

    public class ParamValidation
    {
        public bool Required { get; set; }
    }
}

namespace SelbeLix.Operations.Common
{
    public class Query
    {
        public int Take { get; set; }
    }

    public class PagedResult<T>
    {
        public List<T> items { get; set; }
    }
}

namespace SelbeLix.WAP.VConnect.DataContracts
{
    public enum ConnectionTypeEnum
    {
        VMWareVS6 = 100,
        AzureRM = 200
    }

    public class DatabaseSetting
    {
        public string ServerName { get; set; }
        public string DatabaseName { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public bool UseIntegratedSecurity { get; set; }
    }

    public class DBConfigSettingOut
    {
        public string ServerName { get; set; }
        public string DatabaseName { get; set; }
        public string UserName { get; set; }
        public AdditionalConfigSettings AdditionalSettings { get; set; }
    }

    public class AdditionalConfigSettings
    {
        public string VSpherePowerShellMachineName { get; set; }
        public int VSpherePowerShellPort { get; set; }
        public bool VSpherePowerShellIsUseSSL { get; set; }
        public string VSpherePowerShellUserName { get; set; }
        public string VSpherePowerShellPassword { get; set; }
    }

    public class AppSettingInfo
    {
        public string Value { get; set; }
    }

    public class ResourceGroupInfo
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public string Status { get; set; }
    }
}

namespace SelbeLix.WAP.VConnect.Public.Contracts
{
    using SelbeLix.WAP.VConnect.DataContracts;

    public class ConnectionDetailedInfo
    {
        public int ConnectionId { get; set; }
        public string ConnectionName { get; set; }
        public ConnectionTypeEnum ConnectionType { get; set; }
    }
}

namespace SelbeLix.WAP.VConnect.Public.Contracts.Provider
{
    using SelbeLix.WAP.VConnect.DataContracts;

    public enum ConnectionScope
    {
        Global,
        Tenant
    }

    public class AzureConnection
    {
        public string ConnectionName { get; set; }
        public ConnectionTypeEnum ConnectionType { get; set; }
        public string SubscriptionGuid { get; set; }
        public string AADApplicationId { get; set; }
        public string AADSubscriptionTenantId { get; set; }
        public string AADApplicationPassword { get; set; }
        public string DefaultLocation { get; set; }
        public string CreatedByUser { get; set; }
        public DateTime CreatedTime { get; set; }
        public DateTime LastUpdatedTime { get; set; }
        public bool IsAllowManagement { get; set; }
        public bool IsEnabledForProvisioning { get; set; }
        public bool IsEnabledForServiceRequests { get; set; }
        public ConnectionScope Scope { get; set; }
        public string ScopeId { get; set; }
    }
}

namespace SelbeLix.WAP.VConnect.DataContracts.SubscriptionConnections
{
    using SelbeLix.WAP.VConnect.DataContracts;

    public class SubscriptionConnection
    {
        public int Id { get; set; }
        public int ConnectionId { get; set; }
        public string ConnectionName { get; set; }
        public ConnectionTypeEnum ConnectionType { get; set; }
        public bool IsExclusiveToTenant { get; set; }
        public bool IsEnabledForServiceRequests { get; set; }
    }
}

namespace SelbeLix.WAP.VConnect.ApiClient.DataContracts
{
    using SelbeLix.WAP.VConnect.DataContracts;

    public class VSphereConnectionInfo
    {
        public string ConnectionName { get; set; }
        public ConnectionTypeEnum ConnectionType { get; set; }
        public string HostServerUrl { get; set; }
        public string Datacenter { get; set; }
        public string Cluster { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string CreatedByUser { get; set; }
        public bool IsAllowManagement { get; set; }
        public bool IsEnabledForProvisioning { get; set; }
        public bool IsEnabledForServiceRequests { get; set; }
        public bool IsVCenter { get; set; }
    }

    public class OperationLogInfo
    {
        public long Id { get; set; }
        public DateTime Timestamp { get; set; }
        public long? PreviousOpId { get; set; }
        public string LogLevel { get; set; }
        public string ResourceType { get; set; }
        public string ResourceId { get; set; }
        public string ResourceName { get; set; }
        public string SubscriptionId { get; set; }
        public string UserId { get; set; }
        public string ServerName { get; set; }
        public long OpTime { get; set; }
        public string OpMessage { get; set; }
        public string StackTrace { get; set; }
    }
}

namespace SelbeLix.WAP.VConnect.ApiClient.DataContracts.License
{
    public class ActivationTextOut
    {
        public string ActivationKey { get; set; }
    }

    public class ActivationInfoOut
    {
        public string Content { get; set; }
        public string ErrorMessage { get; set; }
    }
}

namespace SelbeLix.WAP.VConnect.ApiClient.DataContracts.VM
{
    using SelbeLix.WAP.Common;
    using SelbeLix.WAP.VConnect.DataContracts;

    public class VMTemplateDef
    {
        public int VMTemplateId { get; set; }
        public string Name { get; set; }
        public int ConnectionId { get; set; }
        public ConnectionTypeEnum ConnectionType { get; set; }
        public TemplateParamDef TemplateParamDefExpress { get; set; }
    }

    public class VMTemplateDefIn
    {
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public string Description { get; set; }
        public string Platform { get; set; }
        public int ConnectionId { get; set; }
        public ConnectionTypeEnum ConnectionType { get; set; }
        public bool IsEnabled { get; set; }
        public List<ParameterIn> ParametersIn { get; set; }
        public TemplateParamDef TemplateParamDef { get; set; }
    }

    public class ComputeInstance
    {
        public int Id { get; set; }
        public int CPUCores { get; set; }
        public int MemoryMB { get; set; }
    }

    public class CreateVMOptions
    {
        public List<ComputeInstance> ComputeInstances { get; set; }
        public List<VMTemplateDef> TemplateDefs { get; set; }
    }

    public class CreateVMConfigInput
    {
        public string VMName { get; set; }
        public int VMTemplateId { get; set; }
        public int ComputeInstanceId { get; set; }
        public int ConnectionId { get; set; }
        public ConnectionTypeEnum ConnectionType { get; set; }
        public string ResourceGroupName { get; set; }
        public ParameterValues TemplateParamValues { get; set; }
    }

    public class VMConfigInfo
    {
        public int Id { get; set; }
        public string CurrentState { get; set; }
        public string OperationStatus { get; set; }
    }

    public class VirtualMachineInfo
    {
        public int VMConfigDataId { get; set; }
        public string VMName { get; set; }
        public string Name { get; set; }
        public string HostName { get; set; }
        public string HostServerUrl { get; set; }
        public string Subscription_Id { get; set; }
        public string ResourceGroupName { get; set; }
        public int ConfigMemoryMB { get; set; }
        public int ConfigNumCpu { get; set; }
        public string ConfigStatusString { get; set; }
        public string RuntimePowerStateString { get; set; }
        public List<CustomCommand> CustomCommands { get; set; }
    }

    public class CustomCommand
    {
        public int CommandId { get; set; }
        public string name { get; set; }
        public string DisplayName { get; set; }
        public TemplateParamDef ParamDef { get; set; }
    }

    public class VMOperationInput
    {
        public int VMConfigId { get; set; }
        public string Operation { get; set; }
        public string VMName { get; set; }
        public string HostName { get; set; }
        public string HostServerUrl { get; set; }
        public string SubscriptionId { get; set; }
    }

    public class VMCustomCommandInput : VMOperationInput
    {
        public int CommandId { get; set; }
        public ParameterValues ParamValues { get; set; }
    }

    public class VMOperationResult
    {
        public bool IsSuccess { get; set; }
        public bool IsLongRunning { get; set; }
        public string Message { get; set; }
    }
}

namespace SelbeLix.WAP.VConnect.DataContracts.VM
{
    using SelbeLix.WAP.VConnect.ApiClient.DataContracts.VM;

    public class AdminDeployVmInput
    {
        public string SubscriptionId { get; set; }
        public CreateVMConfigInput VmConfigInput { get; set; }
        public string OperationsTemplateJson { get; set; }
    }
}

namespace SelbeLix.WAP.VConnect.ApiClient.DataContracts.Snapshots
{
    public class SnapshotInput
    {
        public int VMConfigDataId { get; set; }
        public int SnapshotId { get; set; }
        public string SnapshotName { get; set; }
        public string Description { get; set; }
    }

    public class SnapshotInfo
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public DateTime CreateTime { get; set; }
        public string ParentSnapshotName { get; set; }
    }
}

namespace SelbeLix.WAP.VConnect.DataContracts.Authoring
{
    public class ExecuteScriptInput
    {
        public string SubscriptionId { get; set; }
        public bool IsSimpleScript { get; set; }
        public string ScriptText { get; set; }
    }

    public class LongJobInfo
    {
        public long JobId { get; set; }
    }

    public class LongJobStatus
    {
        public bool IsComplete { get; set; }
        public string SuccessMessage { get; set; }
        public string ErrorMessage { get; set; }
        public string DataJson { get; set; }
    }
}

namespace SelbeLix.WAP.VConnect.DataContracts.Deployments
{
    public enum DeploymentRequestStatus
    {
        Pending,
        Approved,
        Denied,
        InProgress,
        Completed,
        Failed,
        Cancelled
    }

    public class DeploymentInfoOut
    {
        public long DeploymentId { get; set; }
        public string Name { get; set; }
        public string Status { get; set; }
        public string StatusString { get; set; }
        public string Message { get; set; }
        public string Exception { get; set; }
        public string Subscription_Id { get; set; }
        public long? DeploymentRequestId { get; set; }
        public DateTime CreatedOn { get; set; }
        public DateTime? CompletedTime { get; set; }
    }

    public class PromptInfoOut
    {
        public Guid Id { get; set; }
        public string Title { get; set; }
        public int Index { get; set; }
        public long RequestFormId { get; set; }
        public string RequestedUserId { get; set; }
        public DateTime RequestedTime { get; set; }
        public string StateString { get; set; }
        public string ParticipantRoleString { get; set; }
        public List<string> PromptChoices { get; set; }
        public string Response { get; set; }
        public string ResponseReason { get; set; }
        public string RespondedUserId { get; set; }
        public DateTime? RespondedTime { get; set; }
    }

    public class PromptResponseInput
    {
        public Guid PromptId { get; set; }
        public string Response { get; set; }
        public string ResponseReason { get; set; }
    }
}

namespace SelbeLix.WAP.VConnect.DataContracts.RequestManagement
{
    using SelbeLix.WAP.VConnect.DataContracts.Deployments;

    public class DeploymentRequestInfo
    {
        public long DeploymentRequestId { get; set; }
        public string Name { get; set; }
        public DeploymentRequestStatus Status { get; set; }
        public string ResourceGroupName { get; set; }
        public string Subscription_Id { get; set; }
        public DateTime CreatedDateTime { get; set; }
        public string RequestType { get; set; }
        public Guid RequestWorkflowInstanceId { get; set; }
        public long RequestFormId { get; set; }
        public string Message { get; set; }
        public string MessageDetails { get; set; }
    }

    public class CreateDeploymentRequestOut
    {
        public long DeploymentRequestId { get; set; }
        public long RequestFormId { get; set; }
        public Guid WorkflowInstanceId { get; set; }
    }
}

namespace SelbeLix.WAP.VConnect.DataContracts.TemplateDetails
{
    public class Parameter
    {
        public string Name { get; set; }
        public string Type { get; set; }
        public string DefaultValue { get; set; }
        public bool IsConfigurable { get; set; }
        public Dictionary<string, string> OptionValues { get; set; }
    }

    public class ParametersList : List<Parameter>
    {
    }
}

namespace SelbeLix.WAP.VConnect.DataContracts.ResourceTemplates
{
    using SelbeLix.WAP.VConnect.DataContracts.TemplateDetails;

    public enum ResourceTemplateType
    {
        AzureArmTemplate
    }

    public class ResourceTemplateImportData
    {
        public ResourceTemplateType TemplateType { get; set; }
        public string TemplateJson { get; set; }
    }

    public class ArmTemplateInput
    {
        public string Name { get; set; }
        public string TemplateJson { get; set; }
        public ParametersList TemplateParameters { get; set; }
    }

    public class ResourceTemplate : ArmTemplateInput
    {
        public long ResourceTemplateId { get; set; }
    }

    public class ArmTemplateParams
    {
        public ParametersList Parameters { get; set; }

        public ParametersList GetParametersList()
        {
            return Parameters;
        }
    }

    public class ClonedArmTemplate
    {
        public long ResourceTemplateId { get; set; }
        public ArmTemplateParams Params { get; set; }
    }

    public class RepositoryArmTemplate
    {
        public string TemplateId { get; set; }
        public string Company { get; set; }
    }
}

namespace SelbeLix.WAP.VConnect.ApiClient.DataContracts.FormRequestInput
{
    using SelbeLix.WAP.Common;

    public class DeployResourceTemplateInput
    {
        public long ResourceTemplateId { get; set; }
        public string ResourceGroupName { get; set; }
        public ParameterValues TemplateParamValues { get; set; }
    }

    public class CloneRepoArmTemplateInput
    {
        public string TemplateId { get; set; }
        public string Name { get; set; }
    }
}

namespace SelbeLix.WAP.VConnect.DataContracts.Azure
{
    using SelbeLix.WAP.VConnect.DataContracts.ResourceTemplates;

    public class AzureLocation
    {
        public string Name { get; set; }
        public string DisplayName { get; set; }
    }

    public class AzureResourceGroup
    {
        public string Name { get; set; }
        public string Status { get; set; }
        public string Location { get; set; }
        public Dictionary<string, string> Tags { get; set; }
    }

    public class AzureResource
    {
        public string Name { get; set; }
        public string Type { get; set; }
    }

    public class AzureOperationResponse
    {
        public bool IsSuccess { get; set; }
        public string ErrorMessage { get; set; }
        public string ErrorDetails { get; set; }
    }

    public class ArmTemplateDeploymentOptions
    {
        public string ConnectionName { get; set; }
        public int SubscriptionConnectionId { get; set; }
        public bool IsAllowNewResourceGroupCreation { get; set; }
        public List<AzureLocation> Locations { get; set; }
        public List<AzureResourceGroup> AzureResourceGroups { get; set; }
        public List<ResourceTemplate> TemplateInfos { get; set; }
    }
}

namespace SelbeLix.WAP.VConnect.DataContracts.DataContracts.Azure
{
    public class VirtualMachineImage
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Location { get; set; }
        public Dictionary<string, string> Tags { get; set; }
        public ImagePlan Plan { get; set; }
        public OsDiskImage OsDiskImage { get; set; }
        public List<DataDiskImage> DataDiskImages { get; set; }
    }

    public class ImagePlan
    {
        public string Name { get; set; }
        public string Publisher { get; set; }
        public string Product { get; set; }
    }

    public class OsDiskImage
    {
        public string OperatingSystem { get; set; }
    }

    public class DataDiskImage
    {
        public int Lun { get; set; }
    }
}
