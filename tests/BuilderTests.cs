/*
 * Runs the Builder entry point with standard error captured and checks its exit codes and messages
 * for a missing licence, an unsigned one and a signed one without its host certificate. It also
 * checks that BuildConfiguration reads the company name, the install folder and the public key
 * from a builder licence.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Xml;
using Builder;
using Xunit;

namespace Tests
{
    public class BuilderTests
    {
        /// <summary>
        /// Console.Error is swapped for a StringWriter and restored in finally, even when Main
        /// throws, so later output goes to the real stream again.
        /// </summary>
        private static (int, string) RunBuilder(params string[] args)
        {
            var Error = new StringWriter();
            var OldError = Console.Error;
            Console.SetError(Error);
            try
            {
                return (Program.Main(args), Error.ToString());
            }
            finally
            {
                Console.SetError(OldError);
            }
        }

        /// <summary>
        /// Signs with a fresh RSA key using an enveloped signature over the whole document (the
        /// empty reference URI) and appends the Signature element to the root. Whitespace is
        /// preserved so that the saved file matches what was signed.
        /// </summary>
        private static string WriteLicence(string strXml, bool bSign)
        {
            var xd = new XmlDocument { PreserveWhitespace = true };
            xd.LoadXml(strXml);
            if (bSign)
            {
                var Signed = new SignedXml(xd) { SigningKey = new RSACryptoServiceProvider(1024) };
                var Ref = new Reference("");
                Ref.AddTransform(new XmlDsigEnvelopedSignatureTransform());
                Signed.AddReference(Ref);
                Signed.ComputeSignature();
                xd.DocumentElement.AppendChild(xd.ImportNode(Signed.GetXml(), true));
            }
            // GetTempFileName creates an empty file, which Save then overwrites.
            string strPath = Path.GetTempFileName();
            xd.Save(strPath);
            return strPath;
        }

        [Fact]
        public void EveryLicenceIsRefusedWithItsReason()
        {
            const string c_strLicence = "<zenvarel-license><applicaton>megunolink</applicaton><license-id>" +
                "5b1d3a6e-8f0c-4c1e-9a57-2f1e0b7c9d44</license-id><company-name>Acme</company-name></zenvarel-license>";

            // The refusals are checked in turn. A missing file's message names the path, an
            // unsigned file reports the missing signature, and a signed file fails at the
            // certificate check, whose message names the host licence certificate.
            var (nCode, strError) = RunBuilder(Path.Combine(Path.GetTempPath(), "no-such-licence.xml"), "pw", ".");
            Assert.Equal(1, nCode);
            Assert.Contains("no-such-licence.xml", strError);

            (nCode, strError) = RunBuilder(WriteLicence(c_strLicence, false), "pw", ".");
            Assert.Equal(1, nCode);
            Assert.Contains("Missing signature", strError);

            (nCode, strError) = RunBuilder(WriteLicence(c_strLicence, true), "pw", ".");
            Assert.Equal(1, nCode);
            Assert.Contains("host licence certificate", strError);

            (nCode, strError) = RunBuilder();
            Assert.Equal(2, nCode);
            Assert.StartsWith("Usage:", strError);
        }

        [Fact]
        public void BuildConfigurationReadsCompanyFolderAndKey()
        {
            // The key's public XML becomes the licence's key element, and the file is left
            // unsigned; the test compares that XML with what the provider built by the
            // configuration exports.
            var Key = new RSACryptoServiceProvider(1024);
            string strPath = WriteLicence("<zenvarel-builder-license><company-name>Acme</company-name>" +
                "<company-install-folder>Acme Tools</company-install-folder>" + Key.ToXmlString(false) + "</zenvarel-builder-license>", false);

            var Config = new BuildConfiguration(strPath);

            Assert.Equal("Acme", Config.CompanyName);
            Assert.Equal("Acme Tools", Config.CompanyInstallFolder);
            Assert.Equal(Key.ToXmlString(false), Config.CryptoProvider.ToXmlString(false));
        }
    }
}
