using System;
using System.Collections.Generic;

namespace ZENVAREL.ErrorHandling
{
    /// <summary>
    /// Shows errors the user can act on.
    /// </summary>
    public interface IUserErrorEngine
    {
        void Report(Exception ex);
        void Report(IEnumerable<Exception> Errors);
    }
}
