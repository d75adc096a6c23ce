/*
 * Runs the tool in-process through Tool.Run and checks only the text it prints. The tests cover
 * how arguments are handled: listing commands when none or an unknown one is given, naming a
 * missing required parameter, case-insensitive names, bare switches read as true, failures
 * reported through one error line, and the /pause prompts. One test swaps Console.In and puts it
 * back, because /pause reads from it.
 */
using System;
using System.IO;
using Xunit;

namespace VConnect.Tests
{
    public class CommandLineTests
    {
        [Fact]
        public void NoCommandListsEveryCommandByGroupWithParametersAndSwitches()
        {
            // With no arguments the listing shows group headers in brackets and optional
            // parameters with their default in brackets. It shows required ones with their type in
            // angle brackets and global parameters marked required.
            string output = Tool.Run();
            Assert.Contains("[License]", output);
            Assert.Contains("[Admin Request Management]", output);
            Assert.Contains("GenerateMachineKey [/length:128]", output);
            Assert.Contains("HashPass /password:<String>", output);
            Assert.Contains("/VConnectApiEndpoint (required)", output);
        }

        [Fact]
        public void UnknownCommandSaysSoAndLists()
        {
            string output = Tool.Run("NoSuchCommand");
            Assert.Contains("Unknown command: 'NoSuchCommand'", output);
            Assert.Contains("[Security]", output);
        }

        [Fact]
        public void MissingRequiredParameterIsNamedAndTheCommandDoesNotRun()
        {
            // Only /serverName is given, so /databaseName is named. Because the generated 'Data
            // Source' text is absent, the command body never ran.
            string output = Tool.Run("GenerateConnectionString", "/serverName:db1");
            Assert.Contains("Missing required parameter: /databaseName", output);
            Assert.DoesNotContain("Data Source", output);
        }

        [Fact]
        public void CommandAndParameterNamesMatchInAnyCaseAndABareSwitchMeansTrue()
        {
            // The value of /databasename holds a colon, and the expected 'Initial Catalog=vc:main'
            // shows that only the first colon splits name from value.
            string output = Tool.Run("generateconnectionstring", "/SERVERNAME:db1", "/databasename:vc:main", "/isUseIntegratedSecurity");
            Assert.Contains("Data Source=db1;Initial Catalog=vc:main;Integrated Security=True", output);
        }

        [Fact]
        public void ValueThatDoesNotConvertEndsInTheProgramsErrorLine()
        {
            // 'abc' cannot become the length number, so the FormatException surfaces through the
            // general error line rather than as a parameter message.
            string output = Tool.Run("GenerateMachineKey", "/length:abc");
            Assert.Contains("Error executing command: System.FormatException", output);
        }

        [Fact]
        public void ExceptionFromACommandReachesMainUnwrapped()
        {
            // Without credentials, each of the three API parameters is named before the command's
            // own exception. Matching 'System.Exception' directly shows the exception is not
            // wrapped in another type.
            string output = Tool.Run("ListConnections");
            Assert.Contains("Command Requires /VConnectApiEndpoint:", output);
            Assert.Contains("Command Requires /VConnectApiUserName:", output);
            Assert.Contains("Command Requires /VConnectApiPassword:", output);
            Assert.Contains("Error executing command: System.Exception: Required VConnect API Credentials Not Found", output);
        }

        [Fact]
        public void ListVmPowerOperationsNeedsNoCredentials()
        {
            string output = Tool.Run("ListVmPowerOperations");
            Assert.Contains("Virtual Machine Supported Power Operations:", output);
            Assert.Contains("shutdownGuest", output);
            Assert.DoesNotContain("Command Requires", output);
        }

        [Fact]
        public void PauseWaitsBeforeAndAfterTheCommand()
        {
            var previous = Console.In;
            // One newline for each of the two prompts that /pause is expected to print.
            Console.SetIn(new StringReader("\n\n"));
            try
            {
                string output = Tool.Run("ListVmPowerOperations", "/pause");
                int first = output.IndexOf("Press enter to continue...", StringComparison.Ordinal);
                int command = output.IndexOf("Virtual Machine Supported Power Operations:", StringComparison.Ordinal);
                int last = output.LastIndexOf("Press enter to continue...", StringComparison.Ordinal);
                // first < command < last proves there is one prompt before the listing and one
                // after it. The output is passed as the failure message.
                Assert.True(first >= 0 && first < command && command < last, output);
            }
            finally
            {
                // Console.In is process-wide, so it is restored even when an assertion throws.
                Console.SetIn(previous);
            }
        }
    }
}
