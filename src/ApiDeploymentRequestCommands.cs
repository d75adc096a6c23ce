/*
 * Exposes administrative commands that each get a fresh admin client from GetAdminClient, call one
 * or more of its task-returning methods, block on them with Result or Wait, and print the outcome
 * through Writer. The commands cover these areas: workflow instance tracking dumps, notification
 * templates, request-management connections, workflow, request-form and request definitions,
 * deployment requests and their user prompts, users, and approval tiers. No command keeps state in
 * this class between calls, so each can run on its own in any order. Multi-step flows chain client
 * calls in sequence, as in AddDefaultDeploymentRequestDefinition and the CSV user import. Because
 * the tasks are awaited synchronously, a failed service call surfaces as an AggregateException
 * from Result or Wait and ends the command.
 */
#region Using Directives

using SelbeLix.Common.CommandLineParser;
using SelbeLix.Operations.Common;
using SelbeLix.WAP.VConnect.ApiClient;
using SelbeLix.WAP.VConnect.DataContracts;
using SelbeLix.WAP.VConnect.DataContracts.Deployments;
using SelbeLix.WAP.VConnect.DataContracts.RequestManagement;
using SelbeLix.WAP.VConnect.DataContracts.ResourceTemplates;
using Microsoft.VisualBasic.FileIO;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using Trisul.Workflows.Contracts;
using Trisul.Workflows.Contracts.Models.RequestForm;
using Trisul.Workflows.Contracts.Models.RequestManagement;
using Trisul.Workflows.Contracts.Models.Templates;
using Trisul.Workflows.Contracts.Models.Tracking;
using Trisul.Workflows.Contracts.Models.Connections;
using System.IO;

#endregion using directives

namespace VConnect
{
    /// <summary>
    /// Every public command carries the CommandLine attribute with one of two Group values, "Admin
    /// Request Management" or "VConnect Admin Deployment Requests"; MapRMSCustomConnection is the
    /// only public method without it.
    /// </summary>
    public class ApiDeploymentRequestCommands : ApiCommandsBase
    {
        #region Request Management API Test Methods

        #region Request Instance Tracking Methods

        /// <summary>
        /// Prints every tracking message for one workflow instance as a block: ids and timestamp,
        /// event and source, the message in green, optional details in yellow, then a dashed
        /// separator. An empty result prints only the header line.
        /// </summary>
        [CommandLine(Group = "Admin Request Management")]
        public void GetWorkflowInstanceMessages(Guid instanceId)
        {
            Writer.WriteLine("GetWorkflowInstanceMessages\r\n");

            // Result blocks until the service answers; a failed call throws an AggregateException
            // here, before anything but the header has been printed.
            var messages = GetAdminClient().GetWorkflowInstanceMessages(instanceId).Result;

            foreach (var message in messages)
            {
                Writer.WriteLine(string.Format("Id: {0}, Category: {1}, Timestamp: {2}", message.Id, message.Category, message.Timestamp));
                Writer.WriteLine(string.Format("Event: {0}, Source: {1}, SourceId: {2}", message.EventName, message.Source, message.SourceId));
                // Colour is set on Console itself, not on Writer, and reset straight after the
                // write, so only the message line is coloured and later output keeps the default
                // colour.
                Console.ForegroundColor = ConsoleColor.Green;
                Writer.WriteLine(string.Format("\r\n\tMessage: {0}", message.Message));
                Console.ResetColor();
                // Details are printed only when non-empty, so messages without them get no blank
                // "Details" entry.
                if (!string.IsNullOrEmpty(message.Details))
                {
                    Console.ForegroundColor = ConsoleColor.Yellow;
                    Writer.WriteLine(string.Format("\r\n\tDetails: {0}", message.Details));
                    Console.ResetColor();
                }
                Writer.WriteLine("----------------------------------------------\r\n");
            }
        }

        /// <summary>
        /// Prints the lifecycle events of one workflow instance, one entry per event, with
        /// failure-like states in red and all others in green, followed by any reason and exception
        /// details in yellow.
        /// </summary>
        [CommandLine(Group = "Admin Request Management")]
        public void GetWorkflowInstanceEvents(Guid instanceId)
        {
            Writer.WriteLine("\r\n*********************************************************************************");
            Console.ForegroundColor = ConsoleColor.White;
            Writer.WriteLine(string.Format("Workflow Instance Events for Instance Id: {0}\r\n", instanceId));
            Console.ResetColor();
            Writer.WriteLine("*********************************************************************************");
            // The events are printed in the order the service returns them; no sorting is done
            // here.
            var events = GetAdminClient().GetWorkflowInstanceEvents(instanceId).Result;

            foreach (var e in events)
            {
                // Write, not WriteLine, keeps the id, timestamp and state on one line so the
                // reason can be appended after a comma.
                Writer.Write(string.Format("{0} {1},", e.Id, e.TimeCreated));

                // A state is shown in red when it contains any of the four words as an ordinal,
                // case-sensitive substring; for example "Faulted" matches "Fault" and
                // "UnhandledException" matches "Exception", while "Completed" or "Idle" fall to
                // the green branch. State must be non-null for Contains to run.
                if (e.State.Contains("Exception") || e.State.Contains("Terminated") || e.State.Contains("Fault") || e.State.Contains("Error"))
                {
                    Console.ForegroundColor = ConsoleColor.Red;
                    Writer.Write(string.Format(" {0}", e.State));
                    Console.ResetColor();
                }
                else
                {
                    Console.ForegroundColor = ConsoleColor.Green;
                    Writer.Write(string.Format(" {0}", e.State));
                    Console.ResetColor();
                }

                // The reason is written with WriteLine, so it ends the state line; when both
                // reason and exception details exist, the details start on the next line with a
                // leading comma.
                if (!string.IsNullOrEmpty(e.Reason))
                {
                    Console.ForegroundColor = ConsoleColor.Yellow;
                    Writer.WriteLine(string.Format(", {0}", e.Reason));
                    Console.ResetColor();
                }

                if (!string.IsNullOrEmpty(e.ExceptionDetails))
                {
                    Console.ForegroundColor = ConsoleColor.Yellow;
                    Writer.WriteLine(string.Format(", {0}", e.ExceptionDetails));
                    Console.ResetColor();
                }

                // Writing "\r\n" through WriteLine adds two line breaks, which leaves a blank line
                // between events whether or not a reason was printed.
                Writer.WriteLine("\r\n");
            }

            Writer.WriteLine("----------------------------------------------\r\n");
        }

        /// <summary>
        /// Prints activity events for one workflow instance in two passes: a one-line summary per
        /// event with a dash prefix that loosely tracks nesting, then, when isShowDetails is true,
        /// a full block per event. A positive activityInstanceId limits both passes to that one
        /// activity instance.
        /// </summary>
        [CommandLine(Group = "Admin Request Management")]
        public void GetActivityInstanceEvents(Guid instanceId, bool isShowDetails = false, int activityInstanceId = 0)
        {
            Writer.WriteLine("GetActivityInstanceEvents\r\n");
            // The same fetched list is walked by both passes, so the service is called only once
            // per command.
            var events = GetAdminClient().GetActivityInstanceEvents(instanceId).Result;

            // Maps each activity instance id to the dash prefix it got when first seen, so later
            // events of the same instance reuse that prefix and line up with its earlier events.
            Dictionary<int, string> ids = new Dictionary<int, string>();

            // Holds the last newly seen id; starting at 1 means an activity instance with id 1
            // gets no dash.
            int previous = 1;

            // Carries the current dash prefix from one event to the next; it is only shortened by
            // one dash at a time.
            string idsOut = "";
            foreach (var e in events)
            {
                // ActivityInstanceId comes as a string and must parse as an int; a non-numeric
                // value throws FormatException and stops the listing part-way.
                int id = int.Parse(e.ActivityInstanceId);

                // Zero or a negative filter shows every event; otherwise only events of the
                // matching instance pass. Because the others are skipped before the prefix logic,
                // a filtered instance with id above 1 always gets a single dash.
                if (activityInstanceId > 0 && activityInstanceId != id)
                    continue;

                // A repeated id restores its stored prefix but leaves previous unchanged, so the
                // next new id is compared with the last new id, not with this one.
                if (ids.ContainsKey(id))
                {
                    idsOut = ids[id];
                }
                else
                {

                    // A new id above the last new one adds a dash. Trace for ids 1, 2, 3, 2, 4: 1
                    // gets "" (not above 1), 2 gets "-", 3 gets "--", the repeated 2 reuses "-",
                    // and 4 is compared with 3, so it gets "--" by appending to the restored "-".
                    if (id > previous)
                    {
                        idsOut += "-";
                        previous = id;
                    }
                    else
                    {
                        // A new id not above the last new one steps back one level by removing the
                        // first character, which is always a dash since the prefix holds nothing
                        // else; an empty prefix stays empty.
                        if (idsOut.Contains("-"))
                        {
                            idsOut = idsOut.Remove(0, 1);
                        }
                        previous = id;
                    }
                    // Each id is stored once, on first sight, so Add never sees a duplicate key.
                    ids.Add(id, idsOut);
                }

                // Activity types containing any of the three listed substrings get a yellow name
                // and green state; all other types print without colour.
                if (e.ActivityType.Contains("SelbeLix") || e.ActivityType.Contains("Trisul") || e.ActivityType.Contains("Hybr"))
                {
                    Console.ForegroundColor = ConsoleColor.Yellow;
                    Writer.Write(string.Format("{0} {1}({2}): ", idsOut, e.ActivityName, e.ActivityInstanceId));
                    Console.ResetColor();
                    Console.ForegroundColor = ConsoleColor.Green;
                    Writer.WriteLine(string.Format("{0},", e.State));
                    Console.ResetColor();
                }
                else
                {
                    Writer.Write(string.Format("{0} {1}({2}): ", idsOut, e.ActivityName, e.ActivityInstanceId));
                    Writer.WriteLine(string.Format("{0},", e.State));
                    Console.ResetColor();
                }
            }

            // The detail pass repeats the id filter and the int parsing of the first pass, so both
            // passes show the same set of events.
            if (isShowDetails)
            {
                foreach (var e in events)
                {
                    int id = int.Parse(e.ActivityInstanceId);

                    if (activityInstanceId > 0 && activityInstanceId != id)
                        continue;

                    Writer.WriteLine(string.Format("ActivityName: {0}, Timestamp: {1}", e.ActivityName, e.TimeCreated));
                    Writer.WriteLine(string.Format("RecordNumber: {0}, Activity Id: {1}, ActivityInstanceId: {2}", e.RecordNumber, e.ActivityId, e.ActivityInstanceId));
                    Writer.WriteLine(string.Format("ActivityInstanceId: {0}, ActivityType: {1}, ActivityRecordType: {2}", e.ActivityInstanceId, e.ActivityType, e.ActivityRecordType));

                    Console.ForegroundColor = ConsoleColor.Green;
                    Writer.WriteLine(string.Format("\r\n\tState: {0}", e.State));
                    Console.ResetColor();

                    // Serialized arguments and variables are printed as received, in yellow, and
                    // only when present.
                    if (!string.IsNullOrEmpty(e.SerializedArguments))
                    {
                        Console.ForegroundColor = ConsoleColor.Yellow;
                        Writer.WriteLine(string.Format("\r\n\tSerializedArguments: {0}", e.SerializedArguments));
                        Console.ResetColor();
                    }

                    if (!string.IsNullOrEmpty(e.SerializedVariables))
                    {
                        Console.ForegroundColor = ConsoleColor.Yellow;
                        Writer.WriteLine(string.Format("\r\n\tSerializedVariables: {0}", e.SerializedVariables));
                        Console.ResetColor();
                    }

                    Writer.WriteLine("----------------------------------------------\r\n");
                }
            }
        }

        /// <summary>
        /// Prints each bookmark resumption event of the workflow instance: owner activity, record
        /// number, ids and type, then the bookmark name and scope in green.
        /// </summary>
        [CommandLine(Group = "Admin Request Management")]
        public void GetBookmarkResumptionEvents(Guid instanceId)
        {
            Writer.WriteLine("GetBookmarkResumptionEvents\r\n");
            var events = GetAdminClient().GetBookmarkResumptionEvents(instanceId).Result;

            foreach (var e in events)
            {
                Writer.WriteLine(string.Format("OwnerActivityName: {0}, Timestamp: {1}", e.OwnerActivityName, e.TimeCreated));
                Writer.WriteLine(string.Format("RecordNumber: {0}, OwnerActivityId Id: {1}, OwnerActivityInstanceId: {2}", e.RecordNumber, e.OwnerActivityId, e.OwnerActivityInstanceId));
                Writer.WriteLine(string.Format("ActivityType: {0}", e.OwnerActivityType));

                Console.ForegroundColor = ConsoleColor.Green;
                Writer.WriteLine(string.Format("\r\n\tBookmarkName: {0}", e.BookmarkName));
                Writer.WriteLine(string.Format("\r\n\tBookmarkScope: {0}", e.BookmarkScope));
                Console.ResetColor();

                Writer.WriteLine("----------------------------------------------\r\n");
            }
        }

        /// <summary>
        /// Prints each custom tracking record of the workflow instance, including its record name,
        /// and its serialized data in yellow when present.
        /// </summary>
        [CommandLine(Group = "Admin Request Management")]
        public void GetCustomTrackingEvents(Guid instanceId)
        {
            Writer.WriteLine("GetCustomTrackingEvents\r\n");
            var events = GetAdminClient().GetCustomTrackingEvents(instanceId).Result;

            foreach (var e in events)
            {
                Writer.WriteLine(string.Format("ActivityName: {0}, Timestamp: {1}", e.ActivityName, e.TimeCreated));
                Writer.WriteLine(string.Format("RecordNumber: {0}, Activity Id: {1}, ActivityInstanceId: {2}", e.RecordNumber, e.ActivityId, e.ActivityInstanceId));
                Writer.WriteLine(string.Format("ActivityInstanceId: {0}, ActivityType: {1}, CustomRecordName: {2}", e.ActivityInstanceId, e.ActivityType, e.CustomRecordName));

                if (!string.IsNullOrEmpty(e.SerializedData))
                {
                    Console.ForegroundColor = ConsoleColor.Yellow;
                    Writer.WriteLine(string.Format("\r\n\tSerializedData: {0}", e.SerializedData));
                    Console.ResetColor();
                }

                Writer.WriteLine("----------------------------------------------\r\n");
            }
        }

        /// <summary>
        /// Prints extended activity events, each pairing an activity with a child activity and,
        /// when present, fault details in red and fault handler data in yellow.
        /// </summary>
        [CommandLine(Group = "Admin Request Management")]
        public void GetExtendedActivityEvents(Guid instanceId)
        {
            Writer.WriteLine("GetExtendedActivityEvents\r\n");
            var events = GetAdminClient().GetExtendedActivityEvents(instanceId).Result;

            foreach (var e in events)
            {
                Writer.WriteLine(string.Format("ActivityName: {0}, Timestamp: {1}", e.ActivityName, e.TimeCreated));
                Writer.WriteLine(string.Format("RecordNumber: {0}, Activity Id: {1}, ActivityInstanceId: {2}", e.RecordNumber, e.ActivityId, e.ActivityInstanceId));
                Writer.WriteLine(string.Format("ActivityInstanceId: {0}, ActivityType: {1}", e.ActivityInstanceId, e.ActivityType));

                Writer.WriteLine(string.Format("\r\n\tChild Activity Name: {0}", e.ChildActivityName));
                Writer.WriteLine(string.Format("\tChild Activity Id: {0}, ChildActivityInstanceId: {1}", e.ChildActivityId, e.ChildActivityInstanceId));
                Writer.WriteLine(string.Format("\tActivityType: {0}", e.ChildActivityType));

                // Fault details get an extra blank line after them to set them off from the
                // handler lines.
                if (!string.IsNullOrEmpty(e.FaultDetails))
                {
                    Console.ForegroundColor = ConsoleColor.Red;
                    Writer.WriteLine(string.Format("\r\n\tFaultDetails: {0}", e.FaultDetails));
                    Writer.WriteLine("");
                    Console.ResetColor();
                }

                // All four fault handler fields are printed together, but only when the handler
                // activity id is non-empty; the other three are never checked on their own.
                if (!string.IsNullOrEmpty(e.FaultHandlerActivityId))
                {
                    Console.ForegroundColor = ConsoleColor.Yellow;
                    Writer.WriteLine(string.Format("\t\t FaultHandlerActivityId: {0}", e.FaultHandlerActivityId));
                    Writer.WriteLine(string.Format("\t\t FaultHandlerActivityInstanceId: {0}", e.FaultHandlerActivityInstanceId));
                    Writer.WriteLine(string.Format("\t\t FaultHandlerActivityName: {0}", e.FaultHandlerActivityName));
                    Writer.WriteLine(string.Format("\t\t FaultHandlerActivityType: {0}", e.FaultHandlerActivityType));
                    Console.ResetColor();
                }

                Writer.WriteLine("----------------------------------------------\r\n");
            }
        }

        #endregion Request Instance Tracking Methods

        #region Notification Template(s) Commands
        
        /// <summary>
        /// Lists the names of all notification templates, one per line, ending with a separator.
        /// </summary>
        [CommandLine(Group = "Admin Request Management")]
        public void GetNotificationTemplates()
        {
            Writer.WriteLine("GetNotificationTemplates");
            var names = GetAdminClient().GetNotificationTemplates().Result;
            foreach (var name in names)
            {
                Writer.WriteLine(name);
            }
            Writer.WriteLine("----------------------");
        }

        /// <summary>
        /// Fetches one notification template by name and prints its name, content type and raw
        /// content between separators.
        /// </summary>
        [CommandLine(Group = "Admin Request Management")]
        public void GetNotificationTemplate(string name)
        {
            Writer.WriteLine("GetNotificationTemplate");
            var template = GetAdminClient().GetNotificationTemplate(name).Result;
            Writer.WriteLine(string.Format("Name: \t{0}", template.Name));
            Writer.WriteLine(string.Format("ContentType: \t{0}", template.ContentType));
            Writer.WriteLine("----------------------");
            Writer.WriteLine("\tContent: ");
            Writer.WriteLine("----------------------");
            Writer.WriteLine(string.Format("{0}", template.Content));
            Writer.WriteLine("----------------------");
        }

        /// <summary>
        /// Deletes the named notification template and waits for the call to finish; no
        /// confirmation text other than the separator is printed.
        /// </summary>
        [CommandLine(Group = "Admin Request Management")]
        public void DeleteNotificationTemplate(string name)
        {
            Writer.WriteLine("DeleteNotificationTemplate");

            GetAdminClient().DeleteNotificationTemplate(name).Wait();

            Writer.WriteLine("----------------------");
        }

        /// <summary>
        /// Builds a template from the arguments and sends it through
        /// AddOrUpdateNotificationTemplate. The content is passed as the literal command-line
        /// string, not read from a file.
        /// </summary>
        [CommandLine(Group = "Admin Request Management")]
        public void AddOrUpdateNotificationTemplate(string name, string content, TemplateContentType contentType)
        {
            Writer.WriteLine("AddOrUpdateNotificationTemplate");
            var template = new NotificationTemplateInfo()
            {
                Name = name,
                Content = content,
                ContentType = contentType
            };

            GetAdminClient().AddOrUpdateNotificationTemplate(template).Wait();
            Writer.WriteLine("Created Notitication Template");
        }

        #endregion Notification Template(s) Commands

        #region RMS Connection Commands

        /// <summary>
        /// Creates a custom connection with a single key/value property and prints the id and name
        /// the service returns.
        /// </summary>
        [CommandLine(Group = "Admin Request Management")]
        public void AddRMSCustomConnection(string name, string key, string value)
        {
            Writer.WriteLine("AddCustomConnection");
            var adminClient = GetAdminClient();         

            // No id is passed, so the mapper leaves Id at its default and the connection goes out
            // without one.
            Connection connection = MapRMSCustomConnection(name,key,value);

            var addedConnection =  adminClient.AddOrUpdateRMSCustomConnection(connection).Result;

            Writer.WriteLine(string.Format("Created CustomConnection Successfully. Id: {0}, Name: {1}", addedConnection.Id, addedConnection.Name));
        }

        /// <summary>
        /// Same as AddRMSCustomConnection except that the given id is set on the connection before
        /// the same AddOrUpdateRMSCustomConnection call.
        /// </summary>
        [CommandLine(Group = "Admin Request Management")]
        public void UpdateRMSCustomConnection(Guid id, string name, string key, string value)
        {
            Writer.WriteLine("UpdateCustomConnection");
            var adminClient = GetAdminClient();
            Connection connection = MapRMSCustomConnection(name, key, value, id);
            Connection updatedConnection = adminClient.AddOrUpdateRMSCustomConnection(connection).Result;
            
            Writer.WriteLine(string.Format("Updated Custom Connection Successfully. Id: {0}, Name: {1}", updatedConnection.Id, updatedConnection.Name));
        }

        /// <summary>
        /// Builds an unencrypted custom-type connection whose properties are one key/value pair
        /// serialized as a JSON object. Used by both the add and the update command.
        /// </summary>
        public Connection MapRMSCustomConnection(string name, string key, string value, Guid id = default(Guid))
        {
            var connection = new Connection()
            {
                Name = name,
                Type = ConnectionType.Custom,
                IsEncrypted = false,
                CustomConnectionType = ConnectionType.Custom.ToString(),
            };

            // Guid.Empty, the default, means no id: Id is then left as the Connection type
            // initialises it.
            if (id != Guid.Empty)
            {
                connection.Id = id;
            }

            // A null key makes the Dictionary initializer throw ArgumentNullException before
            // anything is sent.
            var customProperties = new Dictionary<string, string> { { key, value } };

            // For key "host" and value "srv01" the JSON string is {"host":"srv01"}; only one pair
            // can be given per call, so a later update replaces the whole property set with the
            // new pair.
            connection.CustomPropertiesString = JsonConvert.SerializeObject(customProperties);

            return connection;
        }

        #endregion RMS Connection Commands

        #region Connection Commands

        /// <summary>
        /// Creates a basic HTTP connection from the arguments and prints the id and name the
        /// service returns.
        /// </summary>
        [CommandLine(Group = "Admin Request Management")]
        public void AddBasicHttpConnection(string name, string url, string userName, string password, bool isSkilCertificateValidation = true)
        {
            Writer.WriteLine("AddBasicHttpConnection");

            var connection = new BasicHttpConnection()
            {
                Name = name,
                Url =  url,
                UserName = userName,
                Password = password,
                IsSkipServerCertValidation = isSkilCertificateValidation,
            };
            
            var added = GetAdminClient().AddOrUpdateBasicHttpConnection(connection).Result;

            Writer.WriteLine(string.Format("Created BasicHttpConnection Successfully. Id: {0}, Name: {1}", added.Id, added.Name));
        }

        /// <summary>
        /// Sends a basic HTTP connection with the given id through the same
        /// AddOrUpdateBasicHttpConnection call as the add command; every field, including the
        /// password, is taken from the arguments.
        /// </summary>
        [CommandLine(Group = "Admin Request Management")]
        public void UpdateBasicHttpConnection(Guid id, string name, string url, string userName, string password, bool isSkilCertificateValidation = true)
        {
            Writer.WriteLine("UpdateBasicHttpConnection");

            var connection = new BasicHttpConnection()
            {
                Id = id,
                Name = name,
                Url = url,
                UserName = userName,
                Password = password,
                IsSkipServerCertValidation = isSkilCertificateValidation,
            };
            
            var updated = GetAdminClient().AddOrUpdateBasicHttpConnection(connection).Result;

            Writer.WriteLine(string.Format("Updated BasicHttpConnection Successfully. Id: {0}, Name: {1}", updated.Id, updated.Name));
        }

        /// <summary>
        /// Creates a file share connection; the credentials and domain are optional and go out as
        /// null when omitted, and impersonation is off by default.
        /// </summary>
        [CommandLine(Group = "Admin Request Management")]
        public void AddFileShareConnection(string name, string rootPath, string userName = null, string password = null, string domain = null, bool isImpersonateUser = false)
        {
            Writer.WriteLine("AddFileshareConnection");

            var connection = new FileShareConnection()
            {
                Name = name,
                RootPath = rootPath,
                UserName = userName,
                Password = password,
                Domain = domain,
                IsImpersonateUser = isImpersonateUser,                
            };
            
            var added = GetAdminClient().AddOrUpdateFileShareConnection(connection).Result;

            Writer.WriteLine(string.Format("Created FileShareConnection Successfully. Id: {0}, Name: {1}", added.Id, added.Name));
        }

        /// <summary>
        /// Sends a file share connection with the given id through AddOrUpdateFileShareConnection;
        /// omitted optional arguments are sent as null.
        /// </summary>
        [CommandLine(Group = "Admin Request Management")]
        public void UpdateFileShareConnection(Guid id, string name, string rootPath, string userName = null, string password = null, string domain = null, bool isImpersonateUser = false)
        {
            Writer.WriteLine("UpdateFileshareConnection");

            var connection = new FileShareConnection()
            {
                Id = id,
                Name = name,
                RootPath = rootPath,
                UserName = userName,
                Password = password,
                Domain = domain,
                IsImpersonateUser = isImpersonateUser,
            };
            
            var updated = GetAdminClient().AddOrUpdateFileShareConnection(connection).Result;

            Writer.WriteLine(string.Format("Updated FileShareConnection Successfully. Id: {0}, Name: {1}", updated.Id, updated.Name));
        }

        /// <summary>
        /// Creates an SMTP connection; SSL is on by default and the To, Cc and Bcc addresses are
        /// optional and stay null when not given.
        /// </summary>
        [CommandLine(Group = "Admin Request Management")]
        public void AddSmtpConnection(string name, string host, int port, string userName, string password,
            string from, bool isUseSsl = true, string to = null, string cc = null, string bcc = null)
        {
            Writer.WriteLine("AddSmtpConnection");

            var connection = new SmtpConnection()
            {
                Name = name,
                SmtpHost = host,
                SmtpPort = port,
                SmtpUserId = userName,
                SmtpUserPassword = password,
                From = from,
                IsUseSsl = isUseSsl,
                To = to,
                Cc = cc,
                Bcc = bcc
            };

            var added = GetAdminClient().AddOrUpdateSmtpConnection(connection).Result;

            Writer.WriteLine(string.Format("Created SmtpConnection Successfully. Id: {0}, Name: {1}", added.Id, added.Name));
        }

        /// <summary>
        /// Sends an SMTP connection with the given id through the same AddOrUpdateSmtpConnection
        /// call as the add command, with all fields taken from the arguments.
        /// </summary>
        [CommandLine(Group = "Admin Request Management")]
        public void UpdateSmtpConnection(Guid id, string name, string host, int port, string userName, string password,
            string from, bool isUseSsl = true, string to = null, string cc = null, string bcc = null)
        {
            Writer.WriteLine("UpdateSmtpConnection");

            var connection = new SmtpConnection()
            {
                Id = id,
                Name = name,
                SmtpHost = host,
                SmtpPort = port,
                SmtpUserId = userName,
                SmtpUserPassword = password,
                From = from,
                IsUseSsl = isUseSsl,
                To = to,
                Cc = cc,
                Bcc = bcc
            };

            var updated = GetAdminClient().AddOrUpdateSmtpConnection(connection).Result;

            Writer.WriteLine(string.Format("Updated SmtpConnection Successfully. Id: {0}, Name: {1}", updated.Id, updated.Name));
        }

        /// <summary>
        /// Creates an IMAP connection from host, port, credentials and the SSL flag, which defaults
        /// to true.
        /// </summary>
        [CommandLine(Group = "Admin Request Management")]
        public void AddImapConnection(string name, string host, int port, string userName, string password,
            bool isUseSsl = true)
        {
            Writer.WriteLine("AddImapConnection");

            var connection = new ImapConnection()
            {
                Name = name,
                Host = host,
                Port = port,
                UserName = userName,
                Password = password,                
                IsUseSsl = isUseSsl,
            };

            var added = GetAdminClient().AddOrUpdateImapConnection(connection).Result;

            Writer.WriteLine(string.Format("Created Imap Connection Successfully. Id: {0}, Name: {1}", added.Id, added.Name));
        }

        /// <summary>
        /// Sends an IMAP connection with the given id through AddOrUpdateImapConnection, with all
        /// fields taken from the arguments.
        /// </summary>
        [CommandLine(Group = "Admin Request Management")]
        public void UpdateImapConnection(Guid id, string name, string host, int port, string userName, string password,
            bool isUseSsl = true)
        {
            Writer.WriteLine("UpdateImapConnection");

            var connection = new ImapConnection()
            {
                Id = id,
                Name = name,
                Host = host,
                Port = port,
                UserName = userName,
                Password = password,                
                IsUseSsl = isUseSsl,
            };

            var updated = GetAdminClient().AddOrUpdateImapConnection(connection).Result;

            Writer.WriteLine(string.Format("Updated Imap Connection Successfully. Id: {0}, Name: {1}", updated.Id, updated.Name));
        }

        /// <summary>
        /// Deletes a request-management connection by its Guid; the same call serves every
        /// connection type created above.
        /// </summary>
        [CommandLine(Group = "Admin Request Management")]
        public void DeleteRequestManagementConnection(Guid id)
        {
            Writer.WriteLine("DeleteRequestManagementConnection");

            GetAdminClient().DeleteRequestManagementConnection(id).Wait();

            Writer.WriteLine("Completed");
        }

        /// <summary>
        /// Lists all basic HTTP connections with url, user name, a masked password and the
        /// certificate-validation flag.
        /// </summary>
        [CommandLine(Group = "Admin Request Management")]
        public void GetBasicHttpConnections()
        {
            Writer.WriteLine("GetBasicHttpConnections" + Environment.NewLine);

            var connections = GetAdminClient().GetBasicHttpConnections().Result;

            foreach (var connection in connections)
            {
                Writer.WriteLine(string.Format("Id: {0}, {1}", connection.Id, connection.Name));

                Writer.WriteLine(string.Format("\t Url: {0}", connection.Url));
                Writer.WriteLine(string.Format("\t UserName: {0}", connection.UserName));
                // A null or empty password prints as empty; any other password prints as eight
                // asterisks whatever its length, so the stored value is never echoed.
                Writer.WriteLine(string.Format("\t Password: {0}", string.IsNullOrEmpty(connection.Password) ? string.Empty : "********"));
                Writer.WriteLine(string.Format("\t IsSkipServerCertValidation: {0}", connection.IsSkipServerCertValidation));
                
                Writer.WriteLine("");
            }

            Writer.WriteLine("----------------------------------------------------------------");
        }

        /// <summary>
        /// Lists all SMTP connections; the password is not printed at all. TestDropPath is shown
        /// although none of the SMTP commands here set it.
        /// </summary>
        [CommandLine(Group = "Admin Request Management")]
        public void GetSmtpConnections()
        {
            Writer.WriteLine("GetSmtpConnections" + Environment.NewLine);

            var connections = GetAdminClient().GetSmtpConnections().Result;

            foreach (var connection in connections)
            {
                Writer.WriteLine(string.Format("Id: {0}, {1}", connection.Id, connection.Name));

                Writer.WriteLine(string.Format("\tHost: {0}, Port: {1}, IsUseSsl: {2}",
                    connection.SmtpHost, connection.SmtpPort, connection.IsUseSsl));

                Writer.WriteLine(string.Format("\tUserName: {0}", connection.SmtpUserId));
                Writer.WriteLine(string.Format("\tFrom: {0}, To: {1}, Cc: {2}, Bcc: {3}", connection.From, connection.To, connection.Cc, connection.Bcc));
                Writer.WriteLine(string.Format("\tTestDropPath: {0}", connection.TestDropPath));

                Writer.WriteLine("");
            }

            Writer.WriteLine("----------------------------------------------------------------");
        }

        /// <summary>
        /// Prints one SMTP connection by id in the same layout as one entry of GetSmtpConnections.
        /// </summary>
        [CommandLine(Group = "Admin Request Management")]
        public void GetSmtpConnection(Guid id)
        {
            Writer.WriteLine("GetSmtpConnection" + Environment.NewLine);

            var connection = GetAdminClient().GetSmtpConnection(id).Result;

            Writer.WriteLine(string.Format("Id: {0}, {1}", connection.Id, connection.Name));

            Writer.WriteLine(string.Format("\tHost: {0}, Port: {1}, IsUseSsl: {2}",
                connection.SmtpHost, connection.SmtpPort, connection.IsUseSsl));

            Writer.WriteLine(string.Format("\tUserName: {0}", connection.SmtpUserId));
            Writer.WriteLine(string.Format("\tFrom: {0}, To: {1}, Cc: {2}, Bcc: {3}", connection.From, connection.To, connection.Cc, connection.Bcc));
            Writer.WriteLine(string.Format("\tTestDropPath: {0}", connection.TestDropPath));

            Writer.WriteLine("");

            Writer.WriteLine("----------------------------------------------------------------");
        }

        /// <summary>
        /// Lists all IMAP connections with host, port, SSL flag and user name; the password is not
        /// printed.
        /// </summary>
        [CommandLine(Group = "Admin Request Management")]
        public void GetImapConnections()
        {
            Writer.WriteLine("GetImapConnections" + Environment.NewLine);

            var connections = GetAdminClient().GetImapConnections().Result;

            foreach (var connection in connections)
            {
                Writer.WriteLine(string.Format("Id: {0}, {1}", connection.Id, connection.Name));

                Writer.WriteLine(string.Format("\tHost: {0}, Port: {1}, IsUseSsl: {2}",
                    connection.Host, connection.Port, connection.IsUseSsl));

                Writer.WriteLine(string.Format("\tUserName: {0}", connection.UserName));

                Writer.WriteLine("");
            }

            Writer.WriteLine("----------------------------------------------------------------");
        }

        /// <summary>
        /// Prints one IMAP connection by id in the same layout as one entry of GetImapConnections.
        /// </summary>
        [CommandLine(Group = "Admin Request Management")]
        public void GetImapConnection(Guid id)
        {
            Writer.WriteLine("GetImapConnection" + Environment.NewLine);

            var connection = GetAdminClient().GetImapConnection(id).Result;

            Writer.WriteLine(string.Format("Id: {0}, {1}", connection.Id, connection.Name));

            Writer.WriteLine(string.Format("\tHost: {0}, Port: {1}, IsUseSsl: {2}",
                connection.Host, connection.Port, connection.IsUseSsl));

            Writer.WriteLine(string.Format("\tUserName: {0}", connection.UserName));
            Writer.WriteLine("");
            Writer.WriteLine("----------------------------------------------------------------");
        }

        #endregion Connection Commands

        #region Definitions

        #region Workflow Definition Commands

        /// <summary>
        /// Lists the id, name and version of every workflow definition, whether assembly or XAML
        /// based.
        /// </summary>
        [CommandLine(Group = "Admin Request Management")]
        public void GetWorkflowDefinitions()
        {
            Writer.WriteLine("GetWorkflowDefinitions" + Environment.NewLine);

            var definitions = GetAdminClient().GetWorkflowDefinitions().Result;

            foreach (var definition in definitions)
            {
                Writer.WriteLine(string.Format("Id: {0}, {1}, {2}", definition.Id, definition.Name, definition.Version));
            }

            Writer.WriteLine("----------------------------------------------------------------");
        }

        /// <summary>
        /// Prints one assembly workflow definition, including the assembly-qualified name of the
        /// activity type it runs.
        /// </summary>
        [CommandLine(Group = "Admin Request Management")]
        public void GetAssemblyWorkflowDefinition(long id)
        {
            Writer.WriteLine("GetAssemblyWorkflowDefinition" + Environment.NewLine);

            var definition = GetAdminClient().GetAssemblyWorkflowDefinition(id).Result;

            Writer.WriteLine(string.Format("Id: {0}, {1}, {2}", definition.Id, definition.Name, definition.Version));

            Writer.WriteLine(string.Format("ActivityTypeAssemblyQualifiedName: {0}", definition.ActivityTypeAssemblyQualifiedName));

            Writer.WriteLine("----------------------------------------------------------------");
        }

        /// <summary>
        /// Prints one XAML workflow definition with its XAML inline and, when the XAML is
        /// non-empty, also saves it to a new file and prints that file's name.
        /// </summary>
        [CommandLine(Group = "Admin Request Management")]
        public void GetXamlWorkflowDefinition(long id)
        {
            Writer.WriteLine("GetXamlWorkflowDefinition" + Environment.NewLine);

            var definition = GetAdminClient().GetXamlWorkflowDefinition(id).Result;

            Writer.WriteLine(string.Format("Id: {0}, {1}, {2}", definition.Id, definition.Name, definition.Version));
            
            Writer.WriteLine(string.Format("LocalAssemblyPath: {0}", definition.LocalAssemblyPath));

            Writer.WriteLine(string.Format("Xaml: {0}", definition.Xaml));            
            
            if (!string.IsNullOrEmpty(definition.Xaml))
            {
                // The file name comes from Utilities.GetUniqueFileNameForDateTime with a fixed
                // prefix and the .xaml extension; File.WriteAllText would overwrite a file of the
                // same name.
                var fileName = Utilities.GetUniqueFileNameForDateTime("Xaml-Workflow", ".xaml");
                File.WriteAllText(fileName, definition.Xaml);
                Writer.WriteLine(string.Format("\r\nXaml Downloaded: {0}\r\n", fileName));
            }

            Writer.WriteLine("----------------------------------------------------------------");
        }

        /// <summary>
        /// Sets up a request definition that ties a workflow definition to a request form and
        /// records its id as the default in the app settings, creating each missing piece. All the
        /// work is skipped when a request definition with the given name already exists, so a
        /// second run with the same names changes nothing.
        /// </summary>
        [CommandLine(Group = "Admin Request Management")]
        public void AddDefaultDeploymentRequestDefinition(
            string workflowName, 
            string version,
            string activityTypeAssemblyQualifiedName,
            string requestFormTemplateName = "Deployment Request",
            string requestDefinitionName = "Deployment Approval Request",
            string requestDefinitionDescription = "Deployment Request with Two Tier Approvals"
            )
        {
            Writer.WriteLine("AddDefaultDeploymentRequestDefinition");

            var client = GetAdminClient();

            var requestDefinitions = client.GetRequestDefinitions().Result;

            // A null list is treated like an empty one. Note that when the named definition
            // exists, the app setting below is not checked or updated either.
            if (requestDefinitions == null || requestDefinitions.FirstOrDefault(r => r.Name == requestDefinitionName) == null)
            {
                // A workflow definition matches only on both name and version, so the same name
                // with another version leads to a new assembly definition.
                var workflowDefinition = client.GetWorkflowDefinitions().Result.FirstOrDefault(w => w.Name == workflowName && w.Version == version);

                if (workflowDefinition == null)
                {
                    // The created definition is kept because its Id is needed for the request
                    // definition below; the workflow must exist before that step.
                    workflowDefinition = client.AddAssemblyWorkflowDefinition(
                        new AssemblyWorkflowDefinition()
                        {
                            Name = workflowName,
                            Version = version,
                            ActivityTypeAssemblyQualifiedName = activityTypeAssemblyQualifiedName
                        }).Result;
                }

                // Request forms are matched by name only; the form's Id becomes
                // RequestFormTemplateId of the request definition.
                var formDefinition = client.GetRequestFormDefinitions().Result.FirstOrDefault(f => f.Name == requestFormTemplateName);

                if (formDefinition == null)
                {
                    formDefinition = client.AddRequestFormDefinition(
                        new RequestFormDefinition()
                        {
                            Name = requestFormTemplateName,
                        }).Result;
                }

                // The request definitions are fetched again and searched by name before creating
                // one; reaching this point means the first search found none.
                var requestDefinition = client.GetRequestDefinitions().Result.FirstOrDefault(r => r.Name == requestDefinitionName);

                if (requestDefinition == null)
                {
                    // This step relies on both workflowDefinition and formDefinition being
                    // non-null, which the two lookup-or-create steps above provide.
                    requestDefinition = client.AddRequestDefinition(
                        new RequestDefinition
                        {
                            Name = requestDefinitionName,
                            Description = requestDefinitionDescription,
                            RequestFormTemplateId = formDefinition.Id,
                            WorkflowDefinitionId = workflowDefinition.Id
                        }).Result;
                }

                // The default request definition id is stored as a string under the
                // RequestManagementSettings section.
                var appSetting = client.GetAppSetting(
                    "RequestManagementSettings", 
                    "DeploymentRequestApproval.DefaultRequestDefinitionId").Result;

                // The setting is written only when missing or different from the new id as text,
                // so a rerun that reaches this point with the same id does no write.
                if (appSetting == null || appSetting.Value != requestDefinition.Id.ToString())
                {
                    client.AddOrUpdateAppSetting(
                        "RequestManagementSettings",
                        "DeploymentRequestApproval.DefaultRequestDefinitionId",
                        requestDefinition.Id.ToString(),
                        false
                        ).Wait();
                }
            }

            // "Completed" is printed in both cases, whether or not anything was created.
            Writer.WriteLine("Completed");
        }

        /// <summary>
        /// Registers a workflow definition that runs an activity type given by its
        /// assembly-qualified name, and prints the new id, name and version.
        /// </summary>
        [CommandLine(Group = "Admin Request Management")]
        public void AddAssemblyWorkflowDefinition(string name, string version, string assemblyQualifiedActivityTypeName)
        {
            Writer.WriteLine("AddAssemblyWorkflowDefinition");

            var client = GetAdminClient();

            var definition = new AssemblyWorkflowDefinition()
            {
                Name = name,
                Version = version,
                ActivityTypeAssemblyQualifiedName = assemblyQualifiedActivityTypeName
            };

            var added = client.AddAssemblyWorkflowDefinition(definition).Result;

            Writer.WriteLine(string.Format("Created Definition Successfully. Id: {0}, Name: {1}, Version: {2}", added.Id, added.Name, added.Version));
        }

        /// <summary>
        /// Replaces the assembly workflow definition with the given id by one built wholly from the
        /// arguments.
        /// </summary>
        [CommandLine(Group = "Admin Request Management")]
        public void UpdateAssemblyWorkflowDefinition(long id, string name, string version, string assemblyQualifiedActivityTypeName)
        {
            Writer.WriteLine("UpdateAssemblyWorkflowDefinition");

            var client = GetAdminClient();

            var definition = new AssemblyWorkflowDefinition()
            {
                Id = id,
                Name = name,
                Version = version,
                ActivityTypeAssemblyQualifiedName = assemblyQualifiedActivityTypeName
            };

            var updated = client.UpdateAssemblyWorkflowDefinition(definition).Result;

            Writer.WriteLine(string.Format("Updated Definition Successfully. Id: {0}, Name: {1}, Version: {2}", updated.Id, updated.Name, updated.Version));
        }

        /// <summary>
        /// Registers a XAML workflow definition whose XAML is read from a local file;
        /// localAssemblyPath is optional and sent as null when omitted.
        /// </summary>
        [CommandLine(Group = "Admin Request Management")]
        public void AddXamlWorkflowDefinition(string name, string version, string xamlFileName, string localAssemblyPath = null)
        {
            Writer.WriteLine("AddXamlWorkflowDefinition");

            var client = GetAdminClient();

            // A missing file prints a message and returns without calling the service, so no
            // definition is created.
            if (!File.Exists(xamlFileName))
            {
                Writer.WriteLine(string.Format("Xaml File Not Found: '{0}'", xamlFileName));
                return;
            }

            var added = client.AddXamlWorkflowDefinition(
                new XamlWorkflowDefinition()
                {
                    Name = name,
                    Version = version,
                    LocalAssemblyPath = localAssemblyPath,
                    Xaml = File.ReadAllText(xamlFileName)
                }
                ).Result;

            Writer.WriteLine(string.Format("Created Definition Successfully. Id: {0}, Name: {1}, Version: {2}", added.Id, added.Name, added.Version));
        }

        /// <summary>
        /// Replaces the XAML workflow definition with the given id, reading the new XAML from a
        /// local file.
        /// </summary>
        [CommandLine(Group = "Admin Request Management")]
        public void UpdateXamlWorkflowDefinition(long id, string name, string version, string xamlFileName, string localAssemblyPath = null)
        {
            Writer.WriteLine("UpdateXamlWorkflowDefinition");

            var client = GetAdminClient();

            // As in the add command, a missing file ends the command before any update is sent.
            if (!File.Exists(xamlFileName))
            {
                Writer.WriteLine(string.Format("Xaml File Not Found: '{0}'", xamlFileName));
                return;
            }

            var updated = client.UpdateXamlWorkflowDefinition(
                new XamlWorkflowDefinition()
                {
                    Id = id,
                    Name = name,
                    Version = version,
                    LocalAssemblyPath = localAssemblyPath,
                    Xaml = File.ReadAllText(xamlFileName)
                }
                ).Result;

            Writer.WriteLine(string.Format("Updated Definition Successfully. Id: {0}, Name: {1}, Version: {2}", updated.Id, updated.Name, updated.Version));
        }

        /// <summary>
        /// Deletes a workflow definition by id and waits for the call; any failure from the service
        /// surfaces from Wait.
        /// </summary>
        [CommandLine(Group = "Admin Request Management")]
        public void DeleteWorkflowDefinition(long id)
        {
            Writer.WriteLine("DeleteWorkflowDefinition");

            var client = GetAdminClient();

            client.DeleteWorkflowDefinition(id).Wait();

            Writer.WriteLine("Completed");
        }

        #endregion Workflow Definition Commands

        #region RequestFormDefinition Commands

        /// <summary>
        /// Lists the id and name of every request form definition; these ids are what request
        /// definitions take as RequestFormTemplateId.
        /// </summary>
        [CommandLine(Group = "Admin Request Management")]
        public void GetRequestFormDefinitions()
        {
            Writer.WriteLine("GetRequestFormDefinitions" + Environment.NewLine);

            var templates = GetAdminClient().GetRequestFormDefinitions().Result;

            foreach (var template in templates)
            {
                Writer.WriteLine(string.Format("Id: {0}, {1}", template.Id, template.Name));
            }

            Writer.WriteLine("----------------------------------------------------------------");
        }

        /// <summary>
        /// Prints the id and name of one request form definition.
        /// </summary>
        [CommandLine(Group = "Admin Request Management")]
        public void GetRequestFormDefinition(long id)
        {
            Writer.WriteLine("GetRequestFormDefinition" + Environment.NewLine);

            var template = GetAdminClient().GetRequestFormDefinition(id).Result;

            Writer.WriteLine(string.Format("Id: {0}, {1}", template.Id, template.Name));
            Writer.WriteLine("----------------------------------------------------------------");
        }

        /// <summary>
        /// Creates a request form definition that carries only a name, as the default setup command
        /// also does.
        /// </summary>
        [CommandLine(Group = "Admin Request Management")]
        public void AddRequestFormDefinition(string name)
        {
            Writer.WriteLine("AddRequestFormDefinition" + Environment.NewLine);

            var template = GetAdminClient().AddRequestFormDefinition(new RequestFormDefinition() { Name = name }).Result;

            Writer.WriteLine(string.Format("Created Definition Successfully. Id: {0}, Name: {1}", template.Id, template.Name));
        }

        /// <summary>
        /// Renames the request form definition with the given id.
        /// </summary>
        [CommandLine(Group = "Admin Request Management")]
        public void UpdateRequestFormDefinition(long id, string name)
        {
            Writer.WriteLine("UpdateRequestFormDefinition" + Environment.NewLine);

            var template = GetAdminClient().UpdateRequestFormDefinition(new RequestFormDefinition() { Id = id, Name = name }).Result;

            Writer.WriteLine(string.Format("Updated Definition Successfully. Id: {0}, Name: {1}", template.Id, template.Name));
        }

        /// <summary>
        /// Deletes a request form definition by id.
        /// </summary>
        [CommandLine(Group = "Admin Request Management")]
        public void DeleteRequestFormDefinition(long id)
        {
            Writer.WriteLine("DeleteRequestFormDefinition" + Environment.NewLine);

            GetAdminClient().DeleteRequestFormDefinition(id).Wait();

            Writer.WriteLine("Completed");
        }

        #endregion RequestFormDefinition Commands

        #region RequestDefinition Commands

        /// <summary>
        /// Lists every request definition with the ids of the request form and workflow definitions
        /// it links.
        /// </summary>
        [CommandLine(Group = "Admin Request Management")]
        public void GetRequestDefinitions()
        {
            Writer.WriteLine("GetRequestDefinitions" + Environment.NewLine);

            var definitions = GetAdminClient().GetRequestDefinitions().Result;

            foreach (var definition in definitions)
            {
                Writer.WriteLine(string.Format("Id: {0}, Name: {1}, Description: {2}", definition.Id, definition.Name, definition.Description));
                Writer.WriteLine(string.Format("\tRequestFormTemplateId: {0}", definition.RequestFormTemplateId));
                Writer.WriteLine(string.Format("\tWorkflowDefinitionId: {0}", definition.WorkflowDefinitionId));
            }

            Writer.WriteLine("----------------------------------------------------------------");
        }

        /// <summary>
        /// Prints one request definition by id in the same layout as GetRequestDefinitions.
        /// </summary>
        [CommandLine(Group = "Admin Request Management")]
        public void GetRequestDefinition(long id)
        {
            Writer.WriteLine("GetRequestDefinitions" + Environment.NewLine);

            var definition = GetAdminClient().GetRequestDefinition(id).Result;

            Writer.WriteLine(string.Format("Id: {0}, Name: {1}, Description: {2}", definition.Id, definition.Name, definition.Description));
            Writer.WriteLine(string.Format("\tRequestFormTemplateId: {0}", definition.RequestFormTemplateId));
            Writer.WriteLine(string.Format("\tWorkflowDefinitionId: {0}", definition.WorkflowDefinitionId));

            Writer.WriteLine("----------------------------------------------------------------");
        }

        /// <summary>
        /// Creates a request definition linking a request form definition and a workflow definition
        /// by their ids, as listed by GetRequestFormDefinitions and GetWorkflowDefinitions.
        /// </summary>
        [CommandLine(Group = "Admin Request Management")]
        public void AddRequestDefinition(string name, long requestFormTemplateId, long workflowDefinitionId, string description = null)
        {
            Writer.WriteLine("AddRequestDefinition" + Environment.NewLine);

            var definition = GetAdminClient().AddRequestDefinition(
                new RequestDefinition() { Name = name, Description = description, RequestFormTemplateId = requestFormTemplateId, WorkflowDefinitionId = workflowDefinitionId }).Result;

            Writer.WriteLine(string.Format("Created Successfully. Id: {0}", definition.Id));
        }

        /// <summary>
        /// Replaces the request definition with the given id; an omitted description is sent as
        /// null.
        /// </summary>
        [CommandLine(Group = "Admin Request Management")]
        public void UpdateRequestDefinition(long id, string name, long requestFormTemplateId, long workflowDefinitionId, string description = null)
        {
            Writer.WriteLine("UpdateRequestDefinition" + Environment.NewLine);

            var definition = GetAdminClient().UpdateRequestDefinition(
                new RequestDefinition() { Id = id, Name = name, Description = description, RequestFormTemplateId = requestFormTemplateId, WorkflowDefinitionId = workflowDefinitionId }).Result;

            Writer.WriteLine(string.Format("Updated Successfully. Id: {0}", definition.Id));
        }

        /// <summary>
        /// Deletes a request definition by id and echoes the id once the call has finished.
        /// </summary>
        [CommandLine(Group = "Admin Request Management")]
        public void DeleteRequestDefinition(long id)
        {
            Writer.WriteLine("DeleteRequestDefinition" + Environment.NewLine);

            GetAdminClient().DeleteRequestDefinition(id).Wait();

            Writer.WriteLine(string.Format("Deleted Successfully. Id: {0}", id));
        }

        #endregion RequestDefinition Commands

        #endregion Definitions

        #region Deployments

        #region Deployment Request Commands

        /// <summary>
        /// Submits a deployment request built from a local JSON template file for one subscription
        /// and resource group, then prints the ids of the deployment request, its request form and
        /// the workflow instance started for it.
        /// </summary>
        [CommandLine(Group = "VConnect Admin Deployment Requests")]
        public void CreateDeplpoymentRequest(
            string subscriptionId,
            string resourceGroupName,
            string deploymentRequestJsonFile,
            string deploymentName = null)
        {
            Writer.WriteLine("CreateDeplpoymentRequest");

            // A missing file ends the command before the client is created or any request is sent.
            if (!File.Exists(deploymentRequestJsonFile))
            {
                Writer.WriteLine(string.Format("File not found: '{0}'", deploymentRequestJsonFile));
                return;
            }

            var client = GetAdminClient();
           
            // The file contents are sent as text tagged with the AzureArmTemplate template type;
            // the JSON is not parsed or checked here.
            var templateData = new ResourceTemplateImportData()
            {
                TemplateJson = File.ReadAllText(deploymentRequestJsonFile),
                TemplateType = ResourceTemplateType.AzureArmTemplate
            };

            // deploymentName is optional and passed through as null when not given.
            var result = client.CreateDeploymentRequestAsync(subscriptionId, resourceGroupName, templateData, deploymentName).Result;

            Writer.WriteLine("Submited Create Resource Deployment Request");
            Writer.WriteLine(string.Format("DeploymentRequestId: {0}", result.DeploymentRequestId));
            Writer.WriteLine(string.Format("RequestFormId: {0}", result.RequestFormId));
            Writer.WriteLine(string.Format("WorkflowInstanceId: {0}", result.WorkflowInstanceId));
        }

        /// <summary>
        /// Lists deployments with id, name, status, subscription and the deployment request each
        /// came from.
        /// </summary>
        [CommandLine(Group = "VConnect Admin Deployment Requests")]
        public void GetDeployments(int take = 10, int days = -1)
        {
            Writer.WriteLine("GetDeployments" + Environment.NewLine);

            var client = GetAdminClient();

            // Only Take is set on the query, so with the default of 10 at most ten items are
            // requested.
            var query = new Query();

            query.Take = take;

            var results = client.GetDeploymentsAsync(query, null).Result;

            // The result is a paged wrapper; only its items list is printed.
            foreach (var result in results.items)
            {
                Writer.WriteLine(string.Format("Deployment Id: {0}, {1}, Status: {2}", result.DeploymentId, result.Name, result.Status));
                Writer.WriteLine(string.Format("\tSubscription: {0}", result.Subscription_Id));
                Writer.WriteLine(string.Format("\tDeployment Request Id: {0}", result.DeploymentRequestId));

                Writer.WriteLine("");
            }

            Writer.WriteLine("----------------------------------------------------------------");
        }

        /// <summary>
        /// Lists deployment requests with status, resource group and subscription; by default
        /// completed requests are included as well.
        /// </summary>
        [CommandLine(Group = "VConnect Admin Deployment Requests")]
        public void GetDeploymentRequests(bool isIncludeCompleted = true)
        {
            Writer.WriteLine("GetDeploymentRequests" + Environment.NewLine);

            var requests = GetAdminClient().GetDeploymentRequestsAsync(isIncludeCompleted).Result;

            foreach (var request in requests)
            {
                Writer.WriteLine(string.Format("Id: {0}, {1}, Status: {2}", request.DeploymentRequestId, request.Name, request.Status));
                Writer.WriteLine(string.Format("\tResource Group: {0}, Subscription: {1}", request.ResourceGroupName, request.Subscription_Id));
                Writer.WriteLine("");
            }

            Writer.WriteLine("----------------------------------------------------------------");
        }

        /// <summary>
        /// Prints one deployment request with its status, creation time, request type, linked
        /// workflow instance and request form, and any message and details.
        /// </summary>
        [CommandLine(Group = "VConnect Admin Deployment Requests")]
        public void GetDeploymentRequest(long deploymentRequestId)
        {
            Writer.WriteLine("GetDeploymentRequest" + Environment.NewLine);

            var deploymentRequest = GetAdminClient().GetDeploymentRequestAsync(deploymentRequestId).Result;

            Writer.WriteLine(string.Format("DeploymentRequestId Id: {0}, {1}, Status: {2}", deploymentRequest.DeploymentRequestId, deploymentRequest.Name, deploymentRequest.Status));
            Writer.WriteLine(string.Format("\tResource Group: {0}, Subscription: {1}", deploymentRequest.ResourceGroupName, deploymentRequest.Subscription_Id));
            Writer.WriteLine(string.Format("\tCreated DateTime: {0}, Request Type: {1}", deploymentRequest.CreatedDateTime, deploymentRequest.RequestType));
            Writer.WriteLine(string.Format("\tRequestWorkflowInstanceId: {0}, RequestFormId: {1}", deploymentRequest.RequestWorkflowInstanceId, deploymentRequest.RequestFormId));
            Writer.WriteLine(string.Format("\tMessage: {0}, Details: {1}", deploymentRequest.Message, deploymentRequest.MessageDetails));

            Writer.WriteLine("");

            Writer.WriteLine("----------------------------------------------------------------");
        }

        /// <summary>
        /// Approves the deployment request with the given id and waits for the call to return.
        /// </summary>
        [CommandLine(Group = "VConnect Admin Deployment Requests")]
        public void ApproveDeploymentRequest(long deploymentRequestId)
        {
            Writer.WriteLine("ApproveDeploymentRequest" + Environment.NewLine);

            GetAdminClient().ApproveDeploymentRequestAsync(deploymentRequestId).Wait();

            Writer.WriteLine("ApproveDeploymentRequest Completed");
            Writer.WriteLine("----------------------------------------------------------------");
        }

        /// <summary>
        /// Denies the deployment request with the given id and waits for the call to return.
        /// </summary>
        [CommandLine(Group = "VConnect Admin Deployment Requests")]
        public void DenyDeploymentRequest(long deploymentRequestId)
        {
            Writer.WriteLine("DenyDeploymentRequest" + Environment.NewLine);

            GetAdminClient().DenyDeploymentRequestAsync(deploymentRequestId).Wait();

            Writer.WriteLine("DenyDeploymentRequest Completed");
            Writer.WriteLine("----------------------------------------------------------------");
        }

        /// <summary>
        /// Sets a deployment request to the given status directly, with an optional message,
        /// instead of going through approve or deny.
        /// </summary>
        [CommandLine(Group = "VConnect Admin Deployment Requests")]
        public void UpdateDeploymentRequest(
            long deploymentRequestId,
            DeploymentRequestStatus status,
            string message = null
            )
        {
            Writer.WriteLine("UpdateDeploymentRequest" + Environment.NewLine);

            GetAdminClient().UpdateDeploymentRequestAsync(deploymentRequestId, status, message).Wait();

            Writer.WriteLine("UpdateDeploymentRequest completed");
            Writer.WriteLine("----------------------------------------------------------------");
        }

        /// <summary>
        /// Deletes the deployment request with the given id.
        /// </summary>
        [CommandLine(Group = "VConnect Admin Deployment Requests")]
        public void DeleteDeploymentRequest(long deploymentRequestId)
        {
            Writer.WriteLine("DeleteDeploymentRequest" + Environment.NewLine);

            GetAdminClient().DeleteDeploymentRequestAsync(deploymentRequestId).Wait();

            Writer.WriteLine("DeleteDeploymentRequest completed");
            Writer.WriteLine("----------------------------------------------------------------");
        }

        /// <summary>
        /// Prints the request form behind a deployment request: form and request state, submitter,
        /// definition id and dates, then every field as [type] name = data and every attachment.
        /// </summary>
        [CommandLine(Group = "VConnect Admin Deployment Requests")]
        public void GetRequestFormForDeploymentRequestId(long deploymentRequestId)
        {
            Writer.WriteLine("GetDeplpoymentRequestForm" + Environment.NewLine);

            var requestForm = GetAdminClient().GetRequestFormForDeploymentRequestId(deploymentRequestId).Result;

            Writer.WriteLine(string.Format("Request Form Id: {0}", requestForm.Id));
            Writer.WriteLine(string.Format("Title: {0}", requestForm.Title));
            Writer.WriteLine(string.Format("FormState: {0}", requestForm.FormState));
            Writer.WriteLine(string.Format("FormStateMessages: {0}", requestForm.FormStateMessages));
            Writer.WriteLine(string.Format("RequestedByUser: {0}", requestForm.SubmittedByUserId));
            Writer.WriteLine(string.Format("RequestDefinitionId: {0}", requestForm.RequestDefinitionId));
            Writer.WriteLine(string.Format("SubmittedDate: {0}", requestForm.SubmittedDate));
            Writer.WriteLine(string.Format("\r\nRequestStatus: {0}", requestForm.RequestStatus));
            Writer.WriteLine(string.Format("RequestStatusMessages: {0}", requestForm.RequestStatusMessages));

            Writer.WriteLine("\r\nFields");
            // Fields and attachments are enumerated without a null check, so the form is expected
            // to carry both lists, possibly empty.
            foreach (var field in requestForm.Fields)
            {
                Writer.WriteLine(string.Format("\t[{0}] {1} = {2}", field.DataType, field.Name, field.Data));
            }
            
            Writer.WriteLine("\r\nAttachments");
            // Each attachment is printed as a group of indented lines with no separator between
            // attachments.
            foreach (var attachment in requestForm.Attachments)
            {
                Writer.WriteLine(string.Format("\tAttachmentId: {0}", attachment.AttachmentId));
                Writer.WriteLine(string.Format("\tName: {0}", attachment.Name));
                Writer.WriteLine(string.Format("\tCategory: {0}", attachment.AttachmentCategory));
                Writer.WriteLine(string.Format("\tAttachment File Type: {0}", attachment.AttachmentFileType));
                Writer.WriteLine(string.Format("\tUrl: {0}", attachment.Url));
            }

            Writer.WriteLine("");
            Writer.WriteLine("----------------------------------------------------------------");
        }

        #endregion Deployment Request Commands

        #region User Prompt Commands

        /// <summary>
        /// Prints the user prompts of one deployment request by its id, formatted by
        /// Helper.PrintPrompts.
        /// </summary>
        [CommandLine(Group = "VConnect Admin Deployment Requests")]
        public void GetDeplpoymentRequestPrompts(long id)
        {
            Writer.WriteLine("GetDeplpoymentRequestPrompts" + Environment.NewLine);

            var prompts = GetAdminClient().GetDeploymentRequestPromptsAsync(id).Result;

            Helper.PrintPrompts(Writer, prompts);
        }

        /// <summary>
        /// Prints a page of a user's pending prompts; startIndex and top select the page and
        /// startTime optionally narrows it.
        /// </summary>
        [CommandLine(Group = "VConnect Admin Deployment Requests")]
        public void GetPendingUserPrompts(string userId, long startIndex, int top, DateTime? startTime = null)
        {
            Writer.WriteLine("GetPendingUserPrompts" + Environment.NewLine);

            // The client takes startTime before startIndex and top, unlike this command's own
            // parameter order, so the arguments are reordered here.
            var prompts = GetAdminClient().GetPendingUserPromptsAsync(userId, startTime, startIndex, top).Result;

            Helper.PrintPrompts(Writer, prompts);
        }

        /// <summary>
        /// Prints a page of a user's completed prompts, with the same paging arguments and the same
        /// reordering as GetPendingUserPrompts.
        /// </summary>
        [CommandLine(Group = "VConnect Admin Deployment Requests")]
        public void GetCompletedUserPrompts(string userId, long startIndex, int top, DateTime? startTime = null)
        {
            Writer.WriteLine("GetCompletedUserPrompts" + Environment.NewLine);

            var prompts = GetAdminClient().GetCompletedUserPromptsAsync(userId, startTime, startIndex, top).Result;

            Helper.PrintPrompts(Writer, prompts);
        }

        #endregion User Prompt Commands

        #endregion Deployments

        #region User Commands

        /// <summary>
        /// Adds one user built from the arguments; every field after the last name is optional and
        /// sent as null when omitted.
        /// </summary>
        [CommandLine(Group = "Admin Request Management")]
        public void AddUser(string userId, string firstName, string lastName, 
                        string company = null, 
                        string title = null, string businessUnit = null, string department = null, 
                        string managerUserId = null, string countryCode = null, string emailId = null, 
                        string source = null, 
                        string sourceId = null, string sourceUserId = null)
        {
            Writer.WriteLine("AddUser" + Environment.NewLine);

            var user = new User()
            {
                UserId = userId,
                FirstName = firstName,
                LastName = lastName,
                Company = company,
                Title = title,
                BusinessUnit = businessUnit,
                Department = department,
                ManagerUserId = managerUserId,
                CountryCode = countryCode,
                EmailId = emailId,
                Source = source,
                SourceId = sourceId,
                SourceUserId = sourceUserId
            };
     
            GetAdminClient().AddUser(user).Wait();

            Writer.WriteLine("Completed");
        }

        /// <summary>
        /// Imports users from a comma-separated file, updating users that already exist and adding
        /// the rest. Each row must have at least 13 columns in this order: user id, first name,
        /// last name, email, title, business unit, department, company, country code, manager id,
        /// source, source id, source user id.
        /// </summary>
        [CommandLine(Group = "Admin Request Management")]
        public void AddOrUpdateUsers(string csvFile, bool isContainsHeader = true)
        {
            // A missing file prints a message and returns before any user is read or sent.
            if (!File.Exists(csvFile))
            {
                Writer.WriteLine(string.Format("File '{0}' Not Found.", csvFile));
                return;
            }

            using (var reader = new StreamReader(csvFile))
            {
                var client = GetAdminClient();

                using (var csvReader = new TextFieldParser(reader))
                {
                    // Only commas split fields, and with quote handling off a quoted value that
                    // contains a comma is split into two fields.
                    csvReader.Delimiters = new string[] { "," };
                    csvReader.HasFieldsEnclosedInQuotes = false;
                    csvReader.TextFieldType = FieldType.Delimited;
                    // Lines starting with # or // are skipped by the parser and never reach the
                    // row counter, so a commented line above the header does not shift which row
                    // is treated as the header.
                    csvReader.CommentTokens = new string[] { "#", "//" };
                    // Leading and trailing spaces of each field are trimmed, so " jdoe " and
                    // "jdoe" give the same user id.
                    csvReader.TrimWhiteSpace = true;
              
                    // Counts rows that ReadFields returned successfully; it is used only to spot
                    // the first one.
                    int lines = 0;

                    while (!csvReader.EndOfData)
                    {
                        try
                        {
                            var fields = csvReader.ReadFields();

                            // lines++ runs before the header test, so the counter moves on every
                            // row; with isContainsHeader true only the very first row read is
                            // skipped, and with it false every row is imported.
                            if ((lines++ == 0) && isContainsHeader)
                                continue;

                            // Rows with fewer than 13 fields are skipped without a message;
                            // columns past the thirteenth are ignored.
                            if (fields.Length >= 13)
                            {
                                var userId = fields[0];

                                User existing = null;
                                // Any exception from the lookup, including one for a user that
                                // does not exist, is caught and leaves existing null, so that row
                                // goes down the add path.
                                try
                                {
                                    existing = client.GetUser(userId).Result;
                                }
                                catch (Exception)
                                {
                                }
                                               
                                // The column order here differs from the parameter order of
                                // AddUser: email is the fourth column and company the eighth.
                                var user = new User()
                                {
                                    UserId = userId,
                                    FirstName = fields[1],
                                    LastName = fields[2],
                                    EmailId = fields[3],
                                    Title = fields[4],
                                    BusinessUnit = fields[5],
                                    Department = fields[6],
                                    Company = fields[7],
                                    CountryCode = fields[8],
                                    ManagerUserId = fields[9],
                                    Source = fields[10],
                                    SourceId = fields[11],
                                    SourceUserId = fields[12]
                                };

                                // The existing record is used only to choose between update and
                                // add; none of its values are merged into the new user.
                                if (existing != null)
                                {
                                    Writer.WriteLine("\tUpdating existing user..");
                                    // Each row is sent and waited on before the next row is read,
                                    // so users are written one at a time in file order.
                                    client.UpdateUser(user).Wait();
                                }
                                else
                                {
                                    Writer.WriteLine("\tAdding new user..");
                                    client.AddUser(user).Wait();
                                }

                                Writer.WriteLine(string.Format("\t\tCompleted: {0}", userId));
                            }
                        }
                        catch (Microsoft.VisualBasic.FileIO.MalformedLineException ex)
                        {
                            // A malformed line is reported with the exception text and the loop
                            // goes on with the next line. Exceptions from the add or update calls
                            // are not caught here and stop the import.
                            Writer.WriteLine(string.Format("Line has errors: {0}", ex));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Updates one user from the arguments; omitted optional fields are sent as null instead of
        /// keeping their current values.
        /// </summary>
        [CommandLine(Group = "Admin Request Management")]
        public void UpdateUser(string userId, string firstName, string lastName,
                        string company = null,
                        string title = null, string businessUnit = null, string department = null,
                        string managerUserId = null, string countryCode = null, string emailId = null,
                        string source = null,
                        string sourceId = null, string sourceUserId = null)
        {
            Writer.WriteLine("UpdateUser" + Environment.NewLine);

            var user = new User()
            {
                UserId = userId,
                FirstName = firstName,
                LastName = lastName,
                Company = company,
                Title = title,
                BusinessUnit = businessUnit,
                Department = department,
                ManagerUserId = managerUserId,
                CountryCode = countryCode,
                EmailId = emailId,
                Source = source,
                SourceId = sourceId,
                SourceUserId = sourceUserId
            };

            // Unlike AddUser and the CSV import, the user is sent with an empty
            // AdditionalProperties dictionary set explicitly.
            user.AdditionalProperties = new Dictionary<string, string>();

            GetAdminClient().UpdateUser(user).Wait();

            Writer.WriteLine("Completed");
        }

        /// <summary>
        /// Deletes a user by user id and waits for the call to finish.
        /// </summary>
        [CommandLine(Group = "Admin Request Management")]
        public void DeleteUser(string userId)
        {
            Writer.WriteLine("DeleteUser" + Environment.NewLine);

            GetAdminClient().DeleteUser(userId).Wait();

            Writer.WriteLine("Completed");
        }

        /// <summary>
        /// Lists all user ids, one per line.
        /// </summary>
        [CommandLine(Group = "Admin Request Management")]
        public void GetUserIds()
        {
            Writer.WriteLine("GetUserIds" + Environment.NewLine);

            var ids = GetAdminClient().GetUserIds().Result;

            foreach (var id in ids)
            {
                Writer.WriteLine(string.Format("{0}", id));
            }

            Writer.WriteLine("--------------------------------");
        }

        /// <summary>
        /// Prints the profile fields of one user; Source, SourceId and SourceUserId are not
        /// printed.
        /// </summary>
        [CommandLine(Group = "Admin Request Management")]
        public void GetUser(string userId)
        {
            Writer.WriteLine("GetUser" + Environment.NewLine);

            var user = GetAdminClient().GetUser(userId).Result;

            Writer.WriteLine(string.Format("UserId: {0}", user.UserId));
            Writer.WriteLine(string.Format("FirstName: {0}", user.FirstName));
            Writer.WriteLine(string.Format("LastName: {0}", user.LastName));
            Writer.WriteLine(string.Format("Title: {0}", user.Title));
            Writer.WriteLine(string.Format("Department: {0}", user.Department));
            Writer.WriteLine(string.Format("BusinessUnit: {0}", user.BusinessUnit));
            Writer.WriteLine(string.Format("Company: {0}", user.Company));
            Writer.WriteLine(string.Format("EmailId: {0}", user.EmailId));
            Writer.WriteLine(string.Format("ManagerUserId: {0}", user.ManagerUserId));
            Writer.WriteLine(string.Format("CountryCode: {0}", user.CountryCode));
        }

        #endregion User Commands

        #region ApprovalTierCommands

        /// <summary>
        /// Adds an approval tier; the input string is passed to the client exactly as typed, with
        /// no parsing here.
        /// </summary>
        [CommandLine(Group = "Admin Request Management")]
        public void AddApprovalTier(string input)
        {
            Writer.WriteLine("AddApprovalTier" + Environment.NewLine);

            GetAdminClient().AddApprovalTier(input).Wait();

            Writer.WriteLine("Completed");
        }

        /// <summary>
        /// Lists the approval tiers, writing each item the client returns on its own line.
        /// </summary>
        [CommandLine(Group = "Admin Request Management")]
        public void GetApprovalTiers()
        {
            Writer.WriteLine("GetApprovalTiers" + Environment.NewLine);

            var tiers = GetAdminClient().GetApprovalTiers().Result;

            foreach (var tier in tiers)
            {
                Writer.WriteLine(tier);
            }

            Writer.WriteLine("------------------------------");
        }

        /// <summary>
        /// Deletes the approval tier with the given name.
        /// </summary>
        [CommandLine(Group = "Admin Request Management")]
        public void DeleteApprovalTier(string tierName)
        {
            Writer.WriteLine("DeleteApprovalTier" + Environment.NewLine);

            GetAdminClient().DeleteApprovalTier(tierName).Wait();

            Writer.WriteLine("Completed");
        }

        /// <summary>
        /// Adds a user to a named approval tier with the given participant role; the participant
        /// type defaults to UserType.User.
        /// </summary>
        [CommandLine(Group = "Admin Request Management")]
        public void AddApprovalParticipant(string tierName, string userId, ParticipantRoles role, UserType userType = UserType.User)
        {
            Writer.WriteLine("AddApprovalParticipant" + Environment.NewLine);

            GetAdminClient().AddApprovalParticipant(tierName, userId, role, userType).Wait();

            Writer.WriteLine("Completed");
        }

        /// <summary>
        /// Changes the role or type of a user already in a named approval tier; the tier and user
        /// are identified by name and user id.
        /// </summary>
        [CommandLine(Group = "Admin Request Management")]
        public void UpdateApprovalParticipant(string tierName, string userId, ParticipantRoles role, UserType userType = UserType.User)
        {
            Writer.WriteLine("UpdateApprovalParticipant" + Environment.NewLine);

            GetAdminClient().UpdateApprovalParticipant(tierName, userId, role, userType).Wait();

            Writer.WriteLine("Completed");
        }

        /// <summary>
        /// Removes an approval participant by its numeric id instead of by tier name and user id.
        /// </summary>
        [CommandLine(Group = "Admin Request Management")]
        public void DeleteApprovalParticipant(long id)
        {
            Writer.WriteLine("DeleteApprovalParticipant" + Environment.NewLine);

            GetAdminClient().DeleteApprovalParticipant(id).Wait();

            Writer.WriteLine("Completed");
        }

        /// <summary>
        /// Removes a participant by tier name and user id, the same pair used to add and update
        /// one.
        /// </summary>
        [CommandLine(Group = "Admin Request Management")]
        public void DeleteApprovalParticipantWithName(string tierName, string userId)
        {
            Writer.WriteLine("DeleteApprovalParticipantWithName" + Environment.NewLine);

            GetAdminClient().DeleteApprovalParticipantWithName(tierName, userId).Wait();

            Writer.WriteLine("Completed");
        }

        /// <summary>
        /// Lists the participants of one tier with role and user type; the tier column repeats the
        /// name given as argument.
        /// </summary>
        [CommandLine(Group = "Admin Request Management")]
        public void GetApprovalTierParticipants(string tierName)
        {
            Writer.WriteLine("GetApprovalTierParticipants" + Environment.NewLine);

            var participants = GetAdminClient().GetApprovalTierParticipants(tierName).Result;

            foreach (var p in participants)
            {
                Writer.WriteLine(string.Format("UserId: {0}, Role: {1}, UserType: {2}, Tier: {3}", p.UserId, p.ParticipantRole, p.Type, tierName));
            }

            Writer.WriteLine("\r\nCompleted");
        }

        #endregion ApprovalTierCommands
        #endregion Request Management API Test Methods
    }
}
