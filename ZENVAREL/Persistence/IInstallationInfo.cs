using System;

namespace ZENVAREL.Persistence
{
    /// <summary>
    /// Identifies this installation of the application.
    /// </summary>
    public interface IInstallationInfo
    {
        Guid InstallId { get; }
        DateTime Installed { get; }
        string ApplicationId { get; }

        string GetFormattedInstallId();
    }
}
