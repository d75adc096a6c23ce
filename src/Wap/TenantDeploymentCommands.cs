/*
 * Command-line commands for tenant deployments and request-management prompts. Each gets the
 * tenant client, calls it with SubscriptionId, blocks on the task, and prints through
 * ObjectHelper.PrintTable or the Helper prompt printers. Prompts listed by the prompt queries are
 * answered with UpdatePrompt using their Guid.
 */
using System;
using SelbeLix.Common.CommandLineParser;
using SelbeLix.WAP.VConnect.DataContracts;
using SelbeLix.WAP.VConnect.DataContracts.DataContracts.Azure;
using SelbeLix.WAP.VConnect.DataContracts.RequestManagement;

using SelbeLix.WAP.VConnect.DataContracts.Deployments;
using SelbeLix.WAP.VConnect.ApiClient;


namespace VConnect.Wap
{
    public class TenantDeploymentCommands : WapApiCommandsBase
    {
        #region Deployments


        /// <summary>
        /// Prints deployments as a table with seven columns. nameof keeps the column names tied to
        /// the DeploymentInfoOut property names, so renaming a property updates the table too.
        /// </summary>
        [CommandLine(Group = "Deployments")]
        public void ListDeployments()
        {
            var deployments = GetTenantClient()
                .GetDeploymentsAsync(SubscriptionId).Result;

            ObjectHelper.PrintTable(Writer, deployments,
                nameof(DeploymentInfoOut.DeploymentId),
                nameof(DeploymentInfoOut.Name),
                nameof(DeploymentInfoOut.StatusString),
                nameof(DeploymentInfoOut.Message),
                nameof(DeploymentInfoOut.Exception),
                nameof(DeploymentInfoOut.CreatedOn),
                nameof(DeploymentInfoOut.CompletedTime));
        }
        #endregion

        /// <summary>
        /// id is passed to the client as the deployment request whose prompts are listed.
        /// Helper.PrintPrompts does the formatting.
        /// </summary>
        [CommandLine(Group = "Request Management")]
        public void GetTenantDeplpoymentRequestPrompts( long id)
        {
            Writer.WriteLine("GetTenantDeplpoymentRequestPrompts" + Environment.NewLine);
            
            var prompts = GetTenantClient().GetDeploymentRequestPromptsAsync( SubscriptionId, id).Result;
            Helper.PrintPrompts(Writer, prompts);
        }

        /// <summary>
        /// Wraps the answer into a PromptResponseInput, with responseReason optional. The updated
        /// prompt is printed from the result.
        /// </summary>
        [CommandLine(Group = "Request Management")]
        public void UpdatePrompt(Guid promptId, string response, string responseReason = null)
        {
            Writer.WriteLine("UpdatePrompt" + Environment.NewLine);
            
            var result = GetTenantClient().UpdatePrompt( SubscriptionId, new PromptResponseInput { PromptId = promptId, Response = response, ResponseReason = responseReason }).Result;
            Helper.PrintPrompt(Writer, result);
        }

        [CommandLine(Group = "Request Management")]
        public void CancelDeploymentRequestWorkflow(long requestFormId)
        {
            Writer.WriteLine("CancelWorkflow" + Environment.NewLine);
            // Wait() blocks, so the success line is written only when the cancel call did not
            // throw.
            GetTenantClient().CancelDeploymentRequestAsync( SubscriptionId,
                requestFormId).Wait();
            Writer.WriteLine("CancelWorkflow resulted in success." + Environment.NewLine);
        }

        /// <summary>
        /// startIndex and top page through the results, and a null startTime is passed through. The
        /// client takes startTime before startIndex, the reverse of this command's parameter order.
        /// </summary>
        [CommandLine(Group = "Request Management")]
        public void GetTenantPendingUserPrompts(long startIndex, int top, DateTime? startTime = null)
        {
            Writer.WriteLine("GetPendingUserPrompts" + Environment.NewLine);
            var prompts = GetTenantClient().GetPendingUserPromptsAsync( SubscriptionId, startTime, startIndex, top).Result;

            Helper.PrintPrompts(Writer,prompts);
        }

        /// <summary>
        /// Same paging and argument order as GetTenantPendingUserPrompts, but for completed
        /// prompts.
        /// </summary>
        [CommandLine(Group = "Request Management")]
        public void GetTenantCompletedUserPrompts(long startIndex, int top, DateTime? startTime = null)
        {
            Writer.WriteLine("GetCompletedUserPrompts" + Environment.NewLine);
            var prompts = GetTenantClient().GetCompletedUserPromptsAsync(SubscriptionId, startTime, startIndex, top).Result;
            Helper.PrintPrompts(Writer, prompts);
        }
    }
}
