using System;
using System.Configuration;
using System.Deployment.Application;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using ZENVAREL.Shell;

namespace ZENVAREL.Persistence
{
   /// <summary>
   /// Same lookups as KnownLocations, plus a read-only machine key and a registry value copy.
   /// </summary>
   public class Storage
   {
      /// <summary>
      /// Returns the user's root application registry section, optionally with the major version included, current user hive,
      /// software\company\product\major version
      /// </summary>
      /// <returns>The user's registry hive location</returns>
      public static RegistryKey UserAppDataRegistry( bool bIncludeVersion )
      {
         return Registry.CurrentUser.CreateSubKey( GetKeyName( bIncludeVersion ) );
      }

      public static RegistryKey MachineAppDataRegistry( bool bIncludeVersion )
      {
         // Opens read-only and returns null when the key is absent. Unlike the user key, the
         // machine key is never created.
         return Registry.LocalMachine.OpenSubKey( GetKeyName( bIncludeVersion ) );
      }

      private static string GetKeyName( bool bIncludeVersion )
      {
         string strKeyname;
         if ( bIncludeVersion )
         {
            var vsn = new Version( Application.ProductVersion );
            strKeyname = string.Format( CultureInfo.CurrentCulture, "Software\\{0}\\{1}\\{2}", Application.CompanyName, DataPath(), vsn.Major );
         }
         else
            strKeyname = string.Format( CultureInfo.CurrentCulture, "Software\\{0}\\{1}", Application.CompanyName, DataPath() );
         return strKeyname;
      }

      /// <summary>
      /// Returns the user's appdata local area for application data, i.e.
      /// c:\documents and settings\username\local settings\application data\company\product
      /// </summary>
      /// <returns>The user's appdata location</returns>
      public static string UserLocalAppDataPath()
      {
         string strLocalApplicationData = Environment.GetFolderPath( Environment.SpecialFolder.LocalApplicationData );
         string strCompanyName = Application.CompanyName;
         string strPath = Path.Combine( strLocalApplicationData, strCompanyName, DataPath() );
         if ( !Directory.Exists( strPath ) )
            Directory.CreateDirectory( strPath );

         return strPath;
      }

      /// <summary>
      /// Returns the user's appdata based area for application data, i.e.
      /// for roaming c:\documents and settings\username\application data\company\product
      /// or for clickonce-based applications in the clickonce application data folder
      /// </summary>
      /// <returns>The user's appdata location</returns>
      public static string UserAppDataPath()
      {
         // The ClickOnce directory is looked up only on Windows. Elsewhere the roaming folder is
         // always used.
         if ( EnvironmentInfo.IsWindows() )
         {
            string strDataDirectory = GetClickOnceDataDirectory();
            if ( strDataDirectory != null )
               return strDataDirectory;
         }

         string strApplicationData = Environment.GetFolderPath( Environment.SpecialFolder.ApplicationData );
         string strCompanyName = Application.CompanyName;

         string strPath = Path.Combine( strApplicationData, strCompanyName, DataPath() );
         if ( !Directory.Exists( strPath ) )
            Directory.CreateDirectory( strPath );

         return strPath;
      }

        private static string GetClickOnceDataDirectory()
        {
            string strDataDirectory = null;
            // IsNetworkDeployed is consulted only when the domain has an activation context.
            // Otherwise null is returned and the caller falls back.
            if (AppDomain.CurrentDomain.ActivationContext != null
                && ApplicationDeployment.IsNetworkDeployed)
            {
                strDataDirectory = AppDomain.CurrentDomain.GetData("DataDirectory") as string;
            }

            return strDataDirectory;
        }

        public static string DataPath()
      {
         string strDataPath = ConfigurationManager.AppSettings[ "ZENVAREL.Persistence.DataPath" ];
         // ReSharper disable once ConvertIfStatementToReturnStatement
         if ( string.IsNullOrEmpty( strDataPath ) )
            return Application.ProductName;

         return strDataPath;
      }

      /// <summary>
      /// Copy one registry location to another, not inclusive - just the values in the source key
      /// will be copied by default (unless a sub-key specified).
      /// </summary>
      /// <param name="rkOld">source registry location</param>
      /// <param name="rkNew">destination registry location</param>
      /// <param name="strSubKey">sub-key in the old/new locations, or null for the keys themselves</param>
      /// <returns>True if data was copied, false otherwise</returns>
      public static bool Copy( RegistryKey rkOld, RegistryKey rkNew, string strSubKey )
      {
         // True only if at least one value was written.
         bool ret = false;
         // A null sub-key names the keys themselves, which an empty sub-key name opens.
         strSubKey = strSubKey ?? string.Empty;

         using ( RegistryKey rkOldSub = rkOld.OpenSubKey( strSubKey ) )
         {
            // The destination sub-key is created even when the source one is missing. The call can
            // then leave an empty key and return false.
            using ( RegistryKey rkNewSub = rkNew.CreateSubKey( strSubKey ) )
            {
               if ( rkOldSub != null )
                  foreach ( string valName in rkOldSub.GetValueNames() )
                  {
                     // Existing destination values are never overwritten. A repeated call copies
                     // nothing and returns false.
                     if ( rkNewSub.GetValue( valName ) == null )
                     {
                        // ExpandString values are copied as written, unexpanded, as their kind says.
                        object objValue = rkOldSub.GetValue( valName, null, RegistryValueOptions.DoNotExpandEnvironmentNames );
                        // The value kind is carried over so that, for example, a DWORD stays a
                        // DWORD instead of being inferred from the object type.
                        var regValueKind = rkOldSub.GetValueKind( valName );
                        rkNewSub.SetValue( valName, objValue, regValueKind );
                        ret = true;
                     }
                  }
            }
         }

         return ret;
      }
   }
}
