/*
 * Serves as the program entry point. It prints the executable name and a banner, handles an
 * optional /pause flag, and registers the command objects with ToolUtil. The remaining arguments
 * then go to ToolUtil.Main for dispatch. Any exception escaping dispatch is printed instead of
 * ending the process with an unhandled exception.
 */
using SelbeLix.Common.CommandLineParser;
using SelbeLix.License;
using SelbeLix.WAP.VConnect.ApiClient;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace VConnect
{
    class Program
    {
        static void Main(string[] args)
        {
            Console.WriteLine(Path.GetFileName(Assembly.GetExecutingAssembly().Location));
            Console.ForegroundColor = ConsoleColor.Green;
            Console.WriteLine("Copyright NORTHWIND TOOLS LLC 2014 - 2017.");
            Console.WriteLine("---------------------------------------");
            Console.ResetColor();
            bool isWait = false;
            List<string> argsList = new List<string>(args);
            // "/pause" is matched exactly and case-sensitively. Remove drops only its first
            // occurrence, so a repeated flag still reaches ToolUtil. The flag waits for Enter both
            // before and after the command runs.
            if (argsList.Contains("/pause"))
            {
                Console.WriteLine("Press enter to continue...");
                Console.ReadLine();
                argsList.Remove("/pause");
                isWait = true;
            }
            try
            {
                // Each command object is created once and handed to ToolUtil, which performs
                // argument matching and invocation.
                ToolUtil toolUtil = new ToolUtil();
                toolUtil.AddTool(new Utilities());
                toolUtil.AddTool(new LicenseCommands());
                toolUtil.AddTool(new ApiConnectionCommands());
                toolUtil.AddTool(new ApiVmCommands());
                toolUtil.AddTool(new ApiLogsCommands());
                toolUtil.AddTool(new ApiTemplateCommands());
                toolUtil.AddTool(new ApiConfigSettingsCommands());
                toolUtil.AddTool(new ApiAuthoringCommands());
                toolUtil.AddTool(new ApiDeploymentRequestCommands());
                toolUtil.AddTool(new VConnect.Wap.TenantSubscriptionCommands());
                toolUtil.AddTool(new VConnect.Wap.TenantVmCommands());
                toolUtil.AddTool(new VConnect.Wap.TenantAzureCommands());
                toolUtil.AddTool(new VConnect.Wap.TenantDeploymentCommands());
                toolUtil.Main(argsList.ToArray());
            }
            catch (Exception exp)
            {
                // Passing the exception object prints its full ToString, including type, message
                // and stack trace.
                Console.WriteLine("Error executing command: {0}", exp);
            }
            // Without /pause the program exits right after the command finishes.
            if (!isWait)
            {
                return;
            }
            Console.WriteLine("Press enter to continue...");
            Console.ReadLine();
        }


    }
}
