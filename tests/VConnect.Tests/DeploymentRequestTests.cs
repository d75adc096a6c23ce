/*
 * Drives the admin commands for deployment requests, deployments, user prompts, users and approval
 * tiers, each test against its own Api instance in a using block. The ids expected come from the
 * data a fresh Api starts with: requests 1 (web-tier) and 2 (db-tier, Completed), tiers Tier1 and
 * Tier2, and an existing owner user. That is why a newly created request is expected as id 3.
 * Every change is read back through the matching Get command, and all assertions work on printed
 * text.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace VConnect.Tests
{
    public class DeploymentRequestTests
    {
        /// <summary>
        /// The template has one parameter with no default and one with 'Standard_LRS' as its
        /// default. The form check expects that default to appear as the parameter's value.
        /// </summary>
        private const string Template = "{\"parameters\":{\"storageAccountName\":{\"type\":\"string\"},\"skuName\":{\"type\":\"string\",\"defaultValue\":\"Standard_LRS\"}},\"resources\":[]}";

        [Fact]
        public void CreatedRequestIsListedWithItsFormAndPromptsAndIsApproved()
        {
            using (var api = new Api())
            {
                string file = Path.Combine(Tool.TempFolder(), "request.json");
                // The file is not written yet, so the command reports it missing before anything
                // is created.
                Assert.Contains("File not found:", api.Admin("CreateDeplpoymentRequest", "/subscriptionId:" + Api.Subscription, "/resourceGroupName:rg-dev", "/deploymentRequestJsonFile:" + file));
                File.WriteAllText(file, Template);
                // The request is created as id 3 because the starting data already holds requests
                // 1 and 2.
                string created = api.Admin("CreateDeplpoymentRequest", "/subscriptionId:" + Api.Subscription, "/resourceGroupName:rg-dev", "/deploymentRequestJsonFile:" + file, "/deploymentName:store1");
                Assert.Contains("DeploymentRequestId: 3", created);
                Assert.Contains("Id: 3, store1, Status: Pending", api.Admin("GetDeploymentRequests"));
                Assert.Contains("Request Type: AzureArmTemplate", api.Admin("GetDeploymentRequest", "/deploymentRequestId:3"));

                // The form combines the request's resource group, the template parameters with
                // their defaults, and the template attached as template.json.
                string form = api.Admin("GetRequestFormForDeploymentRequestId", "/deploymentRequestId:3");
                Assert.Contains("Title: Deployment Request: store1", form);
                Assert.Contains("\t[String] ResourceGroupName = rg-dev", form);
                Assert.Contains("\t[string] skuName = Standard_LRS", form);
                Assert.Contains("\tName: template.json", form);

                // A new request yields a pending prompt before anyone responds.
                Assert.Contains("For User: it-admin@contoso.example, Status: Pending", api.Admin("GetDeplpoymentRequestPrompts", "/id:3"));
                api.Admin("ApproveDeploymentRequest", "/deploymentRequestId:3");
                Assert.Contains("Id: 3, store1, Status: Approved", api.Admin("GetDeploymentRequests"));
                Assert.Contains("Response: Approve, Responded By: admin", api.Admin("GetDeplpoymentRequestPrompts", "/id:3"));
                // Once the request is approved, denying it fails with a 400 that names the current
                // status, so only a Pending request can be denied here.
                Assert.Contains("400 (BadRequest): Deployment request 3 is Approved, not Pending", api.Admin("DenyDeploymentRequest", "/deploymentRequestId:3"));
            }
        }

        [Fact]
        public void RequestsAreDeniedUpdatedDeletedAndCompletedOnesCanBeLeftOut()
        {
            using (var api = new Api())
            {
                Assert.Contains("Id: 2, db-tier, Status: Completed", api.Admin("GetDeploymentRequests"));
                // The default listing includes Completed request 2, and /isIncludeCompleted:false
                // drops it.
                Assert.DoesNotContain("Id: 2, db-tier", api.Admin("GetDeploymentRequests", "/isIncludeCompleted:false"));
                api.Admin("DenyDeploymentRequest", "/deploymentRequestId:1");
                Assert.Contains("Status: Denied", api.Admin("GetDeploymentRequest", "/deploymentRequestId:1"));
                // 'inprogress' is matched without regard to case and printed back as InProgress.
                api.Admin("UpdateDeploymentRequest", "/deploymentRequestId:1", "/status:inprogress", "/message:Redeploying");
                string updated = api.Admin("GetDeploymentRequest", "/deploymentRequestId:1");
                Assert.Contains("Status: InProgress", updated);
                Assert.Contains("Message: Redeploying", updated);
                api.Admin("DeleteDeploymentRequest", "/deploymentRequestId:1");
                Assert.DoesNotContain("web-tier", api.Admin("GetDeploymentRequests"));
            }
        }

        [Fact]
        public void GetDeploymentsTakesTheNewest()
        {
            using (var api = new Api())
            {
                // /take:1 keeps a single deployment, and the expected one is id 2, legacy-app, not
                // db-tier's.
                string output = api.Admin("GetDeployments", "/take:1");
                Assert.Contains("Deployment Id: 2, legacy-app, Status: Failed", output);
                Assert.DoesNotContain("db-tier", output);
            }
        }

        [Fact]
        public void UserPromptsArePagedAndFilteredByStartTime()
        {
            using (var api = new Api())
            {
                // For this user only the Tier1 prompt is pending, so the Tier2 prompt must not
                // appear.
                string pending = api.Admin("GetPendingUserPrompts", "/userId:owner@contoso.example", "/startIndex:0", "/top:10");
                Assert.Contains("Approve deployment 'web-tier' (Tier1)", pending);
                Assert.DoesNotContain("(Tier2)", pending);
                string completed = api.Admin("GetCompletedUserPrompts", "/userId:owner@contoso.example", "/startIndex:0", "/top:10");
                Assert.Contains("Response: Approve, Responded By: owner@contoso.example", completed);
                Assert.Contains("\t\tResponseReason: 'Sized as agreed'", completed);
                // The Tier2 review must print before the Tier1 approval of the same deployment.
                // InRange also fails when the review is missing, because IndexOf returns -1.
                Assert.InRange(completed.IndexOf("Review deployment 'db-tier' (Tier2)"), 0, completed.IndexOf("Approve deployment 'db-tier' (Tier1)"));
                // startIndex 1 with top 1 skips the first completed prompt, the review, and
                // returns only the approval.
                string page = api.Admin("GetCompletedUserPrompts", "/userId:owner@contoso.example", "/startIndex:1", "/top:1");
                Assert.Contains("Approve deployment 'db-tier'", page);
                Assert.DoesNotContain("Review deployment 'db-tier'", page);
                // A start time after the approval filters it out of the completed list.
                Assert.DoesNotContain("Approve deployment 'db-tier'", api.Admin("GetCompletedUserPrompts", "/userId:owner@contoso.example", "/startIndex:0", "/top:10", "/startTime:2026-11-21"));
            }
        }

        [Fact]
        public void UsersAreAddedUpdatedReadAndDeleted()
        {
            using (var api = new Api())
            {
                api.Admin("AddUser", "/userId:new@contoso.example", "/firstName:New", "/lastName:User");
                // UpdateUser replaces the fields for the given userId, and GetUser then reads the
                // new first name and title.
                api.Admin("UpdateUser", "/userId:new@contoso.example", "/firstName:Newer", "/lastName:User", "/title:Developer");
                string user = api.Admin("GetUser", "/userId:new@contoso.example");
                Assert.Contains("FirstName: Newer", user);
                Assert.Contains("Title: Developer", user);
                Assert.Contains("new@contoso.example", api.Admin("GetUserIds"));
                api.Admin("DeleteUser", "/userId:new@contoso.example");
                Assert.DoesNotContain("new@contoso.example", api.Admin("GetUserIds"));
            }
        }

        [Fact]
        public void CsvImportSkipsHeaderCommentsAndShortRowsAndUpdatesOrAdds()
        {
            using (var api = new Api())
            {
                // The file does not exist yet, so the first import only reports Not Found.
                string file = Path.Combine(Tool.TempFolder(), "users.csv");
                Assert.Contains("Not Found.", api.Admin("AddOrUpdateUsers", "/csvFile:" + file));
                // Each row tests one parser rule: a '#' comment line, a header line skipped by
                // default, an existing user to update, a row with too few fields, and a new user
                // to add.
                File.WriteAllLines(file, new[]
                {
                    "# comment@contoso.example,Com,Ment,c@c,T,B,D,C,US,,AD,contoso,cm",
                    "header@contoso.example,Head,Er,h@c,T,B,D,C,US,,AD,contoso,hh",
                    "owner@contoso.example,Olive,Owner,o@c,CTO,Cloud,Platform,Contoso,US,,AD,contoso,oo",
                    "short@contoso.example,Too,Short",
                    "csv@contoso.example,Carl,Csv,c@c,Dev,IT,Ops,Contoso,DE,owner@contoso.example,AD,contoso,cc"
                });
                string import = api.Admin("AddOrUpdateUsers", "/csvFile:" + file);
                // Carriage returns are stripped so the expected \n separators match whatever line
                // ending the tool writes.
                Assert.Contains("\tUpdating existing user..\n\t\tCompleted: owner@contoso.example", import.Replace("\r", ""));
                Assert.Contains("\tAdding new user..\n\t\tCompleted: csv@contoso.example", import.Replace("\r", ""));
                Assert.Contains("FirstName: Olive", api.Admin("GetUser", "/userId:owner@contoso.example"));
                string ids = api.Admin("GetUserIds");
                Assert.DoesNotContain("header@", ids);
                Assert.DoesNotContain("comment@", ids);
                Assert.DoesNotContain("short@", ids);

                // With /isContainsHeader:false the first non-comment line is read as data, so its
                // user is added.
                api.Admin("AddOrUpdateUsers", "/csvFile:" + file, "/isContainsHeader:false");
                Assert.Contains("header@contoso.example", api.Admin("GetUserIds"));
            }
        }

        [Fact]
        public void ApprovalTiersAndParticipantsAreManaged()
        {
            using (var api = new Api())
            {
                // The tier name goes through the generic /input parameter.
                api.Admin("AddApprovalTier", "/input:Tier3");
                Assert.Contains("Tier3", api.Admin("GetApprovalTiers"));
                // 'reviewer' is printed back as Reviewer, and the user type comes out as User when
                // none is given.
                api.Admin("AddApprovalParticipant", "/tierName:Tier3", "/userId:csv@contoso.example", "/role:reviewer");
                Assert.Contains("UserId: csv@contoso.example, Role: Reviewer, UserType: User, Tier: Tier3", api.Admin("GetApprovalTierParticipants", "/tierName:Tier3"));
                // Both role and userType are matched without regard to case: 'group' prints as
                // Group.
                api.Admin("UpdateApprovalParticipant", "/tierName:Tier3", "/userId:csv@contoso.example", "/role:Approver", "/userType:group");
                Assert.Contains("UserId: csv@contoso.example, Role: Approver, UserType: Group, Tier: Tier3", api.Admin("GetApprovalTierParticipants", "/tierName:Tier3"));
                api.Admin("DeleteApprovalParticipantWithName", "/tierName:Tier3", "/userId:csv@contoso.example");
                Assert.DoesNotContain("csv@contoso.example", api.Admin("GetApprovalTierParticipants", "/tierName:Tier3"));
                // Participant 2 is expected to be Tier2's only member, so deleting it leaves that
                // tier with no participants.
                api.Admin("DeleteApprovalParticipant", "/id:2");
                Assert.DoesNotContain("UserId:", api.Admin("GetApprovalTierParticipants", "/tierName:Tier2"));
                api.Admin("DeleteApprovalTier", "/tierName:Tier3");
                Assert.DoesNotContain("Tier3", api.Admin("GetApprovalTiers"));
            }
        }
    }
}
