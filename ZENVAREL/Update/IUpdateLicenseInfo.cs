using System;

namespace ZENVAREL.Update
{
    /// <summary>
    /// The licence details that decide which updates may be installed.
    /// </summary>
    public interface IUpdateLicenseInfo
    {
        DateTimeOffset? ExpiryDate { get; }
    }
}
