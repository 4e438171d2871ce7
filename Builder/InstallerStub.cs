using System;

namespace Builder.Storage
{
	/// <summary>
	/// An installer named by the licence, and what was found of it in the source folder.
	/// </summary>
	class InstallerStub
	{
		public string Tag { get; set; }
		public string Description { get; set; }
		public bool Installed { get; set; }
		public Version InstalledVersion { get; set; }
		public string Filename { get; set; }
	}
}
