/*
 * Covers the admin commands for workflow tracking records, notification templates, request
 * management connections, and workflow, form and request definitions, each test against a fresh
 * Api. The expected ids follow from that starting data: a newly added assembly workflow definition
 * is id 3, the XAML one after it is id 4, and a new form definition is id 2. One tracked workflow
 * instance holds the messages, events, bookmarks and activity records the tracking tests read.
 * Carriage returns are stripped wherever an expectation spans lines.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace VConnect.Tests
{
    public class RequestManagementTests
    {
        /// <summary>
        /// This instance is the one with tracking records. Guid.Empty is queried below to get an
        /// empty result.
        /// </summary>
        private const string Instance = "/instanceId:7c9e6679-7425-40de-944b-e07fc1f90ae7";

        [Fact]
        public void TrackingCommandsPrintTheInstancesRecords()
        {
            using (var api = new Api())
            {
                Assert.Contains("\tDetails: SMTP 451: mailbox busy, retried once", api.Admin("GetWorkflowInstanceMessages", Instance));
                // Each event prints its record number, timestamp, state and exception text.
                Assert.Contains("3 12/06/2026 09:00:03, UnhandledException, SmtpException: mailbox busy", api.Admin("GetWorkflowInstanceEvents", Instance));
                Assert.Contains("\tBookmarkName: Prompt-1", api.Admin("GetBookmarkResumptionEvents", Instance));
                Assert.Contains("CustomRecordName: PromptCreated", api.Admin("GetCustomTrackingEvents", Instance));
                Assert.Contains("\t\t FaultHandlerActivityName: RetryNotification", api.Admin("GetExtendedActivityEvents", Instance));
                // An instance with no records prints no 'Id: 1' entry.
                Assert.DoesNotContain("Id: 1", api.Admin("GetWorkflowInstanceMessages", "/instanceId:" + Guid.Empty));
            }
        }

        [Fact]
        public void ActivityEventsAreIndentedByNesting()
        {
            using (var api = new Api())
            {
                // Only activity lines contain '): '. The dashes before each name give its nesting
                // depth: SendNotification sits two levels down under ApprovalTier at one level,
                // and Sequence is at the top.
                var lines = api.Admin("GetActivityInstanceEvents", Instance).Split('\n').Select(l => l.TrimEnd('\r')).Where(l => l.Contains("): ")).ToArray();
                Assert.Equal(new[]
                {
                    " Sequence(1): Executing,", "- ApprovalTier(2): Executing,", "-- SendNotification(3): Executing,", "-- SendNotification(3): Closed,",
                    "- ApprovalTier(2): Closed,", "-- Delay(4): Executing,"
                }, lines);
                // /isShowDetails with an activity instance id prints only that activity, including
                // its serialized variables.
                string details = api.Admin("GetActivityInstanceEvents", Instance, "/isShowDetails", "/activityInstanceId:3");
                Assert.Contains("\tSerializedVariables: {\"To\":\"owner@contoso.example\"}", details);
                Assert.DoesNotContain("ApprovalTier", details);
            }
        }

        [Fact]
        public void NotificationTemplatesAreAddedReadAndDeleted()
        {
            using (var api = new Api())
            {
                // 'html' is printed back as Html.
                api.Admin("AddOrUpdateNotificationTemplate", "/name:Welcome", "/content:Hello {{User}}", "/contentType:html");
                Assert.Contains("Welcome", api.Admin("GetNotificationTemplates"));
                string template = api.Admin("GetNotificationTemplate", "/name:Welcome");
                Assert.Contains("ContentType: \tHtml", template);
                Assert.Contains("Hello {{User}}", template);
                api.Admin("DeleteNotificationTemplate", "/name:Welcome");
                Assert.DoesNotContain("Welcome", api.Admin("GetNotificationTemplates"));
            }
        }

        [Fact]
        public void RequestManagementConnectionsAreAddedUpdatedReadAndDeleted()
        {
            using (var api = new Api())
            {
                // Adding a custom or file share connection reports the connection type in its
                // success message.
                Assert.Contains("Created CustomConnection Successfully", api.Admin("AddRMSCustomConnection", "/name:Jira", "/key:url", "/value:https://jira"));
                Assert.Contains("Created FileShareConnection Successfully", api.Admin("AddFileShareConnection", "/name:Share", "/rootPath:/srv/share"));
                api.Admin("AddBasicHttpConnection", "/name:Hook", "/url:https://hook", "/userName:u", "/password:secret");
                string basic = api.Admin("GetBasicHttpConnections");
                Assert.Contains(", Hook", basic);
                // The password prints masked with asterisks, and the value given does not appear
                // anywhere in the listing.
                Assert.Contains("\t Password: ********", basic);
                Assert.DoesNotContain("secret", basic);

                const string smtp = "a3f1c2d4-0001-4000-8000-000000000001";
                // The update does not pass an SSL flag, yet the SMTP connection shows IsUseSsl
                // True afterwards.
                api.Admin("UpdateSmtpConnection", "/id:" + smtp, "/name:Relay", "/host:relay", "/port:2525", "/userName:n", "/password:p", "/from:x@y");
                Assert.Contains("\tHost: relay, Port: 2525, IsUseSsl: True", api.Admin("GetSmtpConnection", "/id:" + smtp));
                api.Admin("AddImapConnection", "/name:In", "/host:imap2", "/port:143", "/userName:u", "/password:p");
                Assert.Contains("\tHost: imap2, Port: 143", api.Admin("GetImapConnections"));
                // The command's name is echoed in its output, and the deleted id then leaves the
                // SMTP list.
                Assert.Contains("DeleteRequestManagementConnection", api.Admin("DeleteRequestManagementConnection", "/id:" + smtp));
                Assert.DoesNotContain(smtp, api.Admin("GetSmtpConnections"));
            }
        }

        [Fact]
        public void WorkflowDefinitionsAreAddedUpdatedReadAndDeleted()
        {
            using (var api = new Api())
            {
                api.Admin("AddAssemblyWorkflowDefinition", "/name:Wf", "/version:2.0", "/assemblyQualifiedActivityTypeName:A.B, C");
                // Id 3 is the assembly definition added just above.
                api.Admin("UpdateAssemblyWorkflowDefinition", "/id:3", "/name:Wf", "/version:2.1", "/assemblyQualifiedActivityTypeName:A.B2, C");
                Assert.Contains("ActivityTypeAssemblyQualifiedName: A.B2, C", api.Admin("GetAssemblyWorkflowDefinition", "/id:3"));

                string folder = Tool.TempFolder();
                string xaml = Path.Combine(folder, "wf.xaml");
                // The XAML file is checked before anything is created, so no id is used up.
                Assert.Contains("Xaml File Not Found", api.Admin("AddXamlWorkflowDefinition", "/name:X", "/version:1", "/xamlFileName:" + xaml));
                File.WriteAllText(xaml, "<Activity />");
                Assert.Contains("Created Definition Successfully. Id: 4", api.Admin("AddXamlWorkflowDefinition", "/name:X", "/version:1", "/xamlFileName:" + xaml));
                api.Admin("UpdateXamlWorkflowDefinition", "/id:4", "/name:X", "/version:2", "/xamlFileName:" + xaml);
                // Id 99 does not exist, so no success message is printed.
                Assert.DoesNotContain("Updated Definition Successfully", api.Admin("UpdateXamlWorkflowDefinition", "/id:99", "/name:X", "/version:3", "/xamlFileName:" + xaml));
                // Run in the temp folder because reading a XAML definition writes its content to a
                // Xaml-Workflow*.xaml file in the working folder. Single() requires exactly one
                // such file.
                Assert.Contains("Id: 4, X, 2", Tool.RunIn(folder, api.AdminArgs("GetXamlWorkflowDefinition", "/id:4")));
                Assert.Equal("<Activity />", File.ReadAllText(Directory.GetFiles(folder, "Xaml-Workflow*.xaml").Single()));
                api.Admin("DeleteWorkflowDefinition", "/id:4");
                string definitions = api.Admin("GetWorkflowDefinitions");
                Assert.Contains("Id: 3, Wf, 2.1", definitions);
                Assert.DoesNotContain("Id: 4", definitions);
            }
        }

        [Fact]
        public void DefaultDeploymentRequestDefinitionIsBuiltOnce()
        {
            using (var api = new Api())
            {
                // The same arguments are used twice to show that the second call builds nothing
                // new.
                string[] args = { "AddDefaultDeploymentRequestDefinition", "/workflowName:DeploymentApproval", "/version:1.0", "/activityTypeAssemblyQualifiedName:X, Y" };
                api.Admin(args);
                string definitions = api.Admin("GetRequestDefinitions");
                // The built request definition is id 2, linking form template 2 and workflow
                // definition 1. Its id is also stored as an app setting under
                // RequestManagementSettings.
                Assert.Contains("Id: 2, Name: Deployment Approval Request, Description: Deployment Request with Two Tier Approvals\n\tRequestFormTemplateId: 2\n\tWorkflowDefinitionId: 1", definitions.Replace("\r", ""));
                Assert.Contains("= 2", api.Admin("GetAppSetting", "/group:RequestManagementSettings", "/key:DeploymentRequestApproval.DefaultRequestDefinitionId"));
                api.Admin(args);
                // After the second call the listing is unchanged and no id 3 appears among forms
                // or workflow definitions.
                Assert.Equal(definitions, api.Admin("GetRequestDefinitions"));
                Assert.DoesNotContain("Id: 3", api.Admin("GetRequestFormDefinitions"));
                Assert.DoesNotContain("Id: 3", api.Admin("GetWorkflowDefinitions"));
            }
        }

        [Fact]
        public void FormAndRequestDefinitionsAreAddedUpdatedReadAndDeleted()
        {
            using (var api = new Api())
            {
                api.Admin("AddRequestFormDefinition", "/name:Form3");
                // Id 2 is the form definition added just above.
                api.Admin("UpdateRequestFormDefinition", "/id:2", "/name:Form3b");
                Assert.Contains("Id: 2, Form3b", api.Admin("GetRequestFormDefinition", "/id:2"));
                api.Admin("AddRequestDefinition", "/name:Req", "/requestFormTemplateId:2", "/workflowDefinitionId:1");
                // The update points the request definition at workflow definition 2 and adds a
                // description.
                api.Admin("UpdateRequestDefinition", "/id:2", "/name:Req2", "/requestFormTemplateId:2", "/workflowDefinitionId:2", "/description:Second");
                Assert.Contains("Id: 2, Name: Req2, Description: Second\n\tRequestFormTemplateId: 2\n\tWorkflowDefinitionId: 2", api.Admin("GetRequestDefinition", "/id:2").Replace("\r", ""));
                // The request definition, which refers to form 2, is deleted before that form.
                api.Admin("DeleteRequestDefinition", "/id:2");
                api.Admin("DeleteRequestFormDefinition", "/id:2");
                Assert.DoesNotContain("Req2", api.Admin("GetRequestDefinitions"));
                Assert.DoesNotContain("Form3b", api.Admin("GetRequestFormDefinitions"));
            }
        }
    }
}
