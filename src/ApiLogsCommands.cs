/*
 * Fetches operation log entries from the admin client using optional filters and prints them
 * either as one comma-separated row per entry or as a multi-line block per entry. Console colors
 * set apart alternating rows, error or warning messages, and stack traces. The filters are passed
 * through unchanged, and a nested class holds the log-level strings that the block view compares
 * against.
 */
namespace VConnect
{
    using System;
    using System.Collections.Generic;

    using SelbeLix.Common.CommandLineParser;
    using SelbeLix.WAP.VConnect.ApiClient.DataContracts;
    
    public class ApiLogsCommands : ApiCommandsBase
    {
        #region Methods

        #region public Methods
        #region GetOperationLogs
        /// <summary>
        /// This command gets the operation logs.
        /// </summary>
        /// <param name="lastId"> [in,optional,default long.MaxValue]. It is the last id of the logs to show.</param>
        /// <param name="fromDateTime">[in.optional] Show the logs greater than or equal to the fromdate.</param>
        /// <param name="toDateTime">[in.optional] Show the logs lesser than or equal to the toDateTime.</param>
        /// <param name="logLevel">[in,optional] Show logs with a given log level.</param>
        /// <param name="resourceType">[in,optional] Show logs for a given resource type.</param>
        /// <param name="resourceId">[in,optional] Show logs for a given resource id.</param>
        /// <param name="top">[in,optional] Number of logs to return. </param>
        /// <param name="showAsTable">[in,optional] Show the logs as comma separated rows.</param>
        [CommandLine(Group = "VConnect Admin API")]
        public void GetOperationLogs(long lastId = long.MaxValue, DateTime? fromDateTime = null, DateTime? toDateTime = null, string logLevel = null, string resourceType = null, string resourceId = null, int? top = null, bool showAsTable = false)
        {
            Writer.WriteLine("\r\n*********************************************************************************");
            // Colors are set on Console while text goes through Writer, so a color only shows for
            // output that actually reaches the console.
            Console.ForegroundColor = ConsoleColor.White;
            Writer.WriteLine("Operation Logs \r\n");
            Console.ResetColor();
            Writer.WriteLine("*********************************************************************************");

            // All filters, including the long.MaxValue default for lastId and null for unset
            // values, go to the server as given; this method does no filtering or sorting of its
            // own, and .Result blocks until the list arrives.
            List<OperationLogInfo> oplogs = this.GetAdminClient().GetOperationLogs(lastId, fromDateTime, toDateTime, logLevel, resourceType, resourceId, top).Result;

            if (showAsTable)  
            {
                Writer.WriteLine("\r\nId, Timestamp, PreviousOpId, LogLevel, ResourceType, ResourceId, ResourceName, OpMessage");
                int rowCount = 0;
                foreach (OperationLogInfo oplog in oplogs)
                {
                    // The counter is pre-incremented, so the first row gets 1 and prints yellow,
                    // the second gets 2 and prints white, alternating from there.
                    if (++rowCount % 2 == 0)
                    {
                        Console.ForegroundColor = ConsoleColor.White;
                    }
                    else
                    {
                        Console.ForegroundColor = ConsoleColor.Yellow;
                    }
                    
                    // Only OpMessage is wrapped in quotes; a comma inside any other field adds an
                    // extra column to that row.
                    Writer.WriteLine(String.Format("{0}, {1}, {2}, {3}, {4}, {5}, {6}, \"{7}\"", oplog.Id, oplog.Timestamp, oplog.PreviousOpId, oplog.LogLevel, oplog.ResourceType, oplog.ResourceId, oplog.ResourceName, oplog.OpMessage));   
                    Console.ResetColor();
                }
            }
            else
            {
                foreach (OperationLogInfo oplog in oplogs)
                {
                    Writer.WriteLine(String.Format(" Id: {0} Timestamp: {1}", oplog.Id, oplog.Timestamp));
                    Writer.WriteLine(String.Format(" ResourceId: {0}", oplog.ResourceId));
                    Writer.WriteLine(String.Format(" ResourceType: {0}", oplog.ResourceType));
                    Writer.WriteLine(String.Format(" ResourceName: {0}", oplog.ResourceName));
                    Writer.WriteLine(String.Format(" SubscriptionId: {0}", oplog.SubscriptionId));
                    Writer.WriteLine(String.Format(" UserId: {0}", oplog.UserId));
                    Writer.WriteLine(String.Format(" ServerName: {0}", oplog.ServerName));
                    Writer.WriteLine(String.Format(" LogLevel: {0}", oplog.LogLevel));
                    Writer.WriteLine(String.Format(" OpTime: {0}", oplog.OpTime));
                    Writer.WriteLine(String.Format(" PreviousOpId: {0}", oplog.PreviousOpId));
                    
                    // This is exact, case-sensitive string equality against the OpLogLevels
                    // constants, so red applies only to levels spelled exactly ERROR or WARNING;
                    // every other value, including null, prints in green.
                    if (oplog.LogLevel == OpLogLevels.ERROR || oplog.LogLevel == OpLogLevels.WARNING)
                    {
                        Console.ForegroundColor = ConsoleColor.Red;
                        Writer.WriteLine(String.Format(" {0}", oplog.OpMessage));
                        Console.ResetColor();
                    }
                    else
                    {
                        Console.ForegroundColor = ConsoleColor.Green;
                        Writer.WriteLine(String.Format(" {0}", oplog.OpMessage));
                        Console.ResetColor();
                    }

                    // A stack trace is printed only when it is non-empty, in yellow below the
                    // message.
                    if (!String.IsNullOrEmpty(oplog.StackTrace))
                    {
                        Console.ForegroundColor = ConsoleColor.Yellow;
                        Writer.WriteLine(String.Format(" {0}", oplog.StackTrace));
                        Console.ResetColor();
                    }

                    Writer.WriteLine("\r\n");
                }

                // The closing rule is written only in block view, after all entries, and it is
                // written even when the list is empty.
                Writer.WriteLine("----------------------------------------------\r\n");
            }
        }
        #endregion

        #endregion // public Methods

        #region public Types
        /// <summary>
        /// String constants for log levels; in this file only WARNING and ERROR are read, when
        /// choosing the message color.
        /// </summary>
        public class OpLogLevels
        {
            public const string DEBUG = "DEBUG";
            public const string INFO = "INFO";
            public const string WARNING = "WARNING";
            public const string ERROR = "ERROR";
        }
        #endregion
        #endregion
    }
}
