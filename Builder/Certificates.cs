using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using ZENVAREL.ErrorHandling;

namespace ML
{
	/// <summary>
	/// Certificates that ship with an installation.
	/// </summary>
	static class Certificates
	{
		private const string c_strHostLicenseCertificate = "HostLicense.cer";

		/// <summary>
		/// The certificate that host licences are signed with, read from beside the program.
		/// </summary>
		/// <exception cref="LicenseFaultException">If the certificate is not installed.</exception>
		public static X509Certificate2 GetMegunoLinkHostLicenseCertificate()
		{
			string strPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, c_strHostLicenseCertificate);
			if (!File.Exists(strPath))
			{
				throw new LicenseFaultException($"The host licence certificate {strPath} is not installed");
			}
			return new X509Certificate2(strPath);
		}
	}
}
