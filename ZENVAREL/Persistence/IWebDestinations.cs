using System;
using System.Collections.Generic;

namespace ZENVAREL.Persistence
{
    /// <summary>
    /// Named web links of the application.
    /// </summary>
    public interface IWebDestinations
    {
        Uri VersionHistoryPage { get; }
        IEnumerable<string> Destinations { get; }

        void Add(string strName, Uri uriDestination);
        Uri Find(string strName);
        Uri Get(string strName);
    }
}
