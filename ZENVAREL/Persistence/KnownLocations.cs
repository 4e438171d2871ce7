using System;
using System.Configuration;
using System.Deployment.Application;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;

namespace ZENVAREL.Persistence
{
   /// <summary>
   /// Finds where settings live: the registry key Software\company\DataPath(), or the folder
   /// company\DataPath() under a per-user base folder.
   /// </summary>
   public class KnownLocations
   {
      /// <summary>
      /// Returns the user's root application registry section, optionally with the major version included, current user hive,
      /// software\company\product\major version
      /// </summary>
      /// <returns>The user's registry hive location</returns>
      public static RegistryKey UserAppDataRegistry( bool bIncludeVersion )
      {
         string strKeyname;
         if ( bIncludeVersion )
         {
            var vsn = new Version( Application.ProductVersion );
            strKeyname = string.Format( CultureInfo.CurrentCulture, "Software\\{0}\\{1}\\{2}", Application.CompanyName, DataPath(), vsn.Major );
         }
         else
            strKeyname = string.Format( CultureInfo.CurrentCulture, "Software\\{0}\\{1}", Application.CompanyName, DataPath() );

         // CreateSubKey opens the key or creates it, so it is writable and never missing. The
         // caller owns and disposes it.
         return Registry.CurrentUser.CreateSubKey( strKeyname );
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
         // Created on first use so callers can write into the folder without checking it exists.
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
         string strDataDirectory;
         if ( ApplicationDeployment.IsNetworkDeployed )
         {
            // For ClickOnce installs the deployment's data directory takes priority. If it is not
            // set, the roaming folder below is used.
            strDataDirectory = AppDomain.CurrentDomain.GetData( "DataDirectory" ) as string;
            if ( strDataDirectory != null )
               return strDataDirectory;
         }

         string strApplicationData = Environment.GetFolderPath( Environment.SpecialFolder.ApplicationData );
         string strCompanyName = Application.CompanyName;

         strDataDirectory = Path.Combine( strApplicationData, strCompanyName, DataPath() );
         if ( !Directory.Exists( strDataDirectory ) )
            Directory.CreateDirectory( strDataDirectory );

         return strDataDirectory;
      }

      /// <summary>
      /// Sub-folder and sub-key name: the app setting when it is present and non-empty, otherwise
      /// ProductName.
      /// </summary>
      public static string DataPath()
      {
         string strDataPath = ConfigurationManager.AppSettings[ "ZENVAREL.Persistence.DataPath" ];
         // ReSharper disable once ConvertIfStatementToReturnStatement
         if ( string.IsNullOrEmpty( strDataPath ) )
            return Application.ProductName;

         return strDataPath;
      }
   }
}
