using System;

namespace ZENVAREL.ErrorHandling
{
    /// <summary>
    /// A licence that can't be loaded or verified.
    /// </summary>
    public class LicenseFaultException : ApplicationException
    {
        public LicenseFaultException(string strMessage) : base(strMessage) { }

        public LicenseFaultException(string strMessage, Exception Inner) : base(strMessage, Inner) { }
    }
}
