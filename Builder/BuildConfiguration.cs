/*
 * Reads an XML license file once in the constructor and exposes its company name, install folder
 * and an RSA provider built from the file's RSAKeyValue element. All setters are private, so the
 * values stay fixed after construction.
 */
using System.Security.Cryptography;
using System.Xml;

namespace Builder
{
    class BuildConfiguration
    {
        public string CompanyName { get; private set; }
        public string CompanyInstallFolder { get; private set; }
        public RSACryptoServiceProvider CryptoProvider { get; private set; }

        public BuildConfiguration(string strLicenseFile)
        {
            XmlDocument xdLicense = new XmlDocument();
            xdLicense.Load(strLicenseFile);

            // A missing node makes SelectSingleNode return null, so .Value throws here rather than
            // leaving the property null.
            CompanyName = xdLicense.SelectSingleNode("//zenvarel-builder-license/company-name/text()").Value;
            CompanyInstallFolder = xdLicense.SelectSingleNode("//zenvarel-builder-license/company-install-folder/text()").Value;

            XmlNode node = xdLicense.SelectSingleNode("//zenvarel-builder-license/RSAKeyValue");
            CryptoProvider = new RSACryptoServiceProvider();
            // The whole RSAKeyValue element, tags included, is passed to FromXmlString.
            CryptoProvider.FromXmlString(node.OuterXml);
        }
    }
}
