// Replacement for the maker's licence library, written from what the tool's files call. It holds
// no key and makes none: activation still goes through the licensing server named in the tool.
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;
using Newtonsoft.Json;

namespace SelbeLix.License.Core
{
    public static class HardwareIdGenerator
    {
        /// <summary>The hash of this machine's fingerprint.</summary>
        public static string Value()
        {
            return GetHash(GetHwId());
        }

        /// <summary>A fingerprint of this machine: its name, its machine id and its processors.</summary>
        public static string GetHwId()
        {
            string machineId = File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : "";
            return string.Join("-", Environment.MachineName, machineId, Environment.ProcessorCount, Environment.OSVersion.Platform);
        }

        /// <summary>SHA-256 of the UTF-8 text, as uppercase hex.</summary>
        public static string GetHash(string text)
        {
            using (var sha = SHA256.Create())
            {
                return string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes(text)).Select(b => b.ToString("X2")));
            }
        }
    }
}

namespace SelbeLix.License
{
    using SelbeLix.License.Core;

    public static class Lutil
    {
        public static string GetHwId()
        {
            return HardwareIdGenerator.Value();
        }

        /// <summary>Base64 to UTF-8 text, the format of the activation text.</summary>
        public static string Decode(string text)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(text));
        }

        /// <summary>The activation request as Base64 of its JSON form.</summary>
        public static string ActivationInputToString(string licenseKey, string hardwareId, string emailId, bool isActivation, string previousActivation, bool isTransfer)
        {
            string json = JsonConvert.SerializeObject(new { licenseKey, hardwareId, emailId, isActivation, previousActivation, isTransfer });
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(json));
        }

        /// <summary>
        /// The activation content is an XML document whose Data element is signed, in its Signature
        /// element (Base64), with the private half of the given RSA public key. Returns the data when
        /// the signature holds and null on any failure.
        /// </summary>
        public static string InternalValidateAndGetActivationInfo(string activationContent, string publicKeyXml)
        {
            try
            {
                var doc = XElement.Parse(activationContent);
                string data = (string)doc.Element("Data");
                byte[] signature = Convert.FromBase64String((string)doc.Element("Signature"));
                using (var rsa = new RSACryptoServiceProvider())
                {
                    rsa.FromXmlString(publicKeyXml);
                    return rsa.VerifyData(Encoding.UTF8.GetBytes(data), CryptoConfig.MapNameToOID("SHA256"), signature) ? data : null;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
