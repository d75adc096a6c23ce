/*
 * Submits a script to the remote service as a simple-script job, then polls that job until it
 * reports completion, printing each status snapshot to the command writer. Every async client call
 * is blocked on with .Result, so the command runs synchronously from start to finish.
 */
namespace VConnect
{
    using SelbeLix.Common.CommandLineParser;
    using SelbeLix.WAP.VConnect.ApiClient.Authoring;
    using SelbeLix.WAP.VConnect.DataContracts.Authoring;
    using System;
    using System.Threading;

    public class ApiAuthoringCommands : ApiCommandsBase
    {
        #region Methods

        #region public Methods

        #region Simple Script Execution

        #region RunScript
        /// <summary>
        /// This command runs a script on the remote VConnect service. It will also query for long running job.
        /// </summary>
        [CommandLine(Group = "VConnect Authoring API")]
        public void RunScript(string scriptText)
        {
            this.Writer.WriteLine("RunScript");
            var authoringClient = this.GetAuthoringClient();

            // This fixed subscription id is passed both to the submit call and to every status
            // query, so the two must stay equal.
            string subscriptionId = "SimpleScript";
            var jobInfo = authoringClient.ExecuteScriptAsync(new ExecuteScriptInput() { SubscriptionId = subscriptionId, IsSimpleScript = true, ScriptText = scriptText }).Result;

            Writer.WriteLine(String.Format("Long Running Job: {0}", jobInfo.JobId));
            var adminClient = this.GetAdminClient();

            while (true)
            {
                var statusInfo = authoringClient.GetLongJobStatusAsync(subscriptionId, jobInfo.JobId).Result;
                this.Writer.WriteLine(String.Format("\r\nResult: Completed: {0}. \r\nMessage: '{1}'. \r\nError: '{2}'. \r\nData: '{3}'.", statusInfo.IsComplete, statusInfo.SuccessMessage, statusInfo.ErrorMessage, statusInfo.DataJson));
                if (statusInfo.IsComplete)
                {
                    break;
                }

                // Waits 300 ms between polls; the loop has no count or time limit, so it ends only
                // when IsComplete is true or a call throws.
                Thread.Sleep(300);
            }
        }
        #endregion // RunScript

        #endregion // Simple Script Execution

        #endregion

        #endregion // Methods
    }

}
