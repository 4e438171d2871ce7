/*
 * Exception type whose only data is a message string, passed unchanged to ApplicationException.
 */
using System;

namespace Builder
{
    class BuilderLicenseException : ApplicationException
    {
        public BuilderLicenseException(string strMessage) : base(strMessage) { }
    }
}
