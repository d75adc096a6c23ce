// Plain stand-in for the VConnect management API server. The real server commands other machines
// (vCenter, Azure, a workflow engine); this one holds what they would hold in memory, loaded from
// data.json at start, and changes it as the tool asks. Every collection named in data.json's "keys"
// can be listed (filtered by the query), read, added to or updated (POST), merged into (PUT) and
// deleted from; the calls that are actions have a handler each, below.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace VConnectServer
{
    public class ApiException : Exception
    {
        public ApiException(int status, string message) : base(message)
        {
            Status = status;
        }

        public int Status { get; }
    }

    public class Call
    {
        public string Method;
        public string Collection;
        public string Id;
        public NameValueCollection Query;
        public JObject Body;
        public string Scope;
        public string User;
    }

    public class Server : IDisposable
    {
        private static readonly JsonMergeSettings MergeSettings = new JsonMergeSettings
        {
            MergeArrayHandling = MergeArrayHandling.Replace,
            MergeNullValueHandling = MergeNullValueHandling.Merge
        };

        private readonly HttpListener listener = new HttpListener();
        private readonly JObject data;
        private readonly Dictionary<string, Func<Call, object>> handlers;

        public static void Main(string[] args)
        {
            int port = int.Parse(args[0]);
            using (new Server(port, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.json")))
            {
                Console.WriteLine("VConnect API stand-in listening on http://127.0.0.1:{0}/ (WAP prefix: /wap/<subscriptionId>/)", port);
                Thread.Sleep(Timeout.Infinite);
            }
        }

        public Server(int port, string dataFile)
        {
            data = JObject.Parse(File.ReadAllText(dataFile));
            handlers = new Dictionary<string, Func<Call, object>>
            {
                ["POST vms/create"] = CreateVm,
                ["POST vms/power"] = PowerOperation,
                ["POST vms/customCommand"] = ExecuteCustomCommand,
                ["POST vms/snapshot"] = CreateSnapshot,
                ["POST vms/removeDuplicates"] = RemoveDuplicateVms,
                ["POST vmTemplates/add"] = AddVmTemplate,
                ["POST settings/initialize"] = InitializeDatabase,
                ["POST settings/reset"] = ResetContext,
                ["POST scriptJobs/poll"] = PollScriptJob,
                ["POST deploymentRequests/create"] = CreateDeploymentRequest,
                ["POST deploymentRequests/approve"] = c => Decide(c, "Approve"),
                ["POST deploymentRequests/deny"] = c => Decide(c, "Deny"),
                ["POST prompts/respond"] = RespondToPrompt,
                ["GET subscriptionConnections/createVmOptions"] = CreateVmOptions,
                ["GET subscriptionConnections/armDeploymentOptions"] = ArmDeploymentOptions,
                ["GET armTemplates/parameters"] = c => Parameters(Find(c, "armTemplates", c.Id)),
                ["POST armTemplates/deploy"] = DeployArmTemplate,
                ["POST repositoryTemplates/clone"] = CloneRepositoryTemplate,
                ["POST azureResourceGroups/create"] = CreateAzureResourceGroup,
                ["POST azureResourceGroups/delete"] = DeleteAzureResourceGroup,
                ["POST azureResources/delete"] = DeleteAzureResource,
            };
            listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
            listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            listener.Close();
        }

        private void Listen()
        {
            try
            {
                while (listener.IsListening)
                {
                    var context = listener.GetContext();
                    ThreadPool.QueueUserWorkItem(_ => Answer(context));
                }
            }
            catch (Exception) when (!listener.IsListening)
            {
            }
        }

        private void Answer(HttpListenerContext context)
        {
            int status = 200;
            string text;
            try
            {
                text = JsonConvert.SerializeObject(Route(context.Request));
            }
            catch (ApiException e)
            {
                status = e.Status;
                text = e.Message;
            }
            catch (Exception e)
            {
                status = 500;
                text = e.Message;
            }
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            context.Response.StatusCode = status;
            context.Response.ContentType = status == 200 ? "application/json" : "text/plain";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        /// <summary>
        /// Paths are [wap/{subscription}/][subscriptions/{subscription}/]{collection}[/{id}][/{action}].
        /// Requests under the WAP prefix carry no Basic credentials and are served as that
        /// subscription; all others must carry the admin's.
        /// </summary>
        private object Route(HttpListenerRequest request)
        {
            var segments = request.Url.AbsolutePath.Trim('/').Split('/').Select(Uri.UnescapeDataString).ToList();
            string wapSubscription = null;
            if (segments.Count > 2 && segments[0] == (string)data["wapPrefix"])
            {
                wapSubscription = segments[1];
                segments.RemoveRange(0, 2);
            }
            else if (!IsAdmin(request.Headers["Authorization"]))
            {
                throw new ApiException(401, "The VConnect API user name or password is not valid.");
            }
            var call = new Call { Method = request.HttpMethod, Query = request.QueryString, User = request.Headers["x-vconnect-username"] };
            if (segments.Count > 2 && segments[0] == "subscriptions")
            {
                call.Scope = segments[1];
                segments.RemoveRange(0, 2);
            }
            if (wapSubscription != null && call.Scope != wapSubscription)
            {
                throw new ApiException(403, "A WAP request is served only under its own subscription: " + wapSubscription);
            }
            using (var reader = new StreamReader(request.InputStream))
            {
                string body = reader.ReadToEnd();
                call.Body = string.IsNullOrWhiteSpace(body) ? new JObject() : JObject.Parse(body);
            }
            call.Collection = segments[0];
            string action = segments.Count == 3 ? segments[2] : segments.Count == 2 && call.Method == "POST" ? segments[1] : null;
            call.Id = segments.Count == 3 || action == null && segments.Count == 2 ? segments[1] : null;

            lock (data)
            {
                if (action != null)
                {
                    if (!handlers.TryGetValue(call.Method + " " + call.Collection + "/" + action, out var handler))
                    {
                        throw new ApiException(404, "No such action: " + call.Collection + "/" + action);
                    }
                    return handler(call);
                }
                if (call.Method == "GET")
                {
                    return call.Id == null ? (object)Matching(call, call.Collection).ToList() : Find(call, call.Collection, call.Id);
                }
                if (call.Method == "POST")
                {
                    return Upsert(call, call.Collection, call.Body);
                }
                var targets = call.Id == null ? Matching(call, call.Collection).ToList() : new List<JObject> { Find(call, call.Collection, call.Id) };
                if (call.Method == "PUT")
                {
                    targets.ForEach(t => t.Merge(call.Body, MergeSettings));
                    return call.Id == null ? (object)targets : targets[0];
                }
                targets.ForEach(t => t.Remove());
                return targets.Count;
            }
        }

        private bool IsAdmin(string authorization)
        {
            if (authorization == null || !authorization.StartsWith("Basic "))
            {
                return false;
            }
            string credentials = Encoding.UTF8.GetString(Convert.FromBase64String(authorization.Substring(6)));
            return credentials == data["admin"]["userName"] + ":" + data["admin"]["password"];
        }

        #region Collections

        private JArray Items(string collection)
        {
            if (data["keys"][collection] == null)
            {
                throw new ApiException(404, "No such collection: " + collection);
            }
            var collections = (JObject)data["collections"];
            return (JArray)(collections[collection] ?? (collections[collection] = new JArray()));
        }

        private string Key(string collection) => (string)data["keys"][collection];

        private static bool IsVisible(JObject item, string scope) =>
            scope == null || item["Subscription_Id"] == null || (string)item["Subscription_Id"] == scope;

        private IEnumerable<JObject> Visible(Call call, string collection) => Items(collection).Cast<JObject>().Where(i => IsVisible(i, call.Scope));

        /// <summary>
        /// The visible items that pass every filter of the query: "Field=v" (equal), "not.Field=v",
        /// "min.Field=v", "max.Field=v" and "like.Field=v" (contains), then "$desc=Field", "$skip" and
        /// "$top".
        /// </summary>
        private IEnumerable<JObject> Matching(Call call, string collection)
        {
            var items = Visible(call, collection);
            foreach (string name in call.Query.AllKeys.Where(k => k != null && !k.StartsWith("$")))
            {
                string[] parts = name.Split('.');
                string value = call.Query[name];
                items = items.Where(i => Passes(parts.Length == 2 ? parts[0] : "", i[parts.Last()], value)).ToList();
            }
            if (call.Query["$desc"] != null)
            {
                items = items.OrderByDescending(i => i[call.Query["$desc"]], Comparer<JToken>.Create((a, b) => Compare(a, b.ToString())));
            }
            return items.Skip(int.Parse(call.Query["$skip"] ?? "0")).Take(int.Parse(call.Query["$top"] ?? int.MaxValue.ToString()));
        }

        private static bool Passes(string op, JToken token, string value)
        {
            if (token == null || token.Type == JTokenType.Null)
            {
                return op == "not";
            }
            int comparison = Compare(token, value);
            switch (op)
            {
                case "not": return comparison != 0;
                case "min": return comparison >= 0;
                case "max": return comparison <= 0;
                case "like": return token.ToString().IndexOf(value, StringComparison.OrdinalIgnoreCase) >= 0;
                default: return comparison == 0;
            }
        }

        private static int Compare(JToken token, string value)
        {
            if ((token.Type == JTokenType.Integer || token.Type == JTokenType.Float) && decimal.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out decimal number))
            {
                return ((decimal)token).CompareTo(number);
            }
            if (token.Type == JTokenType.Date && DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out DateTime date))
            {
                return ((DateTime)token).CompareTo(date);
            }
            return string.Compare(token.ToString(), value, StringComparison.OrdinalIgnoreCase);
        }

        private JObject Lookup(Call call, string collection, string id) => Visible(call, collection).FirstOrDefault(i => Compare(i[Key(collection)], id) == 0);

        private JObject Find(Call call, string collection, string id)
        {
            return Lookup(call, collection, id) ?? throw new ApiException(404, string.Format("Not found: {0}/{1}", collection, id));
        }

        /// <summary>The subscription user that the call names, or else the admin.</summary>
        private string UserOf(Call call) => call.User ?? (string)data["admin"]["userName"];

        /// <summary>
        /// Updates the item with the body's key, or adds the body, giving it the next id (or a new
        /// Guid, where the key is an empty Guid) when its key is empty, and the call's subscription.
        /// </summary>
        private JObject Upsert(Call call, string collection, JObject body)
        {
            string key = Key(collection);
            string given = (string)body[key];
            bool isEmpty = string.IsNullOrEmpty(given) || given == "0" || given == Guid.Empty.ToString();
            var existing = isEmpty ? null : Lookup(call, collection, given);
            if (existing != null)
            {
                existing.Merge(body, MergeSettings);
                return existing;
            }
            if (isEmpty)
            {
                body[key] = given == Guid.Empty.ToString() ? (JToken)Guid.NewGuid().ToString() : NextId(collection);
            }
            if (call.Scope != null && body["Subscription_Id"] == null)
            {
                body["Subscription_Id"] = call.Scope;
            }
            Items(collection).Add(body);
            return body;
        }

        private long NextId(string collection) => Items(collection).Select(i => (long)i[Key(collection)]).DefaultIfEmpty(0).Max() + 1;

        private void Log(Call call, string level, string resourceType, JToken resourceId, string resourceName, string message)
        {
            var previous = Items("operationLogs").LastOrDefault(l => (string)l["ResourceType"] == resourceType && (string)l["ResourceId"] == resourceId.ToString());
            Upsert(new Call(), "operationLogs", JObject.FromObject(new
            {
                PreviousOpId = previous?["Id"], Timestamp = DateTime.UtcNow, LogLevel = level, ResourceType = resourceType, ResourceId = resourceId.ToString(), ResourceName = resourceName,
                SubscriptionId = call.Scope, UserId = UserOf(call), ServerName = Environment.MachineName, OpMessage = message
            }));
        }

        #endregion

        #region Virtual machines and templates

        private object CreateVm(Call call)
        {
            var input = (JObject)call.Body["VmConfigInput"];
            var template = Find(call, "vmTemplates", (string)input["VMTemplateId"]);
            var compute = Find(call, "computeInstances", (string)input["ComputeInstanceId"]);
            var connection = Find(call, "connections", (string)input["ConnectionId"]);
            var vm = Upsert(call, "vms", JObject.FromObject(new
            {
                VMName = (string)input["VMName"], Name = (string)input["VMName"], ConnectionId = (int)input["ConnectionId"],
                ResourceGroupName = (string)input["ResourceGroupName"], HostName = (string)connection["Cluster"], HostServerUrl = (string)connection["HostServerUrl"],
                ConfigMemoryMB = (int)compute["MemoryMB"], ConfigNumCpu = (int)compute["CPUCores"], ConfigStatusString = "Provisioned",
                RuntimePowerStateString = "poweredOff", TemplateParamValues = input["TemplateParamValues"], CustomCommands = template["CustomCommands"] ?? new JArray(),
                OperationsTemplate = (string)call.Body["OperationsTemplateJson"] is string operations ? JToken.Parse(operations) : null
            }));
            Log(call, "INFO", "VM", vm["VMConfigDataId"], (string)vm["VMName"], string.Format("Created VM '{0}' from template '{1}'", vm["VMName"], template["Name"]));
            return new { Id = vm["VMConfigDataId"], CurrentState = vm["ConfigStatusString"], OperationStatus = "Completed" };
        }

        private static readonly Dictionary<string, string> PowerStates = new Dictionary<string, string>
        {
            ["on"] = "poweredOn", ["off"] = "poweredOff", ["suspend"] = "suspended", ["reset"] = "poweredOn",
            ["rebootGuest"] = "poweredOn", ["shutdownGuest"] = "poweredOff", ["standbyGuest"] = "suspended"
        };

        /// <summary>Guest operations need a VM that is powered on.</summary>
        private object PowerOperation(Call call)
        {
            var vm = Find(call, "vms", call.Id);
            string operation = (string)call.Body["Operation"] ?? "";
            string before = (string)vm["RuntimePowerStateString"];
            string message;
            bool isSuccess = false;
            if (!PowerStates.TryGetValue(operation, out string after))
            {
                message = string.Format("Unknown power operation '{0}'", operation);
            }
            else if (operation.EndsWith("Guest") && before != "poweredOn")
            {
                message = string.Format("'{0}' needs a powered-on VM; '{1}' is {2}", operation, vm["VMName"], before);
            }
            else
            {
                vm["RuntimePowerStateString"] = after;
                message = string.Format("'{0}' on '{1}': {2} -> {3}", operation, vm["VMName"], before, after);
                isSuccess = true;
            }
            Log(call, isSuccess ? "INFO" : "ERROR", "VM", vm["VMConfigDataId"], (string)vm["VMName"], message);
            return new { IsSuccess = isSuccess, IsLongRunning = false, Message = message };
        }

        /// <summary>Runs when every configurable parameter that the command requires has a value.</summary>
        private object ExecuteCustomCommand(Call call)
        {
            var vm = Find(call, "vms", call.Id);
            var command = vm["CustomCommands"].FirstOrDefault(c => (int)c["CommandId"] == (int)call.Body["CommandId"])
                ?? throw new ApiException(404, string.Format("VM '{0}' has no custom command {1}", vm["VMName"], call.Body["CommandId"]));
            var values = (call.Body["ParamValues"]?["Values"] ?? new JArray()).ToDictionary(v => (string)v["Name"], v => (string)v["Value"]);
            var missing = command.SelectTokens("ParamDef.Sections[*].Categories[*].Parameters[?(@.IsConfigurable == true && @.Validation.Required == true)].Name")
                .Select(n => (string)n).Where(n => !values.TryGetValue(n, out string v) || string.IsNullOrEmpty(v)).ToList();
            string message = missing.Count > 0
                ? "Missing values for: " + string.Join(", ", missing)
                : string.Format("{0} ran on '{1}' with {2}", command["DisplayName"], vm["VMName"], string.Join(", ", values.Select(v => v.Key + "=" + v.Value)));
            return new { IsSuccess = missing.Count == 0, IsLongRunning = false, Message = message };
        }

        private object CreateSnapshot(Call call)
        {
            var vm = Find(call, "vms", call.Id);
            var parent = Visible(call, "snapshots").LastOrDefault(s => Compare(s["VMConfigDataId"], call.Id) == 0);
            return Upsert(call, "snapshots", JObject.FromObject(new
            {
                VMConfigDataId = vm["VMConfigDataId"], Name = (string)call.Body["SnapshotName"], Description = (string)call.Body["Description"],
                CreateTime = DateTime.UtcNow, ParentSnapshotName = (string)parent?["Name"]
            }));
        }

        /// <summary>Keeps the first config of each VM name on each connection and removes the rest.</summary>
        private object RemoveDuplicateVms(Call call)
        {
            var duplicates = Visible(call, "vms").GroupBy(v => (string)v["VMName"] + "@" + v["ConnectionId"]).SelectMany(g => g.Skip(1)).ToList();
            duplicates.ForEach(d => d.Remove());
            return duplicates.Count;
        }

        /// <summary>The template's parameter form is built from its input parameters, typed by the parameter definition.</summary>
        private object AddVmTemplate(Call call)
        {
            var definition = call.Body["TemplateParamDef"];
            call.Body["TemplateParamDefExpress"] = JObject.FromObject(new
            {
                Sections = call.Body["ParametersIn"].GroupBy(p => (string)p["SectionId"]).Select(section => new
                {
                    Title = section.Key,
                    Categories = section.GroupBy(p => (string)p["CategoryId"]).Select(category => new
                    {
                        CategoryName = category.Key,
                        Parameters = category.Select(p => new
                        {
                            Name = (string)p["Name"], DefaultValue = (string)p["DefaultValue"], IsConfigurable = (bool)p["IsConfigurable"],
                            Type = (string)definition?.SelectToken(string.Format("Sections[*].Categories[*].Parameters[?(@.Name == '{0}')].Type", p["Name"])) ?? "String",
                            Validation = new { Required = (bool)p["IsRequired"] }
                        })
                    })
                })
            });
            call.Body.Remove("ParametersIn");
            return Upsert(call, "vmTemplates", call.Body);
        }

        #endregion

        #region Settings and scripts

        private object InitializeDatabase(Call call)
        {
            var settings = Find(call, "settings", call.Id);
            bool isReady = !string.IsNullOrEmpty((string)settings["ServerName"]) && !string.IsNullOrEmpty((string)settings["DatabaseName"]);
            settings["InitializedTime"] = isReady ? (JToken)DateTime.UtcNow : null;
            return isReady;
        }

        private object ResetContext(Call call)
        {
            var context = Upsert(call, "settings", new JObject { ["Id"] = call.Id });
            context["ResetCount"] = (int?)context["ResetCount"] + 1 ?? 1;
            context["ResetTime"] = DateTime.UtcNow;
            return null;
        }

        /// <summary>Each poll runs one more statement of the script; "throw ..." ends it with that error.</summary>
        private object PollScriptJob(Call call)
        {
            var job = Find(call, "scriptJobs", call.Id);
            var statements = ((string)job["ScriptText"] ?? "").Split(';', '\n').Select(s => s.Trim()).Where(s => s.Length > 0).ToList();
            int ran = Math.Min(statements.Count, (int?)job["Ran"] + 1 ?? 1);
            job["Ran"] = ran;
            string error = statements.Take(ran).Where(s => s.StartsWith("throw ")).Select(s => s.Substring(6).Trim('"', '\'', ' ')).FirstOrDefault();
            return new
            {
                IsComplete = ran == statements.Count || error != null,
                SuccessMessage = error == null ? string.Format("Ran {0} of {1} statement(s)", ran, statements.Count) : null,
                ErrorMessage = error,
                DataJson = JsonConvert.SerializeObject(statements.Take(ran))
            };
        }

        #endregion

        #region Deployment requests and prompts

        /// <summary>
        /// Files the request with its form and asks every approval participant, tier by tier, for a
        /// decision.
        /// </summary>
        private object CreateDeploymentRequest(Call call)
        {
            string templateJson = (string)call.Body["Template"]["TemplateJson"];
            var template = JObject.Parse(templateJson);
            var setting = Items("appSettings").FirstOrDefault(s => (string)s["Id"] == "RequestManagementSettings/DeploymentRequestApproval.DefaultRequestDefinitionId");
            string name = (string)call.Body["DeploymentName"] ?? "deployment-" + NextId("deploymentRequests");
            var fields = new[] { new { Name = "ResourceGroupName", DataType = "String", Data = (string)call.Body["ResourceGroupName"] }, new { Name = "DeploymentName", DataType = "String", Data = name } }
                .Concat(((JObject)template["parameters"] ?? new JObject()).Properties().Select(p => new { p.Name, DataType = (string)p.Value["type"], Data = DefaultText(p.Value) }));
            var form = Upsert(call, "requestForms", JObject.FromObject(new
            {
                Title = "Deployment Request: " + name, FormState = "Submitted", FormStateMessages = "", SubmittedByUserId = UserOf(call),
                RequestDefinitionId = (long?)setting?["Value"] ?? 0, SubmittedDate = DateTime.UtcNow, RequestStatus = "Pending", RequestStatusMessages = "Waiting for approval",
                Fields = fields,
                Attachments = new[] { new { AttachmentId = 1, Name = "template.json", AttachmentCategory = "Template", AttachmentFileType = "application/json", Url = "" } }
            }));
            form["Attachments"][0]["Url"] = string.Format("requestForms/{0}/attachments/1", form["Id"]);
            var request = Upsert(call, "deploymentRequests", JObject.FromObject(new
            {
                Name = name, Status = "Pending", ResourceGroupName = (string)call.Body["ResourceGroupName"], CreatedDateTime = DateTime.UtcNow,
                RequestType = (string)call.Body["Template"]["TemplateType"], RequestWorkflowInstanceId = Guid.NewGuid(), RequestFormId = form["Id"],
                Message = "Waiting for approval", TemplateJson = templateJson
            }));
            int index = 0;
            foreach (var participant in Items("approvalParticipants").OrderBy(p => (string)p["TierName"]))
            {
                Upsert(call, "prompts", JObject.FromObject(new
                {
                    Id = Guid.Empty, Title = string.Format("Approve deployment '{0}' ({1})", name, participant["TierName"]), Index = ++index,
                    RequestFormId = form["Id"], DeploymentRequestId = request["DeploymentRequestId"], RequestedUserId = (string)participant["UserId"],
                    RequestedTime = DateTime.UtcNow, StateString = "Pending", ParticipantRoleString = (string)participant["ParticipantRole"],
                    PromptChoices = new[] { "Approve", "Deny" }
                }));
            }
            return new { DeploymentRequestId = request["DeploymentRequestId"], RequestFormId = form["Id"], WorkflowInstanceId = request["RequestWorkflowInstanceId"] };
        }

        /// <summary>An administrator's decision answers every pending prompt of the request.</summary>
        private object Decide(Call call, string response)
        {
            var request = Find(call, "deploymentRequests", call.Id);
            if ((string)request["Status"] != "Pending")
            {
                throw new ApiException(400, string.Format("Deployment request {0} is {1}, not Pending", call.Id, request["Status"]));
            }
            foreach (var prompt in Visible(call, "prompts").Where(p => Compare(p["DeploymentRequestId"], call.Id) == 0 && (string)p["StateString"] == "Pending").ToList())
            {
                Respond(call, prompt, response, "Decided by an administrator");
            }
            SetRequestStatus(request, response);
            return null;
        }

        private object RespondToPrompt(Call call)
        {
            var prompt = Find(call, "prompts", call.Id);
            string response = prompt["PromptChoices"].Select(c => (string)c).FirstOrDefault(c => c.Equals((string)call.Body["Response"], StringComparison.OrdinalIgnoreCase))
                ?? throw new ApiException(400, string.Format("The response must be one of: {0}", string.Join(", ", prompt["PromptChoices"])));
            if ((string)prompt["StateString"] != "Pending")
            {
                throw new ApiException(400, string.Format("Prompt {0} is already {1}", call.Id, prompt["StateString"]));
            }
            Respond(call, prompt, response, (string)call.Body["ResponseReason"]);
            var request = Visible(call, "deploymentRequests").FirstOrDefault(r => Compare(r["DeploymentRequestId"], (string)prompt["DeploymentRequestId"]) == 0);
            bool isPending = Visible(call, "prompts").Any(p => Compare(p["DeploymentRequestId"], (string)prompt["DeploymentRequestId"]) == 0 && (string)p["StateString"] == "Pending");
            if (request != null && (string)request["Status"] == "Pending" && (response == "Deny" || !isPending))
            {
                SetRequestStatus(request, response);
            }
            return prompt;
        }

        private void Respond(Call call, JObject prompt, string response, string reason)
        {
            prompt["Response"] = response;
            prompt["ResponseReason"] = reason;
            prompt["RespondedUserId"] = UserOf(call);
            prompt["RespondedTime"] = DateTime.UtcNow;
            prompt["StateString"] = "Completed";
        }

        private static void SetRequestStatus(JObject request, string response)
        {
            string status = response == "Deny" ? "Denied" : "Approved";
            request["Status"] = status;
            request["Message"] = "Request " + status.ToLowerInvariant();
        }

        #endregion

        #region ARM templates and Azure

        private object CreateVmOptions(Call call)
        {
            var connection = Find(call, "subscriptionConnections", call.Id);
            return new
            {
                ComputeInstances = Items("computeInstances"),
                TemplateDefs = Items("vmTemplates").Where(t => Compare(t["ConnectionId"], (string)connection["ConnectionId"]) == 0)
            };
        }

        private object ArmDeploymentOptions(Call call)
        {
            var connection = Find(call, "subscriptionConnections", call.Id);
            return new
            {
                ConnectionName = connection["ConnectionName"], SubscriptionConnectionId = connection["Id"],
                IsAllowNewResourceGroupCreation = (bool?)connection["IsAllowNewResourceGroupCreation"] ?? false,
                Locations = Items("azureLocations"),
                AzureResourceGroups = Visible(call, "azureResourceGroups").Where(g => Compare(g["SubscriptionConnectionId"], call.Id) == 0
                    && Compare(g["ResourceGroupId"], call.Query["ResourceGroupId"]) == 0),
                TemplateInfos = Visible(call, "armTemplates")
            };
        }

        /// <summary>
        /// The stored parameters, or else those of the template's "parameters" section: allowed values
        /// make an Option, and a default that is an expression is not configurable.
        /// </summary>
        private static JToken Parameters(JObject template)
        {
            if (template["TemplateParameters"] != null && template["TemplateParameters"].Type != JTokenType.Null)
            {
                return template["TemplateParameters"];
            }
            var parameters = (JObject)JObject.Parse((string)template["TemplateJson"])["parameters"] ?? new JObject();
            return JArray.FromObject(parameters.Properties().Select(p => new
            {
                p.Name,
                Type = p.Value["allowedValues"] != null ? "Option" : (string)p.Value["type"],
                DefaultValue = DefaultText(p.Value),
                IsConfigurable = !(p.Value["defaultValue"] is JValue d && ((string)d ?? "").StartsWith("[")),
                OptionValues = p.Value["allowedValues"]?.ToDictionary(v => (string)v, v => (string)v)
            }));
        }

        /// <summary>A parameter's default as text: an array or object default is carried as its JSON.</summary>
        private static string DefaultText(JToken parameter) =>
            parameter["defaultValue"] is JContainer json ? json.ToString(Formatting.None) : (string)parameter["defaultValue"];

        /// <summary>
        /// Fails when a configurable parameter has neither a value nor a default; else creates the
        /// template's resources, and the resource group when it is new.
        /// </summary>
        private object DeployArmTemplate(Call call)
        {
            var template = Find(call, "armTemplates", call.Id);
            var input = call.Body["Input"];
            var values = (input["TemplateParamValues"]?["Values"] ?? new JArray()).ToDictionary(v => (string)v["Name"], v => (string)v["Value"]);
            var missing = Parameters(template).Where(p => (bool)p["IsConfigurable"] && string.IsNullOrEmpty((string)p["DefaultValue"])
                && (!values.TryGetValue((string)p["Name"], out string v) || string.IsNullOrEmpty(v))).Select(p => (string)p["Name"]).ToList();
            string groupName = (string)input["ResourceGroupName"];
            string failure = missing.Count > 0 ? "Missing values for: " + string.Join(", ", missing) : null;
            if (failure == null && !Visible(call, "azureResourceGroups").Any(g => Compare(g["Name"], groupName) == 0))
            {
                var created = CreateAzureResourceGroup(new Call { Scope = call.Scope, User = call.User, Body = new JObject { ["Name"] = groupName, ["Location"] = call.Body["Location"],
                    ["ResourceGroupId"] = call.Body["ResourceGroupId"], ["SubscriptionConnectionId"] = call.Body["ConnectionId"] } });
                failure = (string)created["ErrorMessage"];
            }
            if (failure == null)
            {
                foreach (var resource in JObject.Parse((string)template["TemplateJson"])["resources"] ?? new JArray())
                {
                    string resourceName = Regex.Replace((string)resource["name"], @"^\[parameters\('(\w+)'\)\]$", m => values.TryGetValue(m.Groups[1].Value, out string v) ? v : m.Value);
                    Upsert(call, "azureResources", JObject.FromObject(new { Name = resourceName, Type = (string)resource["type"], ResourceGroupName = groupName }));
                }
            }
            return Upsert(call, "deployments", JObject.FromObject(new
            {
                Name = (string)call.Body["DeploymentName"] ?? string.Format("{0}-{1}", template["Name"], NextId("deployments")),
                Status = failure == null ? "Succeeded" : "Failed", StatusString = failure == null ? "Succeeded" : "Failed", CreatedOn = DateTime.UtcNow, CompletedTime = DateTime.UtcNow, ResourceGroupName = groupName,
                Message = failure ?? string.Format("Deployed '{0}' to '{1}' in {2}", template["Name"], groupName, call.Body["Location"])
            }));
        }

        private object CloneRepositoryTemplate(Call call)
        {
            var repository = Find(call, "repositoryTemplates", (string)call.Body["TemplateId"]);
            var template = Upsert(call, "armTemplates", JObject.FromObject(new { Name = (string)call.Body["Name"] ?? (string)repository["Name"], TemplateJson = repository["TemplateJson"] }));
            return new { ResourceTemplateId = template["ResourceTemplateId"], Params = new { Parameters = Parameters(template) } };
        }

        private static JObject Response(bool isSuccess, string message, string details) =>
            JObject.FromObject(new { IsSuccess = isSuccess, ErrorMessage = message, ErrorDetails = details });

        private JObject CreateAzureResourceGroup(Call call)
        {
            string name = (string)call.Body["Name"];
            string location = (string)call.Body["Location"] ?? (string)Visible(call, "subscriptionConnections").FirstOrDefault(c => Compare(c["Id"], (string)call.Body["SubscriptionConnectionId"]) == 0)?["DefaultLocation"];
            if (Visible(call, "azureResourceGroups").Any(g => Compare(g["Name"], name) == 0))
            {
                return Response(false, string.Format("Resource group '{0}' already exists", name), null);
            }
            if (!Items("azureLocations").Any(l => Compare(l["Name"], location ?? "") == 0))
            {
                return Response(false, string.Format("Location '{0}' is not available", location), "Available: " + string.Join(", ", Items("azureLocations").Select(l => l["Name"])));
            }
            Upsert(call, "azureResourceGroups", JObject.FromObject(new
            {
                Name = name, Location = location, Status = "Succeeded", Tags = new Dictionary<string, string> { ["createdBy"] = UserOf(call) },
                ResourceGroupId = call.Body["ResourceGroupId"], SubscriptionConnectionId = call.Body["SubscriptionConnectionId"]
            }));
            return Response(true, null, string.Format("Created '{0}' in {1}", name, location));
        }

        private object DeleteAzureResourceGroup(Call call)
        {
            string name = (string)call.Body["Name"];
            var group = Visible(call, "azureResourceGroups").FirstOrDefault(g => Compare(g["Name"], name) == 0);
            if (group == null)
            {
                return Response(false, string.Format("Resource group '{0}' not found", name), null);
            }
            var resources = Visible(call, "azureResources").Where(r => Compare(r["ResourceGroupName"], name) == 0).ToList();
            resources.ForEach(r => r.Remove());
            group.Remove();
            return Response(true, null, string.Format("Deleted '{0}' and its {1} resource(s)", name, resources.Count));
        }

        private object DeleteAzureResource(Call call)
        {
            var resource = Visible(call, "azureResources").FirstOrDefault(r => Compare(r["ResourceGroupName"], (string)call.Body["ResourceGroupName"]) == 0
                && Compare(r["Name"], (string)call.Body["Name"]) == 0 && Compare(r["Type"], (string)call.Body["Type"]) == 0);
            if (resource == null)
            {
                return Response(false, string.Format("Resource '{0}' of type '{1}' not found in '{2}'", call.Body["Name"], call.Body["Type"], call.Body["ResourceGroupName"]), null);
            }
            resource.Remove();
            return Response(true, null, string.Format("Deleted '{0}'", call.Body["Name"]));
        }

        #endregion
    }
}
