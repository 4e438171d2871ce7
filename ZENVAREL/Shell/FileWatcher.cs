/*
 * Reports a single file's last-write time to listeners whenever it differs from the time last
 * reported. It checks on FileSystemWatcher change events and on a 500 ms polling timer, so a
 * change missed by one source is caught by the other. Both sources call CheckFileTime, which
 * compares the time with the shared m_dtLastModified and raises ModifiedTimeChanged with a flag
 * saying which source saw the change. Setting WatchedFilePath points the watcher at a new file,
 * and Dispose stops both sources, after which the handlers do nothing.
 */
using System;
using System.IO;
using System.Timers;

namespace ZENVAREL.Shell
{
	/// <summary>
	/// FileWatcher provides detailed file event information - including changes
	/// to a file's modified time - using dual technologies (FileSystemWatcher and polling).
	/// </summary>
	public class FileWatcher : IDisposable
	{
		private  bool			m_bDisposed;
		private readonly FileSystemWatcher	m_Watcher;
		private readonly Timer			m_WatchTimer;
		private string			m_strFilePath;
		/// <summary>
		/// The last time raised to listeners; because it starts at DateTime.MinValue, the first
		/// time read for a set path is reported.
		/// </summary>
		private DateTime		m_dtLastModified;
		private readonly object	m_oCheckLock = new object();

		public FileWatcher ()
		{
			m_dtLastModified = DateTime.MinValue;

			//	Monitor events from a FileSystemWatcher...

			m_Watcher = new FileSystemWatcher {NotifyFilter = NotifyFilters.LastWrite, IncludeSubdirectories = false};
            m_Watcher.Changed += Watcher_Changed;

			//	...and from a polling timer
			m_WatchTimer = new Timer( 500 )
			{
				AutoReset = true
			};
			m_WatchTimer.Elapsed += WatchTimer_Elapsed;

			// The timer runs from construction even with no path; CheckFileTime does nothing until
			// a path is set or a time has been seen.
			m_WatchTimer.Enabled = true;
		}

		public FileWatcher( string strPath ) : this()
		{
			WatchedFilePath = strPath;
		}

		public string WatchedFilePath
		{
			get {return m_strFilePath;}

			set
			{
				if ( m_bDisposed )
					throw new ObjectDisposedException( "FileWatcher" );

				// Paths that differ only in case count as the same file, so the watcher is not
				// reset for them.
				if (!string.Equals(m_strFilePath, value, StringComparison.OrdinalIgnoreCase))
				{
					m_strFilePath = value;

					try
					{
						// The path is already stored when both sources are stopped here; polling
						// restarts first, so if the watcher rejects the path with an
						// ArgumentException (a bare file name, or a folder that does not exist
						// yet), polling still reports changes and only the watcher stays stopped.
						m_WatchTimer.Enabled = false;

						m_Watcher.EnableRaisingEvents = false;
						// An empty or null path leaves both sources stopped.
						if ( !string.IsNullOrEmpty(m_strFilePath) )
						{
							m_WatchTimer.Enabled = true;

							string strDrive = Path.GetPathRoot( m_strFilePath );
							string strDir   = Path.GetDirectoryName( m_strFilePath );
							m_Watcher.Path   = Path.Combine( strDrive, strDir );
							m_Watcher.Filter = Path.GetFileName( m_strFilePath );

							m_Watcher.EnableRaisingEvents = true;
						}
					}
					catch ( ArgumentException ) {}
				}
			}
		}

		public event EventHandler<FileWatcherEventArgs> ModifiedTimeChanged;

		private void RaiseModifiedTimeChanged( DateTime dtModified, bool bPolling )
		{
			if ( !m_bDisposed )
			{
				m_dtLastModified = dtModified;
                EventHelper.Dispatch<FileWatcherEventArgs>( ModifiedTimeChanged, this, () => {
					return new FileWatcherEventArgs( m_strFilePath, dtModified, bPolling);
				} );
			}
		}

		private void WatchTimer_Elapsed( object sender, ElapsedEventArgs e )
		{
			if ( !m_bDisposed )
				CheckFileTime( true );
		}

		private void Watcher_Changed( object sender, FileSystemEventArgs e )
		{
			if ( !m_bDisposed )
				CheckFileTime( false );
		}

		private void CheckFileTime( bool bPolling )
		{
			// The timer and the watcher check one at a time, so a change they both see is raised
			// once.
			System.Threading.Monitor.Enter( m_oCheckLock );
			try
			{
				if ( !string.IsNullOrEmpty(WatchedFilePath) )
				{
					DateTime dtModified = File.GetLastWriteTime( WatchedFilePath );
					if ( dtModified != m_dtLastModified )
						RaiseModifiedTimeChanged( dtModified, bPolling );
				}
				else if ( m_dtLastModified != DateTime.MinValue )
				{
					// If the path was cleared after a time was seen, the last known time is raised
					// again on each check.
					RaiseModifiedTimeChanged( m_dtLastModified, bPolling );
				}
			}
			catch ( UnauthorizedAccessException )
			{
			}
			catch ( ArgumentException )
			{
			}
			catch ( PathTooLongException )
			{
			}
			catch ( NotSupportedException )
			{
			}
			finally
			{
				System.Threading.Monitor.Exit( m_oCheckLock );
			}
		}

		public void Dispose()
		{
			if ( !m_bDisposed )
			{
				if ( m_Watcher != null )
				{
					m_Watcher.Changed -= Watcher_Changed;
					m_Watcher.Dispose();
				}
				if ( m_WatchTimer != null )
				{
					m_WatchTimer.Elapsed -= WatchTimer_Elapsed;
					m_WatchTimer.Dispose();
				}
			}

			m_bDisposed = true;
		}
	}

	public class FileWatcherEventArgs :EventArgs
	{
		public string   FilePath { get; private set; }
		public DateTime Modified { get; private set; }
		public bool     Polling  { get; }

		public FileWatcherEventArgs( string strFilePath, DateTime dtModified, bool bPolling )
		{
			FilePath = strFilePath;
			Modified = dtModified;
			Polling  = bPolling;
		}
	}
}
