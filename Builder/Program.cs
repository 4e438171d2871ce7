/*
 * Builds a BuilderLicense from a licence file, a password and an installer source folder, then
 * prints the licence's fields and one line for each installer it lists. The exit code is 2 for a
 * wrong argument count, 1 when loading throws one of the caught exception kinds, and 0 after
 * printing.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Xml;

namespace Builder
{
	static class Program
	{
		/// <summary>
		/// Loads a builder licence and prints its details; a licence that can't be loaded or is
		/// refused gives its reason and exit code 1.
		/// </summary>
		internal static int Main(string[] args)
		{
			// Exactly three arguments are required; any other count prints the usage to standard
			// error and returns 2 before any file is read.
			if (args.Length != 3)
			{
				Console.Error.WriteLine("Usage: Builder <licence file> <password> <installer source folder>");
				return 2;
			}

			BuilderLicense License;
			try
			{
				// Every refusal, such as a missing file, a missing signature or a missing
				// certificate, arrives as an exception from this constructor.
				License = new BuilderLicense(args[0], args[1], args[2]);
			}
			catch (Exception exc) when (exc is IOException || exc is ApplicationException || exc is XmlException || exc is CryptographicException || exc is FormatException)
			{
				// Only the listed exception kinds become exit code 1. LicenseFaultException counts
				// because it is an ApplicationException, and any other exception propagates out of
				// Main.
				Console.Error.WriteLine($"Licence refused: {exc.Message}");
				return 1;
			}

			Console.WriteLine($"Licence id: {License.LicenseId}");
			Console.WriteLine($"Company: {License.CompanyName}");
			Console.WriteLine($"E-mail: {License.EmailAddress}");
			Console.WriteLine($"Website: {License.Website}");
			Console.WriteLine($"Install folder: {License.InstallFolder}");
			Console.WriteLine($"Maintenance expires: {License.MaintenanceExpires:u}{(License.IsMaintenanceExpired ? " (expired)" : "")}");
			Console.WriteLine($"Licence expires: {(License.DoesLicenseExpire ? License.LicenseExpires.ToString("u") : "never")}{(License.IsLicenseExpired ? " (expired)" : "")}");
			foreach (var Stub in License.Installers)
			{
				Console.WriteLine($"Installer {Stub.Tag} ({Stub.Description}): {(Stub.Installed ? Stub.InstalledVersion + " in " + Stub.Filename : "not found")}");
			}
			return 0;
		}
	}
}
