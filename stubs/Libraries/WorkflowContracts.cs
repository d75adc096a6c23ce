// Replacement for the request-management (workflow) data contracts: plain classes holding the
// members that the tool's files and the API client read or set.
using System;
using System.Collections.Generic;

namespace Trisul.Workflows.Contracts
{
    public class WorkflowDefinition
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public string Version { get; set; }
    }

    public class AssemblyWorkflowDefinition : WorkflowDefinition
    {
        public string ActivityTypeAssemblyQualifiedName { get; set; }
    }

    public class XamlWorkflowDefinition : WorkflowDefinition
    {
        public string Xaml { get; set; }
        public string LocalAssemblyPath { get; set; }
    }
}

namespace Trisul.Workflows.Contracts.Models.Templates
{
    public enum TemplateContentType
    {
        Text,
        Html
    }

    public class NotificationTemplateInfo
    {
        public string Name { get; set; }
        public string Content { get; set; }
        public TemplateContentType ContentType { get; set; }
    }
}

namespace Trisul.Workflows.Contracts.Models.Connections
{
    public enum ConnectionType
    {
        Custom,
        BasicHttp,
        FileShare,
        Smtp,
        Imap
    }

    public class Connection
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public ConnectionType Type { get; set; }
        public bool IsEncrypted { get; set; }
        public string CustomConnectionType { get; set; }
        public string CustomPropertiesString { get; set; }
    }

    public class BasicHttpConnection : Connection
    {
        public BasicHttpConnection()
        {
            Type = ConnectionType.BasicHttp;
        }

        public string Url { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public bool IsSkipServerCertValidation { get; set; }
    }

    public class FileShareConnection : Connection
    {
        public FileShareConnection()
        {
            Type = ConnectionType.FileShare;
        }

        public string RootPath { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string Domain { get; set; }
        public bool IsImpersonateUser { get; set; }
    }

    public class SmtpConnection : Connection
    {
        public SmtpConnection()
        {
            Type = ConnectionType.Smtp;
        }

        public string SmtpHost { get; set; }
        public int SmtpPort { get; set; }
        public string SmtpUserId { get; set; }
        public string SmtpUserPassword { get; set; }
        public bool IsUseSsl { get; set; }
        public string From { get; set; }
        public string To { get; set; }
        public string Cc { get; set; }
        public string Bcc { get; set; }
        public string TestDropPath { get; set; }
    }

    public class ImapConnection : Connection
    {
        public ImapConnection()
        {
            Type = ConnectionType.Imap;
        }

        public string Host { get; set; }
        public int Port { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public bool IsUseSsl { get; set; }
    }
}

namespace Trisul.Workflows.Contracts.Models.RequestForm
{
    public class RequestFormDefinition
    {
        public long Id { get; set; }
        public string Name { get; set; }
    }

    public class RequestForm
    {
        public long Id { get; set; }
        public string Title { get; set; }
        public string FormState { get; set; }
        public string FormStateMessages { get; set; }
        public string SubmittedByUserId { get; set; }
        public long RequestDefinitionId { get; set; }
        public DateTime SubmittedDate { get; set; }
        public string RequestStatus { get; set; }
        public string RequestStatusMessages { get; set; }
        public List<RequestFormField> Fields { get; set; }
        public List<RequestFormAttachment> Attachments { get; set; }
    }

    public class RequestFormField
    {
        public string Name { get; set; }
        public string DataType { get; set; }
        public string Data { get; set; }
    }

    public class RequestFormAttachment
    {
        public long AttachmentId { get; set; }
        public string Name { get; set; }
        public string AttachmentCategory { get; set; }
        public string AttachmentFileType { get; set; }
        public string Url { get; set; }
    }
}

namespace Trisul.Workflows.Contracts.Models.RequestManagement
{
    public enum ParticipantRoles
    {
        Approver,
        Reviewer
    }

    public enum UserType
    {
        User,
        Group
    }

    public class RequestDefinition
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public long RequestFormTemplateId { get; set; }
        public long WorkflowDefinitionId { get; set; }
    }

    public class User
    {
        public string UserId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string EmailId { get; set; }
        public string Title { get; set; }
        public string BusinessUnit { get; set; }
        public string Department { get; set; }
        public string Company { get; set; }
        public string CountryCode { get; set; }
        public string ManagerUserId { get; set; }
        public string Source { get; set; }
        public string SourceId { get; set; }
        public string SourceUserId { get; set; }
        public Dictionary<string, string> AdditionalProperties { get; set; }
    }

    public class ApprovalParticipant
    {
        public long Id { get; set; }
        public string TierName { get; set; }
        public string UserId { get; set; }
        public ParticipantRoles ParticipantRole { get; set; }
        public UserType Type { get; set; }
    }
}

namespace Trisul.Workflows.Contracts.Models.Tracking
{
    public class WorkflowInstanceMessage
    {
        public long Id { get; set; }
        public DateTime Timestamp { get; set; }
        public string Category { get; set; }
        public string EventName { get; set; }
        public string Source { get; set; }
        public string SourceId { get; set; }
        public string Message { get; set; }
        public string Details { get; set; }
    }

    public class WorkflowInstanceEvent
    {
        public long Id { get; set; }
        public DateTime TimeCreated { get; set; }
        public string State { get; set; }
        public string Reason { get; set; }
        public string ExceptionDetails { get; set; }
    }

    public class ActivityRecord
    {
        public long RecordNumber { get; set; }
        public DateTime TimeCreated { get; set; }
        public string ActivityName { get; set; }
        public string ActivityId { get; set; }
        public string ActivityInstanceId { get; set; }
        public string ActivityType { get; set; }
    }

    public class ActivityInstanceEvent : ActivityRecord
    {
        public string ActivityRecordType { get; set; }
        public string State { get; set; }
        public string SerializedArguments { get; set; }
        public string SerializedVariables { get; set; }
    }

    public class CustomTrackingEvent : ActivityRecord
    {
        public string CustomRecordName { get; set; }
        public string SerializedData { get; set; }
    }

    public class ExtendedActivityEvent : ActivityRecord
    {
        public string ChildActivityName { get; set; }
        public string ChildActivityId { get; set; }
        public string ChildActivityInstanceId { get; set; }
        public string ChildActivityType { get; set; }
        public string FaultDetails { get; set; }
        public string FaultHandlerActivityId { get; set; }
        public string FaultHandlerActivityInstanceId { get; set; }
        public string FaultHandlerActivityName { get; set; }
        public string FaultHandlerActivityType { get; set; }
    }

    public class BookmarkResumptionEvent
    {
        public long RecordNumber { get; set; }
        public DateTime TimeCreated { get; set; }
        public string OwnerActivityName { get; set; }
        public string OwnerActivityId { get; set; }
        public string OwnerActivityInstanceId { get; set; }
        public string OwnerActivityType { get; set; }
        public string BookmarkName { get; set; }
        public string BookmarkScope { get; set; }
    }
}
