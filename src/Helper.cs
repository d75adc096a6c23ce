/*
 * Static helpers that write prompt records to a TextWriter in a fixed indented layout, one block
 * per prompt followed by a single separator line.
 */
namespace VConnect
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    using SelbeLix.WAP.VConnect.Public.Contracts;
    using SelbeLix.WAP.VConnect.ApiClient.DataContracts;
    using SelbeLix.WAP.VConnect.DataContracts.Deployments;

    public static class Helper
    {
        #region Prompts

        public static void PrintPrompts (TextWriter writer, List<PromptInfoOut> prompts)
        {
            // Prompts are written in list order; an empty list still writes the separator.
            foreach (var p in prompts)
            {
                PrintPrompt(writer, p);
            }

            writer.WriteLine("----------------------------------------------------------------");
        }

        public static void PrintPrompt(TextWriter writer, PromptInfoOut p)
        {
            writer.WriteLine(String.Format("Title:     {0}", p.Title));
            writer.WriteLine(String.Format("Prompt Id: {0}", p.Id));
            writer.WriteLine(String.Format("\tPrompt Index: {0}, Request Id: {1}, For User: {2}, Status: {3}", p.Index, p.RequestFormId, p.RequestedUserId, p.StateString));
            writer.WriteLine(String.Format("\tUser Role: {0}, Requested Time: {1}", p.ParticipantRoleString, p.RequestedTime));
            writer.WriteLine("\tChoices:");
            // Each choice goes on its own line; PromptChoices must not be null, since foreach over
            // null throws.
            foreach (string ch in p.PromptChoices)
            {
                writer.WriteLine (String.Format("\t\t{0}", ch));
            }
            
            // The response line and the reason line are checked separately, so a reason is printed
            // even when no response is present.
            if (!String.IsNullOrEmpty(p.Response))
            {
                writer.WriteLine(String.Format("\tResponse: {0}, Responded By: {1}, Responded Time: {2}", p.Response, p.RespondedUserId, p.RespondedTime));
            }

            // See if there is an explanation attached
            if (!String.IsNullOrEmpty(p.ResponseReason))
            {
                writer.WriteLine(string.Format("\t\tResponseReason: '{0}'", p.ResponseReason));
            }

            // A blank line ends each prompt, keeping the blocks apart before the separator.
            writer.WriteLine("");
        }

        #endregion
    }
}
