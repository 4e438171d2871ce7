/*
 * Event data holding a RecentFile and its list position, both fixed at construction.
 */
using System;

namespace ZENVAREL.Persistence
{
   public class RecentFileManagerEventArg : EventArgs
   {
      public RecentFileManagerEventArg( int nPosition, RecentFile FileInfo )
      {
         Position = nPosition;
         File = FileInfo;
      }

      public int Position { get; }
      public RecentFile File { get; }
   }
}
