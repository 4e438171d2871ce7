using System.Drawing.Design;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace ZENVAREL.Persistence
{
   /// <summary>
   /// Simple wrapper around path strings so they can be added to a collection editor
   /// </summary>
   public class RecentFile
   {
      [DllImport( "shlwapi.dll", CharSet = CharSet.Auto )]
      private static extern bool PathCompactPathEx( StringBuilder pszOut, string pszPath,
                                                    int cchMax, int reserved );
      public bool Pinned { get; set; }
      public string Path { get; set; }

      public RecentFile( string strPath )
      {
         Path = strPath;
         Pinned = false;
      }

      public RecentFile( string strPath, bool bPinned )
      {
         Path = strPath;
         Pinned = bPinned;
      }

      /// <summary>
      /// Returns a path compacted to the specified length
      /// </summary>
      /// <param name="nMaxDisplayLength">Max length of the resulting path</param>
      /// <returns>Strings path</returns>
      public string GetDisplayName( int nMaxDisplayLength )
      {
         // cchMax counts the terminator, so the output holds fewer than nMaxDisplayLength
         // characters. A capacity of 40 gives 82, well above that.
         var sb = new StringBuilder( nMaxDisplayLength * 2 + 2 );
         // If compaction fails, the full path is shown uncompacted.
         if ( PathCompactPathEx( sb, Path, nMaxDisplayLength, 0 ) )
            return sb.ToString();

         return Path;
      }

      /// <summary>
      /// Default string to return is the full path
      /// </summary>
      /// <returns></returns>
      public override string ToString()
      {
         // The full path is what list boxes such as frmEditMRU display for each entry.
         return Path;
      }
   }
}
