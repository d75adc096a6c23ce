/*
 * Provides the "License" command group, which asks a licensing server for activation content and
 * stores it as License.cal. The online command passes Lutil.GetHwId() into
 * Lutil.ActivationInputToString. The offline command passes the decoded activationText in that
 * same position. Both post an ActivationTextOut and read back an ActivationInfoOut. A non-empty
 * ErrorMessage is printed in red; otherwise Content goes to ReplaceActivationFile. All messages go
 * straight to Console through the static colored helpers, not through Writer.
 */
using SelbeLix.Common.CommandLineParser;
using SelbeLix.License;
using SelbeLix.WAP.VConnect.ApiClient;
using SelbeLix.WAP.VConnect.ApiClient.DataContracts.License;
using SelbeLix.WAP.VConnect.DataContracts;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;

/// <summary>  Namespace   VConnect   </summary> 
namespace VConnect
{
    /// <summary>  Class   LicenseCommands     </summary>
    public class LicenseCommands : ICommandLine
    {
        /// <summary>
        /// Backing field for Writer, created lazily as in CommandLineBase.
        /// </summary>
        private TextWriter writer;

        public List<CommandMethod> Methods { get; set; }
        public List<Switch> Switches { get; set; }
        /// <summary>
        /// Writer satisfies ICommandLine, but none of the commands in this class write through it.
        /// </summary>
        public TextWriter Writer
        {
            get
            {
                if (writer == null)
                {
                    writer = new ConsoleWriter();
                }
                return writer;
            }
            set
            {
                writer = value;
            }
        }

        [CommandLineAttribute(Group = "License")]
        public void ActivateOnline(string licenseKey, string emailId, string licenseFileTargetDir = null)
        {
            // A new HttpClient is created on every invocation.
            HttpClient httpClient = new HttpClient();
            ActivationTextOut activationInput = new ActivationTextOut
            {
                ActivationKey = Lutil.ActivationInputToString(licenseKey, Lutil.GetHwId(), emailId, true, null, false)
            };
            try
            {
                string calServerActivateUrl = "https://licensing.example/api/Activation/Activate";
                // Two blocking .Result calls send the request and deserialize the body. The HTTP
                // status is not checked before reading, and any network or parsing failure lands
                // in the catch below with only its message printed.
                ActivationInfoOut activationInfoTask = httpClient.PostAsJsonAsync(calServerActivateUrl, activationInput).Result.Content.ReadAsAsync<ActivationInfoOut>().Result;
                // Any non-empty ErrorMessage counts as failure, whatever Content holds.
                bool isError = !string.IsNullOrEmpty(activationInfoTask.ErrorMessage);
                if (isError)
                {
                    WriteErrorOutput("Activation Error: {0}", new object[]
                    {
                        activationInfoTask.ErrorMessage
                    });
                }
                else
                {
                    // The online path passes true, so the content must pass Lutil validation
                    // before it is written.
                    ReplaceActivationFile(activationInfoTask.Content, licenseFileTargetDir, true);
                }
            }
            catch (Exception e)
            {
                WriteErrorOutput("Error activating license: {0}", new object[]
                {
                    e.Message
                });
            }
        }

        [CommandLineAttribute(Group = "License")]
        public void ActivateOffline(string licenseKey, string emailId, string activationText, string licenseFileTargetDir = null)
        {
            // activationText is decoded before the try block, so an exception from Lutil.Decode or
            // ActivationInputToString here is not caught by this method and propagates to the
            // caller.
            ActivationTextOut activationInput = new ActivationTextOut
            {
                ActivationKey = Lutil.ActivationInputToString(licenseKey, Lutil.Decode(activationText), emailId, true, null, false)
            };
            HttpClient httpClient = new HttpClient();
            try
            {
                string calServerActivateUrl = "https://licensing.example/api/Activation/Activate";
                ActivationInfoOut activationInfoTask = httpClient.PostAsJsonAsync(calServerActivateUrl, activationInput).Result.Content.ReadAsAsync<ActivationInfoOut>().Result;
                bool isError = !string.IsNullOrEmpty(activationInfoTask.ErrorMessage);
                if (isError)
                {
                    WriteErrorOutput("Activation Error: {0}", new object[]
                    {
                        activationInfoTask.ErrorMessage
                    });
                }
                else
                {
                    // Passing false skips validation, so the server's content is written as
                    // received.
                    ReplaceActivationFile(activationInfoTask.Content, licenseFileTargetDir, false);
                }
            }
            catch (Exception ex)
            {
                WriteErrorOutput("Error activating license: {0}", new object[]
                {
                    ex.Message
                });
            }
        }

        /// <summary>
        /// Writes the file only when validation is skipped or returns a non-null result. The file
        /// receives activationContent as given, not its decoded form.
        /// </summary>
        private static void ReplaceActivationFile(string activationContent, string licenseFileTargetDir, bool isValidate = true)
        {
            string VConnectActivationPublicKeyXml = "PFJTQUtleVZhbHVlPjxNb2R1bHVzPnF6K1BCSUpMTTJDOEVxMXlzU0dFNDVSckJjS2FEYXJDYkhpYlY1QTZkWGtMOXpIRDM2S0sxZVRpMzIxUGZoY2c3TmxFSmhOY1U1STFoczdQc2d5eC83YnNqWWxQR1BvallEc2tRTTl2alpnTFJOVlpCK3gxVE9lYTJRdWNRWE1tckt3SUlJbjEycEx0b05jelhHZHJZZURORHM5WXhITGZkSFFoemNxTy92di9NTWIvaGlhZTlBZGI2dGh1b2hjN2o0S3FMUFUwbDcyTHlnd2xiSUd1ZnhmYW8yTEhHbzdXelB1OFVKd0ZzZUxPYXN2S253MzdLVkx2VEpCVVFvem1hMmNvUGc1c3dDNjlqam12OEc2QXY2cFZ5Ymh5WXFVY2V6ZEFaK0VqZ2JmcjlSRjlJZG9CdVJBcnBON20yb1FaMG9SaEZFSWxSZzU1TG53MnlLWU1OUT09PC9Nb2R1bHVzPjxFeHBvbmVudD5BUUFCPC9FeHBvbmVudD48L1JTQUtleVZhbHVlPg==";
            try
            {
                // Short-circuit evaluation means the Lutil validation call does not run at all
                // when isValidate is false.
                if (isValidate && Lutil.InternalValidateAndGetActivationInfo(Lutil.Decode(activationContent), Lutil.Decode(VConnectActivationPublicKeyXml)) == null)
                {
                    LicenseCommands.WriteErrorOutput("Activation info is invalid, not able to create a activation file", new object[0]);
                }
                else
                {
                    // Only null falls back to the application base directory. An empty string
                    // makes Path.Combine return just "License.cal", which resolves against the
                    // current working directory.
                    licenseFileTargetDir = (licenseFileTargetDir ?? AppDomain.CurrentDomain.BaseDirectory);
                    string filePath = Path.Combine(licenseFileTargetDir, "License.cal");
                    LicenseCommands.WriteSuccessOutput("Writing Activation File to: '{0}' ...", new object[]
                    {
                        filePath
                    });
                    // File.WriteAllText replaces any existing License.cal completely.
                    File.WriteAllText(filePath, activationContent);
                    LicenseCommands.WriteSuccessOutput("Completed !", new object[0]);
                }
            }
            catch (Exception ex)
            {
                LicenseCommands.WriteErrorOutput("Error validating and getting activation content: {0}", new object[]
                {
                    ex.Message
                });
            }
        }

        /// <summary>
        /// Both helpers format msg with args the way string.Format does, then reset the console
        /// color so later output is uncolored.
        /// </summary>
        public static void WriteErrorOutput(string errorMsg, params object[] args)
        {
            Console.ForegroundColor = ConsoleColor.Red;
            Console.WriteLine(errorMsg, args);
            Console.ResetColor();
        }

        public static void WriteSuccessOutput(string msg, params object[] args)
        {
            Console.ForegroundColor = ConsoleColor.Green;
            Console.WriteLine(msg, args);
            Console.ResetColor();
        }

    }
}
