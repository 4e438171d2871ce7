/*
 * Holds two fixed name strings, one for license renewal and one for maintenance renewal.
 */
namespace Builder
{
	class CustomUrlNames
	{
		public const string RenewLicense = "renew-license";
		public const string RenewMaintenance = "renew-maintenance";
	}
}
