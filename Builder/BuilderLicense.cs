using ML;
using ZENVAREL.Update;
using System;
using System.Collections.Generic;
using System.IO;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;
using Builder.Storage;
using ZENVAREL.ErrorHandling;
using Microsoft.Deployment.WindowsInstaller;
using InstallerException = Microsoft.Deployment.WindowsInstaller.InstallerException;
using LicenseException = Builder.BuilderLicenseException;


namespace Builder
{
	class BuilderLicense : IUpdateLicenseInfo
	{
		public string LicenseId { get; private set; }

		public bool AllowChanges { get; private set; }

		public string CompanyName { get; private set; }

		public string EmailAddress { get; private set; }

		public string Website { get; private set; }

		public string InstallFolder { get; private set; }

		public DateTime MaintenanceExpires { get; private set; }

		public bool IsMaintenanceExpired { get; private set; }

		public DateTime LicenseExpires { get; private set; }

		public bool IsLicenseExpired { get; private set; }

		public bool DoesLicenseExpire { get; private set; }

		public IReadOnlyCollection<InstallerStub> Installers => m_Installers;
		private List<InstallerStub> m_Installers = new List<InstallerStub>();

		public X509Certificate2 Certificate { get; private set; }
		DateTimeOffset? IUpdateLicenseInfo.ExpiryDate => MaintenanceExpires;

		/// <summary>
		/// Constructor method - loads the builder license from a file. The license file's signature must be valid, and it must be
		/// signed by a certificate provided with MegunoLink
		/// </summary>
		/// <param name="strLicensePath">Full path to the license file that is to be loaded.</param>
		/// <param name="strPassword">Password used to decrypt software publisher specific settings such as the code-signing certificate.</param>
		/// <exception cref="LicenseFaultException">If the license file isn't valid or can't be verified for authenticity.</exception>
		public BuilderLicense(string strLicensePath, string strPassword, string strSourceBaseFolder)
		{
			XmlDocument xdLicense = LoadLicenseFile(strLicensePath);
			XmlNode xnLicenseNode = CheckLicense(xdLicense, strLicensePath);
			LoadLicenseDetails(xnLicenseNode, strPassword, strSourceBaseFolder);
		}

		private static XmlDocument LoadLicenseFile(string strLicensePath)
		{
			try
			{
				// Whitespace must be preserved or the signed content changes and the signature
				// check fails on an intact file.
				var xdLicense = new XmlDocument { PreserveWhitespace = true };
				xdLicense.Load(strLicensePath);
				return xdLicense;
			}
			catch (FileNotFoundException)
			{
				throw;
			}
			catch (Exception exc) when (exc is SecurityException || exc is UnauthorizedAccessException || exc is IOException)
			{
				throw new LicenseFaultException($"Fault loading {strLicensePath}", exc);
			}
		}

		/// <summary>
		/// Constructor method - loads the builder license from a document. The license's signature must be valid, and it must be
		/// signed by a certificate provided with MegunoLink
		/// </summary>
		/// <param name="xdLicense">Document to load</param>
		/// <param name="strPassword">Password used to decrypt software publisher specific settings such as the code-signing certificate.</param>
		/// <exception cref="LicenseFaultException">If the license file isn't valid or can't be verified for authenticity.</exception>
		public BuilderLicense(XmlDocument xdLicense, string strPassword, string strSourceBaseFolder)
		{
			XmlNode xnLicenseNode = CheckLicense(xdLicense, String.Empty);
			LoadLicenseDetails(xnLicenseNode, strPassword, strSourceBaseFolder);
		}

		private XmlNode CheckLicense(XmlDocument xdLicense, string strLicensePath)
		{
			// The license details file is signed, check it is still intact and that it is signed by a certificate provided with this version of MegunoLink
			XmlNodeList ndsSignatures = xdLicense.GetElementsByTagName("Signature");
			// Only the first Signature element is verified; the pattern also guards against a
			// non-element node.
			if (!(ndsSignatures.Count > 0 && ndsSignatures[0] is XmlElement xeSignature))
			{
				throw new LicenseFaultException("Missing signature");
			}

			var signedXml = new SignedXml(xdLicense);
			signedXml.LoadXml(xeSignature);
			// Passing true verifies the signature value only and skips certificate chain and
			// revocation checks against the machine's trust store.
			if (!signedXml.CheckSignature(Certificates.GetMegunoLinkHostLicenseCertificate(), true))
			{
				throw new LicenseException("The license file " + strLicensePath + " is not valid");
			}

			// The root must be zenvarel-license; a correctly signed document with any other root is
			// still rejected.
			var xnLicenseNode = xdLicense.SelectSingleNode("/zenvarel-license");
			if (xnLicenseNode == null)
			{
				throw new LicenseException("The license file " + strLicensePath + " is not valid");
			}

			return xnLicenseNode;
		}

		/// <summary>
		/// Validates every required field before assigning company, e-mail and folder, so a failure
		/// leaves those properties unset.
		/// </summary>
		private void LoadLicenseDetails(XmlNode xnLicenseNode, string strPassword, string strSourceBaseFolder)
		{
			// Check this license is valid for this SKU of MegunoLink
			XmlNode strProductSku = xnLicenseNode.SelectSingleNode("applicaton/text()");
			if (strProductSku == null || strProductSku.Value != "megunolink")
			{
				throw new LicenseException("This license is not valid for MegunoLink");
			}

			XmlNode licenseIdNode = xnLicenseNode.SelectSingleNode("license-id/text()");
			if (licenseIdNode == null || !Guid.TryParse(licenseIdNode.Value, out Guid licenseId))
			{
				throw new LicenseException("The license does not contain a valid license id");
			}
			// Normalises the id to the lowercase hyphenated Guid form whatever format the file
			// used.
			LicenseId = licenseId.ToString();

			XmlNode strCompanyName = xnLicenseNode.SelectSingleNode("company-name/text()");
			if (strCompanyName == null || String.IsNullOrEmpty(strCompanyName.Value))
			{
				throw new LicenseException("The license does not contain a valid company name");
			}
			// Website is optional and reads all descendant text, unlike the required fields which
			// take only the first text node.
			Website = xnLicenseNode["website"]?.InnerText;

			XmlNode strEmailAddress = xnLicenseNode.SelectSingleNode("email-address/text()");
			if (strEmailAddress == null || String.IsNullOrEmpty(strEmailAddress.Value))
			{
				throw new LicenseException("The license does not contain a valid email address");
			}

			XmlNode strMaintenanceExpiration = xnLicenseNode.SelectSingleNode("builder-settings/maintenance-expires/text()");
			if (strMaintenanceExpiration == null)
			{
				throw new LicenseException("The license file is too old. Get a new one");
			}
			// Parsed as UTC so the comparison with UtcNow does not depend on the build machine's
			// time zone.
			MaintenanceExpires = XmlConvert.ToDateTime(strMaintenanceExpiration.Value, XmlDateTimeSerializationMode.Utc);
			IsMaintenanceExpired = (DateTime.UtcNow > MaintenanceExpires);

			// A missing license-expires element means a perpetual license, reported as
			// DateTime.MaxValue.
			XmlNode strLicenseExpiration = xnLicenseNode.SelectSingleNode("builder-settings/license-expires/text()");
			if (strLicenseExpiration == null)
			{
				DoesLicenseExpire = false;
				IsLicenseExpired = false;
				LicenseExpires = DateTime.MaxValue;
			}
			else
			{
				DoesLicenseExpire = true;
				LicenseExpires = XmlConvert.ToDateTime(strLicenseExpiration.Value, XmlDateTimeSerializationMode.Utc);
				IsLicenseExpired = (DateTime.UtcNow > LicenseExpires);
			}

			XmlNode strInstallFolder = xnLicenseNode.SelectSingleNode("builder-settings/company-install-folder/text()");
			if (strInstallFolder == null || String.IsNullOrEmpty(strInstallFolder.Value))
			{
				throw new LicenseException("The license does not contain a valid installation folder");
			}

			XmlNode strAllowChanges = xnLicenseNode.SelectSingleNode("builder-settings/allow-custom-license-details/text()");
			// Absent means changes are not allowed; a present but non-boolean value throws
			// FormatException.
			AllowChanges = ((strAllowChanges != null) && XmlConvert.ToBoolean(strAllowChanges.Value));

			XmlNode strCertificate = xnLicenseNode.SelectSingleNode("builder-settings/certificate/text()");
			if (strCertificate == null || String.IsNullOrEmpty(strCertificate.Value))
			{
				throw new LicenseException("The license does not contain a valid certificate");
			}

			// Get the Installer Stubs
			XmlNodeList nodes = xnLicenseNode.SelectNodes("builder-settings/installer-stubs/stub");
			foreach (XmlNode node in nodes)
			{
				System.Xml.XmlAttributeCollection attrs = node.Attributes;
				InstallerStub stub = new InstallerStub()
				{
					Tag = attrs["tag"].Value,
					Description = node.InnerText,
					Installed = false
				};
				UpdateStubStatus( stub, strSourceBaseFolder );
				m_Installers.Add( stub );
			}

			CompanyName = strCompanyName.Value;
			EmailAddress = strEmailAddress.Value;
			InstallFolder = strInstallFolder.Value;
			try
			{
				byte[] certificateData = Convert.FromBase64String(strCertificate.Value);
				// Exportable lets the private key be exported again later, e.g. for code signing;
				// a wrong password surfaces as a LicenseException.
				Certificate = new X509Certificate2(certificateData, strPassword, X509KeyStorageFlags.Exportable);
			}
			catch (CryptographicException exc)
			{
				throw new LicenseException(exc.Message);
			}
		}

		/// <summary>
		/// A stub counts as installed only when its folder holds exactly one top-level MSI with a
		/// readable ProductVersion; with zero or several MSIs, or no folder, it stays uninstalled.
		/// </summary>
		private void UpdateStubStatus( InstallerStub Stub, string strSourceBaseFolder )
		{
			string strFileInstallerDir = Path.Combine( strSourceBaseFolder, Stub.Tag );

			if( Directory.Exists( strFileInstallerDir ) )
			{
				string[] msiInstaller = Directory.GetFiles( strFileInstallerDir, "*.msi", SearchOption.TopDirectoryOnly );
				if( msiInstaller.Length == 1 )
				{
					Stub.InstalledVersion = GetMsiVersion( msiInstaller[ 0 ] );

					if( Stub.InstalledVersion != null )
					{
						Stub.Filename = Path.GetFileName( msiInstaller[ 0 ] );
						Stub.Installed = true;
					}
					else
					{
						Stub.Installed = false;
					}
				}
			}
		}

		/// <summary>
		/// Returns null when the database cannot be opened or ProductVersion is missing or not a
		/// valid version such as 1.2.3.
		/// </summary>
		private Version GetMsiVersion( string strPath )
		{
			try
			{
				string verString;
				using( Database db = new Database( strPath ) )
				{
					verString = db.ExecuteScalar( "SELECT `Value` FROM `Property` WHERE `Property` = 'ProductVersion'" ) as string;
				}

				if( System.Version.TryParse( verString, out var version ) )
				{
					return version;
				}
				return null;
			}
			catch (InstallerException)
			{
				return null;
			}
		}
	}
}
